using System.Collections.Generic;

namespace FENVIBEX.MoM
{
	/// <summary>The phase of a round; its name in upper case makes the UI_PHASE_ key.</summary>
	public enum GamePhase
	{
		Invalid,
		Setup,
		Investigator,
		Mythos,
	}

	/// <summary>Standalone movies, indexed by int in MoM_StandaloneMovieLinks.</summary>
	public enum MoM_CutsceneId
	{
		Prologue1,
		Epilogue1,
		Epilogue2,
	}

	public enum ItemFilter
	{
		All_Items,
		Common_Items,
		Spells,
		Spells_And_Common_Items,
	}

	public enum PuzzleAbilityType
	{
		Strength,
		Agility,
		Observation,
		Lore,
		Influence,
		Will,
	}

	/// <summary>What a localization insert is filled with (saved as an int in message logs).</summary>
	public enum LocalizationFilterType
	{
		RandomInvestigator,
		MostRecentItem,
		RandomItem,
		MostRecentMonster,
		RandomMonster,
		RandomTile,
		RandomRoom,
		Variable_Int,
		Variable_Bool,
		Variable_String,
		PlayerCount,
		RandomLocalizationKey,
		SpecificLocalizationKey,
		SpecificInvestigatorId,
	}

	public enum ErrorCode
	{
		NO_ERROR,
		LOAD_ERROR,
		IAP_NOT_OWNED,
	}

	/// <summary>The in-game menu an action addresses: the monster menu, or else the item menu.</summary>
	public enum MenuType
	{
		Item,
		Monster,
	}

	/// <summary>Marker for the model a puzzle popup shows.</summary>
	public interface IPuzzle
	{
	}

	/// <summary>Told when the player changes the language.</summary>
	public interface ILanguageChangedListener
	{
		void OnLanguageChanged(object languageCode);
	}

	/// <summary>One line of the message log with its data.</summary>
	public class LogMessage
	{
		public string Message;
		public int Data;
	}
}
