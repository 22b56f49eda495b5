/*
 * Drives one rigged character's side effects: it swaps and tints sprites under fixed child paths
 * such as "headBone/head", plays sounds through AudioController, and acts on other characters
 * through NPCManager or FindObjectOfType. Setter methods store state first: a held item with an
 * optional destination, fly time and completion callback; a target character key; and two mop-hit
 * counters. The parameterless methods then consume that state, so each setter must run before its
 * matching action. A target equal to "Player" routes to the PlayerController instead of an NPC
 * lookup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AnimationEvents : MonoBehaviour {

	private Animator mAnimator;

	private Sprite[] mElectrocution;
	private GameObject mFire;
	/// <summary>
	/// Filled by SetNormal with the head, body and right-arm sprites; SwitchToNormal reads it, so
	/// SetNormal must have run first or the array is null.
	/// </summary>
	private Sprite[] mNormal;

	/// <summary>
	/// NPC key for NPCManager or the literal "Player"; when null or empty, CauseFlinch and
	/// HitWithMop do nothing.
	/// </summary>
	private string mTargetCharacter;

	private GameObject mPickUpItem;

	//if item should move somewhere after being picked up
	private Vector2 mItemDestination;
	private float mItemFlyTime;
	private TweenCallback mOnItemComplete;
	
	//how many hits after falling down?
	//before: sit there and squirm
	//after: get more and more sprayed w/ bloody
	private int mHitsBeforeFall;
	/// <summary>
	/// Counts down in HitWithMop; for the player its current value also sets the animator speed.
	/// </summary>
	private int mHitsAfterFall;

	/// <summary>
	/// Caches the Animator and loads the electrocution sprites; methods that use mAnimator or
	/// mElectrocution need this to have run.
	/// </summary>
	private void Start(){
		mAnimator = GetComponent<Animator>();
		mElectrocution = Resources.LoadAll<Sprite>("Art/Electrocution");
	}

	public void SetPickUpObject(GameObject g){
		mPickUpItem = g;
	}

	public GameObject GetPickUpObject(){
		return mPickUpItem;
	}

	public bool HoldingItem(){
		return mPickUpItem != null;
	}

	/// <summary>
	/// Parents the stored item to the right-arm sprite so it follows the arm, and zeroes its local
	/// x and y with a tiny negative z; nothing happens when no item is set.
	/// </summary>
	public void PickUpObject(){
		if(mPickUpItem){
			mPickUpItem.transform.SetParent(transform.Find("bodyBone/armRightBone/armRight"));
			mPickUpItem.transform.localPosition = new Vector3(0,0, -0.00005f);
			mAnimator.SetBool("PushButton", false);
		}
	}

	public void SetItemDestination(Vector2 v){
		mItemDestination = v;
	}

	public void SetItemFlyTime(float x){
		mItemFlyTime = x;
	}

	public void SetItemComplete(TweenCallback x){
		mOnItemComplete = x;
	}
		

	/// <summary>
	/// Reparents the item under the current room's "Interactables" child and always forgets it
	/// afterwards. A zero destination means the item stays where it is dropped; otherwise it tweens
	/// linearly in local space, with z going to 0 from the Vector2, and a fly time of 0 becomes 1
	/// second. The destination, time and callback are then reset so the next release starts clean.
	/// Example: SetItemDestination((2,1)) without a fly time moves the item to (2,1,0) over 1
	/// second.
	/// </summary>
	public void ReleaseItem(){
		if(mPickUpItem){
			mPickUpItem.transform.SetParent(EnvironmentController.Instance.GetCurrentRoomEventManager().transform.Find("Interactables"));
			if(mItemDestination != Vector2.zero){
				if(mItemFlyTime == 0){
					mItemFlyTime = 1;
				}
				mPickUpItem.transform.DOLocalMove(mItemDestination, mItemFlyTime).SetEase(Ease.Linear)
					.OnComplete(mOnItemComplete);
				
				mItemDestination = Vector2.zero;
				mItemFlyTime = 0;
				mOnItemComplete = null;
			}

			mPickUpItem = null;
		}
	}

	/// <summary>
	/// Applies the shot to the stored target, an NPC by key or the player; for the player the
	/// "ScienceTeacher" NPC also clears its camera target.
	/// </summary>
	public void ShootCharacter(){
		if(mTargetCharacter != "Player"){
			NPCManager.instance.GetNPC(mTargetCharacter).GetShot();
		}
		else{
			FindObjectOfType<PlayerController>().GetShot();
			NPCManager.instance.GetNPC("ScienceTeacher").ClearCameraTarget();
		}

		AudioController.instance.PlaySound("RayGun");
		FindObjectOfType<ScienceTeacher>().StopShooting();
	}

	/// <summary>
	/// Besides snapshotting the three current sprites for SwitchToNormal, this starts the
	/// "Electrocution" sound that DarkenSprites later stops.
	/// </summary>
	public void SetNormal(){
		AudioController.instance.PlaySound("Electrocution");
		mNormal = new Sprite[3];
		mNormal[0] = transform.Find("headBone/head").GetComponent<SpriteRenderer>().sprite;
		mNormal[1] = transform.Find("bodyBone/body").GetComponent<SpriteRenderer>().sprite;
		mNormal[2] = transform.Find("bodyBone/armRightBone/armRight").GetComponent<SpriteRenderer>().sprite;
	}

	public void SwitchToElectric(){
		transform.Find("headBone/head").GetComponent<SpriteRenderer>().sprite = mElectrocution[0];
		transform.Find("bodyBone/body").GetComponent<SpriteRenderer>().sprite = mElectrocution[1];
		transform.Find("bodyBone/armLeftBone/armLeft").GetComponent<SpriteRenderer>().sprite = mElectrocution[2];
		transform.Find("bodyBone/armRightBone/armRight").GetComponent<SpriteRenderer>().sprite = mElectrocution[2];
	}

	/// <summary>
	/// Both arms take the saved right-arm sprite, because SetNormal keeps only three sprites.
	/// </summary>
	public void SwitchToNormal(){
		transform.Find("headBone/head").GetComponent<SpriteRenderer>().sprite = mNormal[0];
		transform.Find("bodyBone/body").GetComponent<SpriteRenderer>().sprite = mNormal[1];
		transform.Find("bodyBone/armLeftBone/armLeft").GetComponent<SpriteRenderer>().sprite = mNormal[2];
		transform.Find("bodyBone/armRightBone/armRight").GetComponent<SpriteRenderer>().sprite = mNormal[2];
	}

	/// <summary>
	/// Sets all four parts to half grey at once and ends the electrocution sound.
	/// </summary>
	public void DarkenSprites(){
		Color c = new Color(0.5f, 0.5f, 0.5f);
		transform.Find("headBone/head").GetComponent<SpriteRenderer>().color = c;
		transform.Find("bodyBone/body").GetComponent<SpriteRenderer>().color = c;
		transform.Find("bodyBone/armLeftBone/armLeft").GetComponent<SpriteRenderer>().color = c;
		transform.Find("bodyBone/armRightBone/armRight").GetComponent<SpriteRenderer>().color = c;
		AudioController.instance.StopSound("Electrocution");
	}

	/// <summary>
	/// Unlike DarkenSprites, this tweens the four parts to a darker grey over 3 seconds and leaves
	/// the sound alone.
	/// </summary>
	public void CatchFire(){
		Color c = new Color(0.2f, 0.2f, 0.2f);
		transform.Find("headBone/head").GetComponent<SpriteRenderer>().DOColor(c, 3);
		transform.Find("bodyBone/body").GetComponent<SpriteRenderer>().DOColor(c, 3);
		transform.Find("bodyBone/armLeftBone/armLeft").GetComponent<SpriteRenderer>().DOColor(c, 3);
		transform.Find("bodyBone/armRightBone/armRight").GetComponent<SpriteRenderer>().DOColor(c, 3);
	}

	public void RevertTeacherHead(){
		mAnimator.SetInteger("HitInHead", 0);
	}

	public void SetTargetCharacter(string t){
		mTargetCharacter = t;
	}

	/// <summary>
	/// For the player it also plays the particle system on the scene object named
	/// "PlayerHeadBloodSplatter".
	/// </summary>
	public void CauseFlinch(){
		if(!string.IsNullOrEmpty(mTargetCharacter)){
			AudioController.instance.PlaySound("BasicHit");
			if(mTargetCharacter != "Player"){
				NPCManager.instance.GetNPC(mTargetCharacter).SetAnimatorTrigger("IsGettingHit");
			}
			else{
				FindObjectOfType<PlayerController>().SetAnimatorTrigger("IsGettingHit");
				GameObject.Find("PlayerHeadBloodSplatter").GetComponent<ParticleSystem>().Play();
			}
		}
	}

	public void SetHitsForJanitor(int b, int a){
		mHitsBeforeFall = b;
		mHitsAfterFall = a;
	}

	/// <summary>
	/// Each call is one mop hit, and the counters choose the phase. mHitsBeforeFall above 0 gives a
	/// flinch and a decrement. Exactly 0 knocks the target down, sends the Janitor to the kill
	/// point, stops attacking and drops the counter to -1. Below 0, hits are bloody while
	/// mHitsAfterFall is above 0; at 0 attacking stops and the Janitor resolves. Example with b=2,
	/// a=1: the hits go flinch, flinch, fall, bloody, resolve.
	/// </summary>
	public void HitWithMop(){	
		if(!string.IsNullOrEmpty(mTargetCharacter)){
			if(mTargetCharacter != "Player"){
				if(mHitsBeforeFall == 0){
					NPCManager.instance.GetNPC(mTargetCharacter).SetAnimatorTrigger("FallDown");
					NPCManager.instance.GetNPC(mTargetCharacter).SetAnimatorBool("Squirm", true);
					AudioController.instance.PlaySound("BasicHit");
					FindObjectOfType<Janitor>().WalkToKillPoint(NPCManager.instance.GetNPC(mTargetCharacter));
                    mAnimator.SetBool("IsAttacking", false);
					// Going to -1 makes both earlier branches fail, so the next hit enters the
					// after-fall phase.
					mHitsBeforeFall--;
				}
				else if(mHitsBeforeFall > 0){
					NPCManager.instance.GetNPC(mTargetCharacter).SetFacialExpression(FacialExpression.Flinch);
					NPCManager.instance.GetNPC(mTargetCharacter).SetAnimatorTrigger("IsGettingHit");
					AudioController.instance.PlaySound("BasicHit");
					mHitsBeforeFall--;
				}
				else if(mHitsAfterFall > 0){
					FindObjectOfType<Janitor>().ApplyBloody();
					GameObject.Find(mTargetCharacter + "HeadBloodStream").GetComponent<ParticleSystem>().Play();
					GameObject.Find(mTargetCharacter + "BloodSplatter").GetComponent<ParticleSystem>().Play();
					NPCManager.instance.GetNPC(mTargetCharacter).SetFacialExpression(FacialExpression.Bloody);
					NPCManager.instance.GetNPC(mTargetCharacter).SetAnimatorTrigger("HitOnGround");
					AudioController.instance.PlaySoundInterrupt("GoreSplat2");
					mHitsAfterFall--;
				}
				else{
                    mAnimator.SetBool("IsAttacking", false);
					FindObjectOfType<Janitor>().ResolveAfterNPCKill();
					//resolve
				}
			}
			else{
				PlayerController p  = FindObjectOfType<PlayerController>();
				if(mHitsBeforeFall == 0){
					p.SetAnimatorTrigger("FallDown");
					p.SetAnimatorBool("Squirm", true);
					AudioController.instance.PlaySound("BasicHit");
					FindObjectOfType<Janitor>().WalkToKillPointPlayer();
                    mAnimator.SetBool("IsAttacking", false);
					mHitsBeforeFall--;
				}
				else if(mHitsBeforeFall > 0){
					p.SetAnimatorTrigger("IsGettingHit");
					AudioController.instance.PlaySound("BasicHit");
					mHitsBeforeFall--;
				}
				else{
					// Runs before the count check, so the player's animator slows as hits run out:
					// 4 left gives speed 1.0, 2 gives 0.5, and the final resolving hit leaves it
					// at 0.
					p.SetAnimatorSpeed(mHitsAfterFall *.25f);
					if(mHitsAfterFall > 0){
						FindObjectOfType<Janitor>().ApplyBloody();
						GameObject.Find(mTargetCharacter + "HeadBloodStream").GetComponent<ParticleSystem>().Play();
						// With target "Player" this builds "PlayerHeadBloodSplatter", the same
						// object CauseFlinch plays; the NPC branch uses "BloodSplatter" instead.
						GameObject.Find(mTargetCharacter + "HeadBloodSplatter").GetComponent<ParticleSystem>().Play();
						p.ApplyFaceOverlay(p.janitorBloodOverlay);
						p.SetAnimatorTrigger("HitOnGround");
						AudioController.instance.PlaySoundInterrupt("GoreSplat2");
						mHitsAfterFall--;
					}
					else{
                        mAnimator.SetBool("IsAttacking", false);
						FindObjectOfType<Janitor>().CallDeath();
						//resolve
					}
				}

			}
		}
	}

	/// <summary>
	/// Acts only in the Cafeteria: it shakes the camera and plays "HeadBang" at a random pitch from
	/// 0.7 to 1.3. Particles play only once the NuggetBangingHeadBlood flag is set.
	/// </summary>
	public void BangHead(){
		if(EnvironmentController.currentRoom ==  Room.Cafeteria){
			FindObjectOfType<CameraController>().CameraShake(0.1f);
			AudioController.instance.PlaySound("HeadBang", Random.Range(0.7f, 1.3f));
			if(EnvironmentController.Instance.ContainsFlag(Flag.NuggetBangingHeadBlood)){
                GameObject.Find("NuggetHeadBangParticles").GetComponent<ParticleSystem>().Play();
			}
		}
	}

	public void DigHole(){
		AudioController.instance.PlaySound("ShovelDig");
		GameObject.Find("DirtParticles").GetComponent<ParticleSystem>().Play();
		FindObjectOfType<Nugget>().ShovelHole();
	}

	public void CheckStopDig(){
		FindObjectOfType<Nugget>().CheckStopDigging();
	}

	/// <summary>
	/// Lifts "Nugget" when the "Teacher" NPC is in Recess, otherwise "Buggs". It raises the NPC
	/// 0.175 local units relative to its position over 0.25 s and switches its depth and movement
	/// overrides, collider, shadow and sprite order, which PutNuggetDown switches back.
	/// </summary>
	public void PickupNugget(){
		NPCBehavior n;
		if(NPCManager.instance.GetNPC("Teacher").GetCurrentRoom() == Room.Recess){
			n = NPCManager.instance.GetNPC("Nugget");
		}
		else{
			n = NPCManager.instance.GetNPC("Buggs");
		}
		n.SetAnimatorBool("Flail", true);
		n.transform.DOLocalMoveY(.175f, .25f).SetEase(Ease.Linear).SetRelative();
		n.GetComponent<DepthPositioner>().overrideDepth = true;
		n.overrideMovementCode = true;
		n.SetCollider(false);
		n.HideShadow();
		n.SetSpriteOrder(1);
	}

	public void ApplyNuggetHaircut(){
		NPCManager.instance.GetNPC("Nugget").SetFacialExpression(FacialExpression.Haircut);
	}

	/// <summary>
	/// Always acts on "Nugget" and moves to an absolute local y of -0.65, not a relative offset.
	/// The undo steps wait until the tween completes.
	/// </summary>
	public void PutNuggetDown(){
		NPCBehavior n = NPCManager.instance.GetNPC("Nugget");
		n.transform.DOLocalMoveY(-.65f, .25f).SetEase(Ease.Linear).OnComplete(delegate(){
			n.SetAnimatorBool("Flail", false);
			n.GetComponent<DepthPositioner>().overrideDepth = false;
			n.overrideMovementCode = false;
			n.SetCollider(true);
			n.ShowShadow();
			n.SetSpriteOrder(0);
		});
	}

	/// <summary>
	/// Fades every direct child sprite of "BobBloodStains" to full alpha over 5 seconds.
	/// </summary>
	public void ChainsawBob(){
		GameObject.Find("BobBody").transform.Find("BobRoot").GetComponent<Animator>().SetTrigger("HeadFallOff");
		GameObject.Find("BobBodyBloodStream").GetComponent<ParticleSystem>().Play();
		GameObject.Find("BobBodyBloodStreamLow").GetComponent<ParticleSystem>().Play();
		AudioController.instance.PlaySound("BloodGush");
		Transform t = GameObject.Find("BobBloodStains").transform;
		foreach(Transform b in t){
			b.GetComponent<SpriteRenderer>().DOFade(1, 5);
		}
	}

	/// <summary>
	/// Leaves this character's animator at quarter speed; nothing in this class sets it back.
	/// </summary>
	private void TeacherThud(){
		AudioController.instance.PlaySound("Thud");
		FindObjectOfType<CameraController>().CameraShake(0.25f);
		mAnimator.speed = 0.25f;
	}

	public void KillWithSpoon(){
		FindObjectOfType<LunchLady>().SwapArmSprite();
		FindObjectOfType<PlayerController>().GetSpooned();
	}

	/// <summary>
	/// StopMusic only zeroes the volume, which is the condition FadeInMusic checks before fading
	/// back in.
	/// </summary>
	public void SnapFingers(){
		AudioController.instance.PlaySound("Snap");
		AudioController.instance.StopMusic();
	}

	public void SetKissingExpression(){
		NPCManager.instance.GetNPC("Lily").SetFacialExpression(FacialExpression.Kiss);
	}

	public void PlayKissSound(){
		AudioController.instance.PlaySound("Kiss");
	}

	/// <summary>
	/// Plays only in the Lounge, whereas PlayKissSound plays anywhere.
	/// </summary>
	public void BobKiss(){
		if(EnvironmentController.currentRoom == Room.Lounge){
			AudioController.instance.PlaySound("Kiss");
		}
	}

	public void SetNeutralExpression(){
		NPCManager.instance.GetNPC("Lily").SetFacialExpression(FacialExpression.Neutral);
	}

	public void PlaySnip(){
		AudioController.instance.PlaySound("Snip");
	}
}
