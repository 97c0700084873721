// Stand-in for Steamworks.NET (the Steam client cannot be had here): a local Steam that starts, owns no DLC and has no overlay.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
    }

    public struct HAuthTicket
    {
        public static readonly HAuthTicket Invalid = new HAuthTicket(0);
        public uint m_HAuthTicket;
        public HAuthTicket(uint value) { m_HAuthTicket = value; }
    }

    public enum EBeginAuthSessionResult
    {
        k_EBeginAuthSessionResultOK = 0,
        k_EBeginAuthSessionResultInvalidTicket = 1,
    }

    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_None = 0,
    }

    /// <summary>Sent when the user gains a DLC.</summary>
    public struct DlcInstalled_t
    {
        public AppId_t m_nAppID;
    }

    /// <summary>A registered handler for the Steam callback of type T.</summary>
    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> s_Registered = new List<Callback<T>>();
        private readonly DispatchDelegate m_Func;

        private Callback(DispatchDelegate func) { m_Func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            if (func == null) throw new ArgumentNullException(nameof(func));
            var cb = new Callback<T>(func);
            s_Registered.Add(cb);
            return cb;
        }

        internal static void Dispatch(T param)
        {
            foreach (Callback<T> cb in s_Registered.ToArray())
            {
                cb.m_Func(param);
            }
        }

        internal static void ClearAll() { s_Registered.Clear(); }
    }

    public static class SteamApps
    {
        private static readonly HashSet<uint> s_Installed = new HashSet<uint>();

        /// <summary>False unless a test's own call marked the DLC installed.</summary>
        public static bool BIsDlcInstalled(AppId_t appID) { return s_Installed.Contains(appID.m_AppId); }

        /// <summary>Test hook: marks the DLC installed and fires the registered DlcInstalled_t callbacks.</summary>
        public static void SetDlcInstalledForTest(AppId_t appID)
        {
            s_Installed.Add(appID.m_AppId);
            Callback<DlcInstalled_t>.Dispatch(new DlcInstalled_t { m_nAppID = appID });
        }

        /// <summary>Test hook: no DLC installed, no callbacks registered.</summary>
        public static void ResetForTest()
        {
            s_Installed.Clear();
            Callback<DlcInstalled_t>.ClearAll();
        }
    }

    public static class SteamUser
    {
        // The local user of this stand-in Steam.
        private static readonly CSteamID s_LocalUser = new CSteamID(76561197960265729UL);
        private static uint s_NextTicket = 1;
        private static readonly Random s_Random = new Random();

        public static CSteamID GetSteamID() { return s_LocalUser; }

        /// <summary>Writes a fresh random ticket into pTicket (at most cbMaxTicket bytes).</summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            int size = Math.Min(Math.Min(cbMaxTicket, pTicket == null ? 0 : pTicket.Length), 240);
            if (size <= 0) { pcbTicket = 0; return HAuthTicket.Invalid; }
            s_Random.NextBytes(new Span<byte>(pTicket, 0, size));
            pcbTicket = (uint)size;
            return new HAuthTicket(s_NextTicket++);
        }

        /// <summary>The game drops the answer, so tickets and sessions are not kept: any non-empty ticket starts one.</summary>
        public static EBeginAuthSessionResult BeginAuthSession(byte[] pAuthTicket, int cbAuthTicket, CSteamID steamID)
        {
            if (pAuthTicket == null || cbAuthTicket <= 0 || cbAuthTicket > pAuthTicket.Length)
                return EBeginAuthSessionResult.k_EBeginAuthSessionResultInvalidTicket;
            return EBeginAuthSessionResult.k_EBeginAuthSessionResultOK;
        }

        public static void EndAuthSession(CSteamID steamID) { }
    }

    public static class SteamUtils
    {
        /// <summary>No overlay runs here.</summary>
        public static bool IsOverlayEnabled() { return false; }
    }

    public static class SteamFriends
    {
        /// <summary>There is no overlay to show the store page in.</summary>
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
        }
    }
}
