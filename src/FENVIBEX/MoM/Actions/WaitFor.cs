/*
 * ConditionFactory turns a comparison operator and a game counter into delegates, and WaitFor uses
 * them to hold a state until the counter meets the condition. WaitFor subscribes to the GameData
 * change notification for its target and checks the condition once on entry and again on each
 * notification. On success, it processes continueEvent, unsubscribes and finishes. OnExit also
 * unsubscribes, so leaving the state early stops further checks.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.Logic;
using System;
using FENVIBEX.Common.Actions;
using FENVIBEX.Common;
using FENVIBEX.MoM;

namespace FENVIBEX.MoM.Actions
{
    public class ConditionFactory
    {
        /// <summary>
        /// Each delegate compares its first argument, the counter, with the second; for example,
        /// GreaterThan with 5 and 3 gives true. Operators not listed here return null.
        /// </summary>
        public static Operator GetOperator(ConditionOperator op)
        {
            switch (op)
            {
                case ConditionOperator.GreaterThan: return (target, value) => { return target > value; };
                case ConditionOperator.GreaterThanOrEqualTo: return (target, value) => { return target >= value; };
                case ConditionOperator.LesserThan: return (target, value) => { return target < value; };
                case ConditionOperator.LesserThanOrEqualTo: return (target, value) => { return target <= value; };
                case ConditionOperator.EqualTo: return (target, value) => { return target == value; };
            }
            return null;
        }

        /// <summary>
        /// The returned condition reads the counter each time it is called rather than when it is
        /// built, so one delegate tracks the live value. With RoundCounter and
        /// GreaterThanOrEqualTo, input 3 is false in round 2 and true from round 3 onward. Targets
        /// not listed here return null.
        /// </summary>
        public static Condition GetCondition(ConditionTarget target, ConditionOperator op)
        {
            Operator func = GetOperator(op);
            switch (target)
            {
                case ConditionTarget.RoundCounter: return (input) => { return func(GameData.Round, input); };
                case ConditionTarget.PlayerCount: return (input) => { return func(GameData.PlayerCount, input); };
                case ConditionTarget.MonsterCount: return (input) => { return func(Manager<MoM_NodeMonster>.Count, input); };
                case ConditionTarget.TotalThreat: return (input) => { return func(GameData.TotalThreat, input); };
                case ConditionTarget.UnspentThreat: return (input) => { return func(GameData.UnspentThreat, input); };
                case ConditionTarget.ActivatingMonsterCount: return (input) => { return func(MoM_MonsterManager.GetCountThatWillActivate(), input); };
            }
            return null;
        }
    }

    [ActionCategory("Obsolete"), Tooltip("Wait for the selected variable (# of Rounds, Player Count, Monster Count, Total Threat, Unspent Threat) to validate a condition and fires the specify event.")]
    public class WaitFor : FsmStateAction
    {

        [RequiredField, Tooltip("Target variable to wait for")]
        public ConditionTarget target;
        [RequiredField, Tooltip("Target variable to wait for")]
        public ConditionOperator conditionOperator;
        public FsmInt value;
        [RequiredField, Tooltip("Event fired when the condition is verfied.")]
        public FsmEvent continueEvent;

        /// <summary>
        /// Rebuilt on every entry, so changes to target or conditionOperator take effect the next
        /// time the state is entered.
        /// </summary>
        private Condition _condition;

        public override void OnEnter()
        {
            // Unregistering first keeps a re-entered state from subscribing the handler twice.
            UnregisterHandler();
            RegisterHandler();
            _condition = ConditionFactory.GetCondition(target, conditionOperator);
            if (value != null && _condition(value.Value))
            {
                FinishAction();
                return;
            }
            
        }

        /// <summary>
        /// The changed argument is ignored. The condition re-reads the counter itself and compares
        /// it with value.
        /// </summary>
        public void OnIntVarChanged(int changed)
        {
            if (_condition(value.Value))
            {
                FinishAction();
            }
        }

        /// <summary>
        /// Only four targets have change notifications, so PlayerCount and ActivatingMonsterCount
        /// are checked only on entry.
        /// </summary>
        void RegisterHandler()
        {
            if (target == ConditionTarget.RoundCounter)
                GameData.RegisterRoundChanged(OnIntVarChanged);
            if (target == ConditionTarget.MonsterCount)
                GameData.RegisterMonsterCountChanged(OnIntVarChanged);            
            if (target == ConditionTarget.TotalThreat)
                GameData.RegisterTotalThreatChanged(OnIntVarChanged);
            if (target == ConditionTarget.UnspentThreat)
                GameData.RegisterUnspentThreatChanged(OnIntVarChanged);
        }

        void UnregisterHandler()
        {
            if (target == ConditionTarget.RoundCounter)
                GameData.UnregisterRoundChanged(OnIntVarChanged);
            if (target == ConditionTarget.MonsterCount)
                GameData.UnregisterMonsterCountChanged(OnIntVarChanged);
            if (target == ConditionTarget.TotalThreat)
                GameData.UnregisterTotalThreatChanged(OnIntVarChanged);
            if (target == ConditionTarget.UnspentThreat)
                GameData.UnregisterUnspentThreatChanged(OnIntVarChanged);
        }

        void FinishAction()
        {
            Fsm.ProcessEvent(continueEvent);
            UnregisterHandler();
            Finish();
        }

        public override void OnExit()
        {
            UnregisterHandler();
        }
    }
}
