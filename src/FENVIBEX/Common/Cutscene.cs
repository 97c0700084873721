namespace FENVIBEX.Common
{
	/// <summary>
	/// Cutscene ids; each name (but INVALID) is the name of the cutscene's prefab resource.
	/// </summary>
	public enum Cutscene
	{
		INVALID = 0,
		All_InvestigatorDeath,
		Vigil_Prologue,
		Archive_Prologue,
	}
}
