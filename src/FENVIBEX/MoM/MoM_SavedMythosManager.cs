/*
 * Serializable save records for mythos state. The manager record holds a deck and a list of queued
 * full object names, and the deck holds draw and discard id lists. Both constructors create these
 * empty, and the obsolete name lists stay null.
 */
using System.Collections.Generic;

namespace FENVIBEX.MoM
{
    [System.Serializable]
    public class SavedMythosManager
    {
        public SavedMythosManager()
        {
            Deck = new SavedMythosDeck();
            QueuedMythosFullObjectNames = new List<string>();
        }

        public SavedMythosDeck Deck;
        public List<string> QueuedMythosFullObjectNames;
    }

    [System.Serializable]
    public class SavedMythosDeck
    {
        public SavedMythosDeck()
        {
            DrawIds = new List<int>();
            DiscardIds = new List<int>();
        }

        public List<int> DrawIds;
        public List<int> DiscardIds;

        [System.Obsolete("Use DrawIds instead")]
        public List<string> DrawMythosNames;

        [System.Obsolete("Use DiscardIds instead")]
        public List<string> DiscardMythosNames;
    }
}
