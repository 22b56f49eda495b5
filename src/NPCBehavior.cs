using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// A character the player can talk to. It keeps one dialogue tree per room, walks with DOTween on
/// its localPosition, follows the player when it is the follower, and carries the rig helpers
/// (animator, face, shadow, masks) that cut-scenes call.
/// Conversations: at Awake every file Resources/XML/NPCs/&lt;object name&gt;/&lt;Room&gt; that exists is
/// loaded into conversations[room]. The room the scene puts the NPC in (found at Start) and each
/// room EnvironmentController.SetCharacterRoom moves it to (AddConversation) makes that room's tree
/// the current one, keeping its own current node. SetCurrentConversation sets the node of every
/// room's tree, so it holds whether it is called before or after a move; conversations[room] can be
/// written for one room only. A talk moves only the current room's node.
/// The rig: the Animator and AnimationEvents are on a child ("&lt;Name&gt;Root"); the head is the child
/// SpriteRenderer named "head"/"Head"; "shadow" is a direct child with a SpriteRenderer and a
/// Collider2D (the floor that exploded parts land on); "ScorchMark" is a direct child SpriteRenderer.
/// Animator parameters: bool IsWalking, int Expression (a FacialExpression), bool PushButton (reach
/// to pick up), trigger Throw, trigger GetShot, bool IsJumping.
/// </summary>
public class NPCBehavior : Interactable
{
    public Sprite face;
    public Sprite faceMO;
    public Color dialogueColor;
    /// <summary>
    /// Stops the NPC from turning to the player or to whoever speaks. Walks still turn it.
    /// </summary>
    public bool dontTurnAround;
    /// <summary>
    /// Set while a tween or a parent carries the NPC, so its own follow movement keeps still.
    /// </summary>
    public bool overrideMovementCode;
    public Dictionary<Room, DialogueTree.Dialogue> conversations = new Dictionary<Room, DialogueTree.Dialogue>();

    protected const bool right = true;
    protected const bool left = false;

    protected Animator pAnimator;
    protected AnimationEvents pAnimationEvents;
    protected SpriteRenderer pHeadSprite;
    /// <summary>
    /// Local position at Start; ReturnToStartPos goes back to it.
    /// </summary>
    protected Vector3 pStartPos;
    protected FacialExpression pCurrentExpression;
    /// <summary>
    /// While set, SetCollider(true) leaves the collider off.
    /// </summary>
    protected bool pOverrideCollider;

    /// <summary>
    /// Local units per second for walks given no duration, and for following.
    /// </summary>
    const float WalkSpeed = 1f;
    /// <summary>
    /// How far beside the player a follower or a walk to the player stops.
    /// </summary>
    const float PlayerGap = 0.2f;
    /// <summary>
    /// Time the arm takes to reach an item or to throw it.
    /// </summary>
    const float ReachTime = 0.5f;

    /// <summary>
    /// Node saved by SetStoreConversation; -1 when none.
    /// </summary>
    int mStoredConversation = -1;
    bool mWalking;

