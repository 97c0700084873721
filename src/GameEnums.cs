using System;
using System.ComponentModel;

// The game's enums used from files in several namespaces (many in the global namespace).
// Audio enums: values run 0..N-1 without gaps; from index 1 each member's [Description] holds
// how many clips it has (loaded as Audio/Single|Loop/<text before last '_'>/<text after>_NN).
// The clips are blank placeholders (Resources/Audio): each count is 1 until the clips say otherwise.

public enum SoundID
{
	Invalid = 0, // at 0, which the loader skips: a name without '_' gives no clip path
	[Description("0")] SFX_NONE,
	[Description("1")] UI_Button1,
	[Description("1")] UI_Button2,
	[Description("1")] UI_SoftButton,
	[Description("1")] UI_NewContent,
	[Description("1")] UI_PaperSlideIn,
	[Description("1")] UI_PaperSlideOut,
	[Description("1")] UI_PurchaseDLC,
	[Description("1")] UI_UISlideIn,
	[Description("1")] UI_UISlideOut,
	[Description("1")] Phase_TransitionGeneric,
	[Description("1")] Puzzles_Click,
	[Description("1")] Puzzles_Complete,
	[Description("1")] Puzzles_Guess,
	[Description("1")] Puzzles_MetalRotate,
	[Description("1")] Puzzles_Move,
	[Description("1")] Puzzles_StoneRotate,
	[Description("1")] Puzzles_Unlock,
	[Description("1")] TextAppears_Text,
	[Description("1")] TitleScreen_Crows,
}

public enum LoopID
{
	LOOP_NONE = 0,
	[Description("1")] Ambient_MainMenu,
	[Description("1")] Ambient_Setup,
	[Description("1")] Ambient_GameViewAtmosphere,
}

public enum ItemType
{
	Common,
	Spell,
	Unique,
}

[Flags]
public enum ItemTraits
{
	None = 0,
}

[Flags]
public enum MonsterTraits
{
	None = 0,
	Unique = 1 << 0,
}

/// <summary>How a starting item is chosen: a set item, or any item with the given traits.</summary>
public enum ItemSelectionMode
{
	Item,
	Traits,
}

public enum ProductLine
{
	BaseGame,
	Contributor,
	Figures,
}

public enum InvestigatorGender
{
	Male,
	Female,
}

public enum MapTileShape
{
	None,
}
