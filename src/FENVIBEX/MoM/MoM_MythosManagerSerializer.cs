/*
 * Converts the mythos manager's deck and queued story events to and from a SavedMythosManager
 * record, keeping one record that every load and save refills. Start finds the manager on the same
 * object and registers with the game serializer. Load rebuilds the draw and discard id lists,
 * preferring the older name lists over ids, and hands them to the manager. It then finds each
 * queued event by its full object path and queues it again. Save copies card ids and story event
 * object paths back into the record and returns it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_MythosManagerSerializer : MonoBehaviour
    {
        private MoM_MythosManager _mythosManager;
        /// <summary>
        /// Kept between calls; Save returns this same object, so a later load or save changes what
        /// earlier callers received.
        /// </summary>
        private SavedMythosManager _serializedMythosManager;

        private void Start()
        {
            _mythosManager = GetComponent<MoM_MythosManager>();
            _serializedMythosManager = new SavedMythosManager();

            MoM_GameSerializer.RegisterMythosSerializer(this);
        }

        public void Load(SavedMythosManager serializedMythosManager)
        {
            if (serializedMythosManager == null)
            {
                PrintLoadError("Mythos save data is null");
                return;
            }

            if (serializedMythosManager.Deck == null)
            {
                PrintLoadError("Mythos Deck is null");
                return;
            }
            
            if (_serializedMythosManager == null)
            {
                _serializedMythosManager = new SavedMythosManager();
            }

            if (_serializedMythosManager.Deck == null)
            {
                _serializedMythosManager.Deck = new SavedMythosDeck();
            }

            // A section is rebuilt only when the save holds either form; if neither list is
            // present, ids left from a previous load remain and are passed on unchanged.
            if (serializedMythosManager.Deck.DrawIds != null || serializedMythosManager.Deck.DrawMythosNames != null)
            {
                if (_serializedMythosManager.Deck.DrawIds == null)
                {
                    _serializedMythosManager.Deck.DrawIds = new List<int>();
                }
                _serializedMythosManager.Deck.DrawIds.Clear();
                
                // Names take priority: when both names and ids are saved, each name is looked up
                // in the database and the saved ids are ignored. Unknown names are logged and
                // dropped, so three names with one unknown yield two ids.
                if (serializedMythosManager.Deck.DrawMythosNames != null)
                {
                    foreach (var mythosName in serializedMythosManager.Deck.DrawMythosNames)
                    {
                        var mythosEventModel = MoMDBManager.DB.MythosEvents.FirstOrDefault(mythosEvent => mythosEvent != null && mythosEvent.name == mythosName);
                        if (mythosEventModel != null)
                        {
                            _serializedMythosManager.Deck.DrawIds.Add(mythosEventModel.Id);
                        }
                        else
                        {
                            DebugBehaviour.LogError("Unable to find mythos event with name: " + mythosName);
                        }
                    }
                }
                else
                {
                    _serializedMythosManager.Deck.DrawIds.AddRange(serializedMythosManager.Deck.DrawIds);
                }
            }

            // Same rules as the draw section: names override ids, and unmatched names are skipped.
            if (serializedMythosManager.Deck.DiscardIds != null || serializedMythosManager.Deck.DiscardMythosNames != null)
            {
                if (_serializedMythosManager.Deck.DiscardIds == null)
                {
                    _serializedMythosManager.Deck.DiscardIds = new List<int>();
                }
                _serializedMythosManager.Deck.DiscardIds.Clear();
                
                if (serializedMythosManager.Deck.DiscardMythosNames != null)
                {
                    foreach (var mythosName in serializedMythosManager.Deck.DiscardMythosNames)
                    {
                        var mythosEventModel = MoMDBManager.DB.MythosEvents.FirstOrDefault(mythosEvent => mythosEvent != null && mythosEvent.name == mythosName);
                        if (mythosEventModel != null)
                        {
                            _serializedMythosManager.Deck.DiscardIds.Add(mythosEventModel.Id);
                        }
                        else
                        {
                            DebugBehaviour.LogError("Unable to find mythos event with name: " + mythosName);
                        }
                    }
                }
                else
                {
                    _serializedMythosManager.Deck.DiscardIds.AddRange(serializedMythosManager.Deck.DiscardIds);
                }
            }
            
            // The deck is loaded before the queued events, and it receives the lists from the kept
            // record, not from the argument.
            MoM_MythosManager.LoadMythosDeck(_serializedMythosManager.Deck.DrawIds, _serializedMythosManager.Deck.DiscardIds);
            
            if (serializedMythosManager.QueuedMythosFullObjectNames != null)
            {
                if (_serializedMythosManager.QueuedMythosFullObjectNames == null)
                {
                    _serializedMythosManager.QueuedMythosFullObjectNames = new List<string>();
                }
                _serializedMythosManager.QueuedMythosFullObjectNames.Clear();
                
                // Each entry is a full object path looked up in the loaded scene; empty entries,
                // missing objects and objects without the event component are skipped, and only
                // entries that were queued again are recorded.
                for (var i = 0; i < serializedMythosManager.QueuedMythosFullObjectNames.Count; ++i)
                {
                    if (string.IsNullOrEmpty(serializedMythosManager.QueuedMythosFullObjectNames[i])) continue;

                    var mythosEventGameObject = GameObject.Find(serializedMythosManager.QueuedMythosFullObjectNames[i]);
                    if (mythosEventGameObject == null)
                    {
                        PrintLoadError("Unable to find object: " + serializedMythosManager.QueuedMythosFullObjectNames[i]);
                        continue;
                    }

                    var mythosEvent = mythosEventGameObject.GetComponent<MoM_MythosEvent>();
                    if (mythosEvent == null)
                    {
                        PrintLoadError("Unable to find " + typeof(MoM_MythosEvent) + " component on object: " + serializedMythosManager.QueuedMythosFullObjectNames[i]);
                        continue;
                    }
                    
                    MoM_MythosManager.AddEvent(mythosEvent);
                    
                    _serializedMythosManager.QueuedMythosFullObjectNames.Add(serializedMythosManager.QueuedMythosFullObjectNames[i]);
                }
            }
        }

        /// <summary>
        /// Fills the kept record from the live manager and returns it; returns null when the
        /// manager reference is missing.
        /// </summary>
        public SavedMythosManager Save()
        {
            if (_serializedMythosManager == null)
            {
                _serializedMythosManager = new SavedMythosManager();
            }
            
            if (_mythosManager == null)
            {
                PrintSaveError("No Mythos Manager found");
                return null;
            }

            if (_serializedMythosManager.Deck == null)
            {
                _serializedMythosManager.Deck = new SavedMythosDeck();
            }

            // Without a deck the previous id lists stay as they were, so a save can carry ids from
            // the last load.
            if (_mythosManager.MythosDeck != null)
            {
                _serializedMythosManager.Deck.DrawIds.Clear();
                _serializedMythosManager.Deck.DrawIds.AddRange(_mythosManager.MythosDeck._mythosEventDeck.GetDrawCards().Select(model => model.Id));
                _serializedMythosManager.Deck.DiscardIds.Clear();
                _serializedMythosManager.Deck.DiscardIds.AddRange(_mythosManager.MythosDeck._mythosEventDeck.GetDiscardCards().Select(model => model.Id));
            }

            if (_mythosManager.StoryEventList != null)
            {
                _serializedMythosManager.QueuedMythosFullObjectNames.Clear();
                // Story events are stored by full hierarchy name, the form Load later passes to
                // GameObject.Find.
                _serializedMythosManager.QueuedMythosFullObjectNames.AddRange(_mythosManager.StoryEventList.Select(storyEvent => storyEvent.gameObject.GetFullName()));
            }
            
            return _serializedMythosManager;
        }

        /// <summary>
        /// The prefix tells load failures apart from save failures in the log.
        /// </summary>
        private static void PrintLoadError(string errorMessage)
        {
            DebugBehaviour.LogError("Load Error: " + errorMessage);
        }

        private static void PrintSaveError(string errorMessage)
        {
            DebugBehaviour.LogError("Save Error: " + errorMessage);
        }
    }
}
