using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Singleton for world state: room, actions, flags, inventory, money, unlocks and the
/// per-time-of-day checkpoints.
/// </summary>
public class EnvironmentController : MonoBehaviour {

	//main singleton environment controller
	public SaveData saveFile;
	public static EnvironmentController Instance;
	//current amt of money you have
	public float money;
	//the currently active room
	public static Room currentRoom;
	public int currentActions;
	public List<Item> inventory;
	//time object for checking current time of day
	private TimeOfDay mTimeOfDay;
	private UIController mUIController;
	private Room prevRoom;
	private CameraController mCameraController;
    private RoomEventManager[] mRooms = new RoomEventManager[0];
    private Sprite[] mItems;
    public List<Flag> flags = new List<Flag>();
	//list of current flags that are flipped
    public bool changing;
	private List<int> mUnlockedHair = new List<int>();
	private List<int> mUnlockedOutfit = new List<int>();
	private List<int> mUnlockedMonstermon = new List<int>();
	private NPCBehavior mFollower;
	public string[] Flags;
	//save/load instance
	public Dictionary<TimeOfDay, SaveState> saves = new Dictionary<TimeOfDay, SaveState>();
		
	//for saves to track contraband stuff
	public Item unlockedItem;
	public bool monstermonVictory;
	[System.Serializable]
	public class SaveState {
		public List<Flag> flags;
		public List<Item> inventory;
		public float money;
		public TimeOfDay timeOFDay;

		public SaveState() {
			timeOFDay = TimeOfDay.BedroomTime;
		}

		/// <summary>
		/// Copies both lists so later changes to the live flags and inventory do not alter the
		/// checkpoint.
		/// </summary>
		public SaveState(List<Flag> flag, List<Item> inv, float m, TimeOfDay t) {
			flags = new List<Flag>();
			foreach (Flag f in flag) {
				flags.Add(f);
			}
			inventory = new List<Item>();
			foreach (Item i in inv) {
				inventory.Add(i);
			}
			money = m;
			timeOFDay = t;
		}

		public override string ToString() {
			return timeOFDay.ToString();
		}
	}

	//on awake set the instance, parse the starting flags, and load files
	void Awake () {
		Instance = this;
		// Enum.Parse throws on a name that is not a Flag member. Empty entries are skipped.
		foreach (string s in Flags) {
			if (!string.IsNullOrEmpty(s)) {
				AddFlag((Flag)System.Enum.Parse(typeof(Flag), s));
			}
		}
		saveFile = new SaveData();
		saveFile = saveFile.LoadSave(PlayerPrefs.GetInt("ActiveFile", 0));
		mItems = Resources.LoadAll <Sprite>("Items");
	}

	//get all the other controllers and initialize the room
	void Start() {
		mUIController = FindObjectOfType<UIController>();
		mCameraController = FindObjectOfType<CameraController>();
		mTimeOfDay = FindObjectOfType<WorldEventManager>().time;
		CreateSave();
		InitializeScene();
	}


	/// <summary>
	/// Sprites are matched by the item's enum name. Returns null when no sprite in "Items" has that
	/// name.
	/// </summary>
	public Sprite GetItemSprite (Item s) {
        string x = s.ToString();
        foreach (Sprite a in mItems) {
            if (a.name == x) {
                return a;
            }
        }
        return null;
	}
	
	//get an array of all roomeventmanagers
	public void GetRooms () {
        mRooms = FindObjectsOfType<RoomEventManager>();
        foreach (RoomEventManager r in mRooms) {
            r.SetLights(currentRoom == r.room);
		}
		
	}

	//get the room the player is in on startup by checking the character's parent room object
	public void SetCurrentRoom () {
		currentRoom = FindObjectOfType<PlayerController>().transform.parent.parent.GetComponent<RoomEventManager>().room;
	}

	//decrease the # of actions
	public void DecreaseActions () {
		InvokeRoomFunctions();
        currentActions--;
		FindObjectOfType<UIController>().SetActionsLeft(currentActions);
	}

	public void InitializeScene () {
		SetCurrentRoom();
		GetRooms();
        NPCManager.instance.RefreshNPCs();
        if (currentRoom != Room.Lair) {
            AudioController.instance.FadeInMusic();
        }
        mCameraController.RefreshScreen(GetRoomEventManager(currentRoom).transform);
        RefreshUI();
	}


