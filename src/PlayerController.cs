using System.Collections;
using UnityEngine;
using DG.Tweening;
using Rewired;

/// <summary>
/// The player: reads Rewired input according to the current PlayerState, walks, talks to
/// interactables and picks dialogue options, and carries the rig helpers that cut-scenes and
/// deaths call.
/// The rig: the Animator, SpriteRenderers, BoxCollider2D and DepthPositioner are on this object or
/// its children. The drop shadow is the SpriteRenderer on the direct child "Shadow"; the hand is
/// "bodyBone/armRightBone/armRight" under the Animator's object (as in AnimationEvents); a face
/// overlay is a SpriteRenderer child of the head renderer, named after the overlay, that
/// ApplyFaceOverlay enables. Facing: localScale.x 1 faces right, -1 faces left.
/// </summary>
public class PlayerController : MonoBehaviour {

    public Sprite face;
    public Sprite faceMO;
    /// <summary>
    /// Local units per second, for input walking and for scripted walks given no duration.
    /// </summary>
    public float moveSpeed = 1.3f;
    /// <summary>
    /// Stops walks and talks from turning the player. SetDirection(bool) still turns.
    /// </summary>
    public bool dontTurnAround;
    public SpriteRenderer headSpriteRenderer;
    /// <summary>
    /// Name of the face overlay the janitor's mop hits apply.
    /// </summary>
    public string janitorBloodOverlay = "JanitorBlood";
    /// <summary>
    /// Outfit index (as in SaveData.CurrentOutfit) the teacher puts the player in for gym.
    /// </summary>
    public int gymClothes;

    /// <summary>
    /// A fresh scene can be walked at once. RoomEventManager.RunStartFunction sets WalkState again
    /// at each room start, except in the Bedroom, whose start function takes over.
    /// </summary>
    PlayerState mState = PlayerState.WalkState;
    PlayerState mStoredState = PlayerState.WalkState;
    /// <summary>
    /// The interactable whose trigger the player stands in (from the trigger messages), which
    /// Confirm opens in WalkState.
    /// </summary>
    Interactable mInReach;
    /// <summary>
    /// The interactable being talked to; set by Interactable.Interact and cleared when a talk ends.
    /// </summary>
    Interactable mInteractable;
    Tween mWalkTween;
    bool mOverrideMovement;

    Animator mAnimator;
    BoxCollider2D mCollider;
    DepthPositioner mDepthPositioner;
    UIController UI;
    Player mInput;

    void Awake(){
        mAnimator = GetComponentInChildren<Animator>();
        mCollider = GetComponent<BoxCollider2D>();
        mDepthPositioner = GetComponent<DepthPositioner>();
    }

    /// <summary>
    /// Dressed in the outfit the save's wardrobe choice holds.
    /// </summary>
    void Start(){
        UI = FindObjectOfType<UIController>();
        mInput = ReInput.players.GetPlayer(0);
        ApplyOutfit(EnvironmentController.Instance.saveFile.CurrentOutfit);
    }

    void Update(){
        bool moving = mWalkTween != null;
        if(mState == PlayerState.WalkState){
            moving |= Walk();
            if(mInput.GetButtonDown("Confirm") && mInReach){
                mInReach.Interact();
            }
            else if(mInput.GetButtonDown("Pause")){
                StorePlayerState();
                SetPlayerState(PlayerState.PauseState);
                UI.OpenPausePanel();
            }
        }
        else if(mInput.GetButtonDown("Confirm")){
            // A confirm while the line still types shows it whole.
            if(mState == PlayerState.DialogueState && UI.dialogueRunning){
                UI.CancelDialogue();
            }
            else if(mState == PlayerState.OptionState && GetInteractable()){
                ConfirmOption(GetInteractable());
            }
        }
        else if(mInput.GetButtonDown("Pause") && (mState == PlayerState.DialogueState || mState == PlayerState.OptionState)
            && GetInteractable() is NPCBehavior npc){
            // Pause in an NPC's talk skips ahead to the line that needs the player.
            UI.RunSkipFunction(npc);
        }
        mAnimator.SetBool("IsWalking", moving);
    }

    /// <summary>
    /// Moves by the "Horizontal"/"Vertical" axes at moveSpeed (diagonals no faster) and faces the
    /// walk direction. Returns whether the player moved.
    /// </summary>
    bool Walk(){
        if(mOverrideMovement){
            return false;
        }
        float h = mInput.GetAxisRaw("Horizontal");
        float v = mInput.GetAxisRaw("Vertical");
        if(h == 0 && v == 0){
            return false;
        }
        Vector3 dir = new Vector3(h, v);
        if(h != 0 && v != 0){
            dir = dir * 0.7071f;
        }
        transform.localPosition += dir * (moveSpeed * Time.deltaTime);
        if(h != 0){
            Face(h > 0);
        }
        return true;
    }

