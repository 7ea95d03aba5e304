/*
 * Keeps the Mythos event deck for a game and picks the event that happens next.
 * Initialize(Scenario) builds the deck from the scenario's event types and moves blacklisted
 * events to the discard pile; Initialize with id lists then rebuilds the deck from saved ids.
 * PickEvent filters the draw pile through the validity checks below, which read GameData, room,
 * monster, item, flag and collection state, and then moves the chosen card to discard.
 * AddMythosEventType can add a new type's events during play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MythosEventDeckManager : MonoBehaviour
    {
        /// <summary>
        /// Types whose events are already in the deck; AddMythosEventType checks this list so no
        /// type is added twice.
        /// </summary>
        public List<MythosEventTypeModel> _mythosEventTypes = new List<MythosEventTypeModel>();

        public DiscardDeckGeneric<MythosEventModel> _mythosEventDeck;

        /// <summary>
        /// A null scenario or a null type array still creates an empty deck, so later calls on
        /// _mythosEventDeck have an object to work on.
        /// </summary>
        public void Initialize(Scenario scenario)
        {
            if (scenario != null && scenario.MythosEventTypes != null)
            {
                MythosEventTypeModel[] mythosEventTypes = scenario.MythosEventTypes;
                _mythosEventTypes.AddRange(mythosEventTypes);
                _mythosEventDeck = new DiscardDeckGeneric<MythosEventModel>(MoMDBManager.DB.GetMythosEventsForTypes(mythosEventTypes));
                if (scenario.BlacklistedMythosEvents != null)
                {
                    // Blacklisted events go to discard because PickEvent only looks at draw cards.
                    // Blacklisted entries that are not in the draw pile are skipped.
                    List<MythosEventModel> drawCards = _mythosEventDeck.GetDrawCards();
                    for (int k = 0; k < scenario.BlacklistedMythosEvents.Length; k++)
                    {
                        if (drawCards.Contains(scenario.BlacklistedMythosEvents[k]))
                        {
                            _mythosEventDeck.MoveCardFromDrawToDiscard(scenario.BlacklistedMythosEvents[k], 0);
                            Debug.Log("Removing blacklisted Mythos Event: " + scenario.BlacklistedMythosEvents[k].Name);
                        }
                    }
                }
            }
            else
            {
                _mythosEventDeck = new DiscardDeckGeneric<MythosEventModel>(null);
                Debug.LogWarning("Mythos Event deck expects the scenario to be set.");
            }
        }

        /// <summary>
        /// Restores a saved deck by clearing it and refilling both piles from event ids. It calls
        /// ClearDeck on _mythosEventDeck, which this class assigns only in Initialize(Scenario), so
        /// that overload must run first. Ids with no matching event in the database are dropped
        /// without notice.
        /// </summary>
        public void Initialize(List<int> drawMythosIds, List<int> discardedMythosIds)
        {
            _mythosEventDeck.ClearDeck();
            MythosEventModel mythosEventModel = null;
            if (drawMythosIds != null)
            {
                List<MythosEventModel> drawEvents = new List<MythosEventModel>();
                for (int i = 0; i < drawMythosIds.Count; i++)
                {
                    mythosEventModel = MoMDBManager.DB.MythosEvents.FirstOrDefault((MythosEventModel mythosEvent) => { return mythosEvent.Id == drawMythosIds[i]; });
                    if (mythosEventModel != null)
                    {
                        drawEvents.Add(mythosEventModel);
                    }
                }
                _mythosEventDeck.AddDrawCards(drawEvents);
            }
            if (discardedMythosIds != null)
            {
                List<MythosEventModel> discardEvents = new List<MythosEventModel>();
                for (int i = 0; i < discardedMythosIds.Count; i++)
                {
                    mythosEventModel = MoMDBManager.DB.MythosEvents.FirstOrDefault((MythosEventModel mythosEvent) => { return mythosEvent.Id == discardedMythosIds[i]; });
                    if (mythosEventModel != null)
                    {
                        discardEvents.Add(mythosEventModel);
                    }
                    i++;
                }
                _mythosEventDeck.AddDiscardCards(discardEvents);
            }
        }

        /// <summary>
        /// Events that cost 2 threat or less count as passive, and the rest count as threat events.
        /// A random valid threat event is preferred. If there is none, a random valid passive event
        /// is picked, and failing that, a random invalid passive event. Threat events that fail
        /// validation are never chosen. Example: a draw pile with a valid cost-4 event and a valid
        /// cost-1 event always yields the cost-4 event.
        /// </summary>
        public MythosEventModel PickEvent()
        {
            MythosEventModel mythosEventModel = null;
            IEnumerable<MythosEventModel> drawCards = _mythosEventDeck.GetDrawCards();
            if (drawCards == null)
            {
                return null;
            }
            List<MythosEventModel> invalidPassiveEvents = new List<MythosEventModel>();
            List<MythosEventModel> validPassiveEvents = new List<MythosEventModel>();
            List<MythosEventModel> validThreatEvents = new List<MythosEventModel>();
            foreach (MythosEventModel current in drawCards)
            {
                if (current.ThreatCost <= 2)
                {
                    if (IsPassiveMythosEventValid(current))
                    {
                        validPassiveEvents.Add(current);
                    }
                    else
                    {
                        invalidPassiveEvents.Add(current);
                    }
                }
                else
                {
                    if (IsMythosEventModelValid(current))
                    {
                        validThreatEvents.Add(current);
                    }
                }
            }
            if (validThreatEvents.Count == 0)
            {
                if (validPassiveEvents.Count > 0)
                {
                    mythosEventModel = FENVIBEXTools.GetRandomElement<MythosEventModel>(validPassiveEvents);
                }
                else
                {
                    mythosEventModel = FENVIBEXTools.GetRandomElement<MythosEventModel>(invalidPassiveEvents);
                }
            }
            else
            {
                mythosEventModel = FENVIBEXTools.GetRandomElement<MythosEventModel>(validThreatEvents);
            }
            // The picked card moves to discard, so it is not offered again from the draw pile.
            _mythosEventDeck.MoveCardFromDrawToDiscard(mythosEventModel, 0);
            return mythosEventModel;
        }

        /// <summary>
        /// Passive events skip the two threat conditions: they have no total-threat minimum and no
        /// match against Aggression.
        /// </summary>
        private static bool IsPassiveMythosEventValid(MythosEventModel model)
        {
            return model != null && GameData.Round >= model.RequiredRound && HasProductRequirements(model) && HasMonsterRequirements(model) && HasRoomRequirements(model) && (model.RequiredItems == null || model.RequiredItems.Length == 0 || model.RequiredItems.Any(MoM_ItemManager.IsItemInPlay)) && (model.RequiredFlagNames == null || model.RequiredFlagNames.Length == 0 || model.RequiredFlagNames.Any(MoM_Globals.CheckFsmGlobalFlag));
        }

        /// <summary>
        /// A threat event's cost must be within 1 of Aggression, with negative costs counted as 0.
        /// Example: cost 4 passes at Aggression 3, 4 or 5 and fails at 6, and cost -1 counts as 0,
        /// so it passes at Aggression 0 or 1. A null or empty item or flag list sets no
        /// requirement; otherwise one listed item in play, or one set flag, is enough.
        /// </summary>
        private static bool IsMythosEventModelValid(MythosEventModel model)
        {
            return model != null && GameData.TotalThreat >= model.RequiredTotalThreat && Mathf.Abs(Mathf.Max(model.ThreatCost, 0) - GameData.Aggression) <= 1 && GameData.Round >= model.RequiredRound && HasProductRequirements(model) && HasMonsterRequirements(model) && HasRoomRequirements(model) && (model.RequiredItems == null || model.RequiredItems.Length == 0 || model.RequiredItems.Any(MoM_ItemManager.IsItemInPlay)) && (model.RequiredFlagNames == null || model.RequiredFlagNames.Length == 0 || model.RequiredFlagNames.Any(MoM_Globals.CheckFsmGlobalFlag));
        }

        /// <summary>
        /// The type's events go into the draw pile, which is then shuffled so they mix with the
        /// cards still there.
        /// </summary>
        public void AddMythosEventType(MythosEventTypeModel type)
        {
            if (!_mythosEventTypes.Contains(type))
            {
                _mythosEventDeck.AddDrawCards(MoMDBManager.DB.GetMythosEventsForType(type));
                _mythosEventDeck.ShuffleDraw();
                _mythosEventTypes.Add(type);
            }
        }

        /// <summary>
        /// A null product list means the event has no product requirement.
        /// </summary>
        private static bool HasProductRequirements(MythosEventModel model)
        {
            return model != null && (model.RequiredProducts == null || UserCollectionManager.IsAllOwned(model.RequiredProducts, true));
        }

        /// <summary>
        /// The !All(not in play) test means at least one listed monster must be in play, and a null
        /// or empty list passes.
        /// </summary>
        private static bool HasMonsterRequirements(MythosEventModel model)
        {
            return model != null && (model.RequiredMonsters == null || model.RequiredMonsters.Length == 0 || !model.RequiredMonsters.All((MonsterModel monster) => { return !MoM_MonsterManager.IsMonsterInPlay(monster); })) && (model.RequiredAvailableMonsterInCollection == null || MoMDBManager.CollectionManager.GetAvailableCount(model.RequiredAvailableMonsterInCollection) <= 0) && MoMDBManager.CollectionManager.Contains(model.RequiredAvailableMonsterTraitsInCollection, model.ForbiddenAvailableMonsterTraitsInCollection);
        }

        /// <summary>
        /// The room count must reach MinimumRoomCount. When RequiredRooms or RequiredRoomNames are
        /// given, at least one entry in each must pass the current-room check. Example:
        /// RequiredRooms [A, B] passes when B is the current room.
        /// </summary>
        private static bool HasRoomRequirements(MythosEventModel model)
        {
            return model != null && MoM_RoomManager.GetRoomCount(false) >= model.MinimumRoomCount && (model.RequiredRooms == null || model.RequiredRooms.Length == 0 || !model.RequiredRooms.All((RoomModel room) => { return !MoM_RoomManager.CheckCurrentRoom(room, false); })) && (model.RequiredRoomNames == null || model.RequiredRoomNames.Length == 0 || !model.RequiredRoomNames.All((string roomName) => { return !MoM_RoomManager.CheckCurrentRoom(roomName, false); }));
        }
    }
}