	//invoked every time we decrease actions. waits until player has ended movement to invoke the next room function listed under current actions
	public void InvokeRoomFunctions () {
		// Called before currentActions drops, so the slot that this action spends is known here.
		StartCoroutine(WaitRoomFunctions(5 - currentActions));
	}

	//waits until the talk that spent the action has closed and the player walks again (WalkState). then it loops through rooms to find the current
	IEnumerator WaitRoomFunctions (int slot) {
		PlayerController p = FindObjectOfType<PlayerController>();
		while (p.GetPlayerState() != PlayerState.WalkState) {
			yield return null;
		}

        // One extra frame after the player walks again, before the change check.
        yield return null;

		while (changing) {
			yield return null;
		}

		//after that it will loop through every room. if the room isnt the current room it will freeze NPCs to save processing and movement load
		if (currentActions < 5) {
			foreach (RoomEventManager r in mRooms) {
				//if we are in the currently active room, run the room's action (if it has one) by looping through the baseEvent list in the current action state. if there are no events and the actions is maxxed out it will run a default to CinematicTime. if we are not in the currently active room it will run an inactive action
				if (r.room == currentRoom) {
					if (r.RoomAction [slot].baseEvents.Count > 0) {
						// RunRoomAction is called once per base event with the same index, and it
						// waits for the player to walk again before each next call (not after the
						// last, so the other rooms step on while this scene is still loaded).
						for (int i = 0; i < r.RoomAction [slot].baseEvents.Count; i++) {
							r.RunRoomAction (slot);
							yield return null;

							//this checks after every action if the baseEvent is done playing before starting the next one
							while (i + 1 < r.RoomAction [slot].baseEvents.Count && p.GetPlayerState () != PlayerState.WalkState) {
								yield return null;
							}
						}
					} else if (slot == 4) {
						GetCurrentRoomEventManager().EndRoomDefault();
					}

				} else {
					// Rooms the player is not in still advance through their inactive action for
					// the same step.
					r.RunInactiveAction (slot);
				}


			}
		}
	}

	//adding a flag to the list. cant have duplicate flags
	public void AddFlag(Flag flag) {
		if (!flags.Contains(flag)) {
			flags.Add(flag);
		}
	}


	public bool ContainsFlag(Flag flag) {
		return flags.Contains(flag);
	}

	public bool ContainsFlag(string flag) {
		if (string.IsNullOrEmpty(flag)) {
			return false;
		} else {
			return flags.Contains((Flag)System.Enum.Parse(typeof(Flag), flag));
		}
	}

	//remove a flag from the list
	public void RemoveFlag(Flag flag) {
		flags.Remove(flag);
	}




	public void FadeOutRoom (Room r) {
		FindObjectOfType<PlayerController>().SetInteractable(null);
		// Marks a change in progress so queued room functions wait until ChangeRoom clears it.
		changing = true;
		FindObjectOfType<PlayerController>().SetPlayerState(PlayerState.NullState);
		FindObjectOfType<UIController>().FadeOutToRoom(r);
		
	}

	public void FadeOutRoom (Room r, TweenCallback x) {
		FindObjectOfType<PlayerController>().SetInteractable(null);
		changing = true;
		FindObjectOfType<PlayerController>().SetPlayerState(PlayerState.NullState);
		FindObjectOfType<UIController>().FadeOutToRoom(r, x);

	}

	//changing between rooms
	public void ChangeRoom(Room r) {
		prevRoom = currentRoom;
		GetRoomEventManager(currentRoom).SetLights(false);
		GetRoomEventManager(r).SetLights(true);
		currentRoom = r;
        FindObjectOfType<ExclamationController>().DetachExclamation();
		SetCharacterRoom(FindObjectOfType<PlayerController>().transform, r);

		//slight offsetting for now
		GameObject playerPos = GameObject.Find(r.ToString() + "/PlayerPos/From" + prevRoom.ToString());
		if (playerPos) {
			FindObjectOfType<PlayerController>().transform.position = playerPos.transform.position;
			if (mFollower){
				// The follower is placed 0.15 to the left of the player's spawn point.
				SetCharacterRoom(mFollower.transform, r, playerPos.transform.localPosition - new Vector3(0.15f, 0.0f));
			}
		} else 
            print("Could not find " + r.ToString() + "/PlayerPos/From" + prevRoom.ToString());
        
        mCameraController.RefreshScreen(GetRoomEventManager(r).transform);
        mUIController.FadeIn();
        mUIController.RefreshApplePanel();
		// Clearing this lets a waiting WaitRoomFunctions go ahead in the new room.
		changing = false;
	}
	