    /// <summary>
    /// Confirms a jump node, or the selected option: a locked option, or one that uses an action
    /// when none is left, shakes (input held until the shake ends); otherwise its money and action
    /// are spent (its item only locks it: the node's function spends the item where it uses it up)
    /// and the interactable applies it.
    /// Input is then held in NullState until the talk goes on, closes or a scene takes over; the room
    /// action for the spent action runs once the talk has closed and the player walks again.
    /// An object whose own event opened the line is answered as the one in reach.
    /// </summary>
    void ConfirmOption(Interactable target){
        if(target.GetOptionCount() == 0){
            SetPlayerState(PlayerState.NullState);
            target.DoJumpFunction();
            return;
        }
        DialogueTree.DialogueOption o = target.GetCurrentOptions()[UI.currentOption];
        EnvironmentController env = EnvironmentController.Instance;
        bool locked = (o.Flag != Flag.Null && !env.ContainsFlag(o.Flag))
            || (o.BlockFlag != Flag.Null && env.ContainsFlag(o.BlockFlag))
            || (o.ItemToUse != Item.None && !env.HasItem(o.ItemToUse))
            || o.MoneyLock > env.money
            || (o.UsesAction && env.currentActions <= 0);
        if(locked){
            SetPlayerState(PlayerState.NullState);
            UI.ShakeOption();
            return;
        }
        if(o.MoneyLock > 0){
            env.GetMoney(-o.MoneyLock);
        }
        if(o.UsesAction){
            env.DecreaseActions();
        }
        SetPlayerState(PlayerState.NullState);
        target.lastSelectedOption = o;
        target.DoBaseFunction();
    }

    void OnTriggerEnter2D(Collider2D other){
        Interactable i = other.GetComponent<Interactable>();
        if(i){
            mInReach = i;
            if(mState == PlayerState.WalkState && i.ActivateOnTouch()){
                i.Interact();
            }
        }
    }

    void OnTriggerExit2D(Collider2D other){
        if(mInReach && other.gameObject == mInReach.gameObject){
            mInReach = null;
        }
    }

    /// <summary>
    /// While a menu holds the player (PauseState), a state set meanwhile (a talk closing under a
    /// menu it opened) is kept for when the menu hands control back.
    /// </summary>
    public void SetPlayerState(PlayerState s){
        if(mState == PlayerState.PauseState && s != PlayerState.PauseState){
            mStoredState = s;
            return;
        }
        mState = s;
    }

    public PlayerState GetPlayerState(){
        return mState;
    }

    public void StorePlayerState(){
        mStoredState = mState;
    }

    public void RestorePlayerState(){
        mState = mStoredState;
    }

    /// <summary>
    /// Sets the interactable being talked to; null ends the talk. The one in reach is kept.
    /// </summary>
    public void SetInteractable(Interactable i){
        mInteractable = i;
    }

    /// <summary>
    /// The interactable being talked to, else the one in reach, else null.
    /// </summary>
    public Interactable GetInteractable(){
        return mInteractable ? mInteractable : mInReach;
    }

    public void SetDirection(bool right){
        transform.localScale = new Vector3(right ? 1f : -1f, 1f, 1f);
    }

    /// <summary>
    /// Turns toward the NPC, unless dontTurnAround.
    /// </summary>
    public void SetDirection(NPCBehavior target){
        Face(target.transform.position.x > transform.position.x);
    }

    void Face(bool right){
        if(!dontTurnAround){
            SetDirection(right);
        }
    }

    /// <summary>
    /// The player has no path finding, so this is a straight walk. t is the duration; 0 means
    /// distance / moveSpeed.
    /// </summary>
    public void WalkToPoint(Vector3 localTarget, float t = 0, TweenCallback onArrive = null){
        WalkStraightLine(localTarget, t, onArrive);
    }

