// The game's own comparison types for the condition actions (WaitFor, CheckCondition, TestInt, ...).
// They live in HutongGames.Logic, which WaitFor.cs imports; the other callers (in FENVIBEX.Common.Actions
// and FENVIBEX.MoM.Actions) do not import it, so the namespace is imported for the whole assembly here.
global using HutongGames.Logic;

namespace HutongGames.Logic
{
	/// <summary>How a game value is compared with a given value (the game value is the left operand).</summary>
	public enum ConditionOperator
	{
		GreaterThan,
		GreaterThanOrEqualTo,
		LesserThan,
		LesserThanOrEqualTo,
		EqualTo,
	}

	/// <summary>The game value a condition reads.</summary>
	public enum ConditionTarget
	{
		RoundCounter,
		PlayerCount,
		MonsterCount,
		TotalThreat,
		UnspentThreat,
		ActivatingMonsterCount,
	}

	/// <summary>Compares a game value (target) with a given value.</summary>
	public delegate bool Operator(int target, int value);

	/// <summary>Tests a given value against a game value read when called.</summary>
	public delegate bool Condition(int input);
}
