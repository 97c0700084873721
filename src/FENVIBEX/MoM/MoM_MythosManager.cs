/*
 * Holds the story-event queue and the Mythos event deck for one scene, reached through static
 * calls on the singleton. Events are added at most once each, re-sorted by descending Priority
 * after every add or remove, and taken from the front by GetNextEvent. CanAddMythosEvent refuses
 * while any queued event blocks Mythos events. SetScenario creates the deck component that
 * LoadMythosDeck, GetRandomMythos and AddMythosEventTypes use. Phase-end events reach the FSM on
 * this object one second after they are requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_MythosManager : SingletonBehaviour<MoM_MythosManager>
	{
		[HideInInspector]
		public MythosEventDeckManager MythosDeck;

		public List<MoM_MythosEvent> StoryEventList;

		PlayMakerFSM _fsm;

		protected override void Initialize()
		{
			_fsm = GetComponent<PlayMakerFSM>();
			StoryEventList = new List<MoM_MythosEvent>(16);
		}

		Scenario scenario;

		public static void SetScenario(Scenario s)
		{
			if (!InstanceExists)
				return;

			var mm = Instance as MoM_MythosManager;
			if (mm != null)
			{
				mm.scenario = s;
				// Each call adds another deck component and points MythosDeck at the newest one,
				// initializing it with the scenario before the null check below.
				mm.MythosDeck = mm.gameObject.AddComponent<MythosEventDeckManager>();
				mm.MythosDeck.Initialize(mm.scenario);

				if (mm.scenario == null)
				{
					Debug.LogError("Set the Scenario for the scene on the Scenario object !");
					return;
				}
			}
		}

		public static int Count
		{
			get
			{
				var mm = Instance as MoM_MythosManager;
				if (mm == null || mm.StoryEventList == null)
				{
					return 0;
				}
				return mm.StoryEventList.Count;
			}
		}

		public static void LoadMythosDeck(List<int> drawMythosIds, List<int> discardedMythosIds)
		{
			var mm = Instance as MoM_MythosManager;
			if (mm != null)
			{
				mm.MythosDeck.Initialize(drawMythosIds, discardedMythosIds);
			}
		}

		public static bool CanAddMythosEvent()
		{
			var mm = Instance as MoM_MythosManager;
			if (mm == null || mm.StoryEventList == null)
			{
				return false;
			}

			for (int i = 0; i < mm.StoryEventList.Count; ++i)
			{
				if (mm.StoryEventList[i] != null && mm.StoryEventList[i].BlocksMythosEvents)
				{
					return false;
				}
			}

			return true;
		}

		public static void AddEvent(MoM_MythosEvent eventToAdd)
		{
			var mm = Instance as MoM_MythosManager;
			// The Contains check ignores an event that is already queued, so a repeated add
			// neither duplicates it nor re-sorts the list.
			if (mm != null && mm.StoryEventList.Contains(eventToAdd) == false)
			{
				mm.StoryEventList.Add(eventToAdd);
				OnStoryEventListChanged();
			}
		}

		public static void RemoveEvent(MoM_MythosEvent eventToRemove)
		{
			var mm = Instance as MoM_MythosManager;
			if (mm != null && mm.StoryEventList != null && mm.StoryEventList.Remove(eventToRemove))
			{
				OnStoryEventListChanged();
			}
		}

		public static MoM_MythosEvent GetNextEvent()
		{
			var mm = Instance as MoM_MythosManager;
			if (mm == null || mm.StoryEventList == null)
			{
				return null;
			}

			if (mm.StoryEventList.Count == 0)
			{
				return null;
			}
			
			// Index 0 holds the highest Priority. For example, events with priorities 1, 5 and 3
			// added in that order sort to 5, 3, 1, so the 5 comes out first.
			var next = mm.StoryEventList[0];

			// Going through RemoveEvent re-sorts the events that remain.
			RemoveEvent(next);

			return next;
		}

		public static MythosEventModel GetRandomMythos()
		{
			var mm = Instance as MoM_MythosManager;
			if (mm == null || mm.MythosDeck == null)
			{
				return null;
			}
			return mm.MythosDeck.PickEvent();
		}

		public static void AddMythosEventTypes(MythosEventTypeModel type)
		{
			var mm = Instance as MoM_MythosManager;
			if (mm != null)
			{
				mm.MythosDeck.AddMythosEventType(type);
			}
		}

		public static void ClearStoryQueue()
		{
			var mm = Instance as MoM_MythosManager;
			if (mm != null && mm.StoryEventList != null)
			{
				// Clear does not go through OnStoryEventListChanged, since an empty list needs no
				// sort.
				mm.StoryEventList.Clear();
			}
		}

		public static void EndInvestigatorPhase()
		{
			var mm = Instance as MoM_MythosManager;
			if (mm != null)
			{
				mm.StartCoroutine(mm.CoroutineEndPhase("INVESTIGATOR_PHASE_END"));
			}
		}

		public static void EndMythosPhase()
		{
			var mm = Instance as MoM_MythosManager;
			if (mm != null)
			{
				mm.StartCoroutine(mm.CoroutineEndPhase("MYTHOS_PHASE_END"));
			}
		}

		static void OnStoryEventListChanged()
		{
			var mm = Instance as MoM_MythosManager;
			if (mm != null && mm.StoryEventList != null)
			{
				// Comparing m2 to m1 gives descending order. List.Sort is not stable, so events
				// with equal Priority can swap places on any change.
				mm.StoryEventList.Sort((m1, m2) => m2.Priority.CompareTo(m1.Priority));
			}
		}

		IEnumerator CoroutineEndPhase(string eventName)
		{
			// When this object has no FSM, the event is dropped after the one-second wait.
			yield return new WaitForSeconds(1f);

			if (_fsm != null)
			{
				_fsm.SendEvent(eventName);
			}
		}
	}
}
