/*
 * Runs one NPC through the school day's time slots, driven by world flags held in
 * EnvironmentController. CheckStatus reads those flags once per time of day and sets up
 * conversations, scene objects and callbacks on each room's event manager. Those callbacks then
 * move the character between rooms, put the player into AnimState, and open conversations through
 * Interact or StartWaitToInteract. Killing the player happens in two steps: KillPlayer stores a
 * death index in mKillIndex and starts the approach, and CallDeath later passes that index to the
 * UI, so CallDeath is only meaningful after a KillPlayer call. DOTween OnComplete chains put the
 * elevator door moves, walks and fades in order.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Janitor : NPCBehavior
{
	/// <summary>
	/// Sets up the given time slot. The closet hook and the bloody look are applied before the
	/// switch for every value of t, but the closet hook is skipped when the WorldEventManager's
	/// time is EndTime. For any TimeOfDay outside the four cases, only those two steps run.
	/// </summary>
	public override void CheckStatus(TimeOfDay t)
	{
		if (EnvironmentController.Instance.ContainsFlag(Flag.UnlockedCloset) && FindObjectOfType<WorldEventManager>().time != TimeOfDay.EndTime)
		{
			// GameObject.Find looks the trigger up by its scene name, so if no object is named
			// ClosetTrigger, GetComponent is called on null and throws.
			GameObject.Find("ClosetTrigger").GetComponent<ObjectInteractable>().AddTriggerEvent(delegate
			{
				EnvironmentController.Instance.FadeOutRoom(Room.JanitorCloset);
			});
		}
		if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorKilledStevie))
		{
			this.ApplyBloody();
		}
		switch (t)
		{
		case TimeOfDay.MorningTime:
			// JanitorToldGaveContract wins over JanitorGaveContractToBob. With neither flag set,
			// the current conversation is left as it is.
			if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorToldGaveContract))
			{
				this.SetCurrentConversation(20);
			}
			else if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorGaveContractToBob))
			{
				this.SetCurrentConversation(10);
			}
			// Registered every morning whichever conversation was picked. GoKillStevie later
			// removes this same slot-4 entry and registers the hall monitor's ending in its place.
			EnvironmentController.Instance.GetRoomEventManager(Room.BathroomBoy).AddRoomAction(4, this.face, this.EndBathroomBoyMorningTime);
			break;
		case TimeOfDay.LunchTime:
			// There are two lunch branches. After the morning is completed, Bob is taken out of
			// view, this character waits in the girls' bathroom, and the cafeteria start action
			// calls out to the player. Otherwise he mops the cafeteria puddle.
			if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorCompletedMorningTime))
			{
				// y = 1000 puts Bob far outside the view while BobBody stays active, which the
				// next line needs because it finds BobBody by name.
				this.GetNPC("Bob").SetPosition(new Vector3(0f, 1000f, 0f));
				GameObject.Find("BobBody").transform.Find("BobRoot").GetComponent<Animator>().SetTrigger("Dead");
				EnvironmentController.Instance.SetCharacterRoom(base.transform, Room.BathroomGirl, new Vector3(0.53f, -0.845f, 0f));
				this.GetNPC("HallMonitor").SetCurrentConversation(1);
				// CallAtLunch in turn registers a slot-4 kill entry in six rooms.
				EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddStartAction(this.CallAtLunch, true);
				this.ApplyBloody();
				this.SetCurrentConversation(12);
			}
			else
			{
				// This flag was already checked before the switch, so ApplyBloody runs twice here;
				// its guard makes the second call do nothing.
				if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorKilledStevie))
				{
					this.ApplyBloody();
					EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddStartAction(this.KillPlayerForMorningTime);
				}
				// Without GaveMontyLaser, the puddle finish is registered with an active and an
				// inactive callback. With it, JanitorDead is set instead, and both
				// FinishMoppingPuddle variants return at once if they are reached.
				if (!EnvironmentController.Instance.ContainsFlag(Flag.GaveMontyLaser))
				{
					EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddRoomAction(1, this.face, this.FinishMoppingPuddle, this.FinishMoppingPuddleInactive);
				}
				else
				{
					EnvironmentController.Instance.AddFlag(Flag.JanitorDead);
				}
				// Mopping and the CafeteriaPuddleNotRemoved flag apply in both sub-cases. The
				// finish callbacks later replace that flag with CafeteriaPuddleRemoved.
				this.StartMopping();
				EnvironmentController.Instance.AddFlag(Flag.CafeteriaPuddleNotRemoved);
				GameObject.Find("BobBody").SetActive(false);
			}
			break;
		case TimeOfDay.RecessTime:
			// Conversation 20 is the recess default. It is replaced with 600 only when neither
			// JanitorDead nor JanitorGaveChainsaw is set and BillyKilledApplegate is.
			this.SetCurrentConversation(20);
			if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorDead))
			{
				base.SetPosition(0f, 100f, 0f);
			}
			else if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorGaveChainsaw))
			{
				// Shows the shelf prop, the blood puddle and every stain child by enabling their
				// renderers; the objects must already be present in the scene.
				GameObject.Find("ChainsawShelfProp").GetComponent<SpriteRenderer>().enabled = true;
				GameObject.Find("BobBloodPuddle").GetComponent<SpriteRenderer>().enabled = true;
				foreach (SpriteRenderer spriteRenderer in GameObject.Find("BobBloodStains").GetComponentsInChildren<SpriteRenderer>())
				{
					spriteRenderer.enabled = true;
				}
			}
			else if (EnvironmentController.Instance.ContainsFlag(Flag.BillyKilledApplegate))
			{
				this.SetCurrentConversation(600);
			}
			break;
		case TimeOfDay.SupportTime:
			// This check is not exclusive with the next one: with both JanitorDead and
			// JanitorPennyFellDownStairs set, the character is moved off-screen first and then
			// placed in the Dumpster room.
			if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorDead))
			{
				base.SetPosition(0f, 100f, 0f);
			}
			if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorPennyFellDownStairs))
			{
				// The dumpster gets two hooks: Interact as a start action, and StartKillAtDumpster
				// in slot 4, which rings the bell and waits into conversation 20.
				EnvironmentController.Instance.GetRoomEventManager(Room.Dumpster).AddStartAction(this.Interact, true);
				EnvironmentController.Instance.SetCharacterRoom(base.transform, Room.Dumpster, new Vector3(0.7f, -0.25f));
				GameObject gooTrigger = GameObject.Find("GooTrigger");
				gooTrigger.GetComponent<BoxCollider2D>().enabled = true;
				foreach (SpriteRenderer spriteRenderer in gooTrigger.GetComponentsInChildren<SpriteRenderer>())
				{
					spriteRenderer.enabled = true;
				}
				GameObject.Find("StevieSplatter").GetComponent<SpriteRenderer>().enabled = true;
				// Makes the body, the bags and the gate usable, then opens the gate.
				GameObject.Find("StevieBody").GetComponent<ObjectInteractable>().SetObjectStatus(true);
				GameObject.Find("DeadBodyBags").GetComponent<ObjectInteractable>().SetObjectStatus(true);
				GameObject.Find("Gate").GetComponent<ObjectInteractable>().OpenGate();
				EnvironmentController.Instance.GetRoomEventManager(Room.Dumpster).AddRoomAction(4, this.face, this.StartKillAtDumpster);
			}
			else
			{
				this.SetCurrentConversation(600);
			}
			break;
		}
	}

	/// <summary>
	/// Checks pCurrentExpression first, so while it is already Bloody the expression and sprite
	/// swap are skipped. Because ApplySprites replaces the left arm, calling this after
	/// StartMopping would drop the mop arm sprite.
	/// </summary>
	public void ApplyBloody()
	{
		if (this.pCurrentExpression != FacialExpression.Bloody)
		{
			this.SetFacialExpression(FacialExpression.Bloody, "Bloody");
			this.ApplySprites(this.mBloodySprites);
		}
	}

	/// <summary>
	/// Needs at least four sprites: index 1 goes to the body, 2 to the right arm and 3 to the left
	/// arm, and index 0 is not read. A shorter array throws IndexOutOfRangeException.
	/// </summary>
	public void ApplySprites(Sprite[] s)
	{
		base.transform.Find("JanitorRoot/bodyBone/body").GetComponent<SpriteRenderer>().sprite = s[1];
		base.transform.Find("JanitorRoot/armRightBone/armRight").GetComponent<SpriteRenderer>().sprite = s[2];
		base.transform.Find("JanitorRoot/armLeftBone/armLeft").GetComponent<SpriteRenderer>().sprite = s[3];
	}

	/// <summary>
	/// Faces by mirroring the x scale: right sets x to -1 and left sets it to 1. UseChainsaw reads
	/// this sign to flip the chainsaw sprite.
	/// </summary>
	public override void SetDirection(bool right)
	{
		if (!right)
		{
			base.transform.localScale = new Vector3(1f, 1f, 1f);
			return;
		}
		base.transform.localScale = new Vector3(-1f, 1f, 1f);
	}

	private void GetContract()
	{
		EnvironmentController.Instance.GetItem(Item.Contract);
	}

	/// <summary>
	/// Each of these small KillPlayer wrappers only chooses the death index that KillPlayer stores
	/// for CallDeath.
	/// </summary>
	private void KillPlayerHistory()
	{
		this.KillPlayer(0);
	}

	private void KillPlayerClog()
	{
		this.KillPlayer(61);
	}

	/// <summary>
	/// After this runs, entering either downstairs or the dumb classroom makes this character
	/// appear there and wait one second into conversation 110.
	/// </summary>
	private void MorningTimePhase1()
	{
		EnvironmentController.Instance.GetRoomEventManager(Room.Downstairs).AddRoomAction(4, this.face, this.KillDownstairsMorningTimePhase1, 0);
		EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddRoomAction(4, this.face, this.KillDumbClassMorningTimePhase1, 0);
	}

	private void KillPlayerNoDeclaration()
	{
		this.KillPlayer(52);
	}

	/// <summary>
	/// Uses index 37 if Stevie was killed, otherwise 36.
	/// </summary>
	private void KillPlayerFail1MorningTime()
	{
		if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorKilledStevie))
		{
			this.KillPlayer(37);
			return;
		}
		this.KillPlayer(36);
	}

	private void KillDownstairsMorningTimePhase1()
	{
		// Does nothing once the morning is completed. The room change happens only when he is not
		// already downstairs, so an existing position there is kept.
		if (!EnvironmentController.Instance.ContainsFlag(Flag.JanitorCompletedMorningTime))
		{
			if (this.GetCurrentRoom() != Room.Downstairs)
			{
				EnvironmentController.Instance.SetCharacterRoom(base.transform, Room.Downstairs, Room.BathroomBoy);
			}
			this.SetCameraTarget();
			this.player.SetPlayerState(PlayerState.AnimState);
			base.StartWaitToInteract(1f, 110);
		}
	}

	public void KillDumbClassMorningTimePhase1()
	{
		// Unlike the downstairs version, this has no completion check and always moves him in from
		// Downstairs.
		EnvironmentController.Instance.SetCharacterRoom(base.transform, Room.DumbClassroom, Room.Downstairs);
		this.SetCameraTarget();
		this.player.SetPlayerState(PlayerState.AnimState);
		base.StartWaitToInteract(1f, 110);
	}

	/// <summary>
	/// Starts two walks at once. When the player's walk finishes, the downstairs room fades out.
	/// When this character's walk finishes, he is placed beside Stevie downstairs, Stevie's trigger
	/// is disabled, and KillStevieDownstairs is set as the downstairs start action. The last three
	/// lines swap the boys' bathroom morning ending from this class to the hall monitor and drop
	/// the dumb classroom entry.
	/// </summary>
	private void GoKillStevie()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		this.SetCameraTarget();
		this.WalkToPoint(new Vector3(1.2f, -1.24f, -1.29f), 1.5f, delegate
		{
			// Keeps Stevie's current y so the two stand level.
			EnvironmentController.Instance.SetCharacterRoom(base.transform, Room.Downstairs, new Vector3(0.255f, this.GetNPC("Stevie").transform.position.y));
			GameObject.Find("StevieTrigger").GetComponent<BoxCollider2D>().enabled = false;
			this.ClearCameraTarget();
			EnvironmentController.Instance.GetRoomEventManager(Room.Downstairs).AddStartAction(this.KillStevieDownstairs, true);
			this.SetDirection(left);
		});
		this.player.WalkToPoint(new Vector3(1.2f, -1.24f), 1.8f, delegate
		{
			EnvironmentController.Instance.FadeOutRoom(Room.Downstairs);
		});
		EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).RemoveRoomAction(4, this.KillDumbClassMorningTimePhase1);
		EnvironmentController.Instance.GetRoomEventManager(Room.BathroomBoy).RemoveRoomAction(4, this.EndBathroomBoyMorningTime);
		EnvironmentController.Instance.GetRoomEventManager(Room.BathroomBoy).AddRoomAction(4, FindObjectOfType<HallMonitor>().face, FindObjectOfType<HallMonitor>().EndBathroomBoyMorningTime);
	}

	/// <summary>
	/// Conversation 0 starts immediately. Setting dontTurnAround on both keeps them facing each
	/// other. JanitorKilledStevie is later read by CheckStatus for the bloody look and by
	/// KillPlayerFail1MorningTime to pick index 37.
	/// </summary>
	public void KillStevieDownstairs()
	{
		this.Interact(0);
		this.SetDirection(left);
		this.dontTurnAround = true;
		this.GetNPC("Stevie").dontTurnAround = true;
		this.GetNPC("Stevie").SetCurrentConversation(50);
		EnvironmentController.Instance.AddFlag(Flag.JanitorKilledStevie);
	}

	private void KillStevie()
	{
		GameObject.Find("StevieTrigger").GetComponent<BoxCollider2D>().enabled = false;
		// 3 standing and 5 grounded hits, the same counts KillPlayer uses against the player.
		this.KillNPC(this.GetNPC("Stevie"), 3, 5);
		FindObjectOfType<Stevie>().StopLookAround();
	}

	private void CallOtherMonitor()
	{
		NPCBehavior npc = NPCManager.instance.GetNPC("HallMonitor");
		// Places the hall monitor downstairs at y = 1, then walks it to y = 0.15.
		EnvironmentController.Instance.SetCharacterRoom(npc.transform, Room.Downstairs, new Vector3(0f, 1f, 0f));
		npc.WalkToY(0.15f, 1f, null);
		FindObjectOfType<Stevie>().AddEndMorningTimeCrippled();
	}

	private void WalkToElevator()
	{
		this.dontTurnAround = false;
		this.player.SetPlayerState(PlayerState.AnimState);
		this.WalkToPoint(new Vector3(-0.967f, -0.05f), 0f, delegate
		{
			this.player.SetPlayerState(PlayerState.WalkState);
		});
	}

	/// <summary>
	/// Without TalkToJanitorElevatorKey, rings the bell and waits into conversation 100. With it,
	/// there is no bell and the conversation is 110. Both paths lock the player and focus the
	/// camera.
	/// </summary>
	private void EndBathroomBoyMorningTime()
	{
		if (!EnvironmentController.Instance.ContainsFlag(Flag.TalkToJanitorElevatorKey))
		{
			this.player.SetPlayerState(PlayerState.AnimState);
			base.StartWaitToInteract(1f, 100);
			AudioController.instance.PlaySound("Bell");
			this.SetCameraTarget();
			return;
		}
		this.player.SetPlayerState(PlayerState.AnimState);
		this.SetCameraTarget();
		base.StartWaitToInteract(1f, 110);
	}

	private void PlayerWalkToJanitor()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		this.ClearCameraTarget();
		// Targets 0.2 to his left, or 0.2 to his right when the player stands to his right. For
		// example, with him at x = 1.0 and the player at 1.5, the target is 1.0 - 0.2 + 0.4 = 1.2.
		Vector3 v = this.transform.localPosition + new Vector3(-0.2f, 0f);
		if (this.player.transform.position.x > this.transform.position.x)
		{
			v += new Vector3(0.4f, 0f);
		}
		this.player.WalkToPoint(v, 0f, delegate
		{
			// Opens conversation 111 before the morning is completed and 445 after.
			if (!EnvironmentController.Instance.ContainsFlag(Flag.JanitorCompletedMorningTime))
			{
				this.Interact(111);
				return;
			}
			this.Interact(445);
		});
	}

	private void ChangeToLunch()
	{
		EnvironmentController.Instance.FadeOutScene(TimeOfDay.LunchTime);
		this.ClearCameraTarget();
	}

	private void HallMonitorWalkOff()
	{
		// The Upstairs conversation is set right away, before the walk ends and before the room
		// change in the callback.
		NPCBehavior npc = NPCManager.instance.GetNPC("HallMonitor");
		npc.WalkToY(1f, 1f, delegate
		{
			EnvironmentController.Instance.SetCharacterRoom(npc.transform, Room.Upstairs, new Vector3(0f, -0.7f, 0f));
		});
		npc.conversations[Room.Upstairs].currentConversation = 200;
	}

	/// <summary>
	/// Trades the elevator key for the walkie-talkie.
	/// </summary>
	private void GiveElevatorKey()
	{
		EnvironmentController.Instance.UseItem(Item.ElevatorKey);
		EnvironmentController.Instance.GetItem(Item.WalkieTalkie);
	}

	/// <summary>
	/// Opens the doors (right to 0.362, left to -0.362, over 1 s each), walks him in, lowers his
	/// sprite order to -9, then closes them back to ±0.115. Only the left door's tween drives the
	/// chain, and the player returns to WalkState only once it finishes closing.
	/// </summary>
	private void JanitorEnterElevator()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		AudioController.instance.PlaySound("Elevator");
		GameObject.Find("ElevatorDoorRight").transform.DOLocalMoveX(0.362f, 1f, false);
		GameObject.Find("ElevatorDoorLeft").transform.DOLocalMoveX(-0.362f, 1f, false).OnComplete(delegate
		{
			this.WalkToPoint(new Vector3(-0.97f, 0.1f), 1f, delegate
			{
				base.SetSpriteOrder(-9);
				GameObject.Find("ElevatorDoorRight").transform.DOLocalMoveX(0.115f, 1f, false);
				GameObject.Find("ElevatorDoorLeft").transform.DOLocalMoveX(-0.115f, 1f, false).OnComplete(delegate
				{
					this.player.SetPlayerState(PlayerState.WalkState);
				});
			});
		});
	}

	private void GetWalkieTalkie()
	{
		EnvironmentController.Instance.GetItem(Item.WalkieTalkie);
	}

	/// <summary>
	/// JanitorKilledBob is set straight away, not when the walk completes.
	/// </summary>
	private void GoKillBob()
	{
		this.WalkToPoint(new Vector3(1.2f, -1.24f, -1.29f), 2f, delegate
		{
			EnvironmentController.Instance.SetCharacterRoom(base.transform, Room.BathroomGirl, new Vector3(0.316f, -0.139f, -0.189f));
		});
		EnvironmentController.Instance.AddFlag(Flag.JanitorKilledBob);
	}

	private void RadioBob()
	{
		this.GetNPC("Bob").SetCurrentConversation(40);
	}

	private void UseJanitorKey()
	{
		EnvironmentController.Instance.UseItem(Item.JanitorKey);
	}

	private void GetHammer()
	{
		EnvironmentController.Instance.GetItem(Item.Hammer);
	}

	private void GetShovel()
	{
		EnvironmentController.Instance.GetItem(Item.Shovel);
	}

	private void GetScrewdriver()
	{
		EnvironmentController.Instance.GetItem(Item.Screwdriver);
	}

	private void StartNuggetEndConversation()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		AudioController.instance.PlaySound("Bell");
		this.GetNPC("Nugget").StartWaitToInteract(1f, 2);
	}

	/// <summary>
	/// Registers the kill and the unclog move as the next boys' bathroom action, together with this
	/// face.
	/// </summary>
	public void AddToiletClogEvent()
	{
		EnvironmentController.Instance.GetRoomEventManager(Room.BathroomBoy).AddNextRoomAction(this.face, this.KillPlayerForClog, this.MoveToUnclog);
	}

	private void KillPlayerForClog()
	{
		this.WalkToPlayer();
		this.Interact(90);
	}

	private void MoveToUnclog()
	{
		// VisibleOutsideMask hides the part of the arm under the enabled stall mask.
		base.transform.Find("JanitorRoot/armLeftBone/armLeft").GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
		// ClogStall1 selects stall 1, otherwise stall 2. In either case the stall swaps sprites,
		// enables its mask, disables its collider, and he stands at that stall's x, facing left
		// and mopping.
		if (EnvironmentController.Instance.ContainsFlag(Flag.ClogStall1))
		{
			GameObject.Find("BoysStall1").GetComponent<ObjectInteractable>().SwapSprites();
			GameObject.Find("Stall1SpriteMask").GetComponent<SpriteMask>().enabled = true;
			GameObject.Find("BoysStall1").GetComponent<BoxCollider2D>().enabled = false;
			base.SetPosition(-1.846f, -0.21f, 0f);
		}
		else
		{
			GameObject.Find("BoysStall2").GetComponent<ObjectInteractable>().SwapSprites();
			GameObject.Find("Stall2SpriteMask").GetComponent<SpriteMask>().enabled = true;
			GameObject.Find("BoysStall2").GetComponent<BoxCollider2D>().enabled = false;
			base.SetPosition(-0.992f, -0.21f, 0f);
		}
		this.SetCurrentConversation(94);
		this.SetDirection(left);
		this.StartMopping();
	}

	private void GetOglebop()
	{
		// Removes the card flag and unlocks entry 48.
		EnvironmentController.Instance.RemoveFlag(Flag.JanitorHasCard);
		EnvironmentController.Instance.UnlockMonstermon(48);
	}

	private void KillPlayerForMorningTime()
	{
		this.StopMopping();
		this.Interact(10);
	}

	private void WalkToKillPlayerCafeteria()
	{
		this.WalkToPlayer(delegate
		{
			this.Interact(11);
		});
	}

	private void KillPlayerFailedMorningTime()
	{
		this.KillPlayer(37);
	}

	private void ShowDeathSlipAndFall()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		this.UI.CallDeath(5);
	}

	/// <summary>
	/// Returns at once if JanitorDead is set. The puddle flags are swapped before the 1 s fade to
	/// zero alpha. After the fade, CarlaStartedFoodFight sends him to (0.36, -0.43) angry with
	/// conversation 3. Otherwise he walks to his resting point, faces left, takes conversation 2,
	/// and moves LunchLady from node 16 to 17.
	/// </summary>
	public void FinishMoppingPuddle()
	{
		if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorDead))
		{
			return;
		}
		GameObject puddle = GameObject.Find("CafeteriaPuddle");
		EnvironmentController.Instance.RemoveFlag(Flag.CafeteriaPuddleNotRemoved);
		EnvironmentController.Instance.AddFlag(Flag.CafeteriaPuddleRemoved);
		this.player.SetPlayerState(PlayerState.AnimState);
		this.SetCameraTarget();
		puddle.GetComponent<SpriteRenderer>().DOFade(0f, 1f).OnComplete(delegate
		{
			this.SetAnimatorBool("IsMopping", false);
			if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaStartedFoodFight))
			{
				this.WalkToPoint(new Vector3(0.36f, -0.43f), 0f, delegate
				{
					this.SetAnimatorTrigger("Angry");
					this.SetFacialExpression(FacialExpression.Angry);
					this.SetCurrentConversation(3);
					this.player.SetPlayerState(PlayerState.WalkState);
					this.ClearCameraTarget();
				});
				return;
			}
			this.WalkToPoint(new Vector3(2.22f, -0.58f, -0.63f), 1f, delegate
			{
				this.SetDirection(left);
				this.SetCurrentConversation(2);
				this.ClearCameraTarget();
				this.player.SetPlayerState(PlayerState.WalkState);
				if (this.GetNPC("LunchLady").GetCurrentConversation().NodeID == 16)
				{
					this.GetNPC("LunchLady").SetCurrentConversation(17);
				}
			});
		});
	}

	/// <summary>
	/// Reaches the same resting state without animation: he is placed at the same point, and the
	/// puddle renderer is switched off instead of faded. The food-fight choice here is
	/// BuggsFoodFight, which replaces conversation 2 with 501.
	/// </summary>
	public void FinishMoppingPuddleInactive()
	{
		if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorDead))
		{
			return;
		}
		EnvironmentController.Instance.RemoveFlag(Flag.CafeteriaPuddleNotRemoved);
		EnvironmentController.Instance.AddFlag(Flag.CafeteriaPuddleRemoved);
		this.SetAnimatorBool("IsMopping", false);
		base.SetPosition(new Vector3(2.22f, -0.58f, -0.63f));
		this.SetCurrentConversation(2);
		GameObject.Find("CafeteriaPuddle").GetComponent<SpriteRenderer>().enabled = false;
		if (this.GetNPC("LunchLady").GetCurrentConversation().NodeID == 16)
		{
			this.GetNPC("LunchLady").SetCurrentConversation(17);
		}
		if (EnvironmentController.Instance.ContainsFlag(Flag.BuggsFoodFight))
		{
			this.SetCurrentConversation(501);
		}
	}

	/// <summary>
	/// The walkie-talkie call opens conversation 0 after one second. Each of the six rooms then
	/// gets its own slot-4 entry, so wherever the player goes next, he appears there.
	/// </summary>
	public void CallAtLunch()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		AudioController.instance.PlaySound("WalkieTalkie");
		base.StartWaitToInteract(1f, 0);
		EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddRoomAction(4, this.face, this.KillPlayerLunchCafeteria1, 0);
		EnvironmentController.Instance.GetRoomEventManager(Room.BathroomBoy).AddRoomAction(4, this.face, this.KillPlayerLunchBathroomBoy, 0);
		EnvironmentController.Instance.GetRoomEventManager(Room.Downstairs).AddRoomAction(4, this.face, this.KillPlayerLunchDownstairs, 0);
		EnvironmentController.Instance.GetRoomEventManager(Room.JanitorCloset).AddRoomAction(4, this.face, this.KillPlayerLunchCloset, 0);
		EnvironmentController.Instance.GetRoomEventManager(Room.Lounge).AddRoomAction(4, this.face, this.KillPlayerLunchLounge, 0);
		EnvironmentController.Instance.GetRoomEventManager(Room.BathroomGirl).AddRoomAction(4, this.face, this.KillPlayerLunchBathroomGirl, 0);
	}

	/// <summary>
	/// Starts at once without the one-second wait the other rooms use. JanitorGoGetChainsaw selects
	/// 447 over 444.
	/// </summary>
	private void KillPlayerLunchBathroomGirl()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		this.SetCameraTarget();
		if (!EnvironmentController.Instance.ContainsFlag(Flag.JanitorGoGetChainsaw))
		{
			this.Interact(444);
			return;
		}
		this.Interact(447);
	}

	private void KillPlayerLunchLounge()
	{
		this.EnterKillPlayerLunchPhase1(Room.Lounge, Room.Cafeteria);
	}

	private void KillPlayerLunchCafeteria1()
	{
		this.EnterKillPlayerLunchPhase1(Room.Cafeteria, Room.Downstairs);
	}

	private void KillPlayerLunchBathroomBoy()
	{
		this.EnterKillPlayerLunchPhase1(Room.BathroomBoy, Room.Downstairs);
	}

	private void KillPlayerLunchUpstairs()
	{
		this.EnterKillPlayerLunchPhase1(Room.Upstairs, Room.BathroomGirl);
	}

	private void KillPlayerLunchCloset()
	{
		this.EnterKillPlayerLunchPhase1(Room.JanitorCloset, Room.BathroomBoy);
	}

	/// <summary>
	/// He arrives through the elevator: sprite order -9 inside the car, back to 0 once the doors
	/// open, a straight walk out, and the conversation after the doors close.
	/// </summary>
	private void KillPlayerLunchDownstairs()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		AudioController.instance.PlaySound("Elevator");
		base.SetSpriteOrder(-9);
		EnvironmentController.Instance.SetCharacterRoom(base.transform, Room.Downstairs, new Vector3(-0.97f, 0.1f));
		this.SetCameraTarget();
		GameObject.Find("ElevatorDoorRight").transform.DOLocalMoveX(0.362f, 1f, false);
		GameObject.Find("ElevatorDoorLeft").transform.DOLocalMoveX(-0.362f, 1f, false).OnComplete(delegate
		{
			base.SetSpriteOrder(0);
			this.WalkStraightLine(new Vector3(-0.98f, -0.22f), 1f, delegate
			{
				GameObject.Find("ElevatorDoorRight").transform.DOLocalMoveX(0.115f, 1f, false);
				GameObject.Find("ElevatorDoorLeft").transform.DOLocalMoveX(-0.115f, 1f, false).OnComplete(delegate
				{
					if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorGoGetChainsaw))
					{
						this.Interact(447);
						return;
					}
					this.Interact(444);
				});
			});
		});
	}

	/// <summary>
	/// 'to' is the room he is placed in and 'from' the room he appears to enter from. For example,
	/// KillPlayerLunchLounge puts him in Lounge coming from Cafeteria. The same
	/// JanitorGoGetChainsaw flag picks 447 over 444 here, 448 over 445 in
	/// WalkToKillPlayerLunchPhase1, and index 7 over 38 in KillPlayerPhase1Lunch.
	/// </summary>
	private void EnterKillPlayerLunchPhase1(Room to, Room from)
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		EnvironmentController.Instance.SetCharacterRoom(base.transform, to, from);
		this.SetCameraTarget();
		if (!EnvironmentController.Instance.ContainsFlag(Flag.JanitorGoGetChainsaw))
		{
			base.StartWaitToInteract(1f, 444);
			return;
		}
		base.StartWaitToInteract(1f, 447);
	}

	private void WalkToKillPlayerLunchPhase1()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		this.WalkToPlayer(delegate
		{
			if (!EnvironmentController.Instance.ContainsFlag(Flag.JanitorGoGetChainsaw))
			{
				this.Interact(445);
				return;
			}
			this.Interact(448);
		});
	}

	private void KillPlayerPhase1Lunch()
	{
		if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorGoGetChainsaw))
		{
			this.KillPlayer(7);
			return;
		}
		this.KillPlayer(38);
	}

	private void GetKey()
	{
		EnvironmentController.Instance.GetItem(Item.JanitorKey);
	}

	private void GoMopBlood()
	{
		// Keeps his current y and moves only to x = -0.467.
		this.WalkToPoint(new Vector3(-0.467f, base.transform.localPosition.y, 0f), 1f, delegate
		{
			this.StartMopping();
		});
	}

	/// <summary>
	/// Consumes the chainsaw, empties the arm sprite, and parents the scene's JanitorChainsaw to
	/// the left arm at a fixed offset so it follows that bone. It is flipped when x scale is -1,
	/// which means facing right under SetDirection.
	/// </summary>
	private void UseChainsaw()
	{
		EnvironmentController.Instance.UseItem(Item.Chainsaw);
		base.transform.Find("JanitorRoot/armLeftBone/armLeft").GetComponent<SpriteRenderer>().sprite = this.emptyArmSprite;
		GameObject chainsaw = GameObject.Find("JanitorChainsaw");
		chainsaw.transform.SetParent(base.transform.Find("JanitorRoot/armLeftBone/armLeft"));
		chainsaw.transform.localPosition = new Vector3(-0.094f, 0.052f, -0.1f);
		chainsaw.GetComponent<SpriteRenderer>().flipX = (base.transform.localScale.x == -1f);
		this.SetAnimatorBool("IsMopping", false);
	}

	private void RunChainsaw()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		this.WalkToPoint(new Vector3(-0.0489f, -0.841f), 0f, delegate
		{
			this.SetDirection(left);
			AudioController.instance.PlaySound("Chainsaw");
			this.SetAnimatorTrigger("UseChainsaw");
			// Shakes for 5 s at strength 0.02; when the shake ends, the bell rings and
			// conversation 14 starts a second later.
			GameObject.Find("JanitorChainsaw").transform.DOShakePosition(5f, 0.02f, 50, 90f, false, false).OnComplete(delegate
			{
				AudioController.instance.PlaySound("Bell");
				base.StartWaitToInteract(1f, 14);
			});
		});
	}

	private void WalkToBobHead()
	{
		// Found before the walk and captured by the callback, which hides the head and stops its
		// BloodStream particles on arrival.
		GameObject bobHead = GameObject.Find("BobBody/BobRoot/Head_Bone/Head");
		this.WalkToPoint(new Vector3(-0.99f, -0.791f), 0f, delegate
		{
			bobHead.GetComponent<SpriteRenderer>().enabled = false;
			bobHead.transform.Find("BloodStream").GetComponent<ParticleSystem>().Stop();
		});
	}

	private void GetBobHead()
	{
		// The item is given only after he reaches the player.
		this.WalkToPlayer(delegate
		{
			EnvironmentController.Instance.GetItem(Item.BobHead);
		});
	}

	private void ReturnToLunch()
	{
		base.GoToNextArea();
	}

	private void EndJanitorClosetLunchDemo()
	{
		// Enters the closet from the boys' bathroom, walks up and opens conversation 1.
		EnvironmentController.Instance.SetCharacterRoom(base.transform, Room.JanitorCloset, Room.BathroomBoy);
		this.SetCameraTarget();
		this.player.SetPlayerState(PlayerState.AnimState);
		this.WalkToPlayer(delegate
		{
			this.Interact(1);
		});
	}

	private void EndJanitorBathroomLunchDemo()
	{
		this.SetCameraTarget();
		this.player.SetPlayerState(PlayerState.AnimState);
		this.WalkToPlayer(delegate
		{
			this.Interact(1);
		});
	}

	private void KillInCloset()
	{
		this.KillPlayer(7);
	}

	private void KillPlayerBathroomGirl()
	{
		this.KillPlayer(7);
	}

	private void EndUpstairsLunchDemo()
	{
	}

	private void UnlockJanitorOutfit()
	{
		EnvironmentController.Instance.UnlockFullOutfit(17);
	}

	/// <summary>
	/// Registers Penny's entry for five rooms in slot 3. The girls' bathroom start action opens 501
	/// if Penny fell down the stairs, otherwise 500.
	/// </summary>
	private void StartStudyHallMission()
	{
		Penny penny = FindObjectOfType<Penny>();
		EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddRoomAction(3, penny.face, penny.EnterCafeteria);
		EnvironmentController.Instance.GetRoomEventManager(Room.Downstairs).AddRoomAction(3, penny.face, penny.EnterDownstairs);
		EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddRoomAction(3, this.face, penny.EnterDumbClass);
		EnvironmentController.Instance.GetRoomEventManager(Room.Lounge).AddRoomAction(3, this.face, penny.EnterLounge);
		EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).AddRoomAction(3, this.face, penny.EnterUpstairs);
		EnvironmentController.Instance.GetRoomEventManager(Room.BathroomGirl).AddStartAction(delegate
		{
			this.SetCameraTarget();
			if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorPennyFellDownStairs))
			{
				this.Interact(501);
				return;
			}
			this.Interact(500);
		});
	}

	private void KickOutOfGirlsRoom()
	{
		this.ClearCameraTarget();
		EnvironmentController.Instance.FadeOutRoom(Room.Upstairs);
	}

	private void SetUpCleaningMission()
	{
		// Carla's Interact runs as the next Upstairs start action.
		EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).AddStartAction(this.GetNPC("Carla").Interact, true);
	}

	private void AddCarlaUpstairsTalkAboutCloset()
	{
		// Sets the hall monitor to 16, then makes Carla open conversation 7 on entering Upstairs.
		this.GetNPC("HallMonitor").SetCurrentConversation(16);
		EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).AddStartAction(delegate
		{
			this.GetNPC("Carla").Interact(7);
		}, true);
	}

	private void StartKillAtDumpster()
	{
		AudioController.instance.PlaySound("Bell");
		this.player.SetPlayerState(PlayerState.AnimState);
		this.SetCameraTarget();
		base.StartWaitToInteract(1f, 20);
	}

	private void KillPlayerDumpster()
	{
		this.KillPlayer(41);
	}

	private void SendBackToPlayground()
	{
		// Fades out to Recess and sets a plain Interact as the next Dumpster start action.
		EnvironmentController.Instance.FadeOutRoom(Room.Recess);
		EnvironmentController.Instance.GetRoomEventManager(Room.Dumpster).AddStartAction(this.Interact);
	}

	private void WalkToDumpster()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		this.WalkToPoint(new Vector3(1.11f, -0.18f, -0.23f), 1.5f, delegate
		{
			this.Interact(15);
		});
	}

	private void MoveBackFromDumpster()
	{
		this.WalkToPoint(new Vector3(0.892f, -0.28f), 0f, null);
	}

	private void RingBellDumpster()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		AudioController.instance.PlaySound("Bell");
		// Locks the player, rings the bell and waits one second into conversation 31.
		base.StartCoroutine(base.WaitToInteract(1f, 31));
	}

	private void FadeToEnd()
	{
		// Consumes StevieBody before fading out by scene name.
		EnvironmentController.Instance.UseItem(Item.StevieBody);
		EnvironmentController.Instance.FadeOutScene("EndTime");
	}

	private void WalkToPlayerForCompletion()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		this.WalkToPoint(new Vector3(-0.15f, -0.75f, -0.78f), 3f, delegate
		{
			// CompletedJanitor selects 701, otherwise 711.
			if (EnvironmentController.Instance.ContainsFlag(Flag.CompletedJanitor))
			{
				this.Interact(701);
				return;
			}
			this.Interact(711);
		});
	}

	private void KillPlayerEndDay()
	{
		this.KillPlayer(42);
	}

	private void GetToolbelt()
	{
		// Unlocks entry 35, gives the tool belt and marks it unlocked.
		EnvironmentController.Instance.UnlockMonstermon(35);
		EnvironmentController.Instance.GetItem(Item.ToolBelt);
		EnvironmentController.Instance.SetUnlockedItem(Item.ToolBelt);
	}

	private void FinishJanitor()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		// Once he is back at pStartPos, the player is sent to (0, -1.5) and the end-day screen
		// opens without waiting for that walk.
		this.WalkToPoint(this.pStartPos, 0f, delegate
		{
			this.player.WalkToPoint(new Vector3(0f, -1.5f), 0f, null);
			this.UI.OpenEndDay();
		});
	}

	/// <summary>
	/// Chooses the bloody or clean mop arm from the current expression, so ApplyBloody has to run
	/// first; CheckStatus's lunch branch keeps that order.
	/// </summary>
	public void StartMopping()
	{
		this.pAnimator.SetBool("IsMopping", true);
		if (this.pCurrentExpression == FacialExpression.Bloody)
		{
			base.transform.Find("JanitorRoot/armLeftBone/armLeft").GetComponent<SpriteRenderer>().sprite = this.moppingBloodySprite;
			return;
		}
		base.transform.Find("JanitorRoot/armLeftBone/armLeft").GetComponent<SpriteRenderer>().sprite = this.moppingSprite;
	}

	public void StopMopping()
	{
		this.pAnimator.SetBool("IsMopping", false);
		if (this.pCurrentExpression == FacialExpression.Bloody)
		{
			// In the bloody case the left arm goes back to mBloodySprites[3], the same sprite
			// ApplySprites sets.
			base.transform.Find("JanitorRoot/armLeftBone/armLeft").GetComponent<SpriteRenderer>().sprite = this.mBloodySprites[3];
			return;
		}
	}

	/// <summary>
	/// The hit counts and target name are handed to the animation events before the walk, and the
	/// attack starts on arrival. He stands 0.255 on his own side of the target: with him at x = 1.0
	/// and the target at 0.5, the offset is +0.255 and he stops at 0.755.
	/// </summary>
	public void KillNPC(NPCBehavior n, int standingHits, int groundedHits)
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		this.pAnimationEvents.SetTargetCharacter(n.transform.name);
		float offset = -0.255f;
		if (base.transform.position.x > n.transform.position.x)
		{
			offset = 0.255f;
		}
		this.pAnimationEvents.SetHitsForJanitor(standingHits, groundedHits);
		this.WalkToPoint(new Vector3(n.transform.localPosition.x + offset, n.transform.localPosition.y, n.transform.localPosition.z), 0f, delegate
		{
			this.SetAnimatorBool("IsAttacking", true);
		});
	}

	public void WalkToKillPoint(NPCBehavior n)
	{
		// Same side rule as KillNPC, with a tighter 0.167 gap, 0.04 added to y, z set to 0, and a
		// straight-line walk.
		float offset = -0.167f;
		if (base.transform.position.x > n.transform.position.x)
		{
			offset = 0.167f;
		}
		this.WalkStraightLine(new Vector3(n.transform.localPosition.x + offset, n.transform.position.y + 0.04f, 0f), 0.5f, delegate
		{
			this.SetAnimatorBool("IsAttacking", true);
		});
	}

	public void WalkToKillPointPlayer()
	{
		// Same as WalkToKillPoint but aimed at the player, turning to face them when the attack
		// starts.
		float offset = -0.167f;
		if (base.transform.position.x > this.player.transform.position.x)
		{
			offset = 0.167f;
		}
		this.WalkToPoint(new Vector3(this.player.transform.localPosition.x + offset, this.player.transform.localPosition.y + 0.04f, 0f), 0.5f, delegate
		{
			this.SetAnimatorBool("IsAttacking", true);
			this.FacePlayer();
		});
	}

	/// <summary>
	/// Gives control back as DialogueState if the UI dialogue is still running, otherwise as
	/// OptionState.
	/// </summary>
	public void ResolveAfterNPCKill()
	{
		if (this.UI.dialogueRunning)
		{
			this.player.SetPlayerState(PlayerState.DialogueState);
			return;
		}
		this.player.SetPlayerState(PlayerState.OptionState);
	}

	/// <summary>
	/// Uses the same 3 standing and 5 grounded hits and 0.255 side offset as KillNPC, but walks in
	/// a straight line. mKillIndex is overwritten on each call, so the latest call decides what
	/// CallDeath shows.
	/// </summary>
	public void KillPlayer(int x)
	{
		this.player.SetColliderEnabled(false);
		this.SetAnimatorBool("IsMopping", false);
		this.ClearCameraTarget();
		this.player.SetColliderEnabled(true);
		this.player.SetPlayerState(PlayerState.AnimState);
		this.pAnimationEvents.SetTargetCharacter("Player");
		this.pAnimationEvents.SetHitsForJanitor(3, 5);
		float offset = -0.255f;
		if (base.transform.position.x > this.player.transform.position.x)
		{
			offset = 0.255f;
		}
		this.WalkStraightLine(new Vector3(this.player.transform.localPosition.x + offset, this.player.transform.localPosition.y, this.player.transform.localPosition.z), 0f, delegate
		{
			this.FacePlayer();
			this.SetAnimatorBool("IsAttacking", true);
		});
		this.mKillIndex = x;
	}

	/// <summary>
	/// Shows the death for whatever index the last KillPlayer stored, or 0 if none.
	/// </summary>
	public void CallDeath()
	{
		this.UI.CallDeath(this.mKillIndex);
	}

	private void GetStruckByLightning()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		// Enables shadow collisions, sends the sprite to order -20, swaps the shadow for a scorch
		// mark, launches the exploded body from his position, then stops its physics after three
		// seconds.
		ExplodedBodyBehavior explodedBody = GameObject.Find("JanitorExplodedBody").GetComponent<ExplodedBodyBehavior>();
		base.EnableShadowCollisions();
		base.SetSpriteOrder(-20);
		base.HideShadow();
		base.ShowScorchMark();
		explodedBody.SetPosition(base.transform.localPosition);
		explodedBody.ApplyForce();
		FindObjectOfType<Principal>().WaitStrikeBuggs();
		base.StartCoroutine(this.WaitStopPhysics("Janitor", "JanitorExplodedBody"));
	}

	/// <summary>
	/// n is an NPC name and x a scene object name. After 3 s, it turns off that NPC's shadow
	/// collision and cancels the object's collisions.
	/// </summary>
	private IEnumerator WaitStopPhysics(string n, string x)
	{
		yield return new WaitForSeconds(3f);
		this.GetNPC(n).DisableShadowCollision();
		GameObject.Find(x).GetComponent<ExplodedBodyBehavior>().CancelCollisions();
	}

	/// <summary>
	/// Needs at least four entries; index 3 is the bloody left arm, read by ApplySprites and
	/// StopMopping.
	/// </summary>
	public Sprite[] mBloodySprites;

	/// <summary>
	/// Left-arm sprite shown while JanitorChainsaw is parented to the arm.
	/// </summary>
	public Sprite emptyArmSprite;

	/// <summary>
	/// Clean and bloody mop-arm sprites, chosen by StartMopping.
	/// </summary>
	public Sprite moppingSprite;

	public Sprite moppingBloodySprite;

	public Sprite mopSprite;

	/// <summary>
	/// Death index set by KillPlayer and read by CallDeath; it starts at 0.
	/// </summary>
	private int mKillIndex;
}