	//prepare to move into a different scene
	public void FadeOutScene(TimeOfDay t) {
		FadeOutScene(t.ToString());
	}

	public void FadeOutScene (string s) {
		changing = true;
		FindObjectOfType<PlayerController>().SetPlayerState(PlayerState.NullState);
		if (mFollower) {
			ClearFollower();
		}
		mUIController.FadeOutToScene(s);
	}

	//begin changing scenes, unloading the scene after we load the new one
	public void ChangeScene (string s) {
		StartCoroutine(WaitForSceneLoad(s));
	}

	//waits until the level is loaded and the scene is unloaded
	IEnumerator WaitForSceneLoad (string s) {
		// The exclamation marker is moved under this controller and out of view, so it is not
		// unloaded with the "World" scene.
		FindObjectOfType<ExclamationController>().transform.parent = transform;
		FindObjectOfType<ExclamationController>().transform.position = new Vector3(0f, 1000f, 0f);
		AsyncOperation unloadLevel = SceneManager.UnloadSceneAsync(GameObject.Find("World").scene);
		AsyncOperation level = SceneManager.LoadSceneAsync(s, LoadSceneMode.Additive);
		mCameraController.overrideCamera = true;
		// Actions are reset only after the old world has unloaded, and the new scene's time is
		// read only once it has loaded.
		yield return unloadLevel;
		currentActions = 5;
		yield return level;
		mTimeOfDay = FindObjectOfType<WorldEventManager>().time;
		if (mTimeOfDay != TimeOfDay.LairTime) {
			AudioController.instance.FadeInMusic();
		}
		// The checkpoint is taken after the new time is known, so it stores the state on entering
		// that scene.
		CreateSave();
		mCameraController.SetPlayer();
		mCameraController.overrideCamera = false;
		InitializeScene();
		changing = false;
	}

	//resets the the charcter back to a save
	public void ResetRoom (TimeOfDay x) {
		// Throws if no checkpoint exists for x. Restores flags, inventory and money from copies,
		// so the stored state stays reusable.
		SaveState checkpoint = saves[x];
		flags.Clear();
		unlockedItem = Item.None;
		foreach (Flag f in checkpoint.flags) {
			flags.Add(f);
		}
		inventory.Clear();
		foreach (Item i in checkpoint.inventory) {
			inventory.Add(i);
		}
		money = checkpoint.money;
		
		// Returning to a time drops the checkpoints of the times that follow it, so they are
		// rebuilt from the restored state.
		if (x == TimeOfDay.SchoolYardTime) {
			RemoveSaveData(TimeOfDay.MorningTime);
			RemoveSaveData(TimeOfDay.LunchTime);
			RemoveSaveData(TimeOfDay.RecessTime);
			RemoveSaveData(TimeOfDay.SupportTime);
			RemoveSaveData(TimeOfDay.Lair2Time);
			RemoveSaveData(TimeOfDay.LairTime);
			RemoveSaveData(TimeOfDay.EndTime);
		}

		if (x == TimeOfDay.MorningTime) {
			RemoveSaveData(TimeOfDay.LunchTime);
			RemoveSaveData(TimeOfDay.RecessTime);
			RemoveSaveData(TimeOfDay.SupportTime);
			RemoveSaveData(TimeOfDay.Lair2Time);
			RemoveSaveData(TimeOfDay.LairTime);
			RemoveSaveData(TimeOfDay.EndTime);
		}

		if (x == TimeOfDay.LunchTime) {
			RemoveSaveData(TimeOfDay.RecessTime);
			RemoveSaveData(TimeOfDay.SupportTime);
			RemoveSaveData(TimeOfDay.Lair2Time);
			RemoveSaveData(TimeOfDay.LairTime);
			RemoveSaveData(TimeOfDay.EndTime);
		}

		if (x == TimeOfDay.RecessTime) {
			RemoveSaveData(TimeOfDay.SupportTime);
			RemoveSaveData(TimeOfDay.Lair2Time);
			RemoveSaveData(TimeOfDay.LairTime);
			RemoveSaveData(TimeOfDay.EndTime);
		}

		if (x == TimeOfDay.SupportTime) {
			RemoveSaveData(TimeOfDay.EndTime);
		}

		
		if (x == TimeOfDay.LairTime) {
			RemoveSaveData(TimeOfDay.Lair2Time);
			RemoveSaveData(TimeOfDay.EndTime);
		}
		FadeOutScene(x);

	}

