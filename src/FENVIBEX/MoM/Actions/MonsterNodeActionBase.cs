/*
 * Runs a monster-targeted action on entry. It resolves a MoM_NodeMonster once, then calls the
 * subclass's PerformAction only if a monster was found, and it always finishes in the same frame.
 * Subclasses supply PerformAction and read the resolved monster from _monster.
 */
using FENVIBEX.Common;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    public abstract class MonsterNodeActionBase : FsmStateAction
    {
        /// <summary>
        /// Cached after the first successful lookup. OnEnter only searches while this is null, so
        /// later entries reuse it even if the most recent monster has changed.
        /// </summary>
        protected MoM_NodeMonster _monster;
        public bool UseMostRecent = true;

        [CheckForComponent(typeof(MoM_NodeMonster))]
        public FsmGameObject MonsterNode;

        protected abstract void PerformAction();

        public override void OnEnter()
        {
            if (_monster == null)
            {
                if (UseMostRecent)
                {
                    _monster = MoM_MonsterManager.MostRecentMonster;
                }
                else
                {
                    if (MonsterNode != null && MonsterNode.Value != null)
                        _monster = MonsterNode.GetComponent<MoM_NodeMonster>();

                    if (_monster == null)
                        _monster = MoM_MonsterManager.MostRecentMonster;
                }
            }

            if (_monster != null)
                PerformAction();
            
            Finish();
        }

        public override string ErrorCheck()
        {
            if (!UseMostRecent)
            {
                if (MonsterNode == null || MonsterNode.Value == null)
                    return "Specified MonsterNode is required";
                else
                    return base.ErrorCheck();
            }
            else
            {
                return base.ErrorCheck();
            }
        }


    }
}
