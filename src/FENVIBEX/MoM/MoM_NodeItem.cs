/*
 * A map node for an item. It wraps an ItemModel, shows the model's image, and keeps four
 * interaction slots, each holding a localized label and an FSM event name. SetInteractionOption
 * fills a slot, and Interact(index) fires that slot's event while the item menu is visible.
 * Interact() instead sends a fixed activation event. Assigning a model resets the slots to four
 * empty ones, so options must be set after the model. Revealing the node registers it with the
 * item manager.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class MoM_NodeItem : MoM_NodeFeature
    {
        [SerializeField] private ItemModel _model;
        [SerializeField] private InteractionOption[] _interactions;
        private bool _wasGenerated;

        [System.Serializable]
        public class InteractionOption
        {
            public LocalizationPacket Localization;
            public string EventName;
        }

        /// <summary>
        /// When a model is already assigned, this replaces any serialized interaction slots with
        /// four empty ones and applies the model image before base initialization runs.
        /// </summary>
        protected override void Initialize()
        {
            if (_model != null)
            {
                _interactions = new InteractionOption[] { 
                    new InteractionOption(), 
                    new InteractionOption(), 
                    new InteractionOption(), 
                    new InteractionOption() 
                };

                if (_model != null)
                {
                    InitializeImage(_model.Image);
                }
            }

            base.Initialize();
        }

        /// <summary>
        /// A null model is ignored. A different model resets the four slots, while the same model
        /// keeps the options already set. Both the generated and visible flags take wasGenerated.
        /// </summary>
        public void Initialize(ItemModel model, bool wasGenerated)
        {
            if (model == null)
            {
                return;
            }

            if (_model != model)
            {
                _model = model;

                _interactions = new InteractionOption[] { 
                    new InteractionOption(), 
                    new InteractionOption(), 
                    new InteractionOption(), 
                    new InteractionOption() 
                };
            }

            _wasGenerated = wasGenerated;
            _isVisible = wasGenerated;

            if (_model != null)
            {
                InitializeImage(_model.Image);
            }
        }

        public ItemModel Model
        {
            get { return _model; }
        }

        public LocalizationPacket ItemName
        {
            get { return _model == null ? null : _model.Name; }
        }

        public Sprite ItemImage
        {
             get
             {
                if (_model != null && _model.Image != null && _model.Image.HasPath)
                {
                    return _model.Image.Asset;
                }

                return null;
             }
        }

        public InteractionOption[] Interactions
        {
            get { return _interactions; }
        }

        public bool WasGenerated
        {
            get { return _wasGenerated; }
        }

        /// <summary>
        /// Sends ACTIVATE_ITEM regardless of what the interaction slots hold.
        /// </summary>
        public void Interact()
        {
            if (_fsm != null)
            {
                _fsm.SendEvent("ACTIVATE_ITEM");
            }
        }

        /// <summary>
        /// Only items that were not generated at runtime report their FSM as serialized.
        /// </summary>
        protected override bool IsFsmSerialized
        {
            get { return !_wasGenerated; }
        }

        /// <summary>
        /// Works only while the item menu is visible. The index is clamped to 0..3, so 7 acts as
        /// slot 3 and -1 as slot 0. A slot with no event name logs a warning instead of firing.
        /// </summary>
        public void Interact(int index)
        {
            if (_interactions == null ||
                !MenuViewManager<MoM_NodeItem>.IsVisible)
            {
                return;
            }
            
            index = Mathf.Clamp(index, 0, 3);
            
            if (string.IsNullOrEmpty(_interactions[index].EventName))
            {
                Debug.LogWarning("No event associated with index: " + index.ToString());
                return;
            }
            
            if (_fsm != null)
            {
                _fsm.Fsm.Event(_interactions[index].EventName);
            }
        }

        /// <summary>
        /// Uses the same clamp as Interact, so index 5 overwrites slot 3. Does nothing when no slot
        /// array exists.
        /// </summary>
        public void SetInteractionOption(int index, LocalizationPacket localization, string eventName)
        {
            if (_interactions == null)
            {
                return;
            }

            index = Mathf.Clamp(index, 0, 3);

            _interactions[index].Localization = localization;
            _interactions[index].EventName = eventName;
        }

        /// <summary>
        /// After the base reveal, the item is added to Manager&lt;MoM_NodeItem&gt;.
        /// </summary>
        protected override void OnReveal()
        {
            base.OnReveal();

            Manager<MoM_NodeItem>.AddItem(this);
        }
    }

}