    protected override void Awake()
    {
        base.Awake();
        pAnimator = GetComponentInChildren<Animator>();
        pAnimationEvents = GetComponentInChildren<AnimationEvents>();
        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>())
        {
            if (!pHeadSprite && s.name.ToLower() == "head")
                pHeadSprite = s;
        }
        foreach (Room r in System.Enum.GetValues(typeof(Room)))
        {
            TextAsset file = Resources.Load("XML/NPCs/" + name + "/" + r.ToString(), typeof(TextAsset)) as TextAsset;
            if (file)
            {
                // As XMLManager does for objects: keyed by NodeID, the first of a repeated ID wins.
                DialogueTree.Dialogue d = new DialogueTree.Dialogue();
                foreach (DialogueTree.DialogueNode node in DialogueTree.Dialogue.GetNodeList(file))
                {
                    if (!d.Nodes.ContainsKey(node.NodeID))
                        d.Nodes.Add(node.NodeID, node);
                }
                conversations.Add(r, d);
            }
        }
    }

    /// <summary>
    /// A CheckStatus or room move before this may already have chosen the conversation; otherwise
    /// the room the scene put the NPC in does.
    /// </summary>
    public void Start()
    {
        pStartPos = transform.localPosition;
        if (dialogue == null && conversations.Count > 0)
            AddConversation(GetCurrentRoom());
    }

    /// <summary>
    /// A follower walks to a spot beside the player, unless a walk or overrideMovementCode drives it.
    /// </summary>
    void Update()
    {
        if (mWalking || overrideMovementCode || !player || !EnvironmentController.Instance
            || EnvironmentController.Instance.GetFollowerName() != name)
            return;
        Vector3 me = transform.position;
        Vector3 p = player.transform.position;
        Vector3 spot = new Vector3(p.x + (me.x < p.x ? -PlayerGap : PlayerGap), p.y, me.z);
        bool moving = Vector2.Distance(me, spot) > 0.01f;
        if (moving)
        {
            if (spot.x != me.x)
                SetDirection(spot.x > me.x);
            transform.position = Vector3.MoveTowards(me, spot, WalkSpeed * Time.deltaTime);
        }
        SetAnimatorBool("IsWalking", moving);
    }

    /// <summary>
    /// Per-period set-up, run by NPCManager.RefreshNPCs when a scene starts. The base NPC has none.
    /// </summary>
    public virtual void CheckStatus(TimeOfDay t)
    {
    }

    protected NPCBehavior GetNPC(string name) { return NPCManager.instance.GetNPC(name); }

    /// <summary>
    /// Named by a dialogue node's FunctionCall: a card battle against this NPC.
    /// </summary>
    void StartMonstermonBattle()
    {
        NPCManager.instance.monstermonOpponent = name;
        EnvironmentController.Instance.StartMonstermonBattle();
    }

    /// <summary>
    /// Named by Lily's lair line after the principal's fall into the acid, the end of the beast
    /// round's intro (BeastBehavior.BeastRise).
    /// </summary>
    void BeastRise() { FindObjectOfType<BeastBehavior>().BeastRise(); }

    public override void Interact()
    {
        base.Interact();
        DoNormalInteract();
    }

    public override void DoNormalInteract() { Speak(GetCurrentConversation()); }

    /// <summary>
    /// Shows a node. An empty NPC field means this NPC speaks, "Player" the player (own faces, grey
    /// box), any other name that NPC. The "!" goes over the speaking NPC (over this one when the
    /// player speaks), which turns to the player unless dontTurnAround, and the player faces it.
    /// </summary>
    void Speak(DialogueTree.DialogueNode node)
    {
        bool playerSpeaks = node.NPC == "Player";
        NPCBehavior npc = playerSpeaks || string.IsNullOrEmpty(node.NPC) ? this : GetNPC(node.NPC);
        FindObjectOfType<ExclamationController>().AttachExclamation(npc);
        npc.CheckTurnAround();
        player.SetDirection(npc);
        if (playerSpeaks)
            UI.StartDialogue(node.DialogueText, player.face, player.faceMO, new Color(0.8f, 0.8f, 0.8f));
        else
            UI.StartDialogue(node.DialogueText, npc);
        UI.UpdateOptionsPanel(GetCurrentOptions());
    }

    /// <summary>
    /// The option rules of ObjectInteractable, and the option's FunctionCall is run by name. A
    /// DestinationID above -1 continues there; -1 ends the talk (ResolutionID above 0 is the next
    /// start node, -1 rewinds to 0, 0 keeps the node); below -1 the function takes over and no flag
    /// is set.
    /// </summary>
    public override void DoBaseFunction()
    {
        DialogueTree.DialogueOption o = lastSelectedOption;
        if (!string.IsNullOrEmpty(o.FunctionCall))
            Invoke(o.FunctionCall, 0);
        if (o.DestinationID > -1)
        {
            dialogue.currentConversation = o.DestinationID;
            StartCoroutine(UI.HideOptions(false));
            Speak(GetCurrentConversation());
        }
        else if (o.DestinationID == -1)
        {
            if (o.ResolutionID > 0)
                dialogue.currentConversation = o.ResolutionID;
            else if (o.ResolutionID == -1)
                dialogue.currentConversation = 0;
            EndTalk();
        }
        else
        {
            player.SetInteractable(null);
            return;
        }
        if (o.SetFlag != Flag.Null)
            EnvironmentController.Instance.AddFlag(o.SetFlag);
    }

    /// <summary>
    /// Confirms a node without options: its FunctionCall runs by name on this NPC, then a JumpNode
    /// above -1 continues there; otherwise the talk ends and a ResolutionID of 0 or more becomes the
    /// next start node.
    /// </summary>
    public override void DoJumpFunction()
    {
        UI.PlaySoundEffect("Confirm");
        DialogueTree.DialogueNode node = GetCurrentConversation();
        if (!string.IsNullOrEmpty(node.FunctionCall))
            Invoke(node.FunctionCall, 0);
        if (node.JumpNode > -1)
        {
            dialogue.currentConversation = node.JumpNode;
            Speak(GetCurrentConversation());
        }
        else
        {
            if (node.ResolutionID > -1)
                dialogue.currentConversation = node.ResolutionID;
            EndTalk();
        }
    }

    /// <summary>
    /// Closes the box. A node saved by SetStoreConversation comes back and is forgotten, so an
    /// interrupting talk leaves the NPC where it was.
    /// </summary>
    void EndTalk()
    {
        UI.CollapseDialogue();
        player.SetInteractable(null);
        if (mStoredConversation > -1)
        {
            dialogue.currentConversation = mStoredConversation;
            mStoredConversation = -1;
        }
    }

    /// <summary>
    /// A missing current node counts as no options.
    /// </summary>
    public override int GetOptionCount()
    {
        try
        {
            return GetCurrentOptions().Length;
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// The next start node, in every room's conversation.
    /// </summary>
    public void SetCurrentConversation(int node)
    {
        foreach (DialogueTree.Dialogue d in conversations.Values)
            d.currentConversation = node;
    }

    public DialogueTree.DialogueNode GetNodeAtIndex(int nodeId) { return dialogue.Nodes[nodeId]; }

    /// <summary>
    /// Saves the current node before an interrupting Interact(n); the end of that talk restores it.
    /// </summary>
    public void SetStoreConversation() { mStoredConversation = dialogue.currentConversation; }

    /// <summary>
    /// Called when the NPC is parented to room r: r's conversation, if it has one, becomes current.
    /// The files were all loaded at Awake, so a node written to conversations[r] beforehand holds.
    /// </summary>
    public void AddConversation(Room r) { SetDialogue(r); }

    public void SetDialogue(Room r)
    {
        if (conversations.ContainsKey(r))
            dialogue = conversations[r];
    }

    public void StartWaitToInteract(float delay, int node) { StartCoroutine(WaitToInteract(delay, node)); }

    public void StartWaitToInteract(float delay) { StartCoroutine(WaitToInteract(delay)); }

    protected IEnumerator WaitToInteract(float delay, int node)
    {
        yield return new WaitForSeconds(delay);
        Interact(node);
    }

    IEnumerator WaitToInteract(float delay)
    {
        yield return new WaitForSeconds(delay);
        Interact();
    }

    /// <summary>
    /// The room whose "NPCs" object is the parent.
    /// </summary>
    public Room GetCurrentRoom() { return transform.parent.parent.GetComponent<RoomEventManager>().room; }

    /// <summary>
    /// true faces right. The rig (the Animator's object) is mirrored, so the NPC's other children
    /// (shadow, collider) keep their place.
    /// </summary>
    public virtual void SetDirection(bool newDir)
    {
        Transform rig = pAnimator ? pAnimator.transform : transform;
        float x = Mathf.Abs(rig.localScale.x);
        rig.localScale = new Vector3(newDir ? x : -x, rig.localScale.y, rig.localScale.z);
    }

    protected void FacePlayer() { SetDirection(player.transform.position.x > transform.position.x); }

    public void CheckTurnAround()
    {
        if (!dontTurnAround)
            FacePlayer();
    }

    public void SetPosition(Vector3 local) { transform.localPosition = local; }

    public void SetPosition(float x, float y, float z = 0)
    {
        transform.localPosition = new Vector3(x, y, z);
    }

    public void ReturnToStartPos() { transform.localPosition = pStartPos; }

    /// <summary>
    /// Rooms have no walkable map, so the path is the straight line: see WalkStraightLine.
    /// </summary>
    public void WalkToPoint(Vector3 localTarget, float t = 0, TweenCallback onArrive = null)
    {
        Walk(localTarget, t, onArrive);
    }

    /// <summary>
    /// Walks to the local x/y of target (z is left to the DepthPositioner), facing the way it goes.
    /// t is the walk's duration in seconds; 0 means distance / WalkSpeed. A new walk replaces a
    /// running one (whose callback then never runs); onArrive runs on arrival.
    /// </summary>
    public void WalkStraightLine(Vector3 target, float t, TweenCallback onArrive = null)
    {
        Walk(target, t, onArrive);
    }

    /// <summary>
    /// Walks toward target and stops stopDistance short of it.
    /// </summary>
    public void WalkNearPoint(Vector3 target, float stopDistance, float t, TweenCallback onArrive = null)
    {
        Vector3 from = transform.localPosition;
        float d = Vector2.Distance(from, target);
        Vector3 stop = d > stopDistance ? Vector3.Lerp(target, from, stopDistance / d) : from;
        Walk(stop, t, onArrive);
    }

    /// <summary>
    /// Walks up to PlayerGap beside the player, on the side the NPC comes from.
    /// </summary>
    public void WalkToPlayer(TweenCallback onArrive = null) { WalkToPlayer(0, onArrive); }

    public void WalkToPlayer(float t, TweenCallback onArrive = null)
    {
        Vector3 p = player.transform.position;
        float side = transform.position.x < p.x ? -PlayerGap : PlayerGap;
        Walk(transform.localPosition + (p - transform.position) + new Vector3(side, 0), t, onArrive);
    }

    public void WalkToX(float localX, float t, TweenCallback onArrive = null)
    {
        Walk(new Vector3(localX, transform.localPosition.y), t, onArrive);
    }

    public void WalkToY(float localY, float t, TweenCallback onArrive = null)
    {
        Walk(new Vector3(transform.localPosition.x, localY), t, onArrive);
    }

    void Walk(Vector3 target, float t, TweenCallback onArrive)
    {
        Vector3 from = transform.localPosition;
        Vector3 to = new Vector3(target.x, target.y, from.z);
        if (t <= 0)
            t = Vector2.Distance(from, to) / WalkSpeed;
        if (to.x != from.x)
            SetDirection(to.x > from.x);
        transform.DOKill();
        mWalking = true;
        SetAnimatorBool("IsWalking", true);
        transform.DOLocalMove(to, t).SetEase(Ease.Linear).OnComplete(delegate
        {
            mWalking = false;
            SetAnimatorBool("IsWalking", false);
            if (onArrive != null)
                onArrive();
        });
    }

    public void StartFollowingPlayer() { EnvironmentController.Instance.SetFollower(this); }

    public void StopFollowingPlayer()
    {
        EnvironmentController.Instance.ClearFollower();
        SetAnimatorBool("IsWalking", false);
    }

    public void SetCameraTarget() { FindObjectOfType<CameraController>().SetTargetNPC(transform); }

    /// <summary>
    /// Reaches (PushButton) for an item next to the NPC; after ReachTime it is in the hand
    /// (AnimationEvents.PickUpObject, which also ends the reach) and onPickedUp runs.
    /// </summary>
    public void PickUpItem(GameObject item, TweenCallback onPickedUp = null)
    {
        pAnimationEvents.SetPickUpObject(item);
        SetAnimatorBool("PushButton", true);
        StartCoroutine(After(ReachTime, delegate
        {
            pAnimationEvents.PickUpObject();
            if (onPickedUp != null)
                onPickedUp();
        }));
    }

    public void PickUpItem(string objectName, TweenCallback onPickedUp = null)
    {
        PickUpItem(GameObject.Find(objectName), onPickedUp);
    }

    /// <summary>
    /// Throws the held item: after ReachTime AnimationEvents.ReleaseItem puts it in the room's
    /// Interactables and flies it to the local dest in flyTime; onLanded runs when it lands.
    /// </summary>
    public void ThrowItem(Vector3 dest, float flyTime, TweenCallback onLanded = null)
    {
        pAnimationEvents.SetItemDestination(dest);
        pAnimationEvents.SetItemFlyTime(flyTime);
        pAnimationEvents.SetItemComplete(onLanded);
        SetAnimatorTrigger("Throw");
        StartCoroutine(After(ReachTime, pAnimationEvents.ReleaseItem));
    }

    public void PickUpAndThrow(string objectName, Vector2 dest, float flyTime, TweenCallback onLanded = null)
    {
        PickUpItem(objectName, delegate { ThrowItem(dest, flyTime, onLanded); });
    }

    public void SetAnimatorTrigger(string name) { pAnimator.SetTrigger(name); }

    public void SetAnimatorTrigger(string name, float delay)
    {
        StartCoroutine(After(delay, delegate { pAnimator.SetTrigger(name); }));
    }

    public void SetAnimatorBool(string name, bool value) { pAnimator.SetBool(name, value); }

    public void SetAnimatorBool(string name, bool value, float delay)
    {
        StartCoroutine(After(delay, delegate { pAnimator.SetBool(name, value); }));
    }

    IEnumerator After(float delay, System.Action step)
    {
        yield return new WaitForSeconds(delay);
        step();
    }

    public Animator GetAnimator() { return pAnimator; }

    public AnimationEvents GetAnimationEvents() { return pAnimationEvents; }

    public SpriteRenderer ReturnHeadSprite() { return pHeadSprite; }

    /// <summary>
    /// Kids' rigs pick the face from the Animator integer "Expression".
    /// </summary>
    public void SetFacialExpression(FacialExpression e)
    {
        pCurrentExpression = e;
        pAnimator.SetInteger("Expression", (int)e);
    }

    /// <summary>
    /// Adults' rigs change face through a trigger of their own ("Bloody", "Snap1", "ClearFace").
    /// </summary>
    public void SetFacialExpression(FacialExpression e, string animTrigger)
    {
        pCurrentExpression = e;
        SetAnimatorTrigger(animTrigger);
    }

    /// <summary>
    /// The head shows the given sprite.
    /// </summary>
    public void SetFacialExpression(FacialExpression e, Sprite face)
    {
        pCurrentExpression = e;
        pHeadSprite.sprite = face;
    }

    public void SetCollider(bool on) { GetComponent<Collider2D>().enabled = on && !pOverrideCollider; }

    public void SetOverrideCollider(bool on) { pOverrideCollider = on; }

    /// <summary>
    /// Sorting order of every sprite of the NPC; 0 is the default.
    /// </summary>
    public void SetSpriteOrder(int order)
    {
        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>())
            s.sortingOrder = order;
    }

    public void HideShadow() { transform.Find("shadow").GetComponent<SpriteRenderer>().enabled = false; }

    public void ShowShadow() { transform.Find("shadow").GetComponent<SpriteRenderer>().enabled = true; }

    /// <summary>
    /// The NPC shows only inside sprite masks, as the player does when falling into a hole.
    /// </summary>
    public void EnableSpriteMasks()
    {
        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>())
            s.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
    }

    public void DisableSpriteMasks()
    {
        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>())
            s.maskInteraction = SpriteMaskInteraction.None;
    }

    /// <summary>
    /// The shadow's collider is the floor the exploded body parts land on.
    /// </summary>
    public void EnableShadowCollisions()
    {
        transform.Find("shadow").GetComponent<Collider2D>().enabled = true;
    }

    public void DisableShadowCollision()
    {
        transform.Find("shadow").GetComponent<Collider2D>().enabled = false;
    }

    public void ShowScorchMark()
    {
        transform.Find("ScorchMark").GetComponent<SpriteRenderer>().enabled = true;
    }

    /// <summary>
    /// Hit by a ray gun: the shot animation, a dead face, and no more turning.
    /// </summary>
    public void GetShot()
    {
        SetAnimatorTrigger("GetShot");
        SetFacialExpression(FacialExpression.Dead);
        dontTurnAround = true;
    }

    /// <summary>
    /// Penny's laser hits the player, then the death panel shows message deathIndex.
    /// </summary>
    protected void PlayerShotByPenny(int deathIndex)
    {
        PlayerShotByPenny();
        UI.CallDeath(deathIndex, 3f);
    }

    /// <summary>
    /// Penny's laser hits the player; the death is left to the dialogue.
    /// </summary>
    protected void PlayerShotByPenny()
    {
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("MontyLaser");
        FindObjectOfType<CameraController>().CameraShake(0.25f);
        player.GetShot();
    }

    /// <summary>
    /// Stuck in the lair slime: tinted green and frozen.
    /// </summary>
    protected void GetSlimed()
    {
        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>())
            s.color = new Color(0.55f, 1f, 0.55f);
        pAnimator.speed = 0;
    }

    /// <summary>
    /// Jumps on the trampoline until the IsJumping bool is cleared.
    /// </summary>
    protected void StartJumping() { SetAnimatorBool("IsJumping", true); }

    /// <summary>
    /// Puts the lights of the NPC's room out, as Cindy does in the science room.
    /// </summary>
    protected void TurnOffLights()
    {
        EnvironmentController.Instance.AddFlag(Flag.LightsAreOut);
        EnvironmentController.Instance.GetRoomEventManager(GetCurrentRoom()).SetLights(false);
        AudioController.instance.PlaySound("PowerDown");
    }
}
