/*
 * Drives one character through the story's time periods. CheckStatus runs per period and reads
 * EnvironmentController flags and items to pick a conversation id, a position or room, and which
 * scene triggers are enabled. It also registers room actions whose handlers later move this
 * character between rooms. The remaining methods are short scripted beats that mostly follow one
 * pattern: put the player in PlayerState.AnimState, walk this or another character with
 * WalkToPoint or WalkToPlayer, then continue in the completion delegate with Interact or by
 * restoring PlayerState.WalkState. Their shared state is the controller's flags and inventory, the
 * player state, the camera target and the dontTurnAround field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;

public class Penny : NPCBehavior
{
	/// <summary>
	/// Sprite that PennyHeadFlyOff puts on the body renderer in place of the normal body.
	/// </summary>
	public Sprite decapitatedBody;
	/// <summary>
	/// Periods without a case leave this character's state as it was, and so does any path inside a
	/// case that sets nothing.
	/// </summary>
	public override void CheckStatus (TimeOfDay t)
	{
		switch (t)
		{
			case TimeOfDay.SchoolYardTime:
				// The same handler is registered under key 4 with both the SideYard and Downstairs
				// room managers. EndSideYard checks the current room itself, so it behaves
				// correctly whichever room fires it.
				EnvironmentController.Instance.GetRoomEventManager (Room.SideYard).AddRoomAction (4, face, EndSideYard);
				EnvironmentController.Instance.GetRoomEventManager (Room.Downstairs).AddRoomAction (4, face, EndSideYard);
				break;
			case TimeOfDay.MorningTime:
				// Morning conversation table: StartInSmartClass missing gives 6. If befriended, 20
				// is set only with PennyTookContraband; without that flag nothing is set and the
				// previous conversation stays. If not befriended, the conversation is 1 with
				// contraband taken and 0 without it.
				if (EnvironmentController.Instance.ContainsFlag(Flag.StartInSmartClass))
				{
					if (EnvironmentController.Instance.ContainsFlag (Flag.PennyBefriended))
					{
						if (EnvironmentController.Instance.ContainsFlag (Flag.PennyTookContraband))
						{
							SetCurrentConversation (20);
						}
					}
					else
					{
						if (EnvironmentController.Instance.ContainsFlag (Flag.PennyTookContraband))
						{
							SetCurrentConversation (1);
						}
						else
						{
							SetCurrentConversation (0);
						}
					}
				}
				else
				{
					SetCurrentConversation (6);
				}
				break;
			case TimeOfDay.LunchTime:
				// Both recruitment flags are required. With only one of them set, nothing in this
				// case changes.
				if (EnvironmentController.Instance.ContainsFlag (Flag.BillyRecruitedBuggs) && EnvironmentController.Instance.ContainsFlag (Flag.BillyRecruitedCindy))
				{
					dontTurnAround = true;
					EnvironmentController.Instance.SetCharacterRoom (transform, Room.Office, new Vector3(-0.415f, -0.288f));
				}
				break;
			case TimeOfDay.RecessTime:
				if (EnvironmentController.Instance.ContainsFlag (Flag.BillyKilledApplegate))
				{
					// This trigger stays disabled until PennyJumpInNuggetHole turns it back on at
					// the end of the jump.
					GameObject.Find ("Recess/Interactables/CafeteriaTrigger").GetComponent<BoxCollider2D> ().enabled = false;
					SetPosition (new Vector3(2.319f, -0.525f));
					SetDirection (left);
					SetCurrentConversation (40);
				}
				break;
			case TimeOfDay.SupportTime:
				// The doll trigger is decided separately from the conversation chain below, so it
				// can be enabled together with any of those conversations.
				if (EnvironmentController.Instance.ContainsFlag (Flag.BuggsCompletedMorningTime))
				{
					GameObject.Find ("DollTrigger").GetComponent<BoxCollider2D> ().enabled = true;
				}
				// The checks run in priority order and the first match wins. For example,
				// ChangeToRobotics together with a held PurpleFlower gives 111, not 115.
				if (EnvironmentController.Instance.ContainsFlag (Flag.ChangeToChemistry))
				{
					SetCurrentConversation (60);
				}
				else if (EnvironmentController.Instance.ContainsFlag (Flag.ChangeToRobotics))
				{
					SetCurrentConversation (111);
				}
				else if (EnvironmentController.Instance.HasItem (Item.PurpleFlower))
				{
					SetCurrentConversation (115);
				}
				else
				{
					SetCurrentConversation (110);
				}
				break;
			case TimeOfDay.LairTime:
				SetFacialExpression (FacialExpression.Crying);
				dontTurnAround = true;
				break;
		}
	}

	/// <summary>
	/// Only JeromeBomb is checked here. Holding other contraband does not change the conversation.
	/// </summary>
	public void CheckContraband ()
	{
		if (EnvironmentController.Instance.HasItem (Item.JeromeBomb))
			SetCurrentConversation (20);
	}

	void PlayBeep ()
	{
	}

	/// <summary>
	/// Each item is used only if it is held, so any subset of the three is taken without error and
	/// other items are untouched.
	/// </summary>
	void TakeContraband ()
	{
		if (EnvironmentController.Instance.HasItem (Item.UltraBomb))
			EnvironmentController.Instance.UseItem (Item.UltraBomb);
		if (EnvironmentController.Instance.HasItem (Item.Lighter))
			EnvironmentController.Instance.UseItem (Item.Lighter);
		if (EnvironmentController.Instance.HasItem (Item.Firecracker))
			EnvironmentController.Instance.UseItem (Item.Firecracker);
	}

	void GetFriendshipBracelet ()
	{
		EnvironmentController.Instance.GetItem (Item.FriendshipBracelet);
	}

	/// <summary>
	/// Penny enters the current room from the matching source room, except Upstairs, which places
	/// her at a fixed point. In any other room she is not moved, but the camera and player lock
	/// still apply. After a 1 s wait she interacts with id 0 in SideYard and 123 everywhere else,
	/// Upstairs included.
	/// </summary>
	public void EndSideYard ()
	{
		if (EnvironmentController.currentRoom == Room.SideYard)
		{
			EnvironmentController.Instance.SetCharacterRoom (transform, Room.SideYard, Room.SchoolYard);
		}
		else if (EnvironmentController.currentRoom == Room.Downstairs)
		{
			EnvironmentController.Instance.SetCharacterRoom (transform, Room.Downstairs, Room.SchoolYard);
		}
		else if (EnvironmentController.currentRoom == Room.Upstairs)
		{
			EnvironmentController.Instance.SetCharacterRoom (transform, Room.Upstairs, new Vector3(0f, -1.127f));
		}
		SetCameraTarget ();
		player.SetPlayerState (PlayerState.AnimState);
		if (EnvironmentController.currentRoom == Room.SideYard)
		{
			StartWaitToInteract (1f, 0);
		}
		else
		{
			StartWaitToInteract (1f, 123);
		}
	}

	/// <summary>
	/// Unlike EndSideYard, this interacts immediately with no wait.
	/// </summary>
	void EndDownstairs ()
	{
		EnvironmentController.Instance.SetCharacterRoom (transform, Room.Downstairs, Room.SchoolYard);
		SetCameraTarget ();
		player.SetPlayerState (PlayerState.AnimState);
		Interact (0);
	}

	/// <summary>
	/// The bell plays before the walk starts. The contraband check happens on arrival, so it uses
	/// the inventory as it is at that moment.
	/// </summary>
	void WalkToPlayerSideYard ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		AudioController.instance.PlaySound ("Bell");
		WalkToPlayer (delegate {
			ClearCameraTarget();
			if (EnvironmentController.Instance.HasContraband ())
				Interact (7);
			else
				Interact (1);
		});
	}
	void GoToMorningTime ()
	{
		EnvironmentController.Instance.FadeOutScene (TimeOfDay.MorningTime);
	}

	/// <summary>
	/// Without contraband nothing happens at all, and the player is not locked.
	/// </summary>
	public void WalktoPlayerTakeContraband ()
	{
		if (EnvironmentController.Instance.HasContraband ())
		{
			player.SetPlayerState (PlayerState.AnimState);
			SetCameraTarget ();
			WalkToPlayer (delegate {
				Interact (21);
			});
		}
	}

	/// <summary>
	/// On arrival the camera moves to the Principal and dontTurnAround keeps Penny facing her set
	/// direction.
	/// </summary>
	void PennyFreeNugget ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		SetCameraTarget ();
		WalkToPoint (new Vector3(0.917f, -0.88f), 0f, delegate {
			dontTurnAround = true;
			Interact (52);
			GetNPC ("Principal").SetCameraTarget ();
		});
	}

	void UseBattery ()
	{
		EnvironmentController.Instance.UseItem (Item.Battery);
	}

	/// <summary>
	/// The laser is reset to its start point and tweened linearly over 0.3 s. All the consequences
	/// happen in OnComplete: the grate is hidden and the nugget freed, the Principal gets
	/// conversation 16 or 15 depending on PrincipalGaveLunchPass, and Penny interacts with id 53
	/// after 1 s. The laser then moves to another fixed position, so every call begins by placing
	/// it again.
	/// </summary>
	void ShootLaserNugget ()
	{
		GameObject laser = GameObject.Find ("PennyLaser");
		laser.transform.localPosition = new Vector3 (0.952f, -0.788f, -0.03f);
		AudioController.instance.PlaySound ("MontyLaser");
		SetCameraTarget ();
		laser.transform.DOLocalMove (new Vector3(1.916f, 0.038f, -0.03f), 0.3f, false).SetEase (Ease.Linear).OnComplete (delegate {
			dontTurnAround = false;
			SetFacialExpression (FacialExpression.Crying);
			AudioController.instance.PlaySound ("MetalClank");
			GameObject.Find ("GrateParticles").GetComponent<ParticleSystem> ().Play ();
			GameObject.Find ("NuggetGrate").GetComponent<SpriteRenderer> ().enabled = false;
			if (EnvironmentController.Instance.ContainsFlag(Flag.PrincipalGaveLunchPass))
			{
				GetNPC ("Principal").SetCurrentConversation (16);
			}
			else
			{
				GetNPC ("Principal").SetCurrentConversation (15);
			}
			StartWaitToInteract (1f, 53);
			FindObjectOfType<Nugget> ().FreeNuggetNoTalk ();
			laser.transform.localPosition = new Vector3 (-3.368f, -0.262f, -0.03f);
		});
	}

	/// <summary>
	/// On arrival Penny is parked at y 1000, far from the room's coordinates, before conversation
	/// 58 starts.
	/// </summary>
	void PennyWalkInside ()
	{
		SetCameraTarget ();
		WalkToPoint (new Vector3(0.217f, 0.4f), 0f, delegate {
			FindObjectOfType<Principal>().SetHappy();
			ClearCameraTarget();
			SetPosition(0f, 1000f, 0f);
			Interact (58);
		});
	}

	/// <summary>
	/// Both detection handlers use room action key 3. Bob's conversation and the
	/// PlayerBroughtRemote flag change at registration time, not when detection runs.
	/// </summary>
	public void AddRemoteDetectionEvents ()
	{
		EnvironmentController.Instance.GetRoomEventManager (Room.SchoolYard).AddRoomAction (3, face, RunDetectionSchoolYard);
		EnvironmentController.Instance.GetRoomEventManager (Room.Underground).AddRoomAction (3, face, RunDetectionUnderground);
		GetNPC ("Bob").SetCurrentConversation (170);
		EnvironmentController.Instance.AddFlag (Flag.PlayerBroughtRemote);
	}

	/// <summary>
	/// The branch is decided when the room action fires: 70 if PennyController is held, otherwise
	/// 75, each after a 1 s wait.
	/// </summary>
	void RunDetectionSchoolYard ()
	{
		AudioController.instance.PlaySound ("Beep");
		player.SetPlayerState (PlayerState.AnimState);
		SetCameraTarget ();
		if (EnvironmentController.Instance.HasItem (Item.PennyController))
		{
			StartWaitToInteract (1f, 70);
		}
		else
		{
			StartWaitToInteract (1f, 75);
		}
	}

	/// <summary>
	/// Interacts with 71 in SchoolYard and 1 in any other room, such as Underground.
	/// </summary>
	void WalkToPlayerRemote ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		WalkToPlayer (delegate {
			if (EnvironmentController.currentRoom == Room.SchoolYard)
				Interact (71);
			else
				Interact (1);
		});
	}

	/// <summary>
	/// The player's position is set inside the fade callback, so it happens only after the room
	/// change.
	/// </summary>
	void ForceDownstairs ()
	{
		EnvironmentController.Instance.FadeOutRoom (Room.Downstairs, delegate {
			player.transform.localPosition = new Vector3 (0f, -1.121f);
		});
	}

	/// <summary>
	/// Penny is moved from Underground into SchoolYard and interacts with id 0 after 1 s.
	/// </summary>
	void RunDetectionUnderground ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		EnvironmentController.Instance.SetCharacterRoom (GetNPC ("Penny").transform, Room.Underground, Room.SchoolYard);
		GetNPC ("Penny").SetCameraTarget ();
		GetNPC ("Penny").StartWaitToInteract (1f, 0);
	}

	/// <summary>
	/// Each PlayerShotByPenny wrapper passes its own id: 56 here, 40 for the lounge, 43 for the
	/// tree contraband and 25 for the stairs.
	/// </summary>
	void PlayerShotByPennyUpstairs ()
	{
		PlayerShotByPenny (56);
	}

	/// <summary>
	/// Giving the doll also removes ForceToStudyHall.
	/// </summary>
	void GiveDoll ()
	{
		EnvironmentController.Instance.RemoveFlag (Flag.ForceToStudyHall);
		EnvironmentController.Instance.UseItem (Item.Doll);
	}

	void GetDisc ()
	{
		EnvironmentController.Instance.GetItem (Item.PennyDisk);
	}

	/// <summary>
	/// With the car on the stairs Penny never enters Upstairs; the goo scene plays instead.
	/// </summary>
	public void EnterUpstairs ()
	{
		if (EnvironmentController.Instance.ContainsFlag (Flag.PutCarOnStairs))
		{
			EnableGooObjects ();
		}
		else
		{
			EnvironmentController.Instance.SetCharacterRoom (transform, Room.Upstairs, Room.Downstairs);
			Interact (0);
		}
	}

	void WalkToPlayerUpstairs ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		WalkToPlayer (delegate {
			Interact(1);
		});
	}

	public void EnterLounge ()
	{
		SetCameraTarget ();

		EnvironmentController.Instance.SetCharacterRoom (transform, Room.Lounge, Room.Cafeteria);
		Interact ();
	}

	void KillPlayerLounge ()
	{
		PlayerShotByPenny (40);
	}

	public void EnterCafeteria ()
	{
		SetCameraTarget ();

		EnvironmentController.Instance.SetCharacterRoom (transform, Room.Cafeteria, Room.Recess);
		Interact (200);
	}

	/// <summary>
	/// BobHead is checked before the walk, so picking up the head during the walk does not change
	/// the chosen id, 250 or 201.
	/// </summary>
	void WalkToPlayerCafeteria ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		if (EnvironmentController.Instance.HasItem (Item.BobHead))
		{
			WalkToPlayer (delegate {
				Interact (250);
				ClearCameraTarget ();
			});
		}
		else
		{
			WalkToPlayer (delegate {
				Interact (201);
				ClearCameraTarget ();
			});
		}
	}

	/// <summary>
	/// The destination depends on Penny's own room: (0, 0.54) in Downstairs and (1.9, -1.35)
	/// otherwise. On arrival she is moved to BathroomGirl. With the car on the stairs the goo plays
	/// after a delay; otherwise the Janitor interacts with 330 and JanitorDead is set.
	/// </summary>
	void LeaveCafeteria ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		Vector3 endPos = new Vector3 (1.9f, -1.35f);
		if (GetCurrentRoom () == Room.Downstairs)
		{
			endPos = new Vector3 (0f, 0.54f);
		}
		WalkToPoint (endPos, 0f, delegate {
			EnvironmentController.Instance.SetCharacterRoom (transform, Room.BathroomGirl);
			if (EnvironmentController.Instance.ContainsFlag (Flag.PutCarOnStairs))
			{
				StartCoroutine(WaitEnableGoo());
			}
			else
			{
				AudioController.instance.PlaySound ("WalkieTalkie");
				GetNPC ("Janitor").StartWaitToInteract (1f, 330);
				EnvironmentController.Instance.AddFlag (Flag.JanitorDead);
			}
		});
	}

	/// <summary>
	/// Timing from the start: goo at 1.5 s and the walkie-talkie at 3.5 s. EnableGooObjects
	/// schedules the Janitor's interaction 3 s after the goo, at 4.5 s.
	/// </summary>
	IEnumerator WaitEnableGoo ()
	{
		yield return new WaitForSeconds (1.5f);
		EnableGooObjects ();
		yield return new WaitForSeconds (2f);
		AudioController.instance.PlaySound ("WalkieTalkie");
	}

	/// <summary>
	/// Sets JanitorPennyFellDownStairs, shows the three goo sprites, enables the goo trigger and
	/// hides the toy car, all in the same frame. Only the Janitor's interaction is delayed, by 3 s.
	/// </summary>
	void EnableGooObjects ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		AudioController.instance.PlaySound ("Thud");
		FindObjectOfType<CameraController> ().CameraShake (0.25f);
		EnvironmentController.Instance.AddFlag (Flag.JanitorPennyFellDownStairs);
		GetNPC ("Janitor").StartWaitToInteract (3f, 310);
		GameObject.Find ("PennyGoo1").GetComponent<SpriteRenderer> ().enabled = true;
		GameObject.Find ("PennyGoo2").GetComponent<SpriteRenderer> ().enabled = true;
		GameObject.Find ("PennyGoo3").GetComponent<SpriteRenderer> ().enabled = true;
		GameObject.Find ("GooTrigger").GetComponent<BoxCollider2D> ().enabled = true;
		GameObject.Find ("ToyCarDownstairs").GetComponent<SpriteRenderer> ().enabled = false;
	}

	public void EnterDownstairs ()
	{
		EnvironmentController.Instance.SetCharacterRoom (transform, Room.Downstairs, Room.Cafeteria);
		SetCameraTarget ();

		Interact (200);
	}

	/// <summary>
	/// When the player stands at y above -0.01 and within 0.35 of x 0, Penny walks to a fixed spot
	/// instead of to the player. A player at (0.2, 0.1) takes the fixed-spot path; players at (0.5,
	/// 0.1) or (0, -0.5) are walked to. The two paths order their checks differently. With BobHead
	/// held and the car on the stairs, the fixed-spot path gives 10 and the walk-to-player path
	/// gives 250.
	/// </summary>
	void WalkToPlayerDownstairs ()
	{
		player.SetPlayerState (PlayerState.AnimState);

		if (player.transform.localPosition.y > -0.01f)
		{
			if (Mathf.Abs (player.transform.localPosition.x) < 0.35f)
			{
				WalkToPoint (new Vector3(-0.267f, -0.313f), 0f, delegate {
					ClearCameraTarget ();
					if (EnvironmentController.Instance.ContainsFlag (Flag.PutCarOnStairs))
					{
						Interact (10);
					}
					else if (EnvironmentController.Instance.HasItem (Item.BobHead))
					{
						Interact (250);
					}
					else
					{
						Interact (201);
					}
				});
				// Without this return the WalkToPlayer below would also start.
				return;
			}
		}
		WalkToPlayer (delegate {
			ClearCameraTarget ();
			if (EnvironmentController.Instance.HasItem (Item.BobHead))
			{
				Interact (250);
			}
			else if (!EnvironmentController.Instance.ContainsFlag (Flag.PutCarOnStairs))
			{
				Interact (201);
			}
			else
			{
				// Reached only when BobHead is not held and PutCarOnStairs is set.
				Interact (261);
			}
		});
	}

	void PlayerShotByPennyTreeContraband ()
	{
		PlayerShotByPenny (43);
	}

	void PlayerShotByPennyOnStairs ()
	{
		PlayerShotByPenny (25);
	}

	/// <summary>
	/// Without BobHead Penny stays out, and the Janitor's interaction 330 runs directly.
	/// </summary>
	public void EnterDumbClass ()
	{
		if (EnvironmentController.Instance.HasItem (Item.BobHead))
		{
			
			EnvironmentController.Instance.SetCharacterRoom (transform, Room.DumbClassroom, Room.Downstairs);
			Interact ();
		}
		else
		{
			GetNPC ("Janitor").Interact (330);
		}
	}

	void WalkToPlayerDumbClass ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		WalkToPlayer (delegate {
			Interact (1);
		});
	}
	void EscortToBathroom ()
	{
		EnvironmentController.Instance.FadeOutRoom (Room.BathroomBoy);
	}
	/// <summary>
	/// dontTurnAround is set on arrival so Penny keeps her facing during interaction 30.
	/// </summary>
	void WalkBackToFelix ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		WalkToPoint (new Vector3(0.92f, -0.68f), 0f, delegate {
			dontTurnAround = true;
			Interact (30);
		});
	}

	/// <summary>
	/// Nothing happens while BagOfWeed is held.
	/// </summary>
	public void PennyFindContraband ()
	{
		if (!EnvironmentController.Instance.HasItem (Item.BagOfWeed))
		{
			SetCameraTarget ();
			GetNPC ("Penny").Interact (25);
		}
	}

	void WalkToPlayerFoundContraband ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		WalkToPlayer (delegate {
			Interact (27);
			ClearCameraTarget ();
		});
	}

	/// <summary>
	/// The start action is added before FadeOutRoom is called. When the Cafeteria starts, Penny is
	/// placed at its left side, walks a short way and interacts with id 10.
	/// </summary>
	void GoInsideToGetShot ()
	{
		EnvironmentController.Instance.GetRoomEventManager (Room.Cafeteria).AddStartAction (delegate
		{
			player.SetPlayerState(PlayerState.AnimState);
			EnvironmentController.Instance.SetCharacterRoom (transform, Room.Cafeteria, new Vector3(-2.35f, -0.631f));
			WalkToPoint (new Vector3(-2f, -0.45f), 0f, delegate {
				Interact (10);
			});
		});

		EnvironmentController.Instance.FadeOutRoom (Room.Cafeteria);
	}

	/// <summary>
	/// dontTurnAround is cleared first. The player is unlocked when Felix arrives, not when this
	/// method returns.
	/// </summary>
	void FelixWalkBackToCindy ()
	{
		dontTurnAround = false;
		player.SetPlayerState (PlayerState.AnimState);

		GetNPC ("Felix").WalkToPoint (new Vector3(-1.6f, -0.145f), 0f, delegate {
			player.SetPlayerState (PlayerState.WalkState);
		});
	}

	/// <summary>
	/// The Flail flag set here is cleared at the start of RunThroughGate.
	/// </summary>
	public void GetStung ()
	{
		SetFacialExpression (FacialExpression.Stung);
		SetAnimatorBool ("Flail", true);
		Interact (20);
	}

	/// <summary>
	/// The gate is opened only once, guarded by RecessGateOpen. Its collider is disabled at once so
	/// Penny can pass, but the sprite swap waits in WaitToOpenGate. The bee sound stops as soon as
	/// the walk begins, not on arrival. On arrival the camera moves to Felix and Penny is parked in
	/// Downstairs at y 1000.
	/// </summary>
	void RunThroughGate ()
	{
		SetAnimatorBool ("Flail", false);
		player.SetPlayerState (PlayerState.AnimState);
		if (!EnvironmentController.Instance.ContainsFlag (Flag.RecessGateOpen))
		{
			GameObject.Find ("Gate").GetComponent<BoxCollider2D> ().enabled = false;
			EnvironmentController.Instance.AddFlag (Flag.RecessGateOpen);
			StartCoroutine (WaitToOpenGate ());
		}
		WalkToPoint (new Vector3 (0.07f, 0.738f, 0.67f), 2f, delegate {
			ClearCameraTarget ();
			GetNPC ("Felix").SetCameraTarget ();
			FindObjectOfType<Felix>().WalkToPlayerAfterBees ();
			EnvironmentController.Instance.SetCharacterRoom (transform, Room.Downstairs, new Vector3(0f, 1000f, 0f));
		});
		AudioController.instance.StopSound ("Bees");
	}

	/// <summary>
	/// Polls every frame until Penny's local y reaches 0.4. The walk targets y 0.738, so the swap
	/// happens partway through the walk.
	/// </summary>
	IEnumerator WaitToOpenGate ()
	{
		while (transform.localPosition.y < 0.4f)
		{
			yield return null;
		}
		GameObject.Find ("Gate").GetComponent<ObjectInteractable> ().SwapSprites ();
	}

	/// <summary>
	/// Ambient light is forced to black along with the room's lights.
	/// </summary>
	void PennyKillLightsOut ()
	{
		EnvironmentController.Instance.GetCurrentRoomEventManager ().SetLights (false);
		RenderSettings.ambientLight = Color.black;
		AudioController.instance.PlaySound ("PowerDown");
	}

	/// <summary>
	/// Three chained moves: to the hole's edge, where the masks and jump animation start; to
	/// (-0.943, -0.68) with 0.25; then down to y -1.53 with 0.5. Only after the last move is the
	/// cafeteria trigger re-enabled, the player unlocked and Penny moved into NuggetCave.
	/// </summary>
	void PennyJumpInNuggetHole ()
	{
		SetFacialExpression (FacialExpression.Snap1);
		player.SetPlayerState (PlayerState.AnimState);
		SetCameraTarget ();
		WalkToPoint (new Vector3 (-0.7f, -0.6f), 0f, delegate
		{
			EnableSpriteMasks ();
			GameObject.Find ("NuggetHoleMask").GetComponent<SpriteMask> ().enabled = true;
			SetAnimatorBool ("IsJumping", true);
			WalkToPoint (new Vector3 (-0.943f, -0.68f), 0.25f, delegate {
				WalkToY (-1.53f, 0.5f, delegate
				{
					GameObject.Find ("Recess/Interactables/CafeteriaTrigger").GetComponent<BoxCollider2D> ().enabled = true;
					ClearCameraTarget ();
					player.SetPlayerState (PlayerState.WalkState);
					EnvironmentController.Instance.SetCharacterRoom (transform, Room.NuggetCave, new Vector3(-0.937f, -0.383f));
					DisableSpriteMasks ();
					SetCurrentConversation (10);
					SetAnimatorBool ("IsJumping", false);
				});
			});
		});
	}

	/// <summary>
	/// StartUnderground is registered before the fade. The three characters are placed in
	/// Underground inside the fade callback.
	/// </summary>
	void MoveAllToElevator ()
	{
		EnvironmentController.Instance.GetRoomEventManager (Room.Underground).AddStartAction (StartUnderground);
		EnvironmentController.Instance.FadeOutRoom (Room.Underground, delegate {
			EnvironmentController.Instance.SetCharacterRoom (transform, Room.Underground, new Vector3(-1.766f, -0.298f));
			EnvironmentController.Instance.SetCharacterRoom (GetNPC ("Lily").transform, Room.Underground, new Vector3(-1.86f, -0.197f));
			EnvironmentController.Instance.SetCharacterRoom (GetNPC ("Billy").transform, Room.Underground, new Vector3(-1.86f, -0.448f));
		});
	}

	void StartUnderground ()
	{
		StartCoroutine (StaggerWalkToElevator ());
	}

	/// <summary>
	/// One frame separates the start of each walk. Penny starts last, and only her arrival triggers
	/// Bob's interaction.
	/// </summary>
	IEnumerator StaggerWalkToElevator ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		player.WalkToPoint (new Vector3(-0.855f, -0.097f), 1f);
		yield return null;
		GetNPC ("Lily").WalkToPoint (new Vector3(-1.261f, -0.094f), 1f);
		yield return null;
		GetNPC ("Billy").WalkToPoint (new Vector3(-1.068f, -0.097f), 1f);
		yield return null;
		WalkToPoint (new Vector3(-0.665f, -0.016f), 1f, delegate
		{
			GetNPC ("Bob").Interact ();
		});
	}

	public void TryToStopBuggs ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		WalkToPlayer (delegate {
			Interact (45);
		});
	}

	/// <summary>
	/// On arrival the coroutine starts and Penny is parked at y -3 until it brings her back.
	/// </summary>
	void PennyLeaveScience ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		WalkToPoint (new Vector3(-1.93f, -1.265f), 0f, delegate {
			StartCoroutine(WaitReturnFromShooting ());
			SetPosition (0f, -3f, 0f);
		});
	}

	/// <summary>
	/// The deaths, flags and new conversations all apply immediately. The effects follow at 1 s
	/// (laser and shake) and 1.5 s (interrupting laser and shake), and Penny reappears at 2.5 s at
	/// the point she left from. The player is unlocked only once she reaches pStartPos.
	/// </summary>
	IEnumerator WaitReturnFromShooting ()
	{
		GameObject.Find ("CarlaBuggsTrigger").GetComponent<BoxCollider2D> ().enabled = false;
		GetNPC ("Buggs").GetShot ();
		GetNPC ("Carla").GetShot ();
		GetNPC ("Carla").SetPosition (-0.517f, -0.228f, 0f);
		GetNPC ("Buggs").SetCurrentConversation (60);
		GetNPC ("Carla").SetCurrentConversation (10);
		GetNPC ("HallMonitor").SetCurrentConversation (401);
		GetNPC ("Carla").SetAnimatorTrigger ("FallDown");
		GetNPC ("Buggs").SetAnimatorTrigger ("FallDown");
		EnvironmentController.Instance.AddFlag (Flag.CarlaDead);
		EnvironmentController.Instance.AddFlag (Flag.BuggsDead);
		yield return new WaitForSeconds (1f);
		AudioController.instance.PlaySound ("MontyLaser");
		FindObjectOfType<CameraController> ().CameraShake (0.25f);
		yield return new WaitForSeconds (0.5f);
		AudioController.instance.PlaySoundInterrupt ("MontyLaser");
		FindObjectOfType<CameraController> ().CameraShake (0.25f);
		yield return new WaitForSeconds (1f);
		SetPosition (new Vector3(-1.93f, -1.265f));
		SetCurrentConversation (49);
		WalkToPoint (pStartPos, 0f, delegate
		{
			ClearCameraTarget();
			player.SetPlayerState (PlayerState.WalkState);
		});
	}

	public void ShootLasers ()
	{
	}

	/// <summary>
	/// The doll is consumed from the inventory and also shown as picked up.
	/// </summary>
	void UseDollPennyScience ()
	{
		EnvironmentController.Instance.UseItem (Item.Doll);
		PickUpItem ("Doll");
	}

	/// <summary>
	/// Does nothing unless BuggsCompletedRecessTime is set. Penny's walk has no callback, so this
	/// method leaves the player in AnimState.
	/// </summary>
	void BuggsCallScience ()
	{
		if (EnvironmentController.Instance.ContainsFlag (Flag.BuggsCompletedRecessTime))
		{
			AudioController.instance.PlaySound ("WalkieTalkie");
			GetNPC ("Buggs").StartWaitToInteract (1f, 50);
			player.SetPlayerState (PlayerState.AnimState);
			WalkToPoint (new Vector3 (0.82f, -1.06f), 5f);
		}
	}

	void GoPlayWithDoll ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		WalkToPoint (new Vector3 (-0.78f, -0.924f, 0f), 0f, delegate {
			player.SetPlayerState (PlayerState.WalkState);
		});
	}

	/// <summary>
	/// The separate head object is placed at the head sprite's world position before the swap, so
	/// the head appears to leave from the neck. It tweens for 1.5 s with InBack while rotating to
	/// 92.578 degrees. The clank and UnlockFullOutfit(8) come at the end of that tween, while the
	/// ScienceTeacher's interaction 610 starts after 1 s, before the head lands.
	/// </summary>
	public void PennyHeadFlyOff ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		Transform neckPointThing = GameObject.Find ("PennyHead").transform;
		AudioController.instance.PlaySound ("PennyHeadRipOff");
		neckPointThing.transform.position = pHeadSprite.transform.position;
		pHeadSprite.enabled = false;
		neckPointThing.GetComponent<SpriteRenderer> ().enabled = true;
		neckPointThing.DOLocalMove (new Vector3(-1.874f, -0.315f, -0.01f), 1.5f, false).SetEase(Ease.InBack).OnComplete (delegate {
			AudioController.instance.PlaySound ("MetalClank");
			EnvironmentController.Instance.UnlockFullOutfit (8);
		});
		neckPointThing.DORotate (new Vector3 (0f, 0f, 92.578f), 1.5f);
		SetAnimatorTrigger ("Decapitation");
		GameObject.Find ("PennyHeadBloodStream").GetComponent<ParticleSystem> ().Play ();
		GameObject.Find ("PennyBodyBloodStream").GetComponent<ParticleSystem> ().Play ();
		transform.Find ("PennyRoot/bodyBone/body").GetComponent<SpriteRenderer> ().sprite = decapitatedBody;
		GetNPC ("ScienceTeacher").StartWaitToInteract (1f, 610);
	}

	/// <summary>
	/// There are three outcomes. If Monty is elsewhere, Penny walks and the player is unlocked on
	/// arrival. If Monty is present and TeacherTalkedToMonty is set, Monty walks to the player and
	/// interaction 74 starts, leaving the player locked. Otherwise Monty steps aside and the player
	/// is unlocked when he arrives.
	/// </summary>
	public void TakeTurnAtChemistry ()
	{
		player.SetPlayerState (PlayerState.AnimState);
		if (GetNPC ("Monty").GetCurrentRoom () == Room.ScienceClassroom)
		{
			if (EnvironmentController.Instance.ContainsFlag (Flag.TeacherTalkedToMonty))
			{
				WalkToPoint (new Vector3(-1.893f, -0.5f), 1f);
				GetNPC ("Monty").WalkToPlayer (delegate {
					GetNPC ("Monty").Interact (74);
				});
			}
			else
			{
				GetNPC ("Monty").WalkToPoint (new Vector3(-2.232f, -0.319f), 1f, delegate {
					// Runs on Monty's arrival but turns Penny, not Monty, to the right.
					SetDirection (right);
					player.SetPlayerState (PlayerState.WalkState);
				});
				WalkToPoint (new Vector3(-1.893f, -0.5f), 1f);
			}
		}
		else
		{
			SetCameraTarget ();
			WalkToPoint (new Vector3(-1.893f, -0.5f), 1f, delegate {
				player.SetPlayerState (PlayerState.WalkState);
				ClearCameraTarget ();
			});
		}
	}

	void GiveGreenFlower ()
	{
		EnvironmentController.Instance.UseItem (Item.GreenFlower);
	}
	void GiveDoll2 ()
	{
		EnvironmentController.Instance.UseItem (Item.Doll2);
	}
	void GiveFakeDiamond ()
	{
		EnvironmentController.Instance.UseItem (Item.FakeDiamond);
	}

	/// <summary>
	/// Removes the key 3 TakeTurnAtChemistry action from ScienceClassroom so that sequence no
	/// longer runs there, and moves Monty to conversation 75.
	/// </summary>
	void PennyWalkWithDoll ()
	{
		EnvironmentController.Instance.GetRoomEventManager (Room.ScienceClassroom).RemoveRoomAction (3, TakeTurnAtChemistry);
		GetNPC ("Monty").SetCurrentConversation (75);
		player.SetPlayerState (PlayerState.AnimState);
		SetCameraTarget ();
		WalkToPoint (new Vector3 (-0.33f, -1.15f), 0f, delegate {
			ClearCameraTarget ();
			player.SetPlayerState (PlayerState.WalkState);
		});
	}
}