	//deletes the save data in between TimeOfDay enum intervals
	private void RemoveSaveData (TimeOfDay t) {
		if (saves.ContainsKey(t)) {
			saves.Remove(t);
		}
	}
	
	//this 'saves' at the beginning of every scene
	public void CreateSave () {
		// Only one checkpoint is kept per time of day, and the first one stays. The end times
		// never get one.
		if (mTimeOfDay != TimeOfDay.EndTime && mTimeOfDay != TimeOfDay.EndOfWorldTime) {
			if (!saves.ContainsKey(mTimeOfDay)) {
				saves.Add(mTimeOfDay, new SaveState(flags, inventory, money, mTimeOfDay));
			}
		}
	}

	//called before monstermon battle for centipede
	public void CreateShowdownSave() {
		// The world time is switched to Lair2Time before the battle, and a checkpoint is added
		// only if none exists.
		FindObjectOfType<WorldEventManager>().time = TimeOfDay.Lair2Time;

		if (!saves.ContainsKey(TimeOfDay.Lair2Time)) {


			saves.Add(TimeOfDay.Lair2Time, new SaveState(flags, inventory, money, TimeOfDay.Lair2Time));


		}

	}

	//updates the inventory and money
	public void RefreshUI() {
		mUIController.RefreshUI(inventory, money);
	}

	//adds/subtracts money
	public void GetMoney(float x) {
		money += x;
		mUIController.UpdateMoney(money, true);
	}

	//called by the UIController when the scene's fade-in ends
	public void StartScene() {
		GetCurrentRoomEventManager().RunStartFunction();
	}
	public void GetItem(Item i) {
		inventory.Add(i);
		mUIController.AddItem(GetItemSprite(i));
	}
	//remove item from inventory
	public void UseItem(Item i) {
		// Removes only the first matching item, so duplicates stay in the inventory.
		inventory.Remove(i);
		mUIController.UseItem(i.ToString());
	}

	public bool HasItem(Item i){
		// Deck ownership comes from the save file's full-deck check, not from the inventory.
		if (i != Item.Deck) {
			return inventory.Contains(i);
		}
		return saveFile.HasFullDeck();
	}

	public bool HasItem(string i) {
		if (string.IsNullOrEmpty(i)) {
			return false;
		} else {
			return inventory.Contains((Item)System.Enum.Parse(typeof(Item), i));
		}
	}

	public bool HasItems (Item[] i) {
		foreach (Item a in i) {
			if (!inventory.Contains(a)) {
				return false;
			}
	  	}
		return true;
	}

	//checks inventory for flame/fireworks
    public bool HasContraband () {
        return (HasItem(Item.Firecracker) || HasItem(Item.Lighter));
    }
	
	//used to set a character's parent rooom. primarily used with NPCs
	public void SetCharacterRoom (Transform t, Room r) {
        foreach (RoomEventManager rEM in mRooms) {
			if (rEM.room == r) {
				t.parent = rEM.transform.Find("NPCs");
				if (t.GetComponent<NPCBehavior>()) {
					t.GetComponent<NPCBehavior>().AddConversation(r);
				}
				t.localPosition = Vector3.zero;
				SetCurrentRoom();
				return;
			}
		}
		// With no matching room, the transform is parked at y = 100, out of view.
		t.position = new Vector3(0, 100, 0);
	}


	public void SetCharacterRoom(Transform t, Room r, Room from) {
		foreach (RoomEventManager rEM in mRooms) {
			if (rEM.room == r) {
				t.parent = rEM.transform.Find("NPCs");
				Transform playerPos = rEM.transform.Find("PlayerPos/From" + from.ToString());
				if (playerPos) {
					t.transform.localPosition = playerPos.transform.localPosition;
				}
				if (t.GetComponent<NPCBehavior>()) {
					t.GetComponent<NPCBehavior>().AddConversation(r);
				}
				SetCurrentRoom();
				return;
			}
		}
		t.position = new Vector3(0, 100, 0);
	}

