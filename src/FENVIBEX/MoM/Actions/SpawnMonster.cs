/*
 * Spawns a monster, announces it with a popup, and sends NEXT when the popup is dismissed. The
 * monster is either the configured one or a random pick by trait masks. The spawn point is the
 * configured one, a random point on Tile, or a random point anywhere, and an invalid point is
 * swapped for a fallback. If no monster, tile point or fallback is found, OnEnter skips straight
 * to OnProgress without spawning. After spawning, it may override toughness, then resolves and
 * records the message and builds the popup style and placement from the spawned node.
 */
using FENVIBEX.Common;
using FENVIBEX.MoM;
using FENVIBEX.MoM.Actions;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class SpawnMonster : FsmStateAction
    {
        public MoM_LocalizationPacket Message = new MoM_LocalizationPacket("{-MONSTERSPAWN} {-MONSTERNAME}", LocalizationFilterType.MostRecentMonster);
        public LocalizationPacket MonsterName = new LocalizationPacket();
        public MonsterModel Monster;
        public MoM_MapTile Tile;
        public MoM_SpawnPoint SpawnPoint;
        public MonsterTraits RequiredTraits = 0;
        public MonsterTraits ExcludeTraits = 0;
        public FENVIBEX.Common.PopupPlacement.PopupCenterOn Pivot;
        public FsmInt Health;

        private MoM_NodeBase _nodeSource;

        public override void OnEnter()
        {
            MonsterModel m = Monster;
            if (m == null)
            {
                m = MoM_MonsterManager.GetRandomMonster(RequiredTraits, ExcludeTraits);
                if(m == null)
                {
                    OnProgress();
                    return;
                }
            }
            // SpawnPoint takes priority over Tile. Only an empty tile lookup aborts here; a
            // globally random point goes on to the validity check below.
            MoM_SpawnPoint spawn = SpawnPoint;
            if(spawn == null)
            {
                if (Tile == null)
                {
                    spawn = MoM_SpawnPointManager.GetRandomSpawnPoint();
                }
                else
                {
                    spawn = MoM_SpawnPointManager.GetRandomSpawnPointOnTile(Tile);
                    if(spawn == null)
                    {
                        OnProgress();
                        return;
                    }
                }
            }

            if (!MoM_SpawnPointManager.IsSpawnPointValid(spawn))
            {
                spawn = MoM_SpawnPointManager.FindFallback(spawn);
                if(spawn == null)
                {
                    OnProgress();
                    return;
                }
            }

            // A non-empty MonsterName key is passed to the spawn call; otherwise null is passed.
            string key = null;
            if (MonsterName != null && !string.IsNullOrEmpty(MonsterName.Key))
                key = MonsterName.Key;

            _nodeSource = MoM_MonsterManager.SpawnMonsterOnSpawnPoint(spawn, m, key);
            var nm = _nodeSource as MoM_NodeMonster;
            // Health overrides toughness only when it is above zero. A Health of 3 sets Toughness
            // to 3, while 0 or an unset variable leaves whatever toughness the spawn produced.
            if(nm != null && Health != null && Health.Value > 0)
            {
                nm.Toughness = Health != null ? Health.Value : 0;
            }
            GameObject go;
            Message.LocalizedValue = Message.ResolveLocalization(out go);
            var place = GetPlacement();
            // Unlike SpawnItem, the message is recorded before the popup is shown, so it is
            // already in the cache while the popup is open.
            MoM_MasterMessageCache.AddMessage(GameData.Round, Message);
            MessageViewManager.ShowNormal(Message, GetStyle(), place, OnProgress);
        }

        public override string ErrorCheck()
        {
            string error = null;
            if (!Message.IsValid(out error))
                return error;

            for (int i = 0; i < Message.Inserts.Length; ++i)
            {
                if (Message.Inserts[i] != null)
                {
                    // This is the same rule as in SpawnItem: inserts may not use the RandomMonster
                    // or RandomItem filters.
                    if (Message.Inserts[i].Filter == LocalizationFilterType.RandomMonster)
                        return "Cannot spawn additional monsters in SpawnMonster action";
                    if (Message.Inserts[i].Filter == LocalizationFilterType.RandomItem)
                        return "Cannot spawn new items in SpawnMonster action";
                }
            }
            return base.ErrorCheck();
        }

        public override void Reset()
        {
            Monster = null;
            RequiredTraits = 0;
            ExcludeTraits = 0;
            Tile = null;
            SpawnPoint = null;
            Pivot = FENVIBEX.Common.PopupPlacement.PopupCenterOn.Porthole;
            Message = new MoM_LocalizationPacket("{-MONSTERSPAWN} {-MONSTERNAME}", LocalizationFilterType.MostRecentMonster);
            base.Reset();
        }

        void OnProgress()
        {
            MessageViewManager.Hide();
            Finish();
            if (Fsm != null)
                Fsm.Event("NEXT");
        }

        private FENVIBEX.Common.PopupStyle GetStyle()
        {
            FENVIBEX.Common.PopupStyle style; 
            Sprite item = _nodeSource != null ? _nodeSource.NodeSprite : null;
            var monster = _nodeSource as MoM_NodeMonster;
            if (monster != null)
            {
                // Monsters get a second sprite, looked up by the monster's CopyID, alongside the
                // node sprite.
                style = new FENVIBEX.Common.PopupStyle(item, MoM_NodeMonster.GetSpriteForToken(monster.CopyID));
            }
            else
            {
                style = new FENVIBEX.Common.PopupStyle(item);
            }
            return style;
        }

        private PopupPlacement GetPlacement()
        {
            // The popup is anchored to the monster only when SpawnPoint was set on the action.
            // Tile and random spawns use an unanchored popup at Pivot.
            if (SpawnPoint == null)
                return new PopupPlacement(false, Pivot, Vector3.zero);
            if (_nodeSource != null && _nodeSource.gameObject != null)
            {
                return new PopupPlacement(true, Pivot, _nodeSource.gameObject.transform.position);
            }
            else
            {
                return new PopupPlacement(false, Pivot, Vector3.zero);
            }
        }
    }

}