    /// <summary>
    /// Walks in a straight line to the local x/y of target (z is left to the DepthPositioner) over
    /// t seconds, or distance / moveSpeed when t is 0, facing the target, then calls onArrive.
    /// </summary>
    public void WalkStraightLine(Vector3 target, float t, TweenCallback onArrive = null){
        Vector3 from = transform.localPosition;
        Vector3 to = new Vector3(target.x, target.y, from.z);
        if(t == 0){
            t = Vector2.Distance(from, to) / moveSpeed;
        }
        if(to.x != from.x){
            Face(to.x > from.x);
        }
        Tween walk = null;
        walk = transform.DOLocalMove(to, t).SetEase(Ease.Linear).OnComplete(() => {
            if(mWalkTween == walk){
                mWalkTween = null;
            }
            if(onArrive != null){
                onArrive();
            }
        });
        mWalkTween = walk;
    }

    public void SetAnimatorTrigger(string name){
        mAnimator.SetTrigger(name);
    }

    public void SetAnimatorTrigger(string name, float delay){
        StartCoroutine(WaitAnimator(delay, () => mAnimator.SetTrigger(name)));
    }

    public void SetAnimatorBool(string name, bool value){
        mAnimator.SetBool(name, value);
    }

    public void SetAnimatorBool(string name, bool value, float delay){
        StartCoroutine(WaitAnimator(delay, () => mAnimator.SetBool(name, value)));
    }

    IEnumerator WaitAnimator(float delay, System.Action set){
        yield return new WaitForSeconds(delay);
        set();
    }

    public void SetAnimatorSpeed(float speed){
        mAnimator.speed = speed;
    }

    public void SetColliderEnabled(bool enabled){
        mCollider.enabled = enabled;
    }

    public void SetShadowEnabled(bool on){
        transform.Find("Shadow").GetComponent<SpriteRenderer>().enabled = on;
    }

    /// <summary>
    /// Sets the sortingOrder of every sprite of the rig (0 is the default); within one order the
    /// parts keep their z order.
    /// </summary>
    public void SetSpriteLayer(int layer){
        foreach(SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>()){
            r.sortingOrder = layer;
        }
    }

    /// <summary>
    /// On, the rig shows only inside sprite masks (falling into holes, carried off).
    /// </summary>
    public void SetSpriteMasking(bool on){
        foreach(SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>()){
            r.maskInteraction = on ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
        }
    }

    /// <summary>
    /// While on, the axes do not move the player and the DepthPositioner leaves z alone, so a tween
    /// or a parent can carry the player. Scripted walks still run.
    /// </summary>
    public void SetOverrideMovement(bool on){
        mOverrideMovement = on;
        mDepthPositioner.overrideDepth = on;
    }

    public void PutItemInHand(GameObject item, Vector3 localPos, Vector3 localEuler){
        item.transform.SetParent(mAnimator.transform.Find("bodyBone/armRightBone/armRight"));
        item.transform.localPosition = localPos;
        item.transform.localEulerAngles = localEuler;
    }

    public void ApplyFaceOverlay(string name){
        headSpriteRenderer.transform.Find(name).GetComponent<SpriteRenderer>().enabled = true;
    }

    /// <summary>
    /// Changes clothes: the Animator's "Outfit" integer picks the outfit's sprites.
    /// </summary>
    public void ApplyOutfit(int outfit){
        mAnimator.SetInteger("Outfit", outfit);
    }

    /// <summary>
    /// The rig disappears and the "PlayerExplodedBody" object, if the scene has one, takes its
    /// place wearing the player's head, body and arm sprites and flies apart.
    /// </summary>
    public void Explode(){
        Die("Explode");
        GameObject body = GameObject.Find("PlayerExplodedBody");
        if(body){
            ExplodedBodyBehavior parts = body.GetComponent<ExplodedBodyBehavior>();
            parts.SetPosition(transform.localPosition);
            parts.ApplySprites(headSpriteRenderer.sprite,
                mAnimator.transform.Find("bodyBone/body").GetComponent<SpriteRenderer>().sprite,
                mAnimator.transform.Find("bodyBone/armRightBone/armRight").GetComponent<SpriteRenderer>().sprite);
            foreach(SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>()){
                r.enabled = false;
            }
        }
    }

    public void GetElectrocuted(){ Die("GetElectrocuted"); }
    public void GetPoisoned(){ Die("GetPoisoned"); }
    public void GetStung(){ Die("GetStung"); }
    public void GetShot(){ Die("GetShot"); }
    public void GetSpooned(){ Die("GetSpooned"); }
    public void GetFaceEaten(){ Die("GetFaceEaten"); UI.CallDeath(9); }
    public void HeadExplode(){ Die("HeadExplode"); }

    /// <summary>
    /// Input stops for good and the death animation named by the trigger plays.
    /// </summary>
    void Die(string trigger){
        SetPlayerState(PlayerState.DeadState);
        mAnimator.SetTrigger(trigger);
    }
}