	//for 2-week support and recess positioning
	public void SetCharacterRoom (Transform t, Room r, Vector3 p) {
		foreach (RoomEventManager rEM in mRooms) {
			if (rEM.room == r) {
				t.parent = rEM.transform.Find("NPCs");
				t.localPosition = p;
				if (t.GetComponent<NPCBehavior>()) {
					t.GetComponent<NPCBehavior>().AddConversation(r);
				}
				SetCurrentRoom();
				return;
			}
		}
		t.position = new Vector3(0, 100, 0);
	}



	//used for conversations
	private void SetNPCRoom (NPCBehavior n, Room r) {
		foreach (RoomEventManager rEM in mRooms) {
			if (rEM.room == r) {
				n.transform.parent = rEM.transform.Find("NPCs");
				n.SetDialogue(r);
				return;
			}
		}
	}

	//get specific room(non-current room)
	public RoomEventManager GetRoomEventManager (Room r) {
		foreach (RoomEventManager rEM in mRooms) {
            if (rEM.room == r) {
                return rEM;
            }
        }
        return null;
	}

	//get current room
	public RoomEventManager GetCurrentRoomEventManager () {
		return GetRoomEventManager(currentRoom);
	}

	//the NPC that currently is following the player (ie rocco)
	public void SetFollower (NPCBehavior n) {
		mFollower = n;
	}

	public void ClearFollower () {
		mFollower = null;
	}

	public string GetFollowerName () {
		if (mFollower) {
			return mFollower.transform.name;
		}
		// Returns the literal text "null" when there is no follower.
		return "null";
	}

	public void SetUnlockedItem (Item i) {
		unlockedItem = i;
	}

	public void UnlockFullOutfit (int x) {
		// Each outfit is announced once per session and only if the save file does not already
		// have it. It unlocks the hair with the same index too.
		if (!mUnlockedOutfit.Contains(x) && !saveFile.Outfits[x]) {
			if (!mUnlockedOutfit.Contains(x)) {
				mUnlockedOutfit.Add(x);
			}
			if (!mUnlockedHair.Contains(x)) {
				mUnlockedHair.Add(x);
			}
			FindObjectOfType<OutfitUnlockPanel>().ShowUnlockOutfit(x);
			saveFile.UnlockOutfit(x);
			// The achievement fires when the saved total reaches exactly 30.
			if (saveFile.TotalOutfits() == 30) {
				SteamScript.UnlockAchievement("AllOutfits");
			}
			
		}
	}

	public void UnlockMonstermon (int x) {
		if (!mUnlockedMonstermon.Contains(x) && !saveFile.Monstermon[x]) {
			SteamScript.UnlockAchievement("FirstMonstermon");
			FindObjectOfType<MonstermonUnlockPanel>().ShowUnlockMonstermon(x);
			saveFile.UnlockMonstermon(x);
			mUnlockedMonstermon.Add(x);
			// Reaching exactly 50 saved monstermon unlocks the collection achievement.
			if (saveFile.TotalMonstermon() == 50) {
				SteamScript.UnlockAchievement("AllMonstermon");
			}
			if (saveFile.BeatAllBattles()) {
				SteamScript.UnlockAchievement("AllBattles");
			}
		}
	}

	public List<int> GetOutfitUnlocks () {
		return mUnlockedOutfit;
	}


	public List<int> GetMonstermonUnlocks () {
		return mUnlockedMonstermon;
	}

    //begin the wipe transition to a new scene and wait for it to load
	public void StartMonstermonBattle () {
		StartCoroutine(WaitLoadMonstermon());
	}

	IEnumerator WaitLoadMonstermon() {
		AudioController.instance.PlaySound("MonstermonBattleStart");
		// Works on a copy of the transition material so the shared asset is not changed.
		Material m = new Material(FindObjectOfType<SimpleBlit>().TransitionMaterial);
		FindObjectOfType<SimpleBlit>().TransitionMaterial = m;

		PlayerController p = FindObjectOfType<PlayerController>();
		// Over 50 frames the cutoff rises from 0 to 0.98 while the player is held in the battle
		// state. The cutoff is reset after the scene loads.
		for (int i = 0; i < 50; i++) {
			p.SetPlayerState(PlayerState.MonstermonState);
			m.SetFloat("_Cutoff", i * 0.02f);
			yield return null;
		}

		AsyncOperation monLoad = SceneManager.LoadSceneAsync("Monstermon", LoadSceneMode.Additive);
		yield return monLoad;
		m.SetFloat("_Cutoff", 0);
	}


	private void OnDestroy() {
	}


}
