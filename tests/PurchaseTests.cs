using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PurchaseTests
	{
		static string Md5(string s)
		{
			return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));
		}

		// Start-up finds the paid scenario's DLC not licensed; the scenario page shows it
		// locked with a price, Continue on it and Continue of its save are refused. Once Steam
		// reports the DLC installed, the purchase hash is written and the same scenario is unlocked
		// and can be started and continued.
		[Fact]
		public void PaidScenarioLockedUntilDlcInstalled()
		{
			SetupWorld w = SetupWorld.Boot(() => PlayerPrefs.SetInt("MAD21", 1));
			Assert.Contains("User does not have license for the APP_ID: 720001", Debug.Lines);
			Scenario archive = MoMDBManager.DB.GetScenario(2);
			GameData.Initialize(new GameDataModel { GameScenario = archive, GameVariant = archive.Variants[0], Investigators = MoMDBManager.DB.Investigators.Take(2).ToList() });
			GameData.SaveGameData();
			File.WriteAllText(GameSerializer.GetSaveFilePath(), "save");

			w.OpenSetup();
			w.ShowScenario("SCENARIO_ARCHIVE");
			Assert.True(w.Scenarios.LockIcon.gameObject.activeSelf);
			Assert.True(w.Scenarios.ScenarioBrokenMirror.gameObject.activeSelf);
			Assert.Equal("Buy", SetupWorld.Get<UILabel>(w.Scenarios, "LabelDLCPrice").text);
			w.ContinueFromScenario();
			Assert.False(w.Investigators.gameObject.activeSelf);
			Assert.Equal(ErrorCode.IAP_NOT_OWNED, w.Transition.TransitionToSavedGameScreen());
			SetupWorld.Click(SetupWorld.Get<GameObject>(w.Scenarios, "DLCPurchase"), "Buy");
			Assert.Contains("https://store.steampowered.com/app/720001", Application.OpenedURLs);
			Assert.False(PlayerPrefs.HasKey("IAP_720001"));

			SteamApps.SetDlcInstalledForTest(new AppId_t(720001));
			Assert.Equal(Md5("720001" + SystemInfo.deviceUniqueIdentifier), PlayerPrefs.GetString("IAP_720001", null));
			Assert.True(Engine.RunUntil(() => !w.Scenarios.InputBlocker.activeSelf, 400));
			w.Scenarios.PageNext();
			w.ShowScenario("SCENARIO_ARCHIVE");
			Assert.False(w.Scenarios.LockIcon.gameObject.activeSelf);
			Assert.False(SetupWorld.Get<UILabel>(w.Scenarios, "LabelDLCPrice").gameObject.activeSelf);
			w.ContinueFromScenario();
			Assert.True(w.Investigators.gameObject.activeSelf);
			Assert.Equal(ErrorCode.NO_ERROR, w.Transition.TransitionToSavedGameScreen());
		}

		// On a device that restores purchases, Restore asks the store; the store stand-in
		// knows no purchase and fails, and the restore dialog ends in its failed state (the store's
		// answer is only logged by IAPManager.OnRestore, so the dialog's time-out gives it).
		[Fact]
		public void RestoreRequestFailureReachesDialog()
		{
			RuntimePlatform platform = Application.platform;
			try
			{
				Application.platform = RuntimePlatform.IPhonePlayer;
				SetupWorld w = SetupWorld.Boot();
				w.OpenSetup();
				GameObject restore = SetupWorld.Get<GameObject>(w.Scenarios, "DLCRestorePurchases");
				Assert.True(restore.activeSelf);
				SetupWorld.Click(restore, "Restore");
				Assert.Contains(Debug.Lines, l => l.Contains("IAPManager: Restoration failed") && l.Contains("no purchases are known to this store"));
				Assert.True(w.Restore.gameObject.activeSelf);
				Assert.Equal("Restoring purchases...", w.Restore.StatusText.text);
				w.Restore.Hide();
				Assert.True(Engine.RunUntil(() => w.Restore.Sprite_LoadDone.gameObject.activeSelf, 400));
				Assert.Equal("The store did not answer in time.", w.Restore.StatusText.text);
				Assert.Equal(Color.red, w.Restore.StatusText.color);
				Assert.Equal("Collection_X", w.Restore.Sprite_LoadDone.spriteName);
			}
			finally
			{
				Application.platform = platform;
			}
		}
	}
}
