/*
 * Keeps a scenario's Mythos events in a draw/discard deck and picks one event per call.
 * Initialize(Scenario) builds the deck from the scenario's event types and moves blacklisted
 * events to discard; the id-list overload refills an existing deck from saved ids, so it must run
 * after a deck exists. PickEvent refills from discards when the draw pile is empty, sorts the draw
 * cards into buckets by threat cost and requirement checks, picks at random from the best
 * non-empty bucket and discards the pick. AddMythosEventType adds a new type's events once and
 * reshuffles the draw pile.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MythosEventDeckManager : MonoBehaviour
	{
		public DiscardDeckGeneric<MythosEventModel> _mythosEventDeck;

		public void Initialize(Scenario scenario)
		{
			if (scenario != null && scenario.MythosEventTypes != null)
			{
				MythosEventTypeModel[] types = scenario.MythosEventTypes;
				// The types are recorded so AddMythosEventType skips any type already in the deck.
				this._mythosEventTypes.AddRange(types);

				this._mythosEventDeck = new DiscardDeckGeneric<MythosEventModel>(MoMDBManager.DB.GetMythosEventsForTypes(types));

				if (scenario.BlacklistedMythosEvents != null)
				{
					// Blacklisted events are moved to the discard pile; RefillDrawPile leaves them there.
					_blacklistedEvents = scenario.BlacklistedMythosEvents;
					// Only blacklisted events currently in the draw pile are moved; the rest of
					// the list is ignored.
					List<MythosEventModel> drawnCards = this._mythosEventDeck.GetDrawCards();

					for (int i = 0; i < scenario.BlacklistedMythosEvents.Length; i++)
					{
						if (drawnCards.Contains(scenario.BlacklistedMythosEvents[i]))
						{
							this._mythosEventDeck.MoveCardFromDrawToDiscard(scenario.BlacklistedMythosEvents[i], 0);
							Debug.Log(("Removing blacklisted Mythos Event: " +
								scenario.BlacklistedMythosEvents[i].Name));
						}
					}
				}
			}
			else
			{
				// An empty deck is still created so later calls have a deck to use; the type list
				// stays empty.
				this._mythosEventDeck = new DiscardDeckGeneric<MythosEventModel>(null);
				Debug.LogWarning("Mythos Event deck expects the scenario to be set.");
			}
		}
		
		public void Initialize(List<int> drawMythosIds, List<int> discardedMythosIds)
		{
			// ClearDeck is called on the existing deck, so a prior Initialize(Scenario) is
			// required; with a null deck this throws.
			this._mythosEventDeck.ClearDeck();

			MythosEventModel model = null;
			if (drawMythosIds != null)
			{
				List<MythosEventModel> drawModel = new List<MythosEventModel>();
				for (int i = 0; i < drawMythosIds.Count; i++)
				{
					// FirstOrDefault runs right away, so the lambda reads the current i; ids with
					// no matching event are dropped and the saved order is kept.
					model = MoMDBManager.DB.MythosEvents.FirstOrDefault((MythosEventModel mythosEvent) =>
					{
						return mythosEvent.Id == drawMythosIds[i];
					});
					if (model != null)
					{
						drawModel.Add(model);
					}
				}

				this._mythosEventDeck.AddDrawCards(drawModel);
			}

			if (discardedMythosIds != null)
			{
				List<MythosEventModel> discardModel = new List<MythosEventModel>();
				for (int i = 0; i < discardedMythosIds.Count; i++)
				{
					model = MoMDBManager.DB.MythosEvents.FirstOrDefault((MythosEventModel mythosEvent) =>
					{
						return mythosEvent.Id == discardedMythosIds[i];
					});
					if (model != null)
					{
						discardModel.Add(model);
					}
				}

				this._mythosEventDeck.AddDiscardCards(discardModel);
			}
		}

		public MythosEventModel PickEvent()
		{
			// The refill happens only when the draw pile is empty; if every discard is
			// blacklisted, the draw pile stays empty.
			if (_mythosEventDeck.GetDrawCount() == 0)
			{
				RefillDrawPile();
			}

			IEnumerable<MythosEventModel> cards = _mythosEventDeck.GetDrawCards();
			if (cards == null)
			{
				return null;
			}

			List<MythosEventModel> passiveValidCards = new List<MythosEventModel>();
			List<MythosEventModel> passiveCards = new List<MythosEventModel>();
			List<MythosEventModel> validCards = new List<MythosEventModel>();

			MythosEventModel passiveCheckModel;
			IEnumerator<MythosEventModel> enumerator = cards.GetEnumerator();
			while (enumerator.MoveNext())
			{
				passiveCheckModel = enumerator.Current;
				// Cards costing 2 or less go to passiveCards when they pass the passive checks and
				// to passiveValidCards when they fail them; costlier cards are kept only if they
				// pass the full checks.
				if (passiveCheckModel.ThreatCost <= 2)
				{
					if (MythosEventDeckManager.IsPassiveMythosEventValid(passiveCheckModel))
					{
						passiveCards.Add(passiveCheckModel);
						continue;
					}
					passiveValidCards.Add(passiveCheckModel);
				}
				else if (MythosEventDeckManager.IsMythosEventModelValid(passiveCheckModel))
				{
					validCards.Add(passiveCheckModel);
				}
			}

			MythosEventModel result;
			// Order of preference: a valid costly card, then a passive card that passed its
			// checks, then any cheap card even if it failed them.
			if (validCards == null || validCards.Count() == 0)
			{
				if (passiveCards.Count > 0)
				{
					result = passiveCards.GetRandomElement<MythosEventModel>();
				}
				else
				{
					result = passiveValidCards.GetRandomElement<MythosEventModel>();
				}
			}
			else
			{
				result = validCards.GetRandomElement<MythosEventModel>();
			}
			
			// The picked card is discarded straight away, so it cannot be drawn again until the
			// draw pile runs out and the discards are brought back.
			_mythosEventDeck.MoveCardFromDrawToDiscard(result, 0);

			return result;
		}

		/// <summary>
		/// Brings the discarded events, but not the blacklisted ones, back into the draw pile and
		/// shuffles it.
		/// </summary>
		private void RefillDrawPile()
		{
			foreach (MythosEventModel card in _mythosEventDeck.GetDiscardCards())
			{
				if (_blacklistedEvents == null || System.Array.IndexOf(_blacklistedEvents, card) < 0)
				{
					_mythosEventDeck.MoveCardFromDiscardToDraw(card, 0);
				}
			}
			_mythosEventDeck.ShuffleDraw();
		}

		private static bool IsPassiveMythosEventValid(MythosEventModel model)
		{
			// These are the full checks without the total-threat and aggression tests; a null or
			// empty item or flag list passes, otherwise one item in play or one set flag is
			// enough.
			return model != null && 
				GameData.Round >= model.RequiredRound &&
				MythosEventDeckManager.HasProductRequirements(model) &&
				MythosEventDeckManager.HasMonsterRequirements(model) &&
				MythosEventDeckManager.HasRoomRequirements(model) &&
				(model.RequiredItems == null || model.RequiredItems.Length == 0 || model.RequiredItems.Any((ItemModel item) =>
				{
					return MoM_ItemManager.IsItemInPlay(item);
				})) &&
				(model.RequiredFlagNames == null || model.RequiredFlagNames.Length == 0 || model.RequiredFlagNames.Any((string flag) =>
				{
					return MoM_Globals.CheckFsmGlobalFlag(flag);
				}));
		}

		private static bool IsMythosEventModelValid(MythosEventModel model)
		{
			// Cost must be within 1 of aggression, with a negative cost counted as 0; with
			// aggression 2, costs 1 to 3 pass and a cost of -1 counts as 0 and fails.
			return model != null &&
				GameData.TotalThreat >= model.RequiredTotalThreat &&
				Mathf.Abs(Mathf.Max(model.ThreatCost, 0) - GameData.Aggression) <= 1 &&
				GameData.Round >= model.RequiredRound &&
				MythosEventDeckManager.HasProductRequirements(model) &&
				MythosEventDeckManager.HasMonsterRequirements(model) &&
				MythosEventDeckManager.HasRoomRequirements(model) &&
				(model.RequiredItems == null || model.RequiredItems.Length == 0 || model.RequiredItems.Any((ItemModel item) =>
				{
					return MoM_ItemManager.IsItemInPlay(item);
				})) &&
				(model.RequiredFlagNames == null || model.RequiredFlagNames.Length == 0 || model.RequiredFlagNames.Any((string flag) =>
				{
					return MoM_Globals.CheckFsmGlobalFlag(flag);
				}));
		}

		public void AddMythosEventType(MythosEventTypeModel type)
		{
			if (!this._mythosEventTypes.Contains(type))
			{
				// The recorded type list means each type is added at most once; the new cards are
				// mixed in by reshuffling the whole draw pile.
				this._mythosEventDeck.AddDrawCards(MoMDBManager.DB.GetMythosEventsForType(type));
				this._mythosEventDeck.ShuffleDraw();
				this._mythosEventTypes.Add(type);
			}
		}

		private static bool HasProductRequirements(MythosEventModel model)
		{
			// A null product list passes; otherwise the required products must pass IsAllOwned.
			return model != null && (model.RequiredProducts == null || UserCollectionManager.IsAllOwned(model.RequiredProducts, true));
		}
		
		private static bool HasMonsterRequirements(MythosEventModel model)
		{
			if (model == null)
			{
				return false;
			}

			// Listed monsters fail the check only when none of them is in play; one in play is
			// enough.
			if (model.RequiredMonsters != null && model.RequiredMonsters.Length > 0 &&
				model.RequiredMonsters.All((MonsterModel monster) =>
				{
					return !MoM_MonsterManager.IsMonsterInPlay(monster);
				}))
			{
				return false;
			}

			// A required collection monster must have an available count above 0.
			if (model.RequiredAvailableMonsterInCollection != null &&
				MoMDBManager.CollectionManager.GetAvailableCount(model.RequiredAvailableMonsterInCollection) <= 0)
			{
				return false;
			}

			if (!MoMDBManager.CollectionManager.Contains(model.RequiredAvailableMonsterTraitsInCollection,
				model.ForbiddenAvailableMonsterTraitsInCollection))
			{
				return false;
			}
			
			return true;
		}

		private static bool HasRoomRequirements(MythosEventModel model)
		{
			if (model == null)
			{
				return false;
			}

			// The room count must reach the minimum; for example, 3 rooms with a minimum of 4
			// fails.
			if (MoM_RoomManager.GetRoomCount(false) < model.MinimumRoomCount)
			{
				return false;
			}

			// As with monsters, listed rooms fail only when CheckCurrentRoom is false for every
			// one of them.
			if (model.RequiredRooms != null && model.RequiredRooms.Length > 0 &&
				model.RequiredRooms.All((RoomModel room) =>
				{
					return !MoM_RoomManager.CheckCurrentRoom(room, false);
				}))
			{
				return false;
			}

			if (model.RequiredRoomNames != null && model.RequiredRoomNames.Length > 0 &&
				model.RequiredRoomNames.All((string roomName) =>
				{
					return !MoM_RoomManager.CheckCurrentRoom(roomName, false);
				}))
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Filled by Initialize(Scenario) and AddMythosEventType, and used to stop a type from
		/// being added twice.
		/// </summary>
		public List<MythosEventTypeModel> _mythosEventTypes = new List<MythosEventTypeModel>();

		/// <summary>
		/// Set only when the scenario lists blacklisted events; when null, RefillDrawPile moves
		/// every discarded card back.
		/// </summary>
		private MythosEventModel[] _blacklistedEvents;
	}
}
