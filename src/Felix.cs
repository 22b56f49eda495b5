/*
 * Drives the NPC Felix through one school day, picking which conversation node he offers for each
 * time of day and running the scripted scenes his dialogue branches call for. CheckStatus reads
 * story flags from EnvironmentController.Instance to choose nodes and to queue scene methods as
 * room start or room actions, which run when those rooms load. The private scene actions mostly
 * lock the player in AnimState, move Felix, the player or another NPC found by name, and then
 * start the next node from a walk callback or a coroutine. The flags these methods add, such as
 * FelixDumpedSpiders, FelixPushedTedInHole and PennyUnderTree, are read again by later scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Felix : NPCBehavior
{
	/// <summary>
	/// Each case is chosen from the time of day and flags; a time with no case leaves the current
	/// conversation as it is.
	/// </summary>
	public override void CheckStatus(TimeOfDay t)
	{
		switch(t)
		{
			case TimeOfDay.SchoolYardTime:
				// Locks Felix's facing for the school yard; EnableTurnAround2 clears this lock
				// again.
				dontTurnAround = true;
				break;
			case TimeOfDay.MorningTime:
				// Nothing is set unless FelixStarted is present, so Felix keeps his current node
				// until then; with both flags the node is 30, with only FelixStarted it is 11.
				if(EnvironmentController.Instance.ContainsFlag(Flag.FelixStarted))
				{
					if(EnvironmentController.Instance.ContainsFlag(Flag.FelixToldCompletedSchoolYard))
					{
						SetCurrentConversation(30);
					}
					else
					{
						SetCurrentConversation(11);
					}
				}
				break;
			case TimeOfDay.LunchTime:
				// This check and the one below are independent, so both can apply in one lunch;
				// this one changes only Ted's node and queues the cafeteria walk-up scene, and
				// once FelixTalkAboutVegan is set it is not queued again.
				if(EnvironmentController.Instance.ContainsFlag(Flag.DeliveredLoveLetter) && !EnvironmentController.Instance.ContainsFlag(Flag.FelixTalkAboutVegan))
				{
					EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddStartAction(WalkToPlayerTalkAboutVegan);
					GetNPC("Ted").SetCurrentConversation(1);
				}
				if(EnvironmentController.Instance.ContainsFlag(Flag.FelixStartedMorningTime))
				{
					if(!EnvironmentController.Instance.ContainsFlag(Flag.TedInOnIt))
					{
						SetCurrentConversation(30);
					}
					else
					{
						SetCurrentConversation(60);
					}
				}
				break;
			case TimeOfDay.RecessTime:
				// Order matters here: the FelixStartedLunch check runs last and overrides either
				// earlier node. For example, with FelixGaveVeganMeal and FelixStartedLunch both
				// set, the node ends at 40 while StartRecess stays queued.
				if(EnvironmentController.Instance.ContainsFlag(Flag.FelixGaveVeganMeal))
				{
					SetCurrentConversation(10);
					EnvironmentController.Instance.GetRoomEventManager(Room.Recess).AddStartAction(StartRecess);
				}
				else if(EnvironmentController.Instance.ContainsFlag(Flag.FelixTalkAboutVegan))
				{
					SetCurrentConversation(1);
				}
				if(EnvironmentController.Instance.ContainsFlag(Flag.FelixStartedLunch))
				{
					SetCurrentConversation(40);
				}
				break;
			case TimeOfDay.SupportTime:
				// Felix's support-time node depends on Ted's flag, not on one of his own.
				if(EnvironmentController.Instance.ContainsFlag(Flag.TedStartedMorningTime))
				{
					SetCurrentConversation(5);
				}
				break;
		}
	}

	//scene actions
	private void GetOrders()
	{
		EnvironmentController.Instance.GetItem(Item.OzzyOrders);
	}

	private void EnableTurnAround2()
	{
		dontTurnAround = false;
		FacePlayer();
	}

	private void GetFive()
	{
		EnvironmentController.Instance.GetMoney(5f);
	}

	private void GiveLoveLetter()
	{
		EnvironmentController.Instance.UseItem(Item.LoveLetter);
	}

	private void GetNickel()
	{
		EnvironmentController.Instance.GetMoney(3f);
	}

	private void SignContract()
	{
		EnvironmentController.Instance.GetItem(Item.FelixContract);
	}

	private void FocusOnSpiders()
	{
		// Adds the contract only when the player lacks it, so reaching this scene after
		// SignContract does not give a second copy.
		if(!EnvironmentController.Instance.HasItem(Item.FelixContract))
		{
			SignContract();
		}
		FindObjectOfType<CameraController>().SetTargetNPC(GameObject.Find("SpiderJar").transform);
	}

	/// <summary>
	/// Queued as a cafeteria start action by CheckStatus; the camera follows Felix and the player
	/// is held in AnimState until Felix reaches them and node 10 starts.
	/// </summary>
	public void WalkToPlayerTalkAboutVegan()
	{
		SetCameraTarget();
		player.SetPlayerState(PlayerState.AnimState);
		WalkToPlayer(2f, delegate{
			Interact(10);
		});
	}

	private void WalkBackToCindyLunch()
	{
		player.SetPlayerState(PlayerState.AnimState);
		// Ends the vegan scene: Felix goes back to pStartPos, and only once he arrives is the
		// player freed and the camera target set by WalkToPlayerTalkAboutVegan cleared.
		WalkToPoint(pStartPos, 2f, delegate{
			SetDirection(right);
			player.SetPlayerState(PlayerState.WalkState);
			ClearCameraTarget();
		});
	}

	private void GiveVeganMeal()
	{
		EnvironmentController.Instance.UseItem(Item.VeganMeal);
	}

	private void ShowVeganMeal()
	{
		GameObject.Find("VeganMealSprite").GetComponent<SpriteRenderer>().enabled = true;
		SetDirection(right);
		GetNPC("Cindy").SetDirection(left);
	}

	private void GetPassbook()
	{
		EnvironmentController.Instance.GetItem(Item.PassBook);
	}

	private void TurnToFaceTed()
	{
		SetDirection(right);
	}

	private void SendTedToGetBurger()
	{
		player.SetPlayerState(PlayerState.AnimState);
		// Felix's own node is switched to 7 only after Ted reaches the counter point, just before
		// Ted's node 100 starts, so Felix stays on his earlier node while Ted walks.
		GetNPC("Ted").WalkToPoint(new Vector3(-.941f, -.277f), 1.5f, delegate{
			SetCurrentConversation(7);
			GetNPC("Ted").Interact(100);
		});
	}

	public void FelixWalkToPrivateConversation()
	{
		// Felix stops following first so the follow logic does not pull him back while he walks.
		// Both walks start at once; they end on the same y, Felix at x -0.39 and the player at
		// -0.2, and node 40 starts on Felix's arrival.
		StopFollowingPlayer();
		player.SetPlayerState(PlayerState.AnimState);
		WalkToPoint(new Vector3(-.39f, -1.11f, 0f), 0f, delegate{
			Interact(40);
			SetDirection(right);
		});
		player.WalkToPoint(new Vector3(-.2f, -1.11f, 0f));
	}

	private void WalkBackToTable()
	{
		player.SetPlayerState(PlayerState.AnimState);
		WalkToPoint(pStartPos, 0f, delegate{
			player.SetPlayerState(PlayerState.WalkState);
		});
	}

	private void GetBurger()
	{
		EnvironmentController.Instance.GetItem(Item.BurgerMeal);
	}

	/// <summary>
	/// Queued as a recess start action by CheckStatus when Felix has been given the vegan meal;
	/// Felix comes to the player and opens node 10.
	/// </summary>
	private void StartRecess()
	{
		player.SetPlayerState(PlayerState.AnimState);
		WalkToPlayer(delegate{Interact(10);});
	}

	private void GetWeed()
	{
		EnvironmentController.Instance.GetItem(Item.BagOfWeed);
		// The Penny scene is queued for the next time the Recess room is entered, not run now.
		EnvironmentController.Instance.GetRoomEventManager(Room.Recess).AddNextRoomAction(face, WalkToPennyRecess);
	}

	private void WalkTowardRockWall()
	{
		player.SetPlayerState(PlayerState.AnimState);
		WalkToPoint(pStartPos, 0f, delegate {
			SetDirection(right);
			player.SetPlayerState(PlayerState.WalkState);
		});
	}

	private void WalkToPennyRecess()
	{
		// Penny is held facing one way while Felix approaches; PennyWalkToTree releases this lock
		// before she moves.
		GetNPC("Penny").dontTurnAround = true;
		player.SetPlayerState(PlayerState.AnimState);
		WalkNearPoint(GetNPC("Penny").transform.localPosition, .2f, 0f, delegate{
			Interact(16);
			GetNPC("Penny").SetDirection(left);
		});
	}

	private void PennyWalkToTree()
	{
		GetNPC("Penny").dontTurnAround = false;
		player.SetPlayerState(PlayerState.AnimState);
		GetNPC("Penny").WalkToPoint(new Vector3(1.5f, -.152f), 0f, delegate{
			// The result depends on whether contraband was planted: if so, PennyUnderTree is set
			// and Penny opens node 10; otherwise she opens node 15.
			if(EnvironmentController.Instance.ContainsFlag(Flag.FelixPlantedContraband))
			{
				EnvironmentController.Instance.AddFlag(Flag.PennyUnderTree);
				GetNPC("Penny").Interact(10);
			}
			else
			{
				GetNPC("Penny").Interact(15);
			}
		});
	}

	public void WalkToPlayerAfterBees()
	{
		player.SetPlayerState(PlayerState.AnimState);
		player.WalkToPoint(new Vector3(1.27f, -.39f));
		// The player and Felix walk at the same time; Felix's arrival, not the player's, clears
		// the camera target and opens node 25.
		WalkToPoint(new Vector3(1.05f, -.391f), 0f, delegate{
			ClearCameraTarget();
			Interact(25);
		});

	}

	private void CindyWalkToPlayerAfterBees()
	{
		FindObjectOfType<Cindy>().WalkToPlayerForFlower();
	}

	private void WalkToMonty()
	{
		player.SetPlayerState(PlayerState.AnimState);
		WalkNearPoint(GetNPC("Monty").transform.localPosition, .15f, 0f, delegate{
			Interact(55);
		});
	}

	private void WalkBackToPlayerRecess()
	{
		player.SetPlayerState(PlayerState.AnimState);
		// Monty starts rolling away while Felix walks back, so both moves overlap; node 56 waits
		// only on Felix.
		FindObjectOfType<Monty>().RollToCafeteria();
		WalkToPoint(pStartPos, 0f, delegate{
			Interact(56);
		});
	}

	private void UnlockJewel()
	{
		EnvironmentController.Instance.UnlockMonstermon(39);
	}

	private void TurnAroundGym()
	{
		SetDirection(right);
	}

	public void GetHitByDodgeball()
	{
		Interact(50);
		SetAnimatorTrigger("IsGettingHit");
	}

	private void TwinsWalkOff()
	{
		// Felix's walk has no callback; the dodgeball setup waits on Ted's arrival alone, and only
		// then is the DodgeballMiddle collider turned on.
		WalkToPoint(new Vector3(2f, -.925f, -.0098f));
		GetNPC("Ted").WalkToPoint(new Vector3(1.778f, -.986f, -.01f), 0f, delegate{
			GetNPC("Nugget").Interact(18);
			GetNPC("Nugget").SetDirection(right);
			player.SetDirection(right);
			GameObject.Find("DodgeballMiddle").GetComponent<CircleCollider2D>().enabled = true;
		});
	}

	private void SetFailNodeGym()
	{
		GetNPC("Ted").SetCurrentConversation(9);
	}

	private void FelixWalkWithPlayer()
	{
		player.SetPlayerState(PlayerState.AnimState);
		WalkToPoint(new Vector3(.31f, -1f, -1.05f));
		// The branch runs when the player arrives, not Felix: node 110 if Ted is in on it,
		// otherwise node 10.
		player.WalkToPoint(new Vector3(0f, -.92f), 0f, delegate{
			if(EnvironmentController.Instance.ContainsFlag(Flag.TedInOnIt))
			{
				Interact(110);
			}
			else
			{
				Interact(10);
			}
		});
	}

	private void TedLeaveGym()
	{
		player.SetPlayerState(PlayerState.AnimState);
		GetNPC("Ted").SetCameraTarget();
		// Both branches end the same way, with Ted moved into Recess, node 13 opened and the
		// camera cleared; if Ted is in on it he first stops to face left and waits for Buggs in
		// WaitForBuggsNod.
		if(!EnvironmentController.Instance.ContainsFlag(Flag.TedInOnIt))
		{
			GetNPC("Ted").WalkToPoint(new Vector3(2.441f, -.53f), 2f, delegate {
				EnvironmentController.Instance.SetCharacterRoom(GetNPC("Ted").transform, Room.Recess, new Vector3(-0.663f, -0.657f));
				Interact(13);
				ClearCameraTarget();
			});
		}
		else
		{
			GetNPC("Ted").WalkToPoint(new Vector3(2.193f, -.098f), 0f, delegate {
				GetNPC("Ted").SetDirection(left);
				StartCoroutine(WaitForBuggsNod());
			});
		}
	}

	/// <summary>
	/// Timeline: Buggs turns right, nods after 1 second, and Ted leaves 1 second later, about 2
	/// seconds after the coroutine starts.
	/// </summary>
	private IEnumerator WaitForBuggsNod()
	{
		GetNPC("Buggs").SetDirection(right);
		yield return new WaitForSeconds(1f);
		GetNPC("Buggs").SetAnimatorTrigger("Nod");
		yield return new WaitForSeconds(1f);
		GetNPC("Ted").WalkToPoint(new Vector3(2.441f, -.53f), 0f, delegate {
			EnvironmentController.Instance.SetCharacterRoom(GetNPC("Ted").transform, Room.Recess, new Vector3(-0.663f, -0.657f));
			Interact(13);
			ClearCameraTarget();
		});
	}

	private void FelixLeaveGym()
	{
		// Felix is moved to Recess and his node set to 70 only on arrival at the gym exit, and the
		// trigger that lets the player leave is turned on at the same moment.
		WalkToPoint(new Vector3(2.441f, -.53f), 0f, delegate {
			EnvironmentController.Instance.SetCharacterRoom(transform, Room.Recess, new Vector3(-0.18f, -0.657f));
			SetCurrentConversation(70);
			EnvironmentController.Instance.AddFlag(Flag.FelixAllowPlayerToLeaveGym);
			GameObject.Find("FelixRecessTrigger").GetComponent<BoxCollider2D>().enabled = true;
		});
		// Registered at once rather than on arrival, so the Ted-kill ending is waiting in Recess
		// before Felix gets there; PushFelixInHole swaps it for Ted's ending.
		EnvironmentController.Instance.GetRoomEventManager(Room.Recess).AddRoomAction(4, face, FelixEndKillTedScene);
	}

	private void PlayerWalkBackRecess()
	{
		player.SetPlayerState(PlayerState.AnimState);
		player.SetDirection(right);
		player.transform.DOLocalMoveX(.65f, .5f).SetEase(Ease.Linear).OnComplete(delegate{
			player.SetPlayerState(PlayerState.WalkState);
		});
	}

	private void GiveFelixMop()
	{
		// The trigger is turned off first so it cannot fire again once an item has been handed
		// over.
		GameObject.Find("FelixRecessTrigger").GetComponent<BoxCollider2D>().enabled = false;
		EnvironmentController.Instance.UseItem(Item.BobMop);
		PickUpItem("BobMopRecess");
	}

	private void GiveFelixStick()
	{
		GameObject.Find("FelixRecessTrigger").GetComponent<BoxCollider2D>().enabled = false;
		EnvironmentController.Instance.UseItem(Item.TeacherStick);
		PickUpItem("TeacherStickRecess");
	}

	private void WalkToTedHole()
	{
		player.SetPlayerState(PlayerState.AnimState);
		WalkToPoint(new Vector3(-.5f, -.657f), 0f, delegate {
			dontTurnAround = true;
			// After a 1 second wait Felix opens node 175 if Ted is in on it, otherwise node 75.
			if(EnvironmentController.Instance.ContainsFlag(Flag.TedInOnIt))
			{
				StartWaitToInteract(1f, 175);
			}
			else
			{
				StartWaitToInteract(1f, 75);
			}
		});
	}

	private void EnterBuggs()
	{
		// Buggs is placed into Recess from the Cafeteria side, and both his and Ted's nodes are
		// set before the camera moves to him.
		EnvironmentController.Instance.SetCharacterRoom(GetNPC("Buggs").transform, Room.Recess, Room.Cafeteria);
		GetNPC("Buggs").SetCurrentConversation(1);
		GetNPC("Ted").SetCurrentConversation(75);
		GetNPC("Buggs").SetCameraTarget();
		GetNPC("Buggs").SetDirection(left);
		GetNPC("Buggs").dontTurnAround = true;
		// The turn lock is cleared only for this call and set again after it, so Felix ends facing
		// right with his facing locked.
		dontTurnAround = false;
		SetDirection(right);
		dontTurnAround = true;
		SetCollider(false);
	}

	private void BuggsWalkToFelix()
	{
		player.SetPlayerState(PlayerState.AnimState);
		GetNPC("Buggs").WalkStraightLine(new Vector3(0f, -.657f), 0f, delegate {
			Interact(184);
		});
	}

	private void FelixBackUp()
	{
		// Both weapon sprites are hidden, then Ted, Felix and Buggs each walk to their spots
		// beside the hole at once, each turning on arrival.
		GameObject.Find("BobMopRecess").GetComponent<SpriteRenderer>().enabled = false;
		GameObject.Find("TeacherStickRecess").GetComponent<SpriteRenderer>().enabled = false;
		GetNPC("Ted").WalkToPoint(new Vector3(-.634f, -.543f), 0f, delegate{
			GetNPC("Ted").SetDirection(left);
			GetNPC("Ted").dontTurnAround = true;
		});
		WalkToPoint(new Vector3(-.73f, -.7f), 0f, delegate{
			SetDirection(right);
		});
		GetNPC("Buggs").WalkStraightLine(new Vector3(-.57f, -.7f), 0f, delegate{
			GetNPC("Buggs").SetDirection(left);
		});
	}

	private void KnockTedIntoHole()
	{
		// The punch bool is set and cleared again after 0.1 seconds, so the animation plays once.
		SetAnimatorBool("IsPunching", true);
		SetAnimatorBool("IsPunching", false, .1f);
		StartCoroutine(WaitForTedFall());
		// The two escape-block triggers are turned on with the fall, and the flags set here make
		// FelixEndKillTedScene choose node 115 unless spiders were dumped.
		GameObject.Find("FelixBlockRecessEscapeTriggerHorizontal").GetComponent<BoxCollider2D>().enabled = true;
		GameObject.Find("FelixBlockRecessEscapeTriggerVertical").GetComponent<BoxCollider2D>().enabled = true;
		GameObject.Find("NuggetHole").GetComponent<ObjectInteractable>().SetCurrentConversation(20);
		EnvironmentController.Instance.AddFlag(Flag.FelixPushedTedInHole);
		EnvironmentController.Instance.AddFlag(Flag.TedDead);
	}

	private void PushFelixInHole()
	{
		// Exactly one ending is left queued for room action 4: Felix's is removed before Ted's is
		// added.
		EnvironmentController.Instance.GetRoomEventManager(Room.Recess).RemoveRoomAction(4, FelixEndKillTedScene);
		EnvironmentController.Instance.GetRoomEventManager(Room.Recess).AddRoomAction(4, GetNPC("Ted").face, TedEndKillFelixScene);
		GetNPC("Buggs").SetAnimatorBool("IsPunching", true);
		GetNPC("Buggs").SetAnimatorBool("IsPunching", false, .1f);
		StartCoroutine(WaitForFelixFall());
		GameObject.Find("NuggetHole").GetComponent<ObjectInteractable>().SetCurrentConversation(21);
	}

	/// <summary>
	/// Timeline, about 4.6 seconds: hole mask on, 0.2 s pause, Felix slides to the hole over 0.4 s,
	/// then sinks to y -1.7 over 0.5 s while node 190 runs; after 4 s a thud and camera shake play,
	/// the player moves to OptionState and the mask and weapon sprites are hidden.
	/// </summary>
	private IEnumerator WaitForFelixFall()
	{
		GameObject.Find("NuggetHoleSpriteMask").GetComponent<SpriteMask>().enabled = true;
		yield return new WaitForSeconds(.2f);
		// The movement override is set before the tweens so they move Felix directly.
		overrideMovementCode = true;
		SetAnimatorTrigger("FallDown");
		transform.DOLocalMove(new Vector3(-.925f, -.66f, 0f), .4f).SetEase(Ease.Linear);
		yield return new WaitForSeconds(.4f);
		EnableSpriteMasks();
		Interact(190);
		transform.DOLocalMoveY(-1.7f, .5f).SetEase(Ease.Linear);
		player.SetPlayerState(PlayerState.AnimState);
		yield return new WaitForSeconds(4f);
		AudioController.instance.PlaySound("Thud");
		FindObjectOfType<CameraController>().CameraShake(.25f);
		player.SetPlayerState(PlayerState.OptionState);
		GameObject.Find("NuggetHoleSpriteMask").GetComponent<SpriteMask>().enabled = false;
		GameObject.Find("BobMopRecess").GetComponent<SpriteRenderer>().enabled = false;
		GameObject.Find("TeacherStickRecess").GetComponent<SpriteRenderer>().enabled = false;
	}

	/// <summary>
	/// Same timeline as WaitForFelixFall applied to Ted, except Ted's sprite masks are on before
	/// the fall starts and node 80 opens as he sinks.
	/// </summary>
	private IEnumerator WaitForTedFall()
	{
		GameObject.Find("NuggetHoleSpriteMask").GetComponent<SpriteMask>().enabled = true;
		GetNPC("Ted").EnableSpriteMasks();
		yield return new WaitForSeconds(.2f);
		GetNPC("Ted").overrideMovementCode = true;
		GetNPC("Ted").SetAnimatorTrigger("FallDown");
		GetNPC("Ted").transform.DOLocalMove(new Vector3(-.925f, -.66f, 0f), .4f).SetEase(Ease.Linear);
		yield return new WaitForSeconds(.4f);
		Interact(80);
		GetNPC("Ted").transform.DOLocalMoveY(-1.7f, .5f).SetEase(Ease.Linear);
		player.SetPlayerState(PlayerState.AnimState);
		yield return new WaitForSeconds(4f);
		AudioController.instance.PlaySound("Thud");
		FindObjectOfType<CameraController>().CameraShake(.25f);
		player.SetPlayerState(PlayerState.OptionState);
		GameObject.Find("NuggetHoleSpriteMask").GetComponent<SpriteMask>().enabled = false;
		GameObject.Find("BobMopRecess").GetComponent<SpriteRenderer>().enabled = false;
		GameObject.Find("TeacherStickRecess").GetComponent<SpriteRenderer>().enabled = false;
	}

	private void WalkBackToSandboxHorizontal()
	{
		player.SetPlayerState(PlayerState.AnimState);
		player.SetDirection(left);
		// Pushes the player back to x 0.64 over 0.5 seconds and frees them when the move ends; the
		// vertical variant pushes them to y -0.1.
		player.transform.DOLocalMoveX(.64f, .5f).SetEase(Ease.Linear).OnComplete(delegate{
			player.SetPlayerState(PlayerState.WalkState);
		});
	}

	private void WalkBackToSandboxVertical()
	{
		player.SetPlayerState(PlayerState.AnimState);
		player.transform.DOLocalMoveY(-.1f, .5f).SetEase(Ease.Linear).OnComplete(delegate{
			player.SetPlayerState(PlayerState.WalkState);
		});
	}

	public void DropSpiders()
	{
		EnvironmentController.Instance.UseItem(Item.SpiderJar);
		player.SetPlayerState(PlayerState.AnimState);
		// This flag makes FelixEndKillTedScene pick node 125 and set CompletedFelix.
		EnvironmentController.Instance.AddFlag(Flag.FelixDumpedSpiders);
		GameObject.Find("SpiderJarRecessSprite").GetComponent<SpriteRenderer>().enabled = true;
		GameObject.Find("SpiderParticles").GetComponent<ParticleSystem>().Play();
		GameObject.Find("NuggetHoleSpriteMask").GetComponent<SpriteMask>().enabled = true;

		// Who gets the spider face and which outfit unlocks depend on TedInOnIt: Felix and outfit
		// 6 if Ted is in on it, Ted and outfit 3 otherwise.
		if(EnvironmentController.Instance.ContainsFlag(Flag.TedInOnIt))
		{
			SetFacialExpression(FacialExpression.Spiders);
			EnvironmentController.Instance.UnlockFullOutfit(6);
		}
		else
		{
			GetNPC("Ted").SetFacialExpression(FacialExpression.Spiders);
			EnvironmentController.Instance.UnlockFullOutfit(3);
		}
		StartCoroutine(WaitDropSpiders());
	}

	/// <summary>
	/// After 3 seconds the jar sprite drops to y -1 over 0.25 s; 3 seconds later node 192 or 92
	/// opens, again chosen by TedInOnIt.
	/// </summary>
	private IEnumerator WaitDropSpiders()
	{
		yield return new WaitForSeconds(3f);
		GameObject.Find("SpiderJarRecessSprite").transform.DOLocalMoveY(-1f, .25f).SetEase(Ease.Linear);
		yield return new WaitForSeconds(3f);
		if(EnvironmentController.Instance.ContainsFlag(Flag.TedInOnIt))
		{
			Interact(192);
		}
		else
		{
			Interact(92);			
		}
	}

	public void FelixEndKillTedScene()
	{
		AudioController.instance.PlaySound("Bell");
		player.SetPlayerState(PlayerState.AnimState);
		// The checks run in order, so dumped spiders win even when Ted was also pushed in: with
		// both flags, node 125 opens and CompletedFelix is set. With neither flag the node is 110;
		// each waits 1 second after the bell.
		if(EnvironmentController.Instance.ContainsFlag(Flag.FelixDumpedSpiders))
		{
			EnvironmentController.Instance.AddFlag(Flag.CompletedFelix);
			StartWaitToInteract(1f, 125);
		}
		else if(EnvironmentController.Instance.ContainsFlag(Flag.FelixPushedTedInHole))
		{
			StartWaitToInteract(1f, 115);
		}
		else
		{
			StartWaitToInteract(1f, 110);
		}
	}

	public void TedEndKillFelixScene()
	{
		AudioController.instance.PlaySound("Bell");
		player.SetPlayerState(PlayerState.AnimState);
		StartWaitToInteract(1f, 215);
	}

	private void NuggetJumpIntoHole()
	{
		// The NPC is looked up once and kept, so the nested callbacks act on the same object.
		// Nugget walks to the edge, starts jumping, moves to the hole and then sinks to y -2 over
		// 1.75 s.
		NPCBehavior nugget = GetNPC("Nugget");
		player.SetPlayerState(PlayerState.AnimState);
		nugget.WalkToPoint(new Vector3(-1.162f, -.68f), 0f, delegate {
			nugget.SetAnimatorBool("IsJumping", true);
			nugget.WalkToPoint(new Vector3(-.943f, -.68f), .25f, delegate {
				nugget.EnableSpriteMasks();
				GameObject.Find("NuggetHoleSpriteMask").GetComponent<SpriteMask>().enabled = true;
				nugget.transform.DOLocalMoveY(-2f, 1.75f);
				StartCoroutine(NuggetWaitJumpedInHole());
			});
		});
	}

	private void PunchFelix()
	{
		FindObjectOfType<CameraController>().CameraShake(.25f);
		AudioController.instance.PlaySound("BasicHit");
	}

	/// <summary>
	/// Timeline: thud and shake 4 seconds after the jump starts, then the bell 1 second later and
	/// node 202.
	/// </summary>
	private IEnumerator NuggetWaitJumpedInHole()
	{
		yield return new WaitForSeconds(4f);
		AudioController.instance.PlaySound("Thud");
		FindObjectOfType<CameraController>().CameraShake(.25f);
		yield return new WaitForSeconds(1f);
		AudioController.instance.PlaySound("Bell");
		Interact(202);
	}

	private void ChangeToEndTime()
	{
		EnvironmentController.Instance.FadeOutScene("EndTime");
	}

	private void EndDayTed()
	{
		player.SetPlayerState(PlayerState.AnimState);
		// Felix walks off to (-1.36, -2); only on arrival does the player walk and the end-of-day
		// screen open.
		WalkToPoint(new Vector3(-1.36f, -2f), 0f, delegate {
			player.WalkToPoint(new Vector3(0f, -1.5f));
			UI.OpenEndDay();
		});
	}

	private void GetChemical()
	{
		EnvironmentController.Instance.GetItem(Item.Chemical);
	}

	private void UnlockChest()
	{
		EnvironmentController.Instance.UnlockMonstermon(36);
	}

	private void FocusNugget()
	{
		GetNPC("Nugget").SetCameraTarget();
		player.SetPlayerState(PlayerState.AnimState);
		// The camera follows Nugget as he walks, and node 1006 opens when he arrives.
		GetNPC("Nugget").WalkToPoint(new Vector3(-1.26f, -.8f), 3f, delegate {
			Interact(1006);
		});
	}

	private void FelixWalkOff()
	{
		WalkToPoint(new Vector3(-1.36f, -2f));
	}

	private void EndDayFelix()
	{
		// Chemical is marked unlocked before the walk; here Nugget's arrival, not Felix's, opens
		// the end-of-day screen.
		EnvironmentController.Instance.SetUnlockedItem(Item.Chemical);
		GetNPC("Nugget").WalkToPoint(new Vector3(-1.36f, -2f), 0f, delegate {
			player.WalkToPoint(new Vector3(0f, -1.5f));
			UI.OpenEndDay();
		});
	}
}
