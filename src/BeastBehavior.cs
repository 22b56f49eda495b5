/*
 * Runs the lair beast sequence. BeastRise marks the second lair phase, starts the intro effects,
 * slides the walkway and claw aside and raises the beast. When that 5-second rise finishes, it
 * roars, clears room actions 0 to 4 and installs two new ones, one of which calls InhaleKids.
 * InhaleKids starts an inhale unless the beast is clamped, and Inhale runs the timed Inhale1
 * coroutine that pulls three creature NPCs to the beast. BeastSink lowers it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BeastBehavior : MonoBehaviour {

	private Animator mAnimator;
	private PlayerController player;

	/// <summary>
	/// Sprite passed with the InhaleKids room action.
	/// </summary>
	public Sprite deathSprite;

	void Start () {
		player = FindObjectOfType<PlayerController>();
		mAnimator = GetComponentInChildren<Animator>();
		// Puts every child sprite at order 2 and shows it only outside sprite masks.
		foreach(SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>()){
			s.sortingOrder = 2;
			s.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
		}
	}

	//at end of round intro
	public void BeastRise(){
		EnvironmentController.Instance.AddFlag(Flag.LairPhase2);
		AudioController.instance.PlaySound("BeastTheme");
		AudioController.instance.PlaySound("Bubbling");
		SetAnimatorTrigger("Intro");
		player.SetPlayerState(PlayerState.AnimState);
		GameObject.Find("AcidPoolRise").GetComponent<ParticleSystem>().Play();
		FindObjectOfType<CameraController>().CameraShake(5);
		//walkway moves out of the way
		GameObject.Find("WalkWay").transform.DOLocalMoveX(-3.2f, 2);
		GameObject.Find("Red Claw").transform.DOLocalMoveX(1.75f, 2);
		GameObject.Find("RedSwitch").GetComponent<ObjectInteractable>().SetCurrentConversation(2);

		// Rises to an absolute local y of -0.25 over 5 seconds; everything in the callback waits
		// for that.
		transform.DOLocalMoveY(-.25f, 5).SetEase(Ease.Linear).OnComplete(delegate(){
			SetAnimatorTrigger("Roar");

			//automatically start interaction with lil lily
			NPCManager.instance.GetNPC("Lily").StartWaitToInteract(3, 20);

			//set room actions for being in the lair
			RoomEventManager rem = FindObjectOfType<RoomEventManager>();
			// Empties slots 0 through 4 so the actions added below replace the previous ones.
			for(int i = 0; i < 5; i++){
				rem.RemoveAllRoomActions(i);
			}
			EnvironmentController.Instance.currentActions = 5;
			FindObjectOfType<UIController>().RefreshApplePanel();

			//go to jackhammer
			EnvironmentController.Instance.GetCurrentRoomEventManager()
				.AddRoomAction(4, GameObject.Find("JackHammerObject").GetComponent<SpriteRenderer>().sprite, delegate(){
					FindObjectOfType<Nugget>().NuggetFinishLair();
				});

			//inhale
			EnvironmentController.Instance.GetCurrentRoomEventManager().AddRoomAction(1, deathSprite, InhaleKids);

			AudioController.instance.StopSound("Bubbling");
		});
	}

	//end of round
	public void BeastSink(){
		AudioController.instance.PlaySound("Bubbling");
		GameObject.Find("AcidPoolRise").GetComponent<ParticleSystem>().Play();
		transform.DOLocalMoveY(-1.52f, 5).SetEase(Ease.Linear).OnComplete(delegate{
			AudioController.instance.StopSound("Bubbling");
		});
	}

	public void InhaleKids(){
		


		// Once BeastClamped is set, the call does nothing.
		if(!EnvironmentController.Instance.ContainsFlag(Flag.BeastClamped)){
			player.SetPlayerState(PlayerState.AnimState);
			SetAnimatorTrigger("StartInhale");
			GameObject.Find("Particle Inhale").GetComponent<ParticleSystem>().Play();
			AudioController.instance.PlaySound("BeastSuck");

			//billy waits to kiss lily during inhale 
			GetNPC("Billy").StartWaitToInteract(1, 15);
			//camera set to billy
			GetNPC("Billy").SetCameraTarget();
		}
	}

	//beast sucks kids into mouth
	public void Inhale(){
		// "StopInhale" is queued 2 seconds out, while Inhale1 runs its own longer schedule
		// alongside.
		AudioController.instance.StartLairTheme();
		SetAnimatorTrigger("StartInhale");
		StartCoroutine(Inhale1());

		SetAnimatorTrigger("StopInhale", 2);
		AudioController.instance.PlaySound("BeastSuck");
	}

	/// <summary>
	/// First frame: reparent the creatures under "NPCs", mask them, sort them at 9, stop their
	/// streams and take over the movement of the NPCs keyed Lily and Billy. Next frame: slide those
	/// two 0.5 left over 2 s, drop both claws, and send the creatures to (-4, -0.54) 0.1 s apart.
	/// Three seconds later the particles stop and interaction 20 starts.
	/// </summary>
	private IEnumerator Inhale1(){
		GameObject.Find("Particle Inhale").GetComponent<ParticleSystem>().Play();


		//reset the kids to their normal position in hierarchy
		Transform t = GameObject.Find("NPCs").transform;
		NPCBehavior c1 = GetNPC("Creature1");
		NPCBehavior c2 = GetNPC("Creature2");
		NPCBehavior c3 = GetNPC("Creature3");
		c1.transform.SetParent(t);
		c2.transform.SetParent(t);
		c3.transform.SetParent(t);
		

		//mask
		c1.EnableSpriteMasks();
		c2.EnableSpriteMasks();
		c3.EnableSpriteMasks();

		c1.SetSpriteOrder(9);
		c2.SetSpriteOrder(9);
		c3.SetSpriteOrder(9);

		//stop bubbles
		for(int i = 0; i < 3; i++){
			// Builds the names "Creature1Stream" through "Creature3Stream".
			GameObject.Find("Creature" + (i+1) + "Stream").GetComponent<ParticleSystem>().Stop();
		}

		GetNPC("Lily").overrideMovementCode = true;
		GetNPC("Billy").overrideMovementCode = true;

		yield return null;

		GetNPC("Lily").transform.DOLocalMoveX(-.5f, 2).SetEase(Ease.Linear).SetRelative();
		GetNPC("Billy").transform.DOLocalMoveX(-.5f, 2).SetEase(Ease.Linear).SetRelative();
		
		//kids go down
		GameObject.Find("Green Claw/ClawRoot").GetComponent<Animator>().SetTrigger("Drop");
		GameObject.Find("Blue Claw/ClawRoot").GetComponent<Animator>().SetTrigger("Drop");


		c2.WalkStraightLine(new Vector3(-4, -.54f), 2);
		yield return new WaitForSeconds(.1f);
		//inhale all the kids
		c1.WalkStraightLine(new Vector3(-4, -.54f), 2);
		// Only c1 and c3 rotate to -90 degrees; c2 keeps its rotation.
		c1.transform.DOLocalRotate(new Vector3(0,0,-90), .25f).SetEase(Ease.Linear);
		yield return new WaitForSeconds(.1f);
		c3.WalkStraightLine(new Vector3(-4, -.54f), 2);
		c3.transform.DOLocalRotate(new Vector3(0,0,-90), .25f).SetEase(Ease.Linear);

		// Handed back while both 2-second slides are still running.
		GetNPC("Lily").overrideMovementCode = false;
		GetNPC("Billy").overrideMovementCode = false;

		yield return new WaitForSeconds(3);

		
		GameObject.Find("Particle Inhale").GetComponent<ParticleSystem>().Stop();


		//allow interactions
		GetNPC("Billy").Interact(20);




	}

	public void SetAnimatorTrigger(string x){
		mAnimator.SetTrigger(x);
	}

	/// <summary>
	/// Delays with a coroutine, so the trigger never fires if this GameObject is deactivated or
	/// destroyed first.
	/// </summary>
	public void SetAnimatorTrigger(string x, float t){
		StartCoroutine(WaitSetTrigger(x, t));
	}

	private IEnumerator WaitSetTrigger(string x, float t){
		yield return new WaitForSeconds(t);
		SetAnimatorTrigger(x);
	}

	public void SetCameraTarget(){
		FindObjectOfType<CameraController>().SetTargetNPC(transform);
	}

	private NPCBehavior GetNPC(string x){
		return NPCManager.instance.GetNPC(x);
	}
}
