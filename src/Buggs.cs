/*
 * Scripts the NPC Buggs across the school day. CheckStatus runs for each time of day: it reads
 * flags from EnvironmentController, places Buggs, picks his conversation and queues room start or
 * room-entry actions that play later scenes. The private methods are scene steps. Most of them set
 * the player to AnimState to lock input, move NPCs or throw items, then continue in a completion
 * callback with Interact or StartWaitToInteract, or by giving back WalkState. The cafeteria food
 * fight is the longest chain: LunchLadyLeave starts BeginFullFoodFight, whose coroutines keep NPCs
 * throwing slop while the player stays in the Cafeteria and queue the Principal's entrance for the
 * next visit there.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Buggs : NPCBehavior
{
	/// <summary>
	/// Each branch starts from the flags alone, and later checks inside a branch overwrite earlier
	/// conversation choices. In Morning, nothing changes unless BuggsCompletedSchoolYardTime is
	/// set.
	/// </summary>
	public override void CheckStatus(TimeOfDay t)
	{
		switch (t)
		{
			case TimeOfDay.MorningTime:
				if (EnvironmentController.Instance.ContainsFlag(Flag.BuggsCompletedSchoolYardTime))
				{
					if (EnvironmentController.Instance.ContainsFlag(Flag.StartInSmartClass))
					{
						this.SetPosition(-1.256f, -1.193f);
						this.SetCurrentConversation(60);
						EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddStartAction(this.Interact, true);
					}
					else
					{
						this.SetCurrentConversation(68);
					}
				}
				break;
			case TimeOfDay.LunchTime:
				// BuggsReconPenny is checked first, so if both flags are set, Buggs approaches the
				// player in the Cafeteria and is not moved to the girls' bathroom.
				if (EnvironmentController.Instance.ContainsFlag(Flag.BuggsReconPenny))
				{
					EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddStartAction(delegate ()
					{
						// Input is locked before Buggs starts walking and stays locked until
						// Interact(1) runs on arrival.
						this.player.SetPlayerState(PlayerState.AnimState);
						this.WalkToPlayer(delegate
						{
							Interact(1);
						});
					}, true);
				}
				else if (EnvironmentController.Instance.ContainsFlag(Flag.BillyRecruitedBuggs))
				{
					EnvironmentController.Instance.SetCharacterRoom(transform, Room.BathroomGirl);
				}
				break;
			case TimeOfDay.RecessTime:
				// 70 is the default and is kept when BillyKilledApplegate is set. Otherwise the
				// food-fight check can set 69, and BuggsCompletedLunchTime then overrides it: with
				// both flags set, the result is 75.
				SetCurrentConversation(70);
				if (!EnvironmentController.Instance.ContainsFlag(Flag.BillyKilledApplegate))
				{
					if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaStartedFoodFight))
					{
						SetFacialExpression(FacialExpression.FoodFight);
						SetCurrentConversation(69);
					}
					if (EnvironmentController.Instance.ContainsFlag(Flag.BuggsCompletedLunchTime))
					{
						SetCurrentConversation(75);
					}
				}
				else
				{
					EnvironmentController.Instance.SetCharacterRoom(transform, Room.Recess, new Vector3(1, -0.96f));
				}
				break;
			case TimeOfDay.SupportTime:
				// Both flags are required. Without either, Buggs gets no support-time actions.
				if (EnvironmentController.Instance.ContainsFlag(Flag.PaidLabFee) && EnvironmentController.Instance.ContainsFlag(Flag.BuggsCompletedLunchTime))
				{
					if (EnvironmentController.Instance.ContainsFlag(Flag.ChangeToMagnets))
					{
						// Two variants are registered: in the Upstairs one Buggs and Carla walk
						// in, and in the ScienceClassroom one they are placed at the same end
						// positions at once.
						EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).AddRoomAction(0, face, CarlaBuggsWalkToLocker);
						EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(0, face, CarlaBuggsWalkToLockerInScience);
					}
					else
					{
						EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddStartAction(() =>
						{
							StartCoroutine(WaitForWalk());
						});
					}
				}
				break;
		}
	}

	/// <summary>
	/// Returns to a fixed point, not to pStartPos as WalkBackToStart does, and holds the camera on
	/// Buggs until he arrives.
	/// </summary>
	private void ReturnToStartPosition()
	{
		SetCameraTarget();
		player.SetPlayerState(PlayerState.AnimState);
		WalkToPoint(new Vector3(-1.6f, -0.75f), 0, () =>
		{
			player.SetPlayerState(PlayerState.WalkState);
			ClearCameraTarget();
		});
	}

	private void SummonPennyDumbClass()
	{
		NPCBehavior penny = GetNPC("Penny");
		EnvironmentController.Instance.SetCharacterRoom(penny.transform, Room.DumbClassroom, Room.Downstairs);
		penny.SetCameraTarget();
		penny.SetDirection(right);
		// The flag makes the long conversation 3 play only on the first summon. Every later summon
		// uses 315.
		if (EnvironmentController.Instance.ContainsFlag(Flag.PennySummonedDumbclass))
		{
			StartWaitToInteract(1, 315);
		}
		else
		{
			StartWaitToInteract(1, 3);
			EnvironmentController.Instance.AddFlag(Flag.PennySummonedDumbclass);
		}
		this.player.SetPlayerState(PlayerState.AnimState);
	}

	private void PennyWalkToBuggsDumbClass()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		this.GetNPC("Penny").WalkToPoint(new Vector3(0.84f, -0.868f), 0, () =>
		{
			Interact(6);
			ClearCameraTarget();
		});
	}

	private void GetAllContraband()
	{
		EnvironmentController.Instance.GetItem(Item.Knife);
		EnvironmentController.Instance.GetItem(Item.Lighter);
	}

	private void PennyLeaveDumbclass()
	{
		player.SetPlayerState(PlayerState.AnimState);
		// Penny is moved Upstairs only after reaching the door point. The follow-up is 915 if she
		// gave up the contraband and 918 if not.
		GetNPC("Penny").WalkToPoint(new Vector3(-1.786f, -1.27f), 0, () =>
		{
			EnvironmentController.Instance.SetCharacterRoom(GetNPC("Penny").transform, Room.Upstairs);
			if (EnvironmentController.Instance.ContainsFlag(Flag.PennyGaveUpContraband))
			{
				Interact(915);
			}
			else
			{
				Interact(918);
			}
		});
	}

	private void GiveKnife()
	{
		EnvironmentController.Instance.UseItem(Item.Knife);
	}

	private void ShootBuggs()
	{
		GetShot();
		PlayerShotByPenny(68);
	}

	private void AddBailFoodFight()
	{
		// BailFoodFight runs on the next Cafeteria entry, not right away.
		EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddNextRoomAction(face, BailFoodFight);
	}

	private void BailFoodFight()
	{
		// "The principal's here." in the same slot has sent him upstairs: there is no fight to leave.
		if (GetCurrentRoom() != Room.Cafeteria)
		{
			return;
		}
		player.SetPlayerState(PlayerState.AnimState);
		this.SetCameraTarget();
		// The food-fight flag is cleared at once, before the walk to the player finishes.
		EnvironmentController.Instance.RemoveFlag(Flag.BuggsFoodFight);
		WalkToPlayer(() =>
		{
			Interact(60);
		});
	}

	private void WalkBackToStart()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		// Unlike ReturnToStartPosition, this leaves the camera target alone.
		WalkToPoint(pStartPos, 0, () =>
		{
			this.player.SetPlayerState(PlayerState.WalkState);
		});
	}

	private void GiveDocument()
	{
		EnvironmentController.Instance.UseItem(Item.PennyDocument);
	}

	private void GetWalkieTalkie()
	{
		EnvironmentController.Instance.GetItem(Item.WalkieTalkie);
	}

	private void CindyLeaveStall()
	{
		// The stall sprite is swapped first so Cindy walks out of an open stall. Her sort order is
		// raised to 1 for the walk and set back to 0 on arrival.
		GameObject.Find("GirlStall3Open").GetComponent<ObjectInteractable>().SwapSprites();
		this.player.SetPlayerState(PlayerState.AnimState);
		GetNPC("Cindy").SetSpriteOrder(1);
		GetNPC("Cindy").WalkToPoint(new Vector3(0.505f, -0.392f), 1, () =>
		{
			GetNPC("Cindy").SetSpriteOrder(0);
			Interact(1);
		});
	}

	private void EnterHallMonitorDeadTeacher()
	{
		AudioController.instance.PlaySound("Bell");
		// The Hall Monitor enters the girls' bathroom from Upstairs, and the wait-to-interact runs
		// on him, not on Buggs.
		EnvironmentController.Instance.SetCharacterRoom(GetNPC("HallMonitor").transform, Room.BathroomGirl, Room.Upstairs);
		this.player.SetPlayerState(PlayerState.AnimState);
		GetNPC("HallMonitor").SetCameraTarget();
		GetNPC("HallMonitor").StartWaitToInteract(1, 15);

	}

	private void GiveBurger()
	{
		EnvironmentController.Instance.UseItem(Item.BurgerMeal);
	}

	private void StartFoodFight()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		// The player's walk has no callback. Only Buggs's pickup continues the scene, facing left
		// with turning disabled so he keeps aiming at the table.
		this.player.WalkToPoint(new Vector3(1.913f, -1.12f), 0);
		PickUpItem("Burger1FoodFight", () =>
		{
			SetDirection(left);
			dontTurnAround = true;
			Interact(30);
		});
	}

	private void ThrowBurger1()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		// StartWaitToInteract(1, 33) is called right after ThrowItem returns, not in its callback,
		// so its wait runs alongside the throw.
		ThrowItem(new Vector2(-0.718f, -0.793f), 0.75f, () =>
		{
			// The burger is switched to a dynamic body with an upward velocity of (0.5, 1) and a
			// spin so that it bounces off Nugget.
			Rigidbody2D rb = GameObject.Find("Burger1FoodFight").GetComponent<Rigidbody2D>();
			rb.bodyType = RigidbodyType2D.Dynamic;
			rb.velocity = new Vector2(0.5f, 1);
			rb.AddTorque(-1);
			GetNPC("Nugget").SetAnimatorTrigger("IsGettingHit");
			GetNPC("Nugget").SetFacialExpression(FacialExpression.FoodFight);
			GetNPC("Ozzy").SetFacialExpression(FacialExpression.Angry);
			AudioController.instance.PlaySound("BasicHit");
		});
		StartWaitToInteract(1, 33);
	}
	/// <summary>
	/// Unlike ThrowBurger1, the next conversation (36) starts only inside the hit callback, after
	/// pickup and throw have both finished.
	/// </summary>
	private void ThrowBurger2()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		PickUpItem("Burger2FoodFight", () =>
		{
			ThrowItem(new Vector2(0.458f, -0.793f), 0.5f, () =>
			{
				Rigidbody2D rb = GameObject.Find("Burger2FoodFight").GetComponent<Rigidbody2D>();
				AudioController.instance.PlaySound("BasicHit");
				rb.bodyType = RigidbodyType2D.Dynamic;
				rb.velocity = new Vector2(0.5f, 1);
				rb.AddTorque(-1);
				GetNPC("Ozzy").SetAnimatorTrigger("IsGettingHit");
				GetNPC("Ozzy").SetFacialExpression(FacialExpression.FoodFight);
				Interact(36);
			});
		});
	}

	private void OzzyFaceNugget()
	{
		GetNPC("Ozzy").SetDirection(left);
		GetNPC("Ozzy").dontTurnAround = true;
	}

	private void NuggetAndOzzyThrowBack()
	{
		player.SetPlayerState(PlayerState.AnimState);
		GetNPC("Cindy").SetDirection(left);
		GetNPC("Cindy").dontTurnAround = true;
		// Ozzy's turn lock is released first, or SetDirection(right) could be held back by the
		// lock set in OzzyFaceNugget.
		GetNPC("Ozzy").dontTurnAround = false;
		GetNPC("Ozzy").SetDirection(right);
		GetNPC("Ozzy").PickUpItem("SlopOzzy", () =>
		{
			GetNPC("Ozzy").ThrowItem(new Vector2(1.8f, -0.77f), 0.5f, () =>
			{
				AudioController.instance.PlaySound("BasicHit");
				// Spent slop is parked far off screen instead of being destroyed, so the same
				// object can be thrown again later.
				GameObject.Find("SlopOzzy").transform.position = new Vector3(1000, 1000);
				SetAnimatorTrigger("IsGettingHit");
				SetFacialExpression(FacialExpression.FoodFight);
			});
		});

		// Both throws start in the same frame. Only Nugget's callback goes on to Interact(40), so
		// the scene does not wait for Ozzy's throw.
		GetNPC("Nugget").PickUpAndThrow("SlopNugget", new Vector2(1.453f, -0.461f), 0.5f, () =>
		{
			GameObject.Find("SlopNugget").transform.position = new Vector3(1000, 1000);
			GetNPC("Cindy").SetAnimatorTrigger("IsGettingHit");
			GetNPC("Cindy").SetFacialExpression(FacialExpression.FoodFight);
			Interact(40);
		});
	}

	private void RunFoodFight()
	{

	}

	/// <summary>
	/// All four throw at the lunch counter at once, but only Cindy's callback plays the hit on the
	/// LunchLady and schedules conversation 43.
	/// </summary>
	private void LunchLadyGetHit()
	{
		player.SetPlayerState(PlayerState.AnimState);
		GetNPC("Nugget").SetDirection(left);
		GetNPC("Nugget").PickUpAndThrow("SlopNugget", new Vector2(-0.932f, 0), 0.5f, () =>
		{
			GameObject.Find("SlopNugget").transform.position = new Vector3(1000, 1000);
		});
		GetNPC("Ozzy").SetDirection(left);
		GetNPC("Ozzy").PickUpAndThrow("SlopOzzy", new Vector2(-0.865f, 0), 0.5f, () =>
		{
			GameObject.Find("SlopOzzy").transform.position = new Vector3(1000, 1000);
		});
		GetNPC("Buggs").SetDirection(left);
		GetNPC("Buggs").PickUpAndThrow("SlopBuggs", new Vector2(-0.89f, 0.029f), 0.5f, () =>
		{
			GameObject.Find("SlopBuggs").transform.position = new Vector3(1000, 1000);
		});
		GetNPC("Cindy").SetDirection(left);
		GetNPC("Cindy").PickUpAndThrow("SlopCindy", new Vector2(-0.857f, 0.1f), 0.5f, () =>
		{
			GameObject.Find("SlopCindy").transform.position = new Vector3(1000, 1000);
			AudioController.instance.PlaySound("BasicHit");
			FindObjectOfType<LunchLady>().GetHitByFood();
			StartWaitToInteract(1, 43);
		});
	}

	private void LunchLadyLeave()
	{
		// The counter trigger is turned off first so it cannot fire while the lunch lady leaves.
		GameObject.Find("LunchCounterTrigger").GetComponent<BoxCollider2D>().enabled = false;
		player.SetPlayerState(PlayerState.AnimState);
		GetNPC("LunchLady").SetCameraTarget();
		// Steps: walk to x -0.04, hide the counter door, walk out, start the full fight, send the
		// lunch lady to the Office and bring the Hall Monitor in. The player gets control back
		// only when the Hall Monitor reaches his post, and then his trigger is disabled.
		GetNPC("LunchLady").WalkToX(-0.04f, 1, () =>
		{
			GameObject go = GameObject.Find("CafeteriaCounterDoor");
			go.GetComponent<BoxCollider2D>().enabled = false;
			go.GetComponent<SpriteRenderer>().enabled = false;
			GetNPC("LunchLady").WalkToPoint(new Vector3(1.9f, -1.286f), 0, () =>
			{
				BeginFullFoodFight();
				ClearCameraTarget();
				EnvironmentController.Instance.SetCharacterRoom(GetNPC("LunchLady").transform, Room.Office);
				EnvironmentController.Instance.SetCharacterRoom(GetNPC("HallMonitor").transform, Room.Cafeteria, new Vector3(2.2f, -1.286f));
				GetNPC("HallMonitor").WalkToPoint(new Vector3(2.04f, -0.857f), 1, () =>
				{
					player.SetPlayerState(PlayerState.WalkState);
					GameObject.Find("HallMonitorTrigger").GetComponent<BoxCollider2D>().enabled = false;
				});
			});
		});
	}

	private void BeginFullFoodFight()
	{
		StartCoroutine(DelayPathFindingFoodFight());
	}

	/// <summary>
	/// Each yield return null puts the next NPC's WalkToPoint one frame later, so the walks start
	/// over consecutive frames. Every participant ends on conversation 500 during the fight.
	/// </summary>
	IEnumerator DelayPathFindingFoodFight()
	{
		this.dontTurnAround = true;
		GetNPC("Nugget").SetDirection(right);
		GetNPC("Nugget").dontTurnAround = true;
		GetNPC("Ozzy").SetDirection(right);
		GetNPC("Ozzy").dontTurnAround = true;
		GetNPC("Carla").WalkToPoint(new Vector3(2.42f, -0.12f), 0, () =>
		{
			GetNPC("Carla").SetDirection(left);
		});
		GetNPC("Carla").SetCurrentConversation(500);
		yield return null;
		GetNPC("Penny").WalkToPoint(new Vector3(-0.55f, -0.32f), 0, () =>
		{
			GetNPC("Penny").SetDirection(right);
			GetNPC("Penny").SetCurrentConversation(500);
		});
		yield return null;
		GetNPC("Ted").WalkToPoint(new Vector3(-1.69f, -0.878f), 0, () =>
		{
			GetNPC("Ted").SetDirection(right);
			GetNPC("Ted").SetCurrentConversation(500);
			GetNPC("Felix").SetCurrentConversation(500);
		});
		yield return null;
		GetNPC("Monty").WalkToPoint(new Vector3(-2.29f, -0.11f), 0, () =>
		{
			GetNPC("Monty").SetDirection(right);
			GetNPC("Monty").SetCurrentConversation(500);
		});
		yield return null;
		GetNPC("Stevie").WalkToPoint(new Vector3(-1, -0.87f), 0, () =>
		{
			GameObject.Find("LoungeTrigger").GetComponent<BoxCollider2D>().enabled = true;
			GetNPC("Stevie").dontTurnAround = true;
			GetNPC("Stevie").SetCurrentConversation(500);
		});
		SetCurrentConversation(500);
		GetNPC("Cindy").SetCurrentConversation(500);
		GetNPC("Ozzy").SetCurrentConversation(500);
		GetNPC("Nugget").SetCurrentConversation(500);
		StartCoroutine(RunFullFoodFight(EnvironmentController.Instance.currentActions));
		// The Principal's entrance is queued for the next Cafeteria entry, not played now.
		EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddNextRoomAction(GetNPC("Principal").face, PrincipalEnterCafeteria);
	}

	/// <summary>
	/// dests and targets are parallel arrays. Random.Range(int, int) excludes its upper bound, so
	/// (2, 5) yields 2, 3 or 4 (Ozzy, Nugget or Ted) for Buggs and Cindy, and (0, 2) yields 0 or 1
	/// (Cindy or Buggs) for Nugget and Ozzy. For example, r = 4 sends slop at Ted's point (-1.62,
	/// -0.8).
	/// </summary>
	IEnumerator RunFullFoodFight(int actionCount)
	{
		Vector2 cindyDest = new Vector2(1.453f, -0.461f);
		Vector2 buggsDest = new Vector2(1.8f, -0.77f);
		Vector2 ozzyDest = new Vector2(0.458f, -0.793f);
		Vector2 nuggetDest = new Vector2(-0.718f, -0.793f);
		Vector2 tedDest = new Vector2(-1.62f, -0.8f);
		Vector2[] dests = new Vector2[] { cindyDest, buggsDest, ozzyDest, nuggetDest, tedDest };
		string[] targets = new string[] { "Cindy", "Buggs", "Ozzy", "Nugget", "Ted" };
		int r = 0;
		// The room is checked once per round. Ozzy's throw has no wait after it, so the next
		// round's Buggs throw starts in the same frame. ThrowInFoodFight also checks the room
		// before every throw.
		while (EnvironmentController.currentRoom == Room.Cafeteria)
		{
			r = Random.Range(2, 5);
			ThrowInFoodFight("Buggs", dests[r], targets[r], true);
			yield return new WaitForSeconds(1);
			r = Random.Range(2, 5);
			ThrowInFoodFight("Cindy", dests[r], targets[r], true);
			yield return new WaitForSeconds(1);
			r = Random.Range(0, 2);
			ThrowInFoodFight("Nugget", dests[r], targets[r], true);
			yield return new WaitForSeconds(1);
			r = Random.Range(0, 2);
			ThrowInFoodFight("Ozzy", dests[r], targets[r], true);
		}

		// After the player leaves, any DOTween tweens still moving the slop objects are stopped.
		GameObject.Find("SlopBuggs").transform.DOKill();
		GameObject.Find("SlopCindy").transform.DOKill();
		GameObject.Find("SlopNugget").transform.DOKill();
		GameObject.Find("SlopOzzy").transform.DOKill();
	}

	void ThrowInFoodFight(string x, Vector2 targetDest, string target, bool canFlinch)
	{
		// Throws are skipped during a room change as well as outside the Cafeteria, so a callback
		// already queued does not start a new pickup.
		if (EnvironmentController.currentRoom == Room.Cafeteria && !EnvironmentController.Instance.changing)
		{
			GetNPC(x).PickUpAndThrow("Slop" + x, targetDest, 0.5f, () =>
			{
				AudioController.instance.PlaySound("BasicHit");
				if (canFlinch)
				{
					GetNPC(target).SetAnimatorTrigger("IsGettingHit");
					// Every target plays the hit animation, but only Ted also gets the food-fight
					// face.
					if (target == "Ted")
					{
						GetNPC("Ted").SetFacialExpression(FacialExpression.FoodFight);
					}
				}
				GameObject.Find("Slop" + x).transform.position = new Vector3(100, 100);
			});
		}
	}

	void PrincipalEnterCafeteria()
	{
		// The Principal comes in from Downstairs, and the wait that follows runs on Buggs with
		// conversation 0.
		EnvironmentController.Instance.SetCharacterRoom(GetNPC("Principal").transform, Room.Cafeteria, Room.Downstairs);
		GetNPC("Principal").SetFacialExpression(FacialExpression.Angry);
		SetCameraTarget();
		player.SetPlayerState(PlayerState.AnimState);
		StartWaitToInteract(1, 0);
	}

	private void MoveUpstairs()
	{
		EnvironmentController.Instance.SetCharacterRoom(transform, Room.Upstairs, Room.ScienceClassroom);
		// Start actions queued earlier for Upstairs are dropped, so on the next Upstairs entry
		// only BuggsTalkPrincipal runs.
		EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).RemoveAllStartActions();
		EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).AddStartAction(BuggsTalkPrincipal, true);
		SetDirection(left);
		GetNPC("Principal").SetPosition(new Vector3(1.45f, -0.05f));
		GetNPC("Principal").dontTurnAround = true;
	}

	void BuggsTalkPrincipal()
	{
		FindObjectOfType<CameraController>().SetTargetNPC(transform);
		Interact(0);
	}

	void WalkToDownstairs()
	{
		this.player.SetPlayerState(PlayerState.AnimState);
		GetNPC("Principal").dontTurnAround = false;
		// When the player stands left of x = -1, both NPCs walk to the door point (-0.047, -1) at
		// speeds 2 and 2.5. The Principal moves Downstairs with a start action that interacts on
		// arrival, and Buggs is moved to the DumbClassroom for conversation 51. Otherwise the
		// Principal walks to the player and Buggs steps aside.
		if (this.player.transform.position.x < -1)
		{
			GetNPC("Principal").WalkToPoint(new Vector3(-0.047f, -1, 0), 2, () =>
			{
				EnvironmentController.Instance.SetCharacterRoom(GetNPC("Principal").transform, Room.Downstairs, new Vector3(0, 0));
				EnvironmentController.Instance.GetRoomEventManager(Room.Downstairs).AddStartAction(() =>
				{
					GetNPC("Principal").Interact();
				});
			});

			WalkToPoint(new Vector3(-0.047f, -1, 0), 2.5f, () =>
			{
				FindObjectOfType<CameraController>().ClearTarget();
				EnvironmentController.Instance.SetCharacterRoom(transform, Room.DumbClassroom, new Vector3(1.04f, -0.88f));
				StartWaitToInteract(1, 51);
				AudioController.instance.PlaySound("WalkieTalkie");
			});

		}
		else
		{
			GetNPC("Principal").WalkToPlayer(() =>
			{
				GetNPC("Principal").Interact();
			});
			GetNPC("Buggs").WalkToPoint(new Vector3(0.428f, -0.74f), 0);
		}
	}

	private void UnlockFlimFlam()
	{
		EnvironmentController.Instance.UnlockMonstermon(43);
	}

	/// <summary>
	/// Buggs and Carla enter from Downstairs and stop 0.146 apart, Buggs facing left and Carla
	/// right, toward each other. The locker trigger is enabled only after Buggs arrives.
	/// </summary>
	void CarlaBuggsWalkToLocker()
	{
		GetNPC("HallMonitor").SetCurrentConversation(400);
		player.SetPlayerState(PlayerState.AnimState);
		EnvironmentController.Instance.SetCharacterRoom(transform, Room.Upstairs, Room.Downstairs);
		EnvironmentController.Instance.SetCharacterRoom(GetNPC("Carla").transform, Room.Upstairs, Room.Downstairs);
		SetCameraTarget();
		WalkToPoint(new Vector3(0.146f, -0.015f), 1, () =>
		{
			Interact(7);
			SetDirection(left);
			dontTurnAround = true;
			GameObject.Find("CarlaBuggsTrigger").GetComponent<BoxCollider2D>().enabled = true;
		});
		GetNPC("Carla").WalkToPoint(new Vector3(0, -0.015f), 1.5f, () =>
		{
			GetNPC("Carla").SetDirection(right);
			ClearCameraTarget();
		});

		// Penny's reactions are queued for the next visit to each room: TryToStopBuggs in
		// ScienceClassroom and the lights-out scene Upstairs.
		EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddNextRoomAction(
			GetNPC("Penny").face, FindObjectOfType<Penny>().TryToStopBuggs);
		EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).AddNextRoomAction(
			GetNPC("Penny").face, StartPennyKillEveryone);

	}

	/// <summary>
	/// Places both NPCs at the same end positions without walking, starts 7004 instead of 7 and
	/// does not lock the player. It queues the same Penny actions as the walking variant.
	/// </summary>
	void CarlaBuggsWalkToLockerInScience()
	{
		GetNPC("HallMonitor").SetCurrentConversation(400);
		EnvironmentController.Instance.SetCharacterRoom(transform, Room.Upstairs, new Vector3(0.146f, -0.015f));
		EnvironmentController.Instance.SetCharacterRoom(GetNPC("Carla").transform, Room.Upstairs, new Vector3(0, -0.015f));
		GameObject.Find("CarlaBuggsTrigger").GetComponent<BoxCollider2D>().enabled = true;
		Interact(7004);
		AudioController.instance.PlaySound("WalkieTalkie");

		EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddNextRoomAction(
			GetNPC("Penny").face, FindObjectOfType<Penny>().TryToStopBuggs);
		EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).AddNextRoomAction(
			GetNPC("Penny").face, StartPennyKillEveryone);
	}

	void StartPennyKillEveryone()
	{
		TurnOffLights();
		Interact(20);
	}

	/// <summary>
	/// Without BuggsStopPennyFromKilling the result is 35. With the flag it is 34 if the player
	/// holds the Gear and 30 if not.
	/// </summary>
	public void CarlaBuggsTrigger()
	{
		if (EnvironmentController.Instance.ContainsFlag(Flag.BuggsStopPennyFromKilling))
		{
			if (EnvironmentController.Instance.HasItem(Item.Gear))
				Interact(34);
			else
				Interact(30);
		}
		else
			Interact(35);
	}

	private void GetGear()
	{
		EnvironmentController.Instance.GetItem(Item.Gear);
	}

	private void PennyFireLasers()
	{
		// Buggs and Carla are both shot, with one ray-gun sound at 0.5 s and another at 1 s,
		// before the player is shot with 35.
		GetShot();
		GetNPC("Carla").GetShot();
		AudioController.instance.PlaySoundOnDelay("RayGun", 0.5f);
		AudioController.instance.PlaySoundOnDelay("RayGun", 1);
		PlayerShotByPenny(35);
	}

	public void EnterScienceToCollectParts()
	{
		SetCameraTarget();
		EnvironmentController.Instance.SetCharacterRoom(transform, Room.ScienceClassroom, Room.Upstairs);
		AudioController.instance.PlaySound("Bell");
		// Buggs stops within 0.1 of Penny's local position, walking at speed 2, then calls
		// Interact with no argument.
		WalkNearPoint(GetNPC("Penny").transform.localPosition, 0.1f, 2, () =>
		{
			Interact();
		});
	}

	void EndSupportBuggs()
	{
		EnvironmentController.Instance.FadeOutScene("EndTime");
	}

	/// <summary>
	/// After a one-second delay the coroutine checks every frame until the player is back in
	/// WalkState, so it does not cut into another scene that holds AnimState. It then locks input,
	/// plays the walkie-talkie and starts 60 one second later.
	/// </summary>
	IEnumerator WaitForWalk()
	{
		yield return new WaitForSeconds(1);
		while (this.player.GetPlayerState() != PlayerState.WalkState)
			yield return null;
		this.player.SetPlayerState(PlayerState.AnimState);
		AudioController.instance.PlaySound("WalkieTalkie");
		yield return new WaitForSeconds(1);
		Interact(60);
	}

	private void GiveSoda()
	{
		EnvironmentController.Instance.UseItem(Item.SodaRed);
		EnvironmentController.Instance.UnlockMonstermon(5);
	}

	private void UnlockBuggsOutfit()
	{
		EnvironmentController.Instance.UnlockFullOutfit(12);
	}

	private void GetParts()
	{
		EnvironmentController.Instance.GetItem(Item.LaserCutter);
	}

	private void UnlockEye()
	{
		EnvironmentController.Instance.UnlockMonstermon(41);
	}

	private void CompleteBuggs()
	{
		// The laser cutter is marked unlocked before the walk. On arrival the end-of-day UI opens
		// without waiting for the player's own walk to finish.
		EnvironmentController.Instance.SetUnlockedItem(Item.LaserCutter);
		this.player.SetPlayerState(PlayerState.AnimState);
		WalkToPoint(new Vector3(-0.5f, -1.5f), 0, () =>
		{
			this.player.WalkToPoint(new Vector3(0, -1.5f), 0);
			UI.OpenEndDay();
		});
	}
}
