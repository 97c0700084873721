/*
 * Serializable save records for the mythos manager: queued event object paths plus a deck of draw
 * and discard card ids. The constructors create empty lists, so a fresh record has no null lists;
 * the name lists stay null unless set from saved data.
 */
using System;
using System.Collections.Generic;

namespace FENVIBEX.MoM
{
    [Serializable]
    public class SavedMythosManager
    {
        public SavedMythosDeck Deck;
        public List<string> QueuedMythosFullObjectNames;

        public SavedMythosManager()
        {
            Deck = new SavedMythosDeck();
            QueuedMythosFullObjectNames = new List<string>();
        }
    }

    [Serializable]
    public class SavedMythosDeck
    {
        public List<int> DrawIds;
        public List<int> DiscardIds;
        [Obsolete("Use DrawIds instead")]
        public List<string> DrawMythosNames;
        [Obsolete("Use DiscardIds instead")]
        public List<string> DiscardMythosNames;

        public SavedMythosDeck()
        {
            DrawIds = new List<int>();
            DiscardIds = new List<int>();
        }
    }
}
