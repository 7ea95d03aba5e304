/*
 * Converts the mythos manager's deck and queued story events to and from a SavedMythosManager. In
 * Start it takes the sibling MoM_MythosManager, creates its cached save object and registers
 * itself with MoM_GameSerializer, which calls Save and Load. Save writes the draw and discard card
 * ids, plus the full object names of queued story events, into the cached object and returns that
 * same instance. Load rebuilds the draw and discard id lists, preferring mythos names over ids,
 * and passes them to MoM_MythosManager.LoadMythosDeck. It then finds each queued event object by
 * name, re-adds it to the queue, and records the names it could resolve.
 */
using FENVIBEX.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// Class that serializes mythos data. Attached to MythosManager prefab
    /// </summary>
    public class MoM_MythosManagerSerializer : MonoBehaviour
    {
        /// <summary>
        /// Read by Save; stays null until Start runs, and Save logs an error and returns null while
        /// it is null.
        /// </summary>
        private MoM_MythosManager _mythosManager = null;
        /// <summary>
        /// Reused across every Save and Load. A Save made when no deck or story list exists returns
        /// whatever Load or the previous Save left here.
        /// </summary>
        private SavedMythosManager _serializedMythosManager = null;

        private void Start()
        {
            _mythosManager = GetComponent<MoM_MythosManager>();
            _serializedMythosManager = new SavedMythosManager();
            // Registration happens in Start, so a save or load before this component's Start finds
            // no serializer.
            MoM_GameSerializer.RegisterMythosSerializer(this);
        }

        public void Load(SavedMythosManager serializedMythosManager)
        {
            // A null save or a null deck aborts the whole load, so the queued events are not
            // restored either.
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
                _serializedMythosManager = new SavedMythosManager();

            if (_serializedMythosManager.Deck == null)
                _serializedMythosManager.Deck = new SavedMythosDeck();

            // Load the mythos deck
            if (serializedMythosManager.Deck.DrawIds != null || serializedMythosManager.Deck.DrawMythosNames != null)
            {
                if (_serializedMythosManager.Deck.DrawIds == null)
                    _serializedMythosManager.Deck.DrawIds = new List<int>();
                // Cleared before refilling, so ids from an earlier load do not remain.
                _serializedMythosManager.Deck.DrawIds.Clear();

                if (serializedMythosManager.Deck.DrawMythosNames != null)
                {
                    foreach (var mythosName in serializedMythosManager.Deck.DrawMythosNames)
                    {
                        // Matches on the model's name field and takes the first match in database
                        // order.
                        MythosEventModel mythosEvent = MoMDBManager.DB.MythosEvents.FirstOrDefault(candidate => candidate != null && candidate.name == mythosName);
                        if (mythosEvent != null)
                            _serializedMythosManager.Deck.DrawIds.Add(mythosEvent.Id);
                        else
                            DebugBehaviour.LogError("Unable to find mythos event with name: " + mythosName);
                    }
                }
                else
                {
                    _serializedMythosManager.Deck.DrawIds.AddRange(serializedMythosManager.Deck.DrawIds);
                }
            }
            // The discard pile follows the same rules as the draw pile: names win over ids, and
            // unmatched names are dropped.
            if (serializedMythosManager.Deck.DiscardIds != null || serializedMythosManager.Deck.DiscardMythosNames != null)
            {
                if (_serializedMythosManager.Deck.DiscardIds == null)
                    _serializedMythosManager.Deck.DiscardIds = new List<int>();
                _serializedMythosManager.Deck.DiscardIds.Clear();

                if (serializedMythosManager.Deck.DiscardMythosNames != null)
                {
                    foreach (var mythosName in serializedMythosManager.Deck.DiscardMythosNames)
                    {
                        MythosEventModel mythosEvent = MoMDBManager.DB.MythosEvents.FirstOrDefault(candidate => candidate != null && candidate.name == mythosName);
                        if (mythosEvent != null)
                            _serializedMythosManager.Deck.DiscardIds.Add(mythosEvent.Id);
                        else
                            DebugBehaviour.LogError("Unable to find mythos event with name: " + mythosName);
                    }
                }
                else
                {
                    _serializedMythosManager.Deck.DiscardIds.AddRange(serializedMythosManager.Deck.DiscardIds);
                }
            }
            // Called even when neither list was saved; the cached lists then keep whatever they
            // held before.
            MoM_MythosManager.LoadMythosDeck(_serializedMythosManager.Deck.DrawIds, _serializedMythosManager.Deck.DiscardIds);

            // Load the queued mythos objects
            if (serializedMythosManager.QueuedMythosFullObjectNames != null)
            {
                if (_serializedMythosManager.QueuedMythosFullObjectNames == null)
                    _serializedMythosManager.QueuedMythosFullObjectNames = new List<string>();
                // Only names that resolve below are stored again, so a later Save drops names that
                // failed to load.
                _serializedMythosManager.QueuedMythosFullObjectNames.Clear();

                GameObject eventObj;
                for (int i = 0; i < serializedMythosManager.QueuedMythosFullObjectNames.Count; ++i)
                {
                    // Null or empty entries are skipped without any error message.
                    if (!String.IsNullOrEmpty(serializedMythosManager.QueuedMythosFullObjectNames[i]))
                    {
                        // Find the object specified
                        eventObj = GameObject.Find(serializedMythosManager.QueuedMythosFullObjectNames[i]);
                        if (eventObj == null)
                        {
                            PrintLoadError("Unable to find object: " + serializedMythosManager.QueuedMythosFullObjectNames[i]);
                            continue;
                        }

                        MoM_MythosEvent mythosObject = eventObj.GetComponent<MoM_MythosEvent>();
                        if (mythosObject == null)
                        {
                            PrintLoadError("Unable to find " + typeof (MoM_MythosEvent) + " component on object: " + serializedMythosManager.QueuedMythosFullObjectNames[i]);
                            continue;
                        }

                        // Add the mythos event object to the queue
                        MoM_MythosManager.AddEvent(mythosObject);

                        // Store off the object so that next time it save it is it again
                        _serializedMythosManager.QueuedMythosFullObjectNames.Add(serializedMythosManager.QueuedMythosFullObjectNames[i]);
                    }
                }
            }
        }

        public SavedMythosManager Save()
        {
            if (_serializedMythosManager == null)
                _serializedMythosManager = new SavedMythosManager();

            // The cached save object is created before this check, so a failed save still leaves
            // one in place.
            if (_mythosManager == null)
            {
                PrintSaveError("No Mythos Manager found");
                return null;
            }

            if (_serializedMythosManager.Deck == null)
                _serializedMythosManager.Deck = new SavedMythosDeck();

            // Serialize the mythos deck
            if (_mythosManager.MythosDeck != null)
            {
                _serializedMythosManager.Deck.DrawIds.Clear();
                _serializedMythosManager.Deck.DrawIds.AddRange(_mythosManager.MythosDeck._mythosEventDeck.GetDrawCards().Select(model => model.Id));

                _serializedMythosManager.Deck.DiscardIds.Clear();
                _serializedMythosManager.Deck.DiscardIds.AddRange(_mythosManager.MythosDeck._mythosEventDeck.GetDiscardCards().Select(model => model.Id));
            }

            // Serialize the mythos object queue
            if (_mythosManager.StoryEventList != null)
            {
                _serializedMythosManager.QueuedMythosFullObjectNames.Clear();
                // Full object names are stored so that Load can find the same objects again with
                // GameObject.Find.
                _serializedMythosManager.QueuedMythosFullObjectNames.AddRange(_mythosManager.StoryEventList.Select(storyEvent => FENVIBEXTools.GetFullName(storyEvent.gameObject)));
            }

            // Returns the cached instance itself, which the game serializer stores in its payload.
            return _serializedMythosManager;
        }

        /// <summary>
        /// Prefixes the message so that load failures can be told apart from save failures in the
        /// log.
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
