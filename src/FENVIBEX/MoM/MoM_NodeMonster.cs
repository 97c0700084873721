/*
 * A monster on the map. It wraps a MonsterModel and tracks damage, copy ID, cooldown and death,
 * raising events when damage or copy ID change. Initialize takes the model and, during play, marks
 * it in use with the collection manager; Kill releases it. Kill then either starts the death FSM
 * event, only stops the movement and horror FSMs, or destroys a generated monster. Evade and
 * horror tests build PlayMaker FSMs from the model's templates on first use and fire a start event
 * after 0.1 s. Revealing registers the monster and makes it the most recent one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class MoM_NodeMonster : MoM_NodeFeature
    {
        /// <summary>
        /// GetSpriteForToken casts copy IDs to this enum by number, so 0 is None, 1 is Red, and so
        /// on up to 6 for Yellow.
        /// </summary>
        public enum TokenType
        {
            None,
            Red,
            Green,
            Violet,
            White,
            Blue,
            Yellow
        }

        /// <summary>
        /// Starts at 5 and is replaced by the model's value in Initialize. Kill writes it straight
        /// into _damageCount, so DamageChanged is not raised on death.
        /// </summary>
        public int Toughness = 5;

        public delegate void CopyIDChangedDelegate(int newId);
        public event CopyIDChangedDelegate CopyIDChanged;

        public delegate void DamageChangedDelegate(int newDamCount);
        public event DamageChangedDelegate DamageChanged;

        [SerializeField] private int _copyId;
        [SerializeField] private MonsterModel _model;

        private PlayMakerFSM _movementFsm;
        private PlayMakerFSM _horrorFSM;

        private LocalizationPacket _name;
        private int _damageCount;
        [SerializeField] private int _cooldown;
        private bool _wasGenerated;
        private bool _isDead;
        

        public MonsterModel Model
        {
            get { return _model; }
        }

        /// <summary>
        /// Stores the model even when it is null. Image and Toughness are taken only from a
        /// non-null model. In play mode the model is passed to CollectionManager.Use, and Kill
        /// later calls Release for the same model.
        /// </summary>
        public void Initialize(MonsterModel model, bool wasGenerated)
        {
            _model  = model;

            if (_model != null)
            {
                InitializeImage(_model.Image);
                Toughness = _model.Toughness;
            }

            _wasGenerated = wasGenerated;
            _isVisible = _wasGenerated;

            if (Application.isPlaying)
            {
                MoMDBManager.CollectionManager.Use(_model);
            }
        }

        public int Cooldown
        {
            get { return _cooldown; }
            // Negative values are stored as 0, so setting -2 gives 0.
            set { _cooldown = Mathf.Max(value, 0); }
        }

        public bool IgnoreNormalActivation
        {
            get { return _model != null && _model.IgnoreNormalActivation; }
        }

        public bool WasGenerated
        {
            get { return _wasGenerated; }
        }

        public bool IsDead
        {
            get { return _isDead; }
            set { _isDead = value; }
        }

        /// <summary>
        /// True from death until the main FSM reports Finished. A monster with no FSM is never in
        /// the middle of a death sequence.
        /// </summary>
        public bool IsExecutingDeathSequence
        {
            get
            {
                return _isDead
                    && _fsm != null
                    && _fsm.Fsm != null
                    && !_fsm.Fsm.Finished;
            }
        }

        /// <summary>
        /// A name set explicitly overrides the model's name. Setting null falls back to the model's
        /// name.
        /// </summary>
        public LocalizationPacket MonsterName
        {
            get
            {
                return (_name == null) ?
                    ((_model != null) ? _model.Name : null) :
                    (_name);
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                }
            }
        }

        public Sprite Image
        {
            get
            {
                return (_model != null && _model.Image != null && _model.Image.HasPath) ? _model.Image.Asset : null;
            }
        }

        /// <summary>
        /// The change check runs before the clamp. With a count of 0, setting -3 still stores -3,
        /// clamps it to 0 and raises DamageChanged with 0. With a count of 2, setting -3 raises it
        /// with 0.
        /// </summary>
        public int DamageCount
        {
            get { return _damageCount; }
            set 
            {
                if (_damageCount != value)
                {
                    _damageCount = value;

                    if (_damageCount < 0) _damageCount = 0;

                    if (DamageChanged != null)
                    {
                        DamageChanged(_damageCount);
                    }    
                }
            }
        }

        /// <summary>
        /// CopyIDChanged fires only when the value actually differs.
        /// </summary>
        public int CopyID
        {
            get { return _copyId; }
            set
            {
                if (_copyId != value)
                {
                    _copyId = value;

                    if (CopyIDChanged != null)
                    {
                        CopyIDChanged(_copyId);
                    }
                }
            }
        }

        protected override bool IsFsmSerialized
        {
            get { return !_wasGenerated; }
        }

        /// <summary>
        /// Repeated calls do nothing once _isDead is set. A placed monster killed without
        /// destruction starts the MONSTER/DEATH/START event and stops the movement and horror FSMs.
        /// A generated monster is destroyed whatever the flag says. A placed monster with
        /// destroyGameObject true only has those two FSMs stopped.
        /// </summary>
        public void Kill(bool destroyGameObject)
        {
            if (_isDead)
            {
                return;
            }

            _isDead = true;
            _damageCount = Toughness;

            MoMDBManager.CollectionManager.Release(_model);

            if (destroyGameObject == false && _wasGenerated == false)
            {
                if (_fsm != null)
                {
                    _fsm.Fsm.Event("MONSTER/DEATH/START");
                }

                if (_movementFsm != null &&
                    _movementFsm.Fsm != null)
                {
                    _movementFsm.Fsm.Stop();
                }

                if (_horrorFSM != null &&
                    _horrorFSM.Fsm != null)
                {
                    _horrorFSM.Fsm.Stop();
                }
            }
            else
            {
                if (_wasGenerated)
                {
                    Destroy(gameObject);
                }
                else
                {
                    if (_movementFsm != null &&
                        _movementFsm.Fsm != null)
                    {
                        _movementFsm.Fsm.Stop();
                    }

                    if (_horrorFSM != null &&
                        _horrorFSM.Fsm != null)
                    {
                        _horrorFSM.Fsm.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the monster menu is visible; otherwise passes the model's type to
        /// MoM_MonsterManager.
        /// </summary>
        public void AttackTest()
        {
            if (!MenuViewManager<MoM_NodeMonster>.IsVisible)
            {
                return;
            }

            MoM_MonsterManager.InvestigatorAttackTest(_model.Type);
        }
        

        /// <summary>
        /// The movement FSM is created from the Evade template on the first call and reused
        /// afterwards. If no template exists it stays null, nothing is sent, and the next call
        /// tries again.
        /// </summary>
        public void EvadeTest()
        {
            if (!MenuViewManager<MoM_NodeMonster>.IsVisible)
            {
                return;
            }

            if (_movementFsm == null)
            {
                using (_model.Evade)
                {
                    _movementFsm = CreateFSMFromTemplate("FSM: Movement", _model.Evade.Asset);
                }
            }

            if (_movementFsm != null)
            {   
                StartCoroutine(CoroutineRunTest(_movementFsm, "MONSTER/EVADE/START", 0.1f));
            }
        }

        /// <summary>
        /// Uses the same lazy pattern as EvadeTest, with the Horror template and the horror start
        /// event.
        /// </summary>
        public void HorrorTest()
        {
            if (!MenuViewManager<MoM_NodeMonster>.IsVisible)
            {
                return;
            }

            if (_horrorFSM == null)
            {
                using (_model.Horror)
                {
                    _horrorFSM = CreateFSMFromTemplate("FSM: Horror", _model.Horror.Asset);
                }
            }

            if (_horrorFSM != null)
            {
                StartCoroutine(CoroutineRunTest(_horrorFSM, "MONSTER/HORROR/START", 0.1f));
            }
        }

        /// <summary>
        /// After the base reveal, the monster is registered and recorded as
        /// MoM_MonsterManager.MostRecentMonster.
        /// </summary>
        protected override void OnReveal()
        {
            base.OnReveal();

            Manager<MoM_NodeMonster>.AddItem(this);
            MoM_MonsterManager.MostRecentMonster = this;
        }

        /// <summary>
        /// Waits only when the delay is positive, then sends the event. A null FSM ends the
        /// coroutine without waiting.
        /// </summary>
        private IEnumerator CoroutineRunTest(PlayMakerFSM fsmComp, string eventName, float delay)
        {
            if (fsmComp != null)
            {
                if (delay > 0)
                {
                    yield return new WaitForSeconds(delay);
                }

                fsmComp.SendEvent(eventName);
            }
        }

        /// <summary>
        /// Each call adds another PlayMakerFSM component to this GameObject. The callers cache the
        /// result to avoid adding duplicates.
        /// </summary>
        private PlayMakerFSM CreateFSMFromTemplate(string fsmName, FsmTemplate template)
        {
            if (template == null)
            {
                return null;
            }

            PlayMakerFSM comp = gameObject.AddComponent<PlayMakerFSM>();
            comp.SetFsmTemplate(template);
            comp.FsmName = fsmName;
            return comp;
        }

        /// <summary>
        /// Always returns a new packet whose key is UI_NEXT.
        /// </summary>
        public LocalizationPacket GetMovementLocalization()
        {
            LocalizationPacket pk = new LocalizationPacket();

            pk.Key = "UI_NEXT";
            
            return pk;
        }

        /// <summary>
        /// A copy ID of 3 gives "monsterIDViolet" and 0 gives null. A value with no named member,
        /// such as 9, prints as its number and gives "monsterID9".
        /// </summary>
        public static string GetSpriteForToken(int copyId)
        {
            TokenType tt = (TokenType)copyId;

            if (tt == TokenType.None) return null;

            return ("monsterID" + tt.ToString());
        }
    }

}
