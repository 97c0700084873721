/*
 * Holds shared string keys for scenes, FSM events, sorting layers, physics layers, PlayMaker
 * global variables and preferences, plus a few static helpers for PlayMaker globals. Every helper
 * goes through PlayMakerGlobals.Instance.Variables, so it reads or writes the one global variable
 * set that all FSMs share. ResetFsmGlobals clears every global bool and int in that set at once.
 * InvokeNodeClicked looks up the node-click FsmEvent lazily, caches it, and sends it into
 * whichever FSM is passed.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public static class MoM_Globals
    {
        public const string SCENE_NAME_TITLESCREEN = "TitleScreen";
        public const string SCENE_NAME_CUTSCENE = "Cutscene";

        public const string Event_Monster_Death_Start = "MONSTER/DEATH/START";
        public const string Event_Monster_Evade_Start = "MONSTER/EVADE/START";
        public const string Event_Monster_Attack_Start = "MONSTER/ATTACK/START";
        public const string Event_Monster_Horror_Start = "MONSTER/HORROR/START";
        public const string Event_Monster_Move_Start = "MONSTER/MOVE/START";
        public const string Event_Monster_Investigator_Attack = "MONSTER/INVESTIGATOR_ATTACK/START";
        /// <summary>
        /// Format template for an attack-type event: string.Format with "X" gives
        /// "MONSTER/ATTACK/X/START".
        /// </summary>
        public const string Event_Monster_Attack_Type_Start_Formatted = "MONSTER/ATTACK/{0}/START";

        public const string Event_Begin_Scenario = "BEGIN SCENARIO";
        public const string Event_Next = "NEXT";
        public const string Event_Begin_Mythos = "BEGIN_MYTHOS";
        public const string MANSIONS_OF_MADNESS_CATEGORY = "Mansions of Madness";
        public const string MANSIONS_OF_MADNESS_PROTOTYPE = "Test";

        public const string SortingLayer_GlobalDarkeningLayer = "GlobalDarkeningLayer";
        public const string SortingLayer_Highlight = "Highlight";
        public const string SortingLayer_Default = "Default";
        public const string SortingLayer_WallsDoors = "WallsDoors";
        public const string SortingLayer_RoomFeaturesTokens = "RoomFeaturesTokens";
        public const string SortingLayer_SearchExploreNPC = "SearchExploreNPC";
        public const string SortingLayer_ItemsMonsters = "ItemsMonsters";

        public const string Layer_BoardPlane = "BoardPlane";
        public const string Layer_Nodes = "Nodes";
        public const string Layer_InvisibleNode = "InvisibleNode";

        /// <summary>
        /// Names of PlayMaker global variables. Lookups such as FindFsmBool and FindFsmInt match by
        /// name, so a string here must equal the global variable's name exactly.
        /// </summary>
        public const string FsmGlobalVariableTotalThreat = "TotalThreat";
        public const string FsmGlobalVariableUnspentThreat = "UnspentThreat";
        public const string FsmGlobalVariableRound = "Round";
        public const string FsmGlobalVariableMonsterCount = "MonsterCount";
        public const string FsmGlobalVariableAggression = "Aggression";
        public const string FsmGlobalVariablePlayerCount = "PlayerCount";
        public const string FsmGlobalVariableFireBurning = "FEATURE/FIRE";

        public static readonly Color Color_Highlights = new Color(0.2f, 0.75f, 0.2f);

        [System.Obsolete("Saved in GameDataModel now.")]
        public const string Pref_Scenario = "PREF_KEY_SCENARIO";
        [System.Obsolete("Saved in GameDataModel now.")]
        public const string Pref_Scenario_Variant = "PREF_KEY_SCENARIO_VARIANT";
        [System.Obsolete("Saved in GameDataModel now.")]
        public const string Pref_Investigators = "PREF_KEY_INVESTIGATORS";
        
        public const string Pref_IsFirstStartup = "PREF_KEY_ISFIRSTSTARTUP";
        public const string Pref_LastKnownVersion = "PREF_LASTKNOWNVERSION";
        public const string Pref_TorsaNixIntroReminder = "PREF_TORSANIX_INTRO_REMINDER";
        public const string Pref_TorsaNixLoginReminder = "PREF_TORSANIX_LOGIN_REMINDER";


        /// <summary>
        /// Determines if a modal popup is on screen.
        /// </summary>
        public static bool IsShowingMessage
        {
            // Delegates to MessageViewManager, so the value reflects that manager's visibility and
            // not any state kept in this class.
            get
            {
                return MessageViewManager.IsVisible;
            }
        }

        private static bool s_isHorrorStep = false;

        public static bool IsHorrorStep
        {
            // Each get and set looks up the global bool named IsHorrorStep by name. The value
            // therefore lives in the shared PlayMaker globals, and any FSM reading that variable
            // sees the change.
            get { return PlayMakerGlobals.Instance.Variables.FindFsmBool("IsHorrorStep").Value; }
            set { PlayMakerGlobals.Instance.Variables.FindFsmBool("IsHorrorStep").Value = value; }
        }

        /// <summary>
        /// Convenience method for raising the OnNodeClick FsmEvent that is used
        /// on all board nodes.
        /// </summary>
        /// <param name="fsm">The FSM of the node.</param>
        private const string EVENT_ON_NODE_CLICKED = "NODE CLICKED";
        /// <summary>
        /// Cache for the NODE CLICKED event. It is filled by the first InvokeNodeClicked call whose
        /// lookup succeeds, and stays null while the lookup fails, so later calls retry.
        /// </summary>
        private static FsmEvent s_nodeClickEvent;
        public static void InvokeNodeClicked(Fsm fsm)
        {
            // A null FSM is ignored without logging.
            if (fsm == null)
            {
                return;
            }

            if (s_nodeClickEvent == null)
            {
                // When the lookup fails, an error is logged and nothing is sent; the cache stays
                // null for the next attempt.
                s_nodeClickEvent = FsmEvent.GetFsmEvent(EVENT_ON_NODE_CLICKED);
                if (s_nodeClickEvent == null)
                {
                    Debug.LogErrorFormat("Unable to find {0} FSM Event", EVENT_ON_NODE_CLICKED);
                    return;
                }
            }

            // ProcessEvent delivers the event to this single FSM only, not to every node.
            fsm.ProcessEvent(s_nodeClickEvent);
        }

        public static bool CheckFsmGlobalFlag(string flagName)
        {
            // A null or empty name and a name with no matching global bool both read as false, so
            // callers cannot tell a missing flag from a false one.
            if (string.IsNullOrEmpty(flagName))
            {
                return false;
            }

            FsmBool fsmFlag = PlayMakerGlobals.Instance.Variables.FindFsmBool(flagName);
            if (fsmFlag == null)
            {
                return false;
            }

            return fsmFlag.Value;
        }

        public static void ResetFsmGlobals()
        {
            // Resets global bools to false and global ints to 0. Global variables of other types
            // are left untouched, and null arrays and null entries are skipped.
            FsmBool[] boolVariables = PlayMakerGlobals.Instance.Variables.BoolVariables;
            
            if (boolVariables != null)
            {
                for (int i = 0; i < boolVariables.Length; ++i)
                {
                    if (boolVariables[i] != null)
                    {
                        boolVariables[i].Value = false;
                    }
                }
            }
            
            FsmInt[] intVariables = PlayMakerGlobals.Instance.Variables.IntVariables;
            if (intVariables != null)
            {
                for (int i = 0; i < intVariables.Length; ++i)
                {
                    if (intVariables[i] != null)
                    {
                        intVariables[i].Value = 0;
                    }
                }
            }
        }

        public static bool IsThai()
        {
            // True only when the current localization language equals the language that
            // MenuOptions maps from the code "th".
            return Localization.language == MenuOptions.GetNGUILanguageForCode("th");
        }

        private static void SetFsmGlobalBool(string varName, bool value)
        {
            // An unknown variable name is ignored without logging; the same holds in
            // SetFsmGlobalInt.
            var foundVar = PlayMakerGlobals.Instance.Variables.FindFsmBool(varName);
            if (foundVar == null)
            {
                return;
            }

            foundVar.Value = value;
            return;
        }

        private static void SetFsmGlobalInt(string varName, int value)
        {
            FsmInt foundVar = PlayMakerGlobals.Instance.Variables.FindFsmInt(varName);
            if (foundVar == null)
            {
                return;
            }

            foundVar.Value = value;
        }
    }
} // namespace FENVIBEX.MoM
