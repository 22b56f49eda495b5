/*
 * Holds a room's five action slots and its start event, runs them when asked, and lets other code
 * add or remove the callbacks in them at runtime. Each slot keeps an ordered list of events.
 * Running a slot fires its current event, and then a coroutine fires the rest in turn, each one
 * only once the player is back in walk state. The add and remove methods refresh the
 * UIController's apple panel after changing a slot. It also switches the room's child lights and
 * runs the default room ending.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;

public class RoomEventManager : MonoBehaviour {

	public Room room;


	public PathFinder pathFinder;
	public BaseEvent startFunction;
	/// <summary>
	/// Five slots, indexed 0 to 4; RunRoomAction and the AddRoomAction overloads without an order
	/// reject any other index.
	/// </summary>
	public RoomEvent[] RoomAction = new RoomEvent[5];

	/// <summary>
	/// Cached object holding the room's lights; SwapLights replaces it, and SetLights fills it
	/// lazily from a child named Lights.
	/// </summary>
	private GameObject mLights;
	


	[Serializable]
	public class BaseEvent : UnityEvent {
		//if it's a one shot do the thing that's set on it just once

		public bool oneShot;

		public Event roomEvent;

	}

	[Serializable]
	public class RoomEvent 
	{
		/// <summary>
		/// Position of the next event to fire; it only rises, so once it reaches the list's count
		/// the slot fires nothing more.
		/// </summary>
		public int runIndex = 0;

		public List<BaseEvent> baseEvents;
		/// <summary>
		/// Fired by RunInactiveAction and filled by AddInactiveRoomAction and the AddRoomAction
		/// overloads that take an inactive action.
		/// </summary>
		public BaseEvent inactiveEvent;

		public Sprite icon;


		public void RunCurrentEvent()
		{
			if (runIndex < baseEvents.Count)
			{
				baseEvents[runIndex].Invoke();
				++runIndex;
			}     
		}

		public int GetEventNumber()
		{
			return baseEvents.Count;
		}
	}

	public void RunStartFunction() 
	{
		if (room != Room.Bedroom) 
		{
			// Every room but the bedroom hands control back to the player before the start
			// listeners run.
			FindObjectOfType<PlayerController>().SetPlayerState(PlayerState.WalkState);
		}

		startFunction.Invoke();

		if (startFunction.oneShot)
		{
			// In Unity RemoveAllListeners drops only listeners added from code, so any set in the
			// Inspector still fire on the next call.
			startFunction.RemoveAllListeners();
		}
	}
	
	public void RunRoomAction (int x) {
		//runs the action in the RoomAction array at an index
		if (x < RoomAction.Length && x > -1)
		{
			// An empty slot 4 triggers the default room ending; the RunCurrentEvent call below
			// then does nothing because its list is empty.
			if (x == 4 && RoomAction[4].GetEventNumber() == 0)
			{
				EndRoomDefault();
			}

			RoomAction[x].RunCurrentEvent();
			// The first event runs here and the coroutine runs the rest in order: with three
			// events, index 0 runs now, index 1 once the player walks again, index 2 after that,
			// leaving runIndex at 3.
			StartCoroutine(WaitForNextRoomAction(RoomAction[x]));



		}
        else
        {
			Debug.LogError("Tried to run room index that doesn't exist.");
        }
	}


	IEnumerator WaitForNextRoomAction(RoomEvent r)
	{
		// Skipping a frame lets the event that just ran move the player out of walk state before
		// the check below.
		yield return null;

		while (FindObjectOfType<PlayerController>().GetPlayerState() != PlayerState.WalkState) 
		{
			yield return null;
		}
		r.RunCurrentEvent();

		// Restarts itself only while events remain, so the chain ends once runIndex reaches the
		// count.
		if (r.runIndex < r.baseEvents.Count)
		{
			StartCoroutine(WaitForNextRoomAction(r));
		}
	}

	public int GetRoomActionNumber(int x)
	{
		return RoomAction[x].baseEvents.Count;
	}

	public void RunInactiveAction(int x)
	{
		RoomAction[x].inactiveEvent.Invoke();
	}

	public void ChangeRoom (string s)
	{
		// s must match a Room member name; Enum.Parse throws an ArgumentException otherwise.
		EnvironmentController.Instance.FadeOutRoom((Room)Enum.Parse(typeof(Room),s));
	}

    #region ADD OR REMOVE ROOM EVENTS

    public void AddRoomAction(int i, Sprite x, UnityAction d) {

		if (x == null)
		{
			print("Empty sprite added");
		}

		if (i > 4 || i < 0)
		{
			print("Unable to add action " + d.ToString() + " at " + i);
		}
		else
		{
			// A null sprite keeps the slot's current icon.
			if (x) RoomAction[i].icon = x;
			BaseEvent temp = new BaseEvent();
			temp.AddListener(d);
			RoomAction[i].baseEvents.Add(temp);

			FindObjectOfType<UIController>().RefreshApplePanel();
		}
		
	}

	public void AddRoomAction(int i, Sprite x, UnityAction d, UnityAction inactiveAction)
	{
		if (i > 4 || i < 0)
		{
			print("Unable to add action " + d.ToString() + " at " + i);
		}
		else
		{
			if (x != null)
			{
				RoomAction[i].icon = x;
			}
			BaseEvent temp = new BaseEvent();
			temp.AddListener(d);
			RoomAction[i].baseEvents.Add(temp);

			RoomAction[i].inactiveEvent.AddListener(inactiveAction);

			FindObjectOfType<UIController>().RefreshApplePanel();
		}
		
	}

	public void AddInactiveRoomAction(int i, UnityAction d)
	{
		RoomAction[i].inactiveEvent.AddListener(d);
	}

	//overload for adding interaction with specific action to call at index
	//takes an index to put it in the place we want the function to occur in event calls
	public void AddRoomAction (int roomIndex, Sprite x, UnityAction d, int order) {

		if (x != null)
		{
			RoomAction[roomIndex].icon = x;
		}
		BaseEvent temp = new BaseEvent();
		temp.AddListener (d);
		// An order past the slot's end puts the event at its end.
		RoomAction[roomIndex].baseEvents.Insert(Math.Min(order, RoomAction[roomIndex].baseEvents.Count),temp);


		FindObjectOfType<UIController>().RefreshApplePanel();

	}

	public void AddRoomAction(int i, Sprite x, UnityAction d, UnityAction inactiveAction, int order)
	{
		if (x != null)
		{
			RoomAction[i].icon = x;
		}
		BaseEvent temp = new BaseEvent();
		temp.AddListener(d);
		RoomAction[i].baseEvents.Insert(order,temp);

		RoomAction[i].inactiveEvent.AddListener(inactiveAction);

		FindObjectOfType<UIController>().RefreshApplePanel();
	}

	public void AddNextRoomAction(Sprite x, UnityAction d, UnityAction inactiveAction)
	{
		// The slot is 5 minus currentActions, so with 3 current actions this targets slot 2;
		// AddCurrentRoomAction uses 4 minus it (slot 1) and AddTwoDownRoomAction 6 minus it (slot
		// 3).
		AddRoomAction(5 - EnvironmentController.Instance.currentActions, x, d, inactiveAction);
	}

	public void AddCurrentRoomAction(UnityAction d, int x)
	{
		AddRoomAction(4 - EnvironmentController.Instance.currentActions, null, d, x);
	}

	public void AddNextRoomAction(Sprite x, UnityAction d)
	{
		AddRoomAction(5 - EnvironmentController.Instance.currentActions, x, d);
	}

	public void AddNextRoomAction(Sprite x, UnityAction d, int o)
	{
		AddRoomAction(5 - EnvironmentController.Instance.currentActions, x, d, o);
	}

	public void AddTwoDownRoomAction(Sprite x, UnityAction d, int o)
	{
		AddRoomAction(6 - EnvironmentController.Instance.currentActions, x, d, o);
	}

	//remove listener from function- will bite you in the butt if you try to take away something in 
	//a one-shot event or a something that is there because of a condition set somewhere
	public void RemoveRoomAction (int i, UnityAction d) {
		// Removes d from every event in the slot; the emptied events stay in the list, so the
		// slot's count and runIndex do not change.
		foreach (BaseEvent t in RoomAction[i].baseEvents)
		{
			t.RemoveListener(d);
			RoomAction[i].icon = null;

		}

		FindObjectOfType<UIController>().RefreshApplePanel();
	}

	//be careful with this PLEASE
	public void RemoveAllRoomActions(int i)
	{
		foreach (BaseEvent t in RoomAction[i].baseEvents)
		{
			t.RemoveAllListeners();
			RoomAction[i].icon = null;
		}

		FindObjectOfType<UIController>().RefreshApplePanel();
	}

	public void AddStartAction(UnityAction d)
	{
		startFunction.AddListener(d);
	}

	public void AddStartAction(UnityAction d, bool x)
	{
		startFunction.AddListener(d);
		// oneShot belongs to the whole start event, so it decides whether every listener on it is
		// cleared after the next run, not just d.
		startFunction.oneShot = x;
	}

	public void RemoveStartAction(UnityAction d)
	{
		startFunction.RemoveListener(d);
	}

	//be careful with this PLEASE x2
	public void RemoveAllStartActions()
	{
		startFunction.RemoveAllListeners();
	}

    #endregion

    private void Awake()
	{
		if (!pathFinder) {
			pathFinder = GetComponentInChildren<PathFinder>();
		}
	}

    #region LIGHTING CONTROL
    //change lighting preset
    public void SwapLights (string s, bool inRoom) 
	{
		// s is a path to a child of this object, and the lights found there are switched at once
		// to match inRoom.
		mLights = transform.Find(s).gameObject;
		SetLights(inRoom);
	}
	

	public void InitializeLights() 
	{
		Transform temp = transform.Find("Lights");
		if (temp) mLights = temp.gameObject;
	}


	public void SetLights(bool x)
	{
		if (!mLights) {
			InitializeLights();
		}

		if (mLights) {
			foreach (Light child in mLights.GetComponentsInChildren<Light>())
			{
				// A light is on only when x is true and the LightsAreOut flag is not set.
				child.enabled = x && !EnvironmentController.Instance.ContainsFlag(Flag.LightsAreOut);
			}
		}
	}
    #endregion

    public void EndRoomDefault()
    {
		FindObjectOfType<PlayerController>().SetPlayerState(PlayerState.AnimState);
		AudioController.instance.PlaySound("Bell");

        GameObject.Find("RoomEnder").GetComponent<ObjectInteractable>().StartWaitToInteract(1f, 0);
	}
        
    }
