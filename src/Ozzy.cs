/*
 * Drives one character through the school day. CheckStatus is called with the current time of day:
 * it picks conversation nodes from global flags and registers room and start actions with per-room
 * event managers, and those actions later call the methods here. Most methods follow one pattern:
 * put the player in AnimState, aim the camera at this character, walk to a fixed point, then in
 * the completion callback restore WalkState, clear the camera and update flags, rooms or other
 * characters. The boys' stall, found by name in the scene, is shared state. Its sprites,
 * conversation and collider are switched together whenever he takes it or leaves it.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Ozzy : NPCBehavior
{
	public override void CheckStatus(TimeOfDay t)
	{
		switch (t)
		{
			case TimeOfDay.MorningTime:
				// Without this flag the morning conversation stays whatever it already was.
				if (EnvironmentController.Instance.ContainsFlag(Flag.FelixCompletedSchoolYard))
				{
					SetCurrentConversation(15);
				}
				break;
			case TimeOfDay.LunchTime:
				// The cafeteria action also carries a second handler, GoToBathroomInactive, which
				// sends him straight to the stall.
				EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddRoomAction(3, face, GoToBathroom, GoToBathroomInactive);
				EnvironmentController.Instance.GetRoomEventManager(Room.Downstairs).AddRoomAction(3, face, GoToBathroomDownstairs);
				EnvironmentController.Instance.GetRoomEventManager(Room.BathroomBoy).AddRoomAction(3, face, EnterBoysRoom);
				break;
			case TimeOfDay.RecessTime:
				if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaStartedFoodFight) || EnvironmentController.Instance.ContainsFlag(Flag.BuggsFoodFight))
				{
					// Either food-fight flag places him in the classroom.
					EnvironmentController.Instance.SetCharacterRoom(transform, Room.DumbClassroom, new Vector3(1.09f, -0.284f));
					SetDirection(right);
					SetCurrentConversation(10);
					SetFacialExpression(FacialExpression.FoodFight);
				}
				// This check runs after the food-fight block, so when TookInhaler is also set its
				// Worried expression and hidden position replace the classroom setup.
				if (EnvironmentController.Instance.ContainsFlag(Flag.TookInhaler))
				{
					SetFacialExpression(FacialExpression.Worried);
					// Position (0, 1000) is the same far-away spot the rest of this class uses to
					// hide him.
					SetPosition(new Vector3(0f, 1000f, 0f));
					// true makes Recess's start function one-shot: it runs on the next entry to
					// Recess and is then cleared.
					EnvironmentController.Instance.GetRoomEventManager(Room.Recess).AddStartAction(EnterRecessIfTookInhaler, true);
				}
				break;
			case TimeOfDay.SupportTime:
				// The checks are ordered, so chemistry wins over magnets and magnets over
				// robotics. With none of these flags set, the conversation is unchanged.
				if (EnvironmentController.Instance.ContainsFlag(Flag.ChangeToChemistry))
				{
					SetCurrentConversation(20);
				}
				else if (EnvironmentController.Instance.ContainsFlag(Flag.ChangeToMagnets))
				{
					SetCurrentConversation(40);
				}
				else if (EnvironmentController.Instance.ContainsFlag(Flag.ChangeToRobotics))
				{
					SetCurrentConversation(42);
				}
				break;
		}
	}

	private void UseHandSanitizer()
	{
		EnvironmentController.Instance.UseItem(Item.HandSanitizer);
	}

	private void GiveBattery()
	{
		EnvironmentController.Instance.UseItem(Item.Battery);
		// Ted is moved on only from node 113 to 114; a Ted at any other node is left alone.
		if (GetNPC("Ted").GetCurrentConversation().NodeID == 113)
		{
			GetNPC("Ted").SetCurrentConversation(114);
		}
	}

	private void WalkBackToToybox()
	{
		player.SetPlayerState(PlayerState.AnimState);
		SetCameraTarget();
		// The zero speed argument is shared with several other walks here; the player regains
		// control only once he arrives.
		WalkToPoint(new Vector3(-2.23f, -0.58f), 0f, delegate
		{
			player.SetPlayerState(PlayerState.WalkState);
			ClearCameraTarget();
		});
	}

	public void CheckInhalerStatus()
	{
		if (EnvironmentController.Instance.ContainsFlag(Flag.TookInhaler))
		{
			// Hides him in the same way as the recess inhaler branch.
			SetPosition(new Vector3(0f, 1000f, 0f));
		}
	}

	public void GoToBathroom()
	{
		SetCameraTarget();
		player.SetPlayerState(PlayerState.AnimState);
		GameObject.Find("OnionMonstermonCard").GetComponent<BoxCollider2D>().enabled = true;
		WalkToPoint(new Vector3(1.9f, -1.26f, -1.32f), 2f, delegate
		{
			// When Ted has started lunch, the player stays locked and Ted takes the camera and
			// opens conversation 22. Otherwise control returns at once. Either way he is then
			// moved into the boys' bathroom and hidden.
			if (EnvironmentController.Instance.ContainsFlag(Flag.TedStartedLunch))
			{
				GetNPC("Ted").SetCameraTarget();
				GetNPC("Ted").WalkToPlayer(delegate
				{
					GetNPC("Ted").Interact(22);
				});
			}
			else
			{
				player.SetPlayerState(PlayerState.WalkState);
				ClearCameraTarget();
			}
			EnvironmentController.Instance.SetCharacterRoom(transform, Room.BathroomBoy, new Vector3(0f, 1000f));
		});
	}

	private void GoToBathroomInactive()
	{
		Room currentRoom = EnvironmentController.currentRoom;
		GameObject.Find("OnionMonstermonCard").GetComponent<BoxCollider2D>().enabled = true;
		// Downstairs and the bathroom have their own lunch actions, GoToBathroomDownstairs and
		// EnterBoysRoom, so this shortcut stays out of those rooms.
		if (currentRoom != Room.BathroomBoy && currentRoom != Room.Downstairs)
		{
			EnvironmentController.Instance.SetCharacterRoom(transform, Room.BathroomBoy, new Vector3(0f, 1000f));
			OzzyEnterStall();
		}
	}

	private void GoToBathroomDownstairs()
	{
		player.SetPlayerState(PlayerState.AnimState);
		// Enters downstairs as if arriving from the cafeteria, which is the same room-to-room
		// overload EnterBoysRoom uses.
		EnvironmentController.Instance.SetCharacterRoom(transform, Room.Downstairs, Room.Cafeteria);
		SetCameraTarget();
		WalkToPoint(new Vector3(0.955f, -0.087f), 0f, delegate
		{
			player.SetPlayerState(PlayerState.WalkState);
			ClearCameraTarget();
			EnvironmentController.Instance.SetCharacterRoom(transform, Room.BathroomBoy, new Vector3(0f, 1000f));
			OzzyEnterStall();
		});
	}

	private void OzzyEnterStall()
	{
		// Taking the stall means three changes: its conversation becomes 10, its sprites swap, and
		// its collider turns solid instead of a trigger. The OzzyUsedBathroom flag records that he
		// did it.
		GameObject stall = GameObject.Find("BoysStall1");
		stall.GetComponent<ObjectInteractable>().SetCurrentConversation(10);
		stall.GetComponent<ObjectInteractable>().SwapSprites(0, -9);
		stall.GetComponent<BoxCollider2D>().isTrigger = false;
		EnvironmentController.Instance.AddFlag(Flag.OzzyUsedBathroom);
	}

	private void EnterBoysRoom()
	{
		// The OzzyEnteredBathroom flag is set before anything else, so later entries into the
		// bathroom skip this whole sequence.
		if (!EnvironmentController.Instance.ContainsFlag(Flag.OzzyEnteredBathroom))
		{
			SetCameraTarget();
			EnvironmentController.Instance.AddFlag(Flag.OzzyEnteredBathroom);
			EnvironmentController.Instance.SetCharacterRoom(transform, Room.BathroomBoy, Room.Downstairs);
			// UsingStall1 means the player holds the stall; in that case he turns angry and opens
			// conversation 0 on the spot.
			if (!EnvironmentController.Instance.ContainsFlag(Flag.UsingStall1))
			{
				player.SetPlayerState(PlayerState.AnimState);
				WalkToPoint(new Vector3(-2f, -0.31f, -0.37f), 0f, delegate
				{
					// The Unity bool conversion tests for a live interactable, not only a non-null
					// reference. Only standing at stall 1 triggers the confrontation; otherwise
					// he takes the stall.
					if (player.GetInteractable() && player.GetInteractable().transform.name == "BoysStall1")
					{
						Interact(20);
					}
					else
					{
						// This is the same stall takeover as OzzyEnterStall, with SwapSprites(0).
						// It also re-enables the player's collider before giving back control.
						GameObject.Find("BoysStall1").GetComponent<ObjectInteractable>().SwapSprites(0);
						GameObject.Find("BoysStall1").GetComponent<ObjectInteractable>().SetCurrentConversation(10);
						GameObject.Find("BoysStall1").GetComponent<BoxCollider2D>().isTrigger = false;
						SetPosition(0f, 1000f, 0f);
						player.SetPlayerState(PlayerState.WalkState);
						player.SetColliderEnabled(true);
						EnvironmentController.Instance.AddFlag(Flag.OzzyUsedBathroom);
					}
					ClearCameraTarget();
				});
			}
			else
			{
				SetFacialExpression(FacialExpression.Angry);
				Interact(0);
			}
		}
	}

	private void WalkOutsideStall()
	{
		WalkToPoint(new Vector3(-2f, -0.6f), 0f);
	}

	private void KickedOutOfStall()
	{
		// Slides the player down to local y -0.5 over 1 s before the stall is closed behind them.
		player.transform.DOLocalMoveY(-0.5f, 1f).SetEase(Ease.Linear).OnComplete(delegate
		{
			// These three stall changes match the ones in OzzyEnterStall, applied once the slide
			// has finished.
			GameObject.Find("BoysStall1").GetComponent<ObjectInteractable>().SwapSprites(0);
			GameObject.Find("BoysStall1").GetComponent<ObjectInteractable>().SetCurrentConversation(10);
			GameObject.Find("BoysStall1").GetComponent<BoxCollider2D>().isTrigger = false;
			player.SetPlayerState(PlayerState.WalkState);
			SetPosition(0f, 1000f, 0f);
		});
	}

	private void OzzyLeaveBathroom()
	{
		player.SetPlayerState(PlayerState.AnimState);
		WalkToPoint(new Vector3(1.171f, -1.26f, -1.31f), 2f, delegate
		{
			ClearCameraTarget();
			// Ted is reset to conversation 20 and this character to 10 when he is placed back in
			// the cafeteria.
			GetNPC("Ted").SetCurrentConversation(20);
			EnvironmentController.Instance.SetCharacterRoom(transform, Room.Cafeteria, new Vector3(0.379f, -0.87f));
			SetCurrentConversation(10);
			StartCoroutine(EndPlayerUsingBathroom());
		});
	}

	private IEnumerator EndPlayerUsingBathroom()
	{
		// Timeline: the flush plays 1 s in. At 2 s the stall sprites swap back, the player is
		// freed with the collider on, and UsingStall1 is cleared last.
		player.SetPlayerState(PlayerState.AnimState);
		yield return new WaitForSeconds(1f);
		AudioController.instance.PlaySound("ToiletFlush");
		yield return new WaitForSeconds(1f);
		GameObject.Find("BoysStall1").GetComponent<ObjectInteractable>().SwapSprites(-1, -9);
		player.SetPlayerState(PlayerState.WalkState);
		player.SetColliderEnabled(true);
		EnvironmentController.Instance.RemoveFlag(Flag.UsingStall1);
	}

	public void EnterRecessIfTookInhaler()
	{
		// CheckStatus registers this as the one-shot recess start action. He enters from the
		// cafeteria, walks to the player and opens conversation 20.
		player.SetPlayerState(PlayerState.AnimState);
		EnvironmentController.Instance.SetCharacterRoom(transform, Room.Recess, Room.Cafeteria);
		WalkToPlayer(delegate
		{
			Interact(20);
		});
	}

	private void WalkToRecessPoint()
	{
		// The walk starts and then the expression and conversation reset right away, without
		// waiting for him to arrive.
		WalkToPoint(new Vector3(2.266f, -0.1f), 0f);
		SetFacialExpression(FacialExpression.Neutral);
		SetCurrentConversation(0);
	}

	private void LeaveSandbox()
	{
		player.SetPlayerState(PlayerState.AnimState);
		WalkToPoint(new Vector3(2.41f, -0.07f), 2f, delegate
		{
			// Nugget's approach and conversation 3 begin only after he reaches the sandbox exit
			// point.
			GetNPC("Nugget").WalkToPlayer(delegate
			{
				GetNPC("Nugget").Interact(3);
			});
		});
	}

	private void UnlockHydra()
	{
		EnvironmentController.Instance.UnlockMonstermon(18);
	}

	private void AsthmaFallOver()
	{
		// This keeps him from turning while he is on the floor; StranglePlayer sets it back to
		// false.
		dontTurnAround = true;
		SetAnimatorTrigger("FallDown");
		SetAnimatorBool("Squirm", true);
		StartCoroutine(DannerWalkToOzzy());
		// Tints his head pale blue over 1 s; StranglePlayer applies the same tint to the player.
		pHeadSprite.DOColor(new Color(0.8f, 0.8f, 1f), 1f);
	}

	private IEnumerator DannerWalkToOzzy()
	{
		player.SetPlayerState(PlayerState.AnimState);
		yield return new WaitForSeconds(1f);
		// After a 1 s pause the teacher walks to within 0.2 of his position and opens conversation
		// 210.
		GetNPC("ScienceTeacher").WalkNearPoint(base.transform.localPosition, 0.2f, 0f, delegate
		{
			GetNPC("ScienceTeacher").Interact(210);
		});
	}

	private void GiveGreenFlower()
	{
		EnvironmentController.Instance.UseItem(Item.GreenFlower);
	}

	private void StranglePlayer()
	{
		dontTurnAround = false;
		player.SetPlayerState(PlayerState.AnimState);
		// The offset puts him on the player's near side. If he is at x 1.0 and the player is at
		// 0.5, he stops at 0.622; from the left side he stops at 0.378. Either way he stops 0.008
		// lower.
		Vector3 offset = new Vector3(-0.122f, -0.008f);
		if (base.transform.localPosition.x > player.transform.localPosition.x)
		{
			offset = new Vector3(0.122f, -0.008f);
		}
		SetFacialExpression(FacialExpression.Angry);
		WalkToPoint(player.transform.localPosition + offset, 0f, delegate
		{
			FacePlayer();
			SetAnimatorBool("Strangle", true);
			player.SetAnimatorBool("BeingStrangled", true);
			SetAnimatorBool("Strangle", false, 2f);
			player.SetAnimatorBool("BeingStrangled", false, 2f);
			player.headSpriteRenderer.DOColor(new Color(0.8f, 0.8f, 1f), 1f);
			// The death sequence is triggered as soon as the strangle animations start.
			UI.CallDeath(8, 4f);
		});
	}

	public void TakeTurnAtChemistry()
	{
		player.SetPlayerState(PlayerState.AnimState);
		// There are three cases. If Monty is absent, he walks over with the camera on him. If
		// Monty is present but the teacher has talked to him, Monty walks to the player and opens
		// conversation 70. Otherwise both walk, and Monty's arrival returns control.
		if (GetNPC("Monty").GetCurrentRoom() == Room.ScienceClassroom)
		{
			if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherTalkedToMonty))
			{
				WalkToPoint(new Vector3(-1.893f, -0.5f), 1f);
				GetNPC("Monty").WalkToPlayer(delegate
				{
					GetNPC("Monty").Interact(70);
				});
			}
			else
			{
				GetNPC("Monty").WalkToPoint(new Vector3(-2.232f, -0.319f), 1f, delegate
				{
					SetDirection(right);
					player.SetPlayerState(PlayerState.WalkState);
				});
				// This walk starts alongside Monty's, and only Monty's callback restores the
				// player.
				WalkToPoint(new Vector3(-1.893f, -0.5f), 1f);
			}
		}
		else
		{
			SetCameraTarget();
			WalkToPoint(new Vector3(-1.893f, -0.5f), 1f, delegate
			{
				player.SetPlayerState(PlayerState.WalkState);
				ClearCameraTarget();
			});
		}
	}

	private void OzzyRunFromFlower()
	{
		// Takes TakeTurnAtChemistry off the science room action so the turn does not replay after
		// he has fled.
		EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).RemoveRoomAction(1, TakeTurnAtChemistry);
		player.SetPlayerState(PlayerState.AnimState);
		SetCameraTarget();
		WalkToPoint(new Vector3(1.625f, -1.16f, 0f), 1.5f, delegate
		{
			ClearCameraTarget();
			player.SetPlayerState(PlayerState.WalkState);
		});
	}

	private void GiveDoll2()
	{
		EnvironmentController.Instance.UseItem(Item.Doll2);
	}

	private void GiveFakeDiamond()
	{
		EnvironmentController.Instance.UseItem(Item.FakeDiamond);
	}
}
