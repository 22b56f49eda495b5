/*
 * Attaches data-driven dialogue and scripted scene actions to a clickable world object. Start
 * loads the object's dialogue tree for the room found among its ancestors, sets its depth and
 * label height, and applies the disable and alternate-sprite rules from the save state. Interact
 * either fires the Inspector event or runs the dialogue loop. In that loop, DoNormalInteract shows
 * the current node, DoBaseFunction follows a chosen option, and DoJumpFunction follows a node's
 * jump and can call a method of this class named in the node's FunctionCall. Most of the private
 * methods below are those callable scene actions, and they read and write shared flags, items and
 * NPC state through EnvironmentController and NPCManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;
using DG.Tweening;

public class ObjectInteractable : Interactable
{
    /// <summary>
    /// Concrete serializable event type that triggeredEvent is declared as.
    /// </summary>
    [System.Serializable]
    public class MyEvent : UnityEvent {}
    /// <summary>
    /// Listeners wired here in the Inspector make Start switch Interact to event mode, replacing
    /// the dialogue path entirely.
    /// </summary>
    public MyEvent triggeredEvent;
    /// <summary>
    /// Value returned by ActivateOnTouch.
    /// </summary>
    public bool activateOnTouch;
    /// <summary>
    /// When true, Start leaves the transform's z alone instead of deriving it from the collider's
    /// bottom edge.
    /// </summary>
    public bool manualSetDepth;

    /// <summary>
    /// True means Interact only invokes triggeredEvent. Start sets it from persistent listeners and
    /// AddTriggerEvent sets it at runtime; nothing in this class sets it back to false.
    /// </summary>
    bool mUseFunction = false;

    /// <summary>
    /// Node index the dialogue starts at after loading, and the node ResetToStart returns to.
    /// </summary>
    public int startIndex;

    /// <summary>
    /// Single sprite exchanged with the renderer's sprite by the no-argument SwapSprites. It also
    /// serves as the fallback for a negative index in the indexed overloads.
    /// </summary>
    public Sprite alternateSprite;
    /// <summary>
    /// Indexed sprites used by SwapSprites(x) and SwapSprites(x, l). An index of 0 or more must be
    /// within this array's length.
    /// </summary>
    public Sprite[] alternateSprites;

    /// <summary>
    /// If the player holds this item at Start, the object's collider and sprite are switched off.
    /// </summary>
    public string disableItem;
    /// <summary>
    /// If this flag is set at Start, the object's collider and sprite are switched off. This check
    /// wins over alternateFlag.
    /// </summary>
    public string disableFlag;

    /// <summary>
    /// If this flag is set at Start, and the disable rules did not apply, the sprite is swapped and
    /// the dialogue jumps to alternateStartIndex.
    /// </summary>
    public string alternateFlag;
    public int alternateStartIndex;

    /// <summary>
    /// When true, Start skips loading dialogue and leaves the inherited dialogue field as it
    /// already is, startIndex included.
    /// </summary>
    public bool dontLoadXML;

    private string FindRoomEventManager()
    {
        Transform target = transform.parent;
        while (!target.GetComponent<RoomEventManager>())
        {
            target = target.parent;
        }

        return target.GetComponent<RoomEventManager>().room.ToString();
    }

    /// <summary>
    /// Walks up from the parent, not from this object, until a transform carrying a
    /// RoomEventManager is found. Some ancestor must have one, because the loop has no stop at the
    /// hierarchy root.
    /// </summary>
    private Room FindRoom()
    {
        Transform target = transform.parent;
        while (!target.GetComponent<RoomEventManager>())
        {
            target = target.parent;
        }

        return target.GetComponent<RoomEventManager>().room;
    }


    /// <summary>
    /// Runs once when the object starts. Step order matters: dialogue is loaded before the flag
    /// rules, because the alternate branch writes to dialogue.currentConversation.
    /// </summary>
    public void Start()
    {
        // Only listeners added in the Inspector count here. Listeners added from code go through
        // AddTriggerEvent, which sets the flag itself.
        if (triggeredEvent.GetPersistentEventCount() > 0)
            mUseFunction = true;
        // The tree comes from the room found above, and the conversation pointer is then moved to
        // startIndex.
        if (!dontLoadXML)
        {
            this.dialogue = XMLManager.instance.GetObjectDialogue(FindRoom());
            this.dialogue.currentConversation = startIndex;
        }
        // Uses the bottom edge of the collider as z. For example, a collider whose bounds span y
        // -0.6 to -0.2 gets z = -0.6, so depth follows how low the object stands. This needs a
        // Collider2D on the object.
        if (!manualSetDepth)
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.GetComponent<Collider2D>().bounds.min.y);

        // A value of 0 means unset. The fallback is half the sprite height plus 0.05; for example,
        // extents.y 0.2 gives 0.25. If there is no SpriteRenderer, a BoxCollider2D must be
        // present.
        if (heightOffset == 0) {
            if (GetComponent<SpriteRenderer>())
                heightOffset = this.GetComponent<SpriteRenderer>().bounds.extents.y + 0.05f;
            else
                heightOffset = this.GetComponent<BoxCollider2D>().bounds.extents.y + 0.05f;
        }

        // Defaulting to the current sprite makes a later no-argument SwapSprites exchange the
        // sprite with itself instead of assigning null.
        if (alternateSprite == null && GetComponent<SpriteRenderer>())
            alternateSprite = GetComponent<SpriteRenderer>().sprite;

        
        // Checked with else-if, so a disabled object never gets the alternate sprite or the
        // alternate start node.
        if (EnvironmentController.Instance.ContainsFlag(disableFlag) || EnvironmentController.Instance.HasItem(disableItem))
        {
            SetObjectStatus(false);
        }
        else if (EnvironmentController.Instance.ContainsFlag(alternateFlag))
        {
            SwapSprites();
            SetCurrentConversation(alternateStartIndex);
        }
    }

    /// <summary>
    /// In event mode, base.Interact and the dialogue are both skipped, so the object behaves purely
    /// as a button for triggeredEvent.
    /// </summary>
    public override void Interact()
    {
        if (mUseFunction)
        {
            triggeredEvent.Invoke();
        }
        else
        {   
            base.Interact();         
            DoNormalInteract();
        }
    }

    /// <summary>
    /// Adds a runtime listener and switches permanently to event mode. UnlockCloset uses this so
    /// that later clicks go straight to the room change.
    /// </summary>
    public void AddTriggerEvent(UnityAction d)
    {
        triggeredEvent.AddListener(d);
        mUseFunction = true;
    }

    public override bool ActivateOnTouch()
    {
        return activateOnTouch;
    }

    /// <summary>
    /// Shows the current node. An empty NPC field means the player is speaking, using the player's
    /// face sprites on a light grey colour. Otherwise the named NPC gets the exclamation, speaks,
    /// and the player turns toward them. The options panel is then refreshed from the same node.
    /// </summary>
    public override void DoNormalInteract()
    {
        DialogueTree.DialogueNode node = dialogue.GetCurrentNode();
        if (string.IsNullOrEmpty(node.NPC))
        {
            UI.StartDialogue(dialogue.GetCurrentNode().DialogueText, player.face, player.faceMO, new Color(0.8f, 0.8f, 0.8f));
        }
        else
        {
            FindObjectOfType<ExclamationController>().AttachExclamation(GetNPC(node.NPC));
            UI.StartDialogue(node.DialogueText, NPCManager.instance.GetNPC(node.NPC));
            player.SetDirection(GetNPC(node.NPC));
        }
        // The options come from the node that is current at this point, so callers must set
        // currentConversation before calling.
        UI.UpdateOptionsPanel(GetCurrentOptions());
    }

    /// <summary>
    /// Acts on lastSelectedOption. A DestinationID of 0 or more moves to that node and shows it. A
    /// DestinationID of -1 ends the talk and may store a resolution node. Anything below -1 only
    /// clears the interactable and returns.
    /// </summary>
    public override void DoBaseFunction()
    {
        // Example: an option with DestinationID 4 sets node 4, hides the options panel, and shows
        // node 4's text with that node's speaker.
        if (lastSelectedOption.DestinationID > -1)
        {
            dialogue.currentConversation = lastSelectedOption.DestinationID;
            StartCoroutine(UI.HideOptions(false));
            if (string.IsNullOrEmpty(GetCurrentConversation().NPC))
            {
                // In the player-speaking case the exclamation attaches to this object rather than
                // to an NPC.
                FindObjectOfType<ExclamationController>().AttachExclamation(this);
                UI.StartDialogue(GetCurrentConversation().DialogueText, player.face, player.faceMO, new Color(0.8f, 0.8f, 0.8f));
            }
            else
            {
                NPCBehavior npcTarget = FindObjectOfType<NPCManager>().GetNPC(GetCurrentConversation().NPC);
                FindObjectOfType<ExclamationController>().AttachExclamation(npcTarget);
                npcTarget.CheckTurnAround();
                UI.StartDialogue(GetCurrentConversation().DialogueText, npcTarget);
            }
        }

        else if (lastSelectedOption.DestinationID == -1)
        {
            // Ending the talk collapses the box and detaches the player from this object before
            // the resume node is chosen.
            UI.CollapseDialogue();
            player.SetInteractable(null);
            // A ResolutionID above 0 is where the next interaction resumes, for example 5 resumes
            // at node 5. A value of -1 rewinds to node 0, and 0 or other negatives leave the
            // pointer where it is.
            if (lastSelectedOption.ResolutionID > 0)
            {
                dialogue.currentConversation = lastSelectedOption.ResolutionID;
            }
            else if (lastSelectedOption.ResolutionID == -1) {
                dialogue.currentConversation = 0;
            }
        }
        else
        {
            // The early return here also skips SetFlag and UpdateOptions below.
            player.SetInteractable(null);
            return;
        }

        // Flags are set only for the moving and ending branches, after the conversation pointer
        // has changed.
        if (lastSelectedOption.SetFlag != Flag.Null)
        {
            EnvironmentController.Instance.AddFlag(lastSelectedOption.SetFlag);
        }

        UpdateOptions();
    }

    /// <summary>
    /// Copies the current node's option list into a new array on each call.
    /// </summary>
    public override DialogueTree.DialogueOption[] GetCurrentOptions()
    {
        return dialogue.GetCurrentNode().Options.ToArray();
    }

    /// <summary>
    /// Handles a node with no options. The node's FunctionCall is read first, then its JumpNode
    /// decides whether to continue to another node or to close.
    /// </summary>
    public override void DoJumpFunction()
    {
        UI.PlaySoundEffect("Confirm");
        // Unity's Invoke finds the method by name on this component, so the string must exactly
        // match a method of this class, private ones included. With delay 0 the call is scheduled
        // rather than run inline.
        if (!string.IsNullOrEmpty(GetCurrentConversation().FunctionCall))
        {
            Invoke(GetCurrentConversation().FunctionCall, 0);
        }

        // A JumpNode of 0 or more is a node index to continue at. The FunctionCall above was taken
        // from the node before the jump.
        if (dialogue.GetCurrentNode().JumpNode > -1)
        {
            dialogue.currentConversation = GetCurrentConversation().JumpNode;
            if (string.IsNullOrEmpty(GetCurrentConversation().NPC))
            {
                UI.StartDialogue(GetCurrentConversation().DialogueText, player.face, player.faceMO, new Color(0.8f, 0.8f, 0.8f));
            }
            else
            {
                NPCBehavior npcTarget = FindObjectOfType<NPCManager>().GetNPC(GetCurrentConversation().NPC);
                FindObjectOfType<ExclamationController>().AttachExclamation(npcTarget);
                npcTarget.CheckTurnAround();
                player.SetDirection(npcTarget);
                UI.StartDialogue(GetCurrentConversation().DialogueText, npcTarget);
            }
        }
        else {
            // Closing here stores ResolutionID when it is 0 or more, so 0 counts as a valid resume
            // node. DoBaseFunction, by contrast, needs a value above 0.
            UI.CollapseDialogue();
            player.SetInteractable(null);
            if (GetCurrentConversation().ResolutionID > -1)
                dialogue.currentConversation = GetCurrentConversation().ResolutionID;

            return;
        }

        if (string.IsNullOrEmpty(GetCurrentConversation().NPC))
        {
            UI.StartDialogue(GetCurrentConversation().DialogueText, player.face, player.faceMO, new Color(0.8f, 0.8f, 0.8f));
        }
        else
        {
            NPCBehavior npcTarget = FindObjectOfType<NPCManager>().GetNPC(GetCurrentConversation().NPC);
            UI.StartDialogue(GetCurrentConversation().DialogueText, npcTarget);
        }

        UpdateOptions();
    }

    /// <summary>
    /// Any exception while reading the current node's options counts as zero options.
    /// </summary>
    public override int GetOptionCount()
    {
        try
        {
            return GetCurrentOptions().Length;
        }
        catch {
            return 0;
        }
    }

    /// <summary>
    /// Toggles only the collider and the optional sprite renderer. The GameObject stays active, so
    /// its coroutines, children and other components keep running.
    /// </summary>
    public void SetObjectStatus(bool x)
    {
        GetComponent<Collider2D>().enabled = x;
        if (GetComponent<SpriteRenderer>())
            GetComponent<SpriteRenderer>().enabled = x;
    }

    public void SetCurrentConversation(int x)
    {
        dialogue.currentConversation = x;
    }

    /// <summary>
    /// Exchanges the renderer sprite with alternateSprite, so a second call restores the first
    /// look. Without a SpriteRenderer it does nothing.
    /// </summary>
    public void SwapSprites()
    {
        if (GetComponent<SpriteRenderer>()) {
            Sprite temp = GetComponent<SpriteRenderer>().sprite;
            GetComponent<SpriteRenderer>().sprite = alternateSprite;
            alternateSprite = temp;
        }
    }

    /// <summary>
    /// Assigns a sprite without exchanging it: x of 0 or more picks alternateSprites[x], and a
    /// negative x picks alternateSprite. This overload needs a SpriteRenderer.
    /// </summary>
    public void SwapSprites(int x)
    {
        if (x > -1)
        {
            GetComponent<SpriteRenderer>().sprite = alternateSprites[x];
        }
        else {
            GetComponent<SpriteRenderer>().sprite = alternateSprite;
        }
    }

    /// <summary>
    /// Same sprite choice as SwapSprites(x), and it also sets the sorting order to l. UseStall
    /// calls it with (0, 1) and then (2, -9).
    /// </summary>
    public void SwapSprites(int x, int l)
    {
        if (x > -1)
        {
            GetComponent<SpriteRenderer>().sprite = alternateSprites[x];
        }
        else
        {
            GetComponent<SpriteRenderer>().sprite = alternateSprite;
        }
        GetComponent<SpriteRenderer>().sortingOrder = l;
    }


    private NPCBehavior GetNPC(string s)
    {
        return NPCManager.instance.GetNPC(s);
    }

    /// <summary>
    /// Runs the Interact overload with i after t seconds of scaled time. Scene actions use this to
    /// start a follow-up conversation once an animation has had time to play.
    /// </summary>
    public void StartWaitToInteract(float t, int i)
    {
        StartCoroutine(WaitToInteract(t, i));
    }

    protected IEnumerator WaitToInteract(float t, int i)
    {
        yield return new WaitForSeconds(t);

        Interact(i);
        
    }

    public void StartWaitToInteract(float t)
    {
        StartCoroutine(WaitToInteract(t));
    }

    protected IEnumerator WaitToInteract(float t)
    {
        yield return new WaitForSeconds(t);

        Interact();

    }

    public void OpenWardrobe()
    {
        FindObjectOfType<UIController>().OpenWardrobe();
    }

    public void OpenMonstermon()
    {
        FindObjectOfType<UIController>().OpenMonstermon();
    }

    public void OpenUnlockables()
    {
        FindObjectOfType<UIController>().OpenUnlockables();
    }

    private void OpenMissionMap()
    {
        FindObjectOfType<UIController>().OpenMissionMap();
    }

    private void GoToSchoolYard()
    {
        EnvironmentController.Instance.FadeOutScene(TimeOfDay.SchoolYardTime);
    }

    /// <summary>
    /// Only the first matching case runs per call. The order is: new file, then item tutorial, then
    /// guides after beating the game, then the deck hint at 10 or more cards. Each case locks the
    /// player, starts a node on this object after one second, records its flag and saves, so it
    /// does not repeat.
    /// </summary>
    public void CheckStartTutorial()
    {
        SaveData save = EnvironmentController.Instance.saveFile;
        if (save.newFile)
        {
            player.SetPlayerState(PlayerState.AnimState);
            EnvironmentController.Instance.saveFile.newFile = false;
            StartWaitToInteract(1, 10);
            EnvironmentController.Instance.saveFile.SaveGame();
        }
        else if ((save.UnlockedAPlus || save.UnlockedPin || save.UnlockedToolBelt) && save.itemTutorial == false)
        {
            // Reached only when the file is not new, at least one of the three unlocks is set, and
            // the item tutorial has not been shown yet.
            player.SetPlayerState(PlayerState.AnimState);
            save.itemTutorial = true;
            StartWaitToInteract(1f, 17);
            save.SaveGame();
        }
        else if (save.BeatTheGame && save.TellAboutGuides == false)
        {
            player.SetPlayerState(PlayerState.AnimState);
            StartWaitToInteract(1, 15);
            save.TellAboutGuides = true;
            save.SaveGame();
        }
        else if (save.TotalMonstermon() >= 10 && save.toldAboutDeck == false){
            player.SetPlayerState(PlayerState.AnimState);
            save.toldAboutDeck = true;
            StartWaitToInteract(1, 13);
            save.SaveGame();
        }
    }
    /// <summary>
    /// Uses the same TellAboutGuides flag as the third case of CheckStartTutorial, so whichever
    /// runs first marks the guides as told.
    /// </summary>
    public void CheckTellAboutGuide()
    {
        if (EnvironmentController.Instance.saveFile.BeatTheGame && !EnvironmentController.Instance.saveFile.TellAboutGuides)
        {
            Interact();
            EnvironmentController.Instance.saveFile.TellAboutGuides = true;
            EnvironmentController.Instance.saveFile.SaveGame();
        }
    }

    /// <summary>
    /// While neither bar flag is set, the NPC handles it at school-yard time and this object's
    /// dialogue handles it at other times. Once either flag is set, the room change to Underground
    /// needs BillyStartedMission to be unset; otherwise node 3 is shown.
    /// </summary>
    public void RunBarsInteract()
    {
        if (!EnvironmentController.Instance.ContainsFlag(Flag.UnscrewedNuggetBars) && !EnvironmentController.Instance.ContainsFlag(Flag.PennyFreedNugget))
        {
            if (FindObjectOfType<WorldEventManager>().time == TimeOfDay.SchoolYardTime)
            {
                GetNPC("Nugget").Interact();
            }
            else
            {
                DoNormalInteract();
            }
        }
        else if(!EnvironmentController.Instance.ContainsFlag(Flag.BillyStartedMission))
            EnvironmentController.Instance.FadeOutRoom(Room.Underground);
        else
        {
            SetCurrentConversation(3);
            DoNormalInteract();
        }
    }

    /// <summary>
    /// Unlocks cards 0 through 49, which is 50 calls. That matches the total of 50 that
    /// PressMonstermonButton tests for.
    /// </summary>
    public void TestMonstermon()
    {
        for (int i = 0; i < 50; i++)
        {
            EnvironmentController.Instance.UnlockMonstermon(i);
        }
    }

    /// <summary>
    /// Picking the flower hides this object. If Nugget is the follower, he stops following and
    /// talks half a second later while the player is held in AnimState.
    /// </summary>
    private void TakeBlueFlower()
    {
        EnvironmentController.Instance.GetItem(Item.BlueFlower);
        SetObjectStatus(false);

        if (EnvironmentController.Instance.GetFollowerName() == "Nugget")
        {
            player.SetPlayerState(PlayerState.AnimState);
            GetNPC("Nugget").StopFollowingPlayer();
            GetNPC("Nugget").StartWaitToInteract(0.5f, 0);
        }
    }

    public void CheckNuggetFollow()
    {
        GetNPC("Nugget").Interact(0);
    }

    /// <summary>
    /// When Nugget is following, this object's dialogue is shown instead of the room change.
    /// </summary>
    public void CheckChangeToWoods()
    {
        if (EnvironmentController.Instance.GetFollowerName() == "Nugget")
        {
            DoNormalInteract();
        }
        else
        {
            EnvironmentController.Instance.FadeOutRoom(Room.Woods);
        }
    }

    private void GetFidgeter()
    {
        EnvironmentController.Instance.GetItem(Item.FidgetSpinner);
    }

    private void UnlockPlushCard() {
        UnlockMonstermon(42);
    }

    /// <summary>
    /// LeaveFirecracker and GetFirecracker toggle the same cubby sprite in opposite directions. The
    /// pickup also clears FirecrackerInCubby.
    /// </summary>
    private void LeaveFirecracker()
    {
        EnvironmentController.Instance.UseItem(Item.Firecracker);
        GameObject.Find("FirecrackerCubby").GetComponent<SpriteRenderer>().enabled = true;
    }

    private void GetFirecracker()
    {
        EnvironmentController.Instance.GetItem(Item.Firecracker);
        GameObject.Find("FirecrackerCubby").GetComponent<SpriteRenderer>().enabled = false;
        EnvironmentController.Instance.RemoveFlag(Flag.FirecrackerInCubby);
    }

    /// <summary>
    /// Consumes the cubby firecracker in place: it hides the sprite, clears the flag, plays the
    /// pop, and gives the popped version. The teacher's reaction then depends on TeacherSnap2.
    /// </summary>
    private void PopFirecracker()
    {
        player.SetPlayerState(PlayerState.AnimState);
        GameObject.Find("FirecrackerCubby").GetComponent<SpriteRenderer>().enabled = false;
        EnvironmentController.Instance.RemoveFlag(Flag.FirecrackerInCubby);
        AudioController.instance.PlaySound("Firecracker");

        EnvironmentController.Instance.GetItem(Item.FirecrackerPopped);

        if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherSnap2))
        {
            StartCoroutine(RunTeacherFreakOut());
        }
        else
        {
            GetNPC("Teacher").StartWaitToInteract(1, 111);
        }

    }

    /// <summary>
    /// Timeline: wait 1 s; for 6 s the teacher shakes while the camera pans; at 8 s the camera
    /// targets the teacher and shakes, node 3 runs, and the Teacher component is moved to its third
    /// stage.
    /// </summary>
    private IEnumerator RunTeacherFreakOut()
    {
        yield return new WaitForSeconds(1);
        AudioController.instance.PlaySound("Ticking");
        GetNPC("Teacher").overrideMovementCode = true;
        // DOTween shake arguments: 6 s duration, strength 0.01, vibrato 90, randomness 90, no
        // snapping, no fade-out.
        GetNPC("Teacher").transform.DOShakePosition(6, 0.01f, 90, 90, false, false);
        FindObjectOfType<CameraController>().SlowPanRight();
        // The 7 s wait is longer than the 6 s shake, so the shake has finished before
        // overrideMovementCode is cleared.
        yield return new WaitForSeconds(7);
        GetNPC("Teacher").SetCameraTarget();
        FindObjectOfType<CameraController>().CameraShake();
        GetNPC("Teacher").overrideMovementCode = false;
        GetNPC("Teacher").Interact(3);
        FindObjectOfType<Teacher>().SetSnap3();
    }

    /// <summary>
    /// Outside recess the ToyCarTrigger collider is left unchanged.
    /// </summary>
    private void GetCar()
    {
        EnvironmentController.Instance.GetItem(Item.ToyCar);
        if (FindObjectOfType<WorldEventManager>().time == TimeOfDay.RecessTime)
        {
            GameObject.Find("ToyCarTrigger").GetComponent<BoxCollider2D>().enabled = true;
        }
    }

    /// <summary>
    /// Free access when the teacher is distracted or out of the classroom. Otherwise node 60 plays
    /// if StartInSmartClass is unset, and the teacher's node 110 plays if it is set.
    /// </summary>
    public void CheckCubbies()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.DistractedTeacher) || GetNPC("Teacher").GetCurrentRoom() != Room.DumbClassroom)
        {
            DoNormalInteract();
        }
        else if (!EnvironmentController.Instance.ContainsFlag(Flag.StartInSmartClass))
        {
            SetCurrentConversation(60);
            DoNormalInteract();
        }
        else
        {
            GetNPC("Teacher").Interact(110);
        }
    }



    private void ResetToStart()
    {
        SetCurrentConversation(startIndex);
    }


    private void GetLighterFromCubby()
    {
        EnvironmentController.Instance.GetItem(Item.Lighter);
        GameObject.Find("LighterInCubby").GetComponent<SpriteRenderer>().enabled = false;
    }

    private void TakeCubbyMoney()
    {
        EnvironmentController.Instance.GetMoney(3);
        GameObject.Find("MoneyInCubby").GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// The Ozzy check only applies once access is free: without OzzyGaveBattery, Ozzy's node 5 runs
    /// instead of this object's dialogue.
    /// </summary>
    public void CheckOzzyCubby()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.DistractedTeacher) || GetNPC("Teacher").GetCurrentRoom() != Room.DumbClassroom)
        {
            if (EnvironmentController.Instance.ContainsFlag(Flag.OzzyGaveBattery))
                DoNormalInteract();
            else
                GetNPC("Ozzy").Interact(5);
        }
        else
        {
            GetNPC("Teacher").Interact(60);
        }
    }

    private void GetInhaler()
    {
        EnvironmentController.Instance.GetItem(Item.Inhaler);
        GameObject.Find("InhalerInCubby").GetComponent<SpriteRenderer>().enabled = false;
        EnvironmentController.Instance.AddFlag(Flag.TookInhaler);
    }

    private void TakeSpiders()
    {
        EnvironmentController.Instance.GetItem(Item.SpiderJar);
        SetObjectStatus(false);
    }

    private void TakeMug()
    {
        EnvironmentController.Instance.GetItem(Item.Mug);
        GameObject.Find("Mug").SetActive(false);
    }

    private void ChangeToChemistry()
    {
        EnvironmentController.Instance.AddFlag(Flag.ChangeToChemistry);
    }

    private void ChangeToMagnets()
    {
        EnvironmentController.Instance.AddFlag(Flag.ChangeToMagnets);
    }

    private void ChangeToRobotics()
    {
        EnvironmentController.Instance.AddFlag(Flag.ChangeToRobotics);
    }

    private void GetElectrocuted()
    {
        player.GetElectrocuted();
    }

    /// <summary>
    /// Points both computers at node 7, then hands control to the science teacher's node 25 after
    /// one second.
    /// </summary>
    private void TakeAssessment()
    {
        GameObject.Find("Computer1").GetComponent<ObjectInteractable>().SetCurrentConversation(7);
        GameObject.Find("Computer2").GetComponent<ObjectInteractable>().SetCurrentConversation(7);
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("ScienceTeacher").StartWaitToInteract(1, 25);
    }

    /// <summary>
    /// With the vent unscrewed, being in the girls' bathroom leads to the science room. From
    /// elsewhere, the science teacher being present with lights on shows node 77 instead of the
    /// crawl. Without the vent, the same teacher check picks node 77 or the current node.
    /// </summary>
    public void CheckGirlVentStatusScienceClassroom()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.UnscrewedGirlVent))
        {
            if(EnvironmentController.currentRoom == Room.BathroomGirl)
            {
                EnvironmentController.Instance.FadeOutRoom(Room.ScienceClassroom);
            }
            else
            {
                if(GetNPC("ScienceTeacher").GetCurrentRoom() == Room.ScienceClassroom && !EnvironmentController.Instance.ContainsFlag(Flag.LightsAreOut))
                {
                    SetCurrentConversation(77);
                    DoNormalInteract();
                }
                else
                    EnvironmentController.Instance.FadeOutRoom(Room.BathroomGirl);
            }
        }
        else
        {
            if (GetNPC("ScienceTeacher").GetCurrentRoom() == Room.ScienceClassroom && !EnvironmentController.Instance.ContainsFlag(Flag.LightsAreOut))
            {
                SetCurrentConversation(77);
                DoNormalInteract();
            }
            else
                DoNormalInteract();
        }
    }

    private void GetDoll()
    {
        EnvironmentController.Instance.GetItem(Item.Doll);
        SetObjectStatus(false);
    }

    private void GetDollFromChest()
    {
        EnvironmentController.Instance.GetItem(Item.Doll);
    }

    /// <summary>
    /// Taking the bomb also moves Carla's conversation to node 112.
    /// </summary>
    private void GetJeromeBombCindy()
    {
        EnvironmentController.Instance.GetItem(Item.JeromeBomb);
        GameObject.Find("JeromeBomb").GetComponent<SpriteRenderer>().enabled = false;
        GetNPC("Carla").SetCurrentConversation(112);
    }

    /// <summary>
    /// Uses up the bomb and shows it inside the crusher. This object's collider and sprite are then
    /// switched off.
    /// </summary>
    private void PlaceJeromeBomb()
    {
        EnvironmentController.Instance.UseItem(Item.JeromeBomb);
        GameObject.Find("JeromeBombCrusher").GetComponent<SpriteRenderer>().enabled = true;
        SetObjectStatus(false);
    }

    /// <summary>
    /// Lowers the arm and leaves the player in AnimState. WaitToRaiseCrusher decides what happens
    /// two seconds later.
    /// </summary>
    private void StartCrusher()
    {
        player.SetPlayerState(PlayerState.AnimState);
        var arm = GameObject.Find("HydraulicArm").transform;
        // Moves the arm to local y 0.11 over one second at constant speed. The raise in
        // WaitToRaiseCrusher moves it back to 0.211.
        arm.transform.DOLocalMoveY(0.11f, 1).SetEase(Ease.Linear);
        StartCoroutine(WaitToRaiseCrusher(arm));
        AudioController.instance.PlaySound("AcidDoorOpen");
    }

    /// <summary>
    /// Three endings. Bomb in the crusher and deactivated: the arm rises and Carla reacts. Bomb
    /// placed but still live: the player dies. No bomb: the arm rises and
    /// the player is released after 1 s.
    /// </summary>
    private IEnumerator WaitToRaiseCrusher(Transform t)
    {
        // The two-second wait covers the one-second descent plus a one-second pause before the
        // outcome.
        yield return new WaitForSeconds(2);

        AudioController.instance.PlaySound("AcidDoorOpen");
        GameObject.Find("JeromeBombCrusher").GetComponent<SpriteRenderer>().enabled = false;

        if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaBombPlacedInCrusher))
        {
            if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaDeactivatedBomb))
            {
                // The bomb sprite swaps from the loaded version to the crushed version while the
                // arm rises.
                t.DOLocalMoveY(0.211f, 1).SetEase(Ease.Linear);
                GetNPC("Carla").StartWaitToInteract(1, 115);
                

                GameObject.Find("JeromeBombCrusher").GetComponent<SpriteRenderer>().enabled = false;
                GameObject.Find("JeromeBombCrushed").GetComponent<SpriteRenderer>().enabled = true;
            }
            else
            {
                player.Explode();
                player.SetPlayerState(PlayerState.AnimState);
                FindObjectOfType<CameraController>().CameraShake(0.25f);
                UI.CallDeath(2, 3f);
                // The intact press and the destroyed base get fixed local positions, and the burst
                // particles play at the same moment.
                GameObject.Find("HydraulicPress").transform.localPosition = new Vector3(-1.885f, -20.64f);
                GameObject.Find("HydraulicBaseDestroyed").transform.localPosition = new Vector3(-1.885f, -0.64f);
                GameObject.Find("HydraulicBurst").GetComponent<ParticleSystem>().Play();
            }
        }
        else
        {
            t.DOLocalMoveY(0.211f, 1).SetEase(Ease.Linear);
            yield return new WaitForSeconds(1);
            player.SetPlayerState(PlayerState.WalkState);
        }
    }

    /// <summary>
    /// Node 52 when the science teacher is in the room at any time other than morning, node 51
    /// otherwise. Either way the chosen node is shown right away.
    /// </summary>
    public void CheckLegInteract()
    {
        if(GetNPC("ScienceTeacher").GetCurrentRoom() == Room.ScienceClassroom && FindObjectOfType<WorldEventManager>().time != TimeOfDay.MorningTime)
        {
            SetCurrentConversation(52);
        }
        else
        {
            SetCurrentConversation(51);
        }
        DoNormalInteract();
    }

    /// <summary>
    /// The plant must be fed blue, yellow, purple, red, then green, in that order. Blue always
    /// succeeds, and each later colour checks the flag of the colour before it.
    /// </summary>
    private void FeedBlueFlower()
    {
        player.SetPlayerState(PlayerState.AnimState);
        FindObjectOfType<PiranhaPlantBehavior>().CallBite();
        EnvironmentController.Instance.UseItem(Item.BlueFlower);

        EnvironmentController.Instance.AddFlag(Flag.FedBlueFlower);
        FindObjectOfType<PiranhaPlantBehavior>().CallNod();
        StartWaitToInteract(1, 32);
    }

    private void FeedYellowFlower()
    {
        player.SetPlayerState(PlayerState.AnimState);
        EnvironmentController.Instance.UseItem(Item.YellowFlower);
        FindObjectOfType<PiranhaPlantBehavior>().CallBite();
        // A wrong order, for example purple after only blue, adds FailedFlower. No nod plays and
        // no follow-up node is scheduled.
        if (!EnvironmentController.Instance.ContainsFlag(Flag.FedBlueFlower))
        {
            EnvironmentController.Instance.AddFlag(Flag.FailedFlower);
        }
        else
        {
            FindObjectOfType<PiranhaPlantBehavior>().CallNod();
            EnvironmentController.Instance.AddFlag(Flag.FedYellowFlower);
            StartWaitToInteract(1, 32);            
        }
    }

    private void FeedPurpleFlower()
    {
        player.SetPlayerState(PlayerState.AnimState);
        EnvironmentController.Instance.UseItem(Item.PurpleFlower);
        FindObjectOfType<PiranhaPlantBehavior>().CallBite();
        if (!EnvironmentController.Instance.ContainsFlag(Flag.FedYellowFlower))
        {
            EnvironmentController.Instance.AddFlag(Flag.FailedFlower);
        }
        else
        {
            FindObjectOfType<PiranhaPlantBehavior>().CallNod();
            EnvironmentController.Instance.AddFlag(Flag.FedPurpleFlower);
            StartWaitToInteract(1, 32);
        }
    }

    private void FeedRedFlower()
    {
        player.SetPlayerState(PlayerState.AnimState);
        EnvironmentController.Instance.UseItem(Item.RedFlower);
        FindObjectOfType<PiranhaPlantBehavior>().CallBite();
        if (!EnvironmentController.Instance.ContainsFlag(Flag.FedPurpleFlower))
        {
            EnvironmentController.Instance.AddFlag(Flag.FailedFlower);
        }
        else
        {
            FindObjectOfType<PiranhaPlantBehavior>().CallNod();
            EnvironmentController.Instance.AddFlag(Flag.FedRedFlower);
            StartWaitToInteract(1, 32);
        }
    }

    private void FeedGreenFlower()
    {
        player.SetPlayerState(PlayerState.AnimState);
        EnvironmentController.Instance.UseItem(Item.GreenFlower);
        FindObjectOfType<PiranhaPlantBehavior>().CallBite();
        if (!EnvironmentController.Instance.ContainsFlag(Flag.FedRedFlower))
        {
            EnvironmentController.Instance.AddFlag(Flag.FailedFlower);
        }
        else
        {
            // The last correct flower makes the plant dance and hands control back to the player
            // directly, without a follow-up node.
            EnvironmentController.Instance.AddFlag(Flag.FedGreenFlower);
            FindObjectOfType<PiranhaPlantBehavior>().CallDance();
            player.SetPlayerState(PlayerState.WalkState);
        }
        

    }

    /// <summary>
    /// Enters the closet now and registers a listener, which puts Interact into event mode. Every
    /// later click on this object then goes straight into the closet.
    /// </summary>
    private void UnlockCloset()
    {
        EnvironmentController.Instance.AddFlag(Flag.UnlockedCloset);
        EnvironmentController.Instance.FadeOutRoom(Room.JanitorCloset);
        AddTriggerEvent(delegate { EnvironmentController.Instance.FadeOutRoom(Room.JanitorCloset); });
    }

    /// <summary>
    /// At recess, entry depends on CarlaCanEnterCloset. At other times it depends on
    /// UnlockedCloset. Otherwise this object's current dialogue node is shown.
    /// </summary>
    public void CheckJanitorCloset()
    {
        if (FindObjectOfType<WorldEventManager>().time == TimeOfDay.RecessTime)
        {
            if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaCanEnterCloset))
                EnvironmentController.Instance.FadeOutRoom(Room.JanitorCloset);
            else
            {
                DoNormalInteract();
            }
        }
        else
        {
            if (EnvironmentController.Instance.ContainsFlag(Flag.UnlockedCloset))
            {
                EnvironmentController.Instance.FadeOutRoom(Room.JanitorCloset);
            }
            else
            {
                DoNormalInteract();
            }
        }
    }

    private void UseStall1() {
        StartCoroutine(UseStall(1));
    }

    private void UseStall2()
    {
        StartCoroutine(UseStall(2));
    }

    /// <summary>
    /// Locks the player, switches the stall to sprite 0 with sorting order 1, and turns off the
    /// player's collider. The normal exit then flushes and reverses this after two more seconds.
    /// </summary>
    private IEnumerator UseStall(int x)
    {
        player.SetPlayerState(PlayerState.AnimState);

        SwapSprites(0, 1);
        player.SetColliderEnabled(false);
        yield return new WaitForSeconds(0.5f);
        // At lunch this runs room action 4 minus currentActions on the boys' bathroom manager. For
        // example, currentActions 1 runs action 3.
        if (FindObjectOfType<WorldEventManager>().time == TimeOfDay.LunchTime) {
            EnvironmentController.Instance.GetRoomEventManager(Room.BathroomBoy).RunRoomAction(4 - EnvironmentController.Instance.currentActions);
        }

        // The exit is skipped only when stall 1 is used at lunch while Ozzy has entered but not
        // yet used the bathroom. In that case this coroutine ends without restoring the player
        // state, the collider or the stall flag.
        if (!EnvironmentController.Instance.ContainsFlag(Flag.OzzyEnteredBathroom) || EnvironmentController.Instance.ContainsFlag(Flag.OzzyUsedBathroom) || x == 2 || FindObjectOfType<WorldEventManager>().time != TimeOfDay.LunchTime)
        {
            yield return new WaitForSeconds(1);
            AudioController.instance.PlaySound("ToiletFlush");
            yield return new WaitForSeconds(1);
            // Sprite 2 with sorting order -9 is the stall's exit look.
            SwapSprites(2, -9);
            player.SetPlayerState(PlayerState.WalkState);
            player.SetColliderEnabled(true);
            if (x == 1)
                EnvironmentController.Instance.RemoveFlag(Flag.UsingStall1);
            else
                EnvironmentController.Instance.RemoveFlag(Flag.UsingStall2);
        }
    }

    /// <summary>
    /// Sets indexed sprite 1 and uses up toilet paper. The Janitor component then gets a clog
    /// event.
    /// </summary>
    private void ClogStall()
    {
        SwapSprites(1);
        EnvironmentController.Instance.UseItem(Item.ToiletPaper);
        AudioController.instance.PlaySound("ToiletFlush");
        FindObjectOfType<Janitor>().AddToiletClogEvent();
    }

    private void SpraySpiders()
    {
        EnvironmentController.Instance.UseItem(Item.SprayBottle);
        EnvironmentController.Instance.UseItem(Item.EmptyJar);
        EnvironmentController.Instance.GetItem(Item.SpiderJar);
    }

    private void GiveToiletPaper() {
        EnvironmentController.Instance.UseItem(Item.ToiletPaper);
    }

    /// <summary>
    /// A following Jerome takes priority over the vent. Once the vent is open, the crawl direction
    /// depends on which side the player is on.
    /// </summary>
    public void CheckGirlVentStatus()
    {
        if (EnvironmentController.Instance.GetFollowerName() == "Jerome")
        {
            GetNPC("Jerome").Interact(0);
        }
        else if (EnvironmentController.Instance.ContainsFlag(Flag.UnscrewedGirlVent))
        {
            if (EnvironmentController.currentRoom == Room.BathroomGirl)
            {
                EnvironmentController.Instance.FadeOutRoom(Room.ScienceClassroom);
            }
            else
            {
                EnvironmentController.Instance.FadeOutRoom(Room.BathroomGirl);
            }
        }
        else
        {
            DoNormalInteract();
        }
    }

    private void GetVendingCoupon()
    {
        EnvironmentController.Instance.GetItem(Item.VendingMachineCoupon);
    }

    private void ClogStallGirl()
    {
        SwapSprites();
        EnvironmentController.Instance.UseItem(Item.ToiletPaper);
        AudioController.instance.PlaySound("ToiletFlush");
    }

    /// <summary>
    /// Nothing happens while Bob is in the girls' bathroom.
    /// </summary>
    public void EnterGirlVentHigh()
    {
        if(GetNPC("Bob").GetCurrentRoom() != Room.BathroomGirl)
        {
            // The position is set in the fade callback so the player lands on the shelf in the new
            // room. The high vent sprite is swapped and OnScienceTopShelf is recorded straight
            // away.
            EnvironmentController.Instance.FadeOutRoom(Room.ScienceClassroom, delegate { player.transform.localPosition = new Vector3(-2.3f, 0.63f); });
            GameObject.Find("ScienceAirVentHigh").GetComponent<ObjectInteractable>().SwapSprites();
            EnvironmentController.Instance.AddFlag(Flag.OnScienceTopShelf);
        }
    }

    /// <summary>
    /// Two knocks 0.25 s apart. The stall opens and its box collider is switched off, Lily is
    /// placed at a fixed point, and she speaks after one second.
    /// </summary>
    private void KnockOnLilyStall()
    {
        AudioController.instance.PlaySound("Knock");
        AudioController.instance.PlaySoundOnDelay("Knock", 0.25f);
        SwapSprites();
        GetComponent<BoxCollider2D>().enabled = false;
        GetNPC("Lily").SetPosition(new Vector3(1.266f, -0.143f));
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Lily").StartWaitToInteract(1, 0);
    }

    private void LilyEscapeVent()
    {
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Lily").WalkToPlayer(delegate {GetNPC("Lily").Interact(20);});
    }

    /// <summary>
    /// Switches off this trigger and TeacherKillTrigger so neither can fire again during the scene.
    /// It then walks the player to a fixed point.
    /// </summary>
    private void PlayerWalkToStabPoint()
    {
        GetNPC("Lily").StopFollowingPlayer();
        player.SetPlayerState(PlayerState.AnimState);
        SetObjectStatus(false);
        GameObject.Find("TeacherKillTrigger").GetComponent<BoxCollider2D>().enabled = false;
        // On arrival the punch animation starts and StabTeacher is scheduled 0.4 s later, so the
        // hit lands partway through the swing.
        player.WalkToPoint(new Vector3(1.14f, -0.5534f), 1, delegate {player.SetAnimatorTrigger("SinglePunch");Invoke("StabTeacher", 0.4f); player.SetDirection(false); });
    }

    /// <summary>
    /// The teacher's node 26 and the stab effects run together: the knife prop, the blood stream,
    /// the sound and the animator trigger.
    /// </summary>
    private void StabTeacher()
    {
        GetNPC("Teacher").Interact(26);
        GameObject knives = GameObject.Find("BuggsKnifeForTeacher");
        // The knife is reparented to a named bone under the teacher, so it follows that bone's
        // animation. The child path must exist.
        knives.transform.SetParent(GetNPC("Teacher").transform.Find("TeacherRoot/bodyBone/body/New bone"));
        knives.transform.localPosition = new Vector3(0.121f, 0.146f, 0.000002f);
        GameObject.Find("TeacherStabbedBloodStream").GetComponent<ParticleSystem>().Play();
        AudioController.instance.PlaySound("GoreSplat2");
        GetNPC("Teacher").SetAnimatorTrigger("Stabbed");

        //Buggs
        NPCBehavior b = GetNPC("Buggs");
        // Once Buggs reaches the point, his face, flail animation, depth, movement, collider,
        // shadow and sprite order go back to their normal settings.
        b.WalkToPoint(new Vector3(0.677f, -0.602f), 0.25f, delegate { b.SetFacialExpression(FacialExpression.Neutral); b.SetAnimatorBool("Flail", false); b.GetComponent<DepthPositioner>().overrideDepth = false; b.overrideMovementCode = false; b.SetCollider(true); b.ShowShadow(); b.SetSpriteOrder(0); });
        GetNPC("Teacher").SetAnimatorTrigger("ClearFace");
    }

    private void UnlockBobOutfit()
    {
        EnvironmentController.Instance.UnlockFullOutfit(18);
    }

    private void UnlockApplegateOutfit()
    {
        EnvironmentController.Instance.UnlockFullOutfit(15);
    }

    private void GetCartCard()
    {
        UnlockMonstermon(2);
    }

    private void GetTrashBags()
    {
        EnvironmentController.Instance.GetItem(Item.TrashBags);
    }

    private void GetChainsaw()
    {
        EnvironmentController.Instance.GetItem(Item.Chainsaw);
        GameObject.Find("ChainsawShelfProp").GetComponent<SpriteRenderer>().enabled = false;
    }

    private void GetShovel()
    {
        EnvironmentController.Instance.GetItem(Item.Shovel);
    }

    private void GetStevie()
    {
        EnvironmentController.Instance.GetItem(Item.StevieBody);
        GameObject.Find("StevieBody").SetActive(false);
    }

    /// <summary>
    /// Besides giving the bomb, this queues Carla's node 10 to run when the dumb classroom next
    /// starts.
    /// </summary>
    private void GetDevice()
    {
        EnvironmentController.Instance.GetItem(Item.JeromeBomb);
        EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddStartAction(delegate { GetNPC("Carla").Interact(10); });
    }

    /// <summary>
    /// Queues a next-room action for the closet with PoisonPlayer as the action and
    /// PoisonPlayerInactive as the alternative.
    /// </summary>
    private void AddPoisonDeathEvent()
    {
        EnvironmentController.Instance.GetRoomEventManager(Room.JanitorCloset).AddNextRoomAction(alternateSprite, PoisonPlayer, PoisonPlayerInactive);
    }

    private void PoisonPlayer()
    {
        player.GetPoisoned();
    }

    /// <summary>
    /// Re-queues AddPoisonDeathEvent as a closet start action. Together the two methods form a loop
    /// that re-adds the poison event.
    /// </summary>
    private void PoisonPlayerInactive()
    {
        EnvironmentController.Instance.GetRoomEventManager(Room.JanitorCloset).AddStartAction(AddPoisonDeathEvent);
    }

    /// <summary>
    /// While Billy is in the cafeteria, Billy handles the click instead of this object.
    /// </summary>
    public void InteractWithCondiments()
    {
        if (GetNPC("Billy").GetCurrentRoom() == Room.Cafeteria)
        {
            GetNPC("Billy").Interact();
        }
        else
        {
            DoNormalInteract();
        }
    }


    private void ThrowAwayHead()
    {
        EnvironmentController.Instance.UseItem(Item.BobHead);
    }

    /// <summary>
    /// Picking up the box also moves Nugget's conversation to node 30.
    /// </summary>
    private void GetNuggetBox()
    {
        EnvironmentController.Instance.GetItem(Item.NuggetBox);
        SetObjectStatus(false);
        NPCManager.instance.GetNPC("Nugget").SetCurrentConversation(30);
    }

    private void GetStevieArm()
    {
        GameObject.Find("StevieArmItemBloodStream").GetComponent<ParticleSystem>().Stop();
        EnvironmentController.Instance.GetItem(Item.StevieArm);
        SetObjectStatus(false);
    }

    /// <summary>
    /// A following Jerome gets node 20. Otherwise the lounge opens unless Stevie is in the
    /// cafeteria, in which case Stevie handles the click.
    /// </summary>
    public void CheckChangeToLounge()
    {
        if(EnvironmentController.Instance.GetFollowerName() == "Jerome")
        {
            GetNPC("Jerome").Interact(20);
        }
        else
        {
            if (GetNPC("Stevie").GetCurrentRoom() != Room.Cafeteria)
                EnvironmentController.Instance.FadeOutRoom(Room.Lounge);
            else
                GetNPC("Stevie").Interact();
        }
    }

    /// <summary>
    /// Node 1 of this object is the state in which the hole leads to the lounge. Any other node
    /// shows dialogue.
    /// </summary>
    public void InteractCafeteriaHole()
    {
        if(dialogue.currentConversation == 1)
        {
            ChangeToLoungeHole();
        }
        else
        {
            DoNormalInteract();
        }
    }

    private void ChangeToLoungeHole()
    {
        EnvironmentController.Instance.FadeOutRoom(Room.Lounge, delegate { player.transform.localPosition = new Vector3(0, -0.91f); });
    }

    /// <summary>
    /// First lunch (currentActions 1) always shows node 70. Later, with Billy away, the player
    /// leaves when the lunch lady is distracted or absent. Otherwise she blocks the way. With Billy
    /// present, node 30 is shown.
    /// </summary>
    public void StopLeavingLunch()
    {
        if (EnvironmentController.Instance.currentActions == 1)//first day
        {
            SetCurrentConversation(70);
            DoNormalInteract();            
        }
        else if (GetNPC("Billy").GetCurrentRoom() != Room.Cafeteria)
        {
            if (EnvironmentController.Instance.ContainsFlag(Flag.LunchLadyDistracted) || GetNPC("LunchLady").GetCurrentRoom() != Room.Cafeteria)
            {
                EnvironmentController.Instance.FadeOutRoom(Room.Downstairs);
            }
            else
            {
                GetNPC("LunchLady").SetCameraTarget();
                // Both recruits give node 63 while currentActions is below 4, and node 605 from 4
                // upward. With any recruit missing, node 63 is shown.
                if (EnvironmentController.Instance.ContainsFlag(Flag.BillyRecruitedBuggs) && EnvironmentController.Instance.ContainsFlag(Flag.BillyRecruitedCindy))
                {
                    if (EnvironmentController.Instance.currentActions < 4)
                        SetCurrentConversation(63);
                    else
                        SetCurrentConversation(605);
                }
                else
                    SetCurrentConversation(63);
                DoNormalInteract();
            }
        }
        else
        {
            SetCurrentConversation(30);
            DoNormalInteract();
        }
    }

    private void MarkPassBook()
    {
        EnvironmentController.Instance.UseItem(Item.PassBook);
        EnvironmentController.Instance.GetItem(Item.PassBookBathroom);
    }

    private void SendToDownstairs()
    {
        FindObjectOfType<CameraController>().ClearTarget();
        EnvironmentController.Instance.FadeOutRoom(Room.Downstairs);
    }

    private void SendToOffice()
    {
        FindObjectOfType<CameraController>().ClearTarget();
        EnvironmentController.Instance.UseItem(Item.PrincipalPass);
        EnvironmentController.Instance.FadeOutRoom(Room.Office);
    }

    private void LeaveCar()
    {
        EnvironmentController.Instance.UseItem(Item.ToyCar);
        GameObject.Find("ToyCarDownstairs").GetComponent<SpriteRenderer>().enabled = true;
        SetObjectStatus(false);
    }

    private void GetGlob()
    {
        EnvironmentController.Instance.GetItem(Item.GreenGoo);
    }

    private void GetInElevatorUnderground()
    {
        PlayerGetInElevator(Room.Underground);
    }

    /// <summary>
    /// Chained DOTween callbacks, each step starting when the previous one completes: doors open,
    /// the player walks in, doors close, the room fades. Everything after the chain runs
    /// immediately, in the same frame the chain starts.
    /// </summary>
    private void PlayerGetInElevator(Room d)
    {
        player.SetPlayerState(PlayerState.AnimState);
        player.SetColliderEnabled(false);
        AudioController.instance.PlaySound("Elevator");
        GameObject elevatorDoorRight = GameObject.Find("ElevatorDoorRight");
        GameObject elevatorDoorLeft = GameObject.Find("ElevatorDoorLeft");
        // The doors slide out to local x ±0.362 over one second, and later close to ±0.115.
        elevatorDoorRight.transform.DOLocalMoveX(0.362f, 1);
        elevatorDoorLeft.transform.DOLocalMoveX(-0.362f, 1).OnComplete(delegate {
        player.WalkToPoint(new Vector3(-0.97f, 0.1f), 1, delegate {

                // Sorting order 0 during the ride, and -9 is restored in the fade callback
                // together with the player's collider.
                elevatorDoorLeft.GetComponent<SpriteRenderer>().sortingOrder = 0;
                elevatorDoorRight.GetComponent<SpriteRenderer>().sortingOrder = 0;
                elevatorDoorRight.transform.DOLocalMoveX(0.115f, 1);
                elevatorDoorLeft.transform.DOLocalMoveX(-0.115f, 1).OnComplete(delegate {
                        EnvironmentController.Instance.FadeOutRoom(d, delegate { elevatorDoorLeft.GetComponent<SpriteRenderer>().sortingOrder = -9; elevatorDoorRight.GetComponent<SpriteRenderer>().sortingOrder = -9; player.SetColliderEnabled(true); });});
        });
        });

        // These NPC walks start immediately, at the same time as the door animation, not after it.
        if (d == Room.Lair)
        {
            GetNPC("Lily").WalkStraightLine(new Vector3(-1.127f, 0.1f), 1);
            GetNPC("Billy").WalkStraightLine(new Vector3(-1.08f, 0.166f), 1);
            GetNPC("Penny").WalkStraightLine(new Vector3(-0.822f, 0.166f), 1);
        }

        // The underground elevator is set to node 2 before the ride has finished.
        if (d == Room.Underground)
        {
            GameObject.Find("ElevatorUnderground").GetComponent<ObjectInteractable>().SetCurrentConversation(2);
        }



    }

    /// <summary>
    /// When Stevie is not downstairs, the player goes to the side yard and a one-off Downstairs
    /// start action is queued. Otherwise Stevie's store conversation starts after one second.
    /// </summary>
    private void ChangeToSideyard()
    {
        if (GetNPC("Stevie").GetCurrentRoom() != Room.Downstairs)
        {
            EnvironmentController.Instance.FadeOutRoom(Room.SideYard);
            EnvironmentController.Instance.GetRoomEventManager(Room.Downstairs).AddStartAction(delegate
            {
                // On the first action (currentActions 1), Carla is placed in Downstairs and walks
                // in for node 15. On later actions Stevie's node 71 plays.
                if(EnvironmentController.Instance.currentActions == 1)
                {
                    player.SetPlayerState(PlayerState.AnimState);
                    EnvironmentController.Instance.SetCharacterRoom(GetNPC("Carla").transform, Room.Downstairs, new Vector3(-0.02f, 1.5f));
                    GetNPC("Carla").SetCameraTarget();
                    GetNPC("Carla").WalkToPoint(new Vector3(0.138f, 0), 2, delegate { GetNPC("Carla").SetDirection(true);GetNPC("Carla").Interact(15);  GetNPC("Stevie").SetDirection(false); GetNPC("Stevie").dontTurnAround = true; });
                }
                else
                {
                    GetNPC("Stevie").SetCameraTarget();
                    GetNPC("Stevie").Interact(71);
                }
            }, true);
        }
        else
        {
            GetNPC("Stevie").SetStoreConversation();
            player.SetPlayerState(PlayerState.AnimState);
            GetNPC("Stevie").StartWaitToInteract(1, 70);
        }
    }

    /// <summary>
    /// With Carla following, entry needs CarlaRanJanitorErrand. While only CarlaRunJanitorErrand is
    /// set she gives node 21, and otherwise node 20.
    /// </summary>
    public void CheckEnterBoysRoomWithCarla()
    {
        if(EnvironmentController.Instance.GetFollowerName() == "Carla")
        {
            if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaRanJanitorErrand))
                EnvironmentController.Instance.FadeOutRoom(Room.BathroomBoy);
            else if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaRunJanitorErrand))
                GetNPC("Carla").Interact(21);
            else
                GetNPC("Carla").Interact(20);
        }
        else
        {
            EnvironmentController.Instance.FadeOutRoom(Room.BathroomBoy);
        }
    }

    public void CheckEnterBoysRoomWithJerome()
    {
        if (EnvironmentController.Instance.GetFollowerName() == "Jerome")
        {
            GetNPC("Jerome").Interact(20);
        }
        else
        {
            EnvironmentController.Instance.FadeOutRoom(Room.BathroomBoy);
        }
    }

    public void CheckEnterCafeteriaWithJerome()
    {
        if (EnvironmentController.Instance.GetFollowerName() == "Jerome")
        {
            GetNPC("Jerome").Interact(20);
        }
        else
        {
            EnvironmentController.Instance.FadeOutRoom(Room.Cafeteria);
        }
    }

    public void CheckEnterDownstairsWithLily()
    {
        if (EnvironmentController.Instance.GetFollowerName() == "Lily")
        {
            GetNPC("Lily").Interact(3);
        }
        else
        {
            EnvironmentController.Instance.FadeOutRoom(Room.Downstairs);
        }
    }

    /// <summary>
    /// Locked doors run this object's node 0. UnlockScience sets the flag and enters in one step.
    /// </summary>
    public void CheckUnlockedScience()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.UnlockedScienceClass))
        {
            EnvironmentController.Instance.FadeOutRoom(Room.ScienceClassroom);
        }
        else
        {
            Interact(0);
        }
    }

    private void UnlockScience()
    {
        EnvironmentController.Instance.AddFlag(Flag.UnlockedScienceClass);
        EnvironmentController.Instance.FadeOutRoom(Room.ScienceClassroom);
    }

    private void GetSecondInhaler()
    {
        EnvironmentController.Instance.GetItem(Item.Inhaler);
    }

    public void CheckOrangeLockerOpened()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.ToldCarlaAboutUnscrewedMonty))
        {
            SetCurrentConversation(11);
            DoNormalInteract();
        }
        else
        {
            DoNormalInteract();
        }
    }

    /// <summary>
    /// With the lights on, only ChangeToMagnets shows a node (16). With the lights on and no
    /// magnets flag the click has no effect.
    /// </summary>
    public void CheckLightsOut()
    {
        if (!EnvironmentController.Instance.ContainsFlag(Flag.LightsAreOut))
        {
            if (EnvironmentController.Instance.ContainsFlag(Flag.ChangeToMagnets))
            {
                SetCurrentConversation(16);
                DoNormalInteract();
            }
        }
        else
        {
            DoNormalInteract();
        }
    }

    private void GetGreenFlower()
    {
        EnvironmentController.Instance.GetItem(Item.GreenFlower);
        EnvironmentController.Instance.UnlockFullOutfit(2);
    }

    private void GetFork()
    {
        GameObject.Find("ScienceFork").GetComponent<SpriteRenderer>().enabled = false;
        EnvironmentController.Instance.GetItem(Item.Fork);
        EnvironmentController.Instance.UnlockFullOutfit(2);
    }

    private void UnlockOutfitCindy()
    {
        EnvironmentController.Instance.UnlockFullOutfit(2);
    }

    private void CouponScissors() {
        EnvironmentController.Instance.UseItem(Item.VendingMachineCoupon);
        GetScissors();
    }

    private void GetScissors()
    {
        EnvironmentController.Instance.GetItem(Item.Scissors);
    }

    private void CouponPassbook()
    {
        EnvironmentController.Instance.UseItem(Item.VendingMachineCoupon);
        GetPassbook();
    }

    private void GetPassbook()
    {
        EnvironmentController.Instance.GetItem(Item.PassBook);
    }

    private void TakeDodgeball()
    {
        EnvironmentController.Instance.GetItem(Item.Dodgeball);
        GameObject.Find("Dodgeball").SetActive(false);
    }

    private void BangOnDumpster()
    {
        AudioController.instance.PlaySound("DumpsterBang");
        StartCoroutine(WaitForAgnes());

    }

    /// <summary>
    /// The player is held for one second after the bang. The choice of Agnes node depends on
    /// JanitorPennyFellDownStairs and on which node Agnes is currently at.
    /// </summary>
    private IEnumerator WaitForAgnes()
    {
        player.SetPlayerState(PlayerState.AnimState);
        yield return new WaitForSeconds(1f);

        if(EnvironmentController.Instance.ContainsFlag(Flag.JanitorPennyFellDownStairs)) {
            // Only when Agnes is already at node 121 does she rise from the dumpster before
            // playing it. Any other node gives 100.
            if (GetNPC("Agnes").GetCurrentConversation().NodeID == 121)
            {
                FindObjectOfType<Agnes>().RiseFromDumpster();
                GetNPC("Agnes").Interact(121);
            }
            else
            {
                GetNPC("Agnes").Interact(100);
            }
        }
        else
            GetNPC("Agnes").Interact();
    }

    /// <summary>
    /// Same pattern as TakeBlueFlower, but for Ted: if he follows, he speaks after one second.
    /// </summary>
    private void GetFlowerDumpster()
    {
        EnvironmentController.Instance.GetItem(Item.GreenFlower);
        SetObjectStatus(false);

        if (EnvironmentController.Instance.GetFollowerName() == "Ted")
        {
            player.SetPlayerState(PlayerState.AnimState);
            GetNPC("Ted").StartWaitToInteract(1, 0);
        }
    }

    public void CheckOfficeDoor()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.UnlockedOfficeDoor))
            EnvironmentController.Instance.FadeOutRoom(Room.Office);
        else
            DoNormalInteract();
    }
    /// <summary>
    /// With Ted distracting Monty the chair falls apart, Carla moves to node 11 and the player walks
    /// on. Otherwise Monty notices the player at node 200.
    /// </summary>
    private void UnscrewMontyWheelchair()
    {
        SetObjectStatus(false);
        player.SetPlayerState(PlayerState.AnimState);
        player.SetDirection(false);
        player.SetAnimatorTrigger("SinglePunch");
        if (EnvironmentController.Instance.ContainsFlag(Flag.TedDistractingMonty))
        {
            FindObjectOfType<Monty>().ChairFallApart();
            GetNPC("Carla").SetCurrentConversation(11);
            player.SetPlayerState(PlayerState.WalkState);
        }
        else
        {
            GetNPC("Monty").StartWaitToInteract(1, 200);
            GetNPC("Monty").SetDirection(true);
        }
    }

    /// <summary>
    /// Opening is one-way here: the collider goes off and the sprite is exchanged with
    /// alternateSprite.
    /// </summary>
    public void OpenGate()
    {
        GetComponent<Collider2D>().enabled = false;
        SwapSprites();
    }

    public void CheckTrampoline()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaOnTrampoline))
        {
            NPCManager.instance.GetNPC("Carla").Interact();
        }
        else if (EnvironmentController.Instance.ContainsFlag(Flag.CindyOnTrampoline))
        {
            NPCManager.instance.GetNPC("Cindy").Interact();
        }
        else
        {
            DoNormalInteract();
        }
    }

    /// <summary>
    /// The tree's collider is off during the 0.5 s shake so it cannot be clicked again. It comes
    /// back when the shake completes.
    /// </summary>
    private void ShakeTree()
    {
        player.SetPlayerState(PlayerState.AnimState);//generic "I won't let you move during this"
        GetComponent<Collider2D>().enabled = false;
        transform.DOShakePosition(0.5f, 0.02f, 10, 90, false, true).OnComplete(delegate {
            GameObject bh = GameObject.Find("Beehive");
            bh.GetComponent<Animation>().Stop();
            GetComponent<Collider2D>().enabled = true;


            // The second SetEase replaces the first, so the hive falls with Flash easing after a
            // 0.5 s delay. On landing it calls the bees, takes back depth control, becomes
            // clickable and tips 90 degrees.
            bh.transform.parent.transform.DOLocalMove(new Vector3(1.574f, -0.257f, -0.00043f), 0.25f).SetEase(Ease.Linear).SetEase(Ease.Flash).SetDelay(0.5f).OnComplete(delegate { CallBees(); bh.GetComponent<DepthPositioner>().overrideDepth = false; bh.GetComponent<BoxCollider2D>().enabled = true; bh.transform.DORotate(new Vector3(0, 0, -90), 0.5f, RotateMode.Fast); });
        });
    }

    /// <summary>
    /// Bees fly for one second to Penny if PennyUnderTree is set, then stick to her. Otherwise they
    /// fly to the player and sting.
    /// </summary>
    private void CallBees()
    {
        GameObject bees = GameObject.Find("BeesObject");
        GameObject.Find("BeesRoot").GetComponent <Animator>().speed = 2;
        AudioController.instance.PlaySound("Bees");
        // The bees aim 0.04 above Penny's position and are then parented to her, so they follow
        // her from then on.
        if (EnvironmentController.Instance.ContainsFlag(Flag.PennyUnderTree))
        {
            bees.transform.DOMove(GetNPC("Penny").transform.position + Vector3.up * 0.04f, 1).OnComplete(delegate { FindObjectOfType<Penny>().GetStung();bees.transform.SetParent(GetNPC("Penny").transform); });
        }
        else
        {
            bees.transform.DOMove(player.transform.position, 1).OnComplete(delegate { player.GetStung(); });
        }
    }

    private void GetRedFlower()
    {
        EnvironmentController.Instance.GetItem(Item.RedFlower);
    }

    /// <summary>
    /// Queues Penny's contraband search as a next-room action for Recess, with her face sprite.
    /// </summary>
    private void PlantWeed()
    {
        EnvironmentController.Instance.UseItem(Item.BagOfWeed);
        EnvironmentController.Instance.GetRoomEventManager(Room.Recess).AddNextRoomAction(GetNPC("Penny").face, FindObjectOfType<Penny>().PennyFindContraband);
    }

    /// <summary>
    /// The player hops to the rim. The sprite mask is enabled and the player sinks to local y -1.53
    /// over 1.75 s, while JumpedIntoHole decides the outcome.
    /// </summary>
    private void PlayerJumpInHole()
    {
        player.SetPlayerState(PlayerState.AnimState);//generic "I won't let you move during this"
        player.SetAnimatorBool("IsJumping", true);
        player.WalkToPoint(new Vector3(-0.943f, -0.68f), 0.25f, delegate { player.SetSpriteMasking(true); GameObject.Find("NuggetHoleMask").GetComponent<SpriteMask>().enabled = true; player.transform.DOLocalMoveY(-1.53f, 1.75f); StartCoroutine(JumpedIntoHole()); });
    }

    /// <summary>
    /// Without NuggetDroppedNuggets the jump is fatal: after 4 s the death panel opens.
    /// </summary>
    private IEnumerator JumpedIntoHole()
    {
        // The safe landing turns off jumping after one second. It then moves to NuggetCave, places
        // Nugget there, and turns off masking once the fade is done.
        if (EnvironmentController.Instance.ContainsFlag(Flag.NuggetDroppedNuggets))
        {
            yield return new WaitForSeconds(1);
            player.SetAnimatorBool("IsJumping", false);

            EnvironmentController.Instance.FadeOutRoom(Room.NuggetCave, delegate { EnvironmentController.Instance.SetCharacterRoom(NPCManager.instance.GetNPC("Nugget").transform, Room.NuggetCave, new Vector3(-0.153f, -0.337f)); player.SetSpriteMasking(false); });
            FindObjectOfType<Nugget>().AddNuggetCaveEvents();
        }
        else
        {
            yield return new WaitForSeconds(4);
            FindObjectOfType<CameraController>().CameraShake(0.25f);
            UI.CallDeath(1);
        }
    }

    private void DumpSpiders()
    {
        FindObjectOfType<Felix>().DropSpiders();
    }

    /// <summary>
    /// The hole can be jumped into only when Nugget is elsewhere. With Nugget at Recess, his
    /// dialogue or this object's takes over.
    /// </summary>
    public void CheckNuggetLocation()
    {
        if (GetNPC("Nugget").GetCurrentRoom() == Room.Recess)
        {
            if (EnvironmentController.Instance.ContainsFlag(Flag.NuggetDroppedNuggets))
                GetNPC("Nugget").Interact();
            else
                DoNormalInteract();
        }
        else
        {
            PlayerJumpInHole();
        }
    }

    /// <summary>
    /// Puts the player on the wall: front sprite layer, climbing animation, a blocking edge
    /// collider, no shadow, and half speed after arriving. FallOffWall undoes each of these.
    /// </summary>
    private void GetOnWall()
    {
        player.SetSpriteLayer(1);
        player.SetAnimatorBool("IsClimbing", true);
        player.WalkToPoint(new Vector3(0.62f, -0.015f), 1f, delegate { player.moveSpeed = 0.5f;  player.SetPlayerState(PlayerState.WalkState); });
        player.SetPlayerState(PlayerState.AnimState);
        GetComponent<BoxCollider2D>().enabled = false;
        player.SetInteractable(null);
        GameObject.Find("FallWallLeft").GetComponent<EdgeCollider2D>().enabled = true;
        player.SetShadowEnabled(false);
        // The player's box collider shrinks to 0.01 by 0.01 at zero offset while on the wall.
        // FallOffWall restores 0.09 by 0.0411 at offset y -0.0386.
        BoxCollider2D bc2d = player.GetComponent<BoxCollider2D>();
        bc2d.offset = new Vector2(0, 0);
        bc2d.size = new Vector2(0.01f, 0.01f);
    }

    /// <summary>
    /// Drops the player straight down to local y -0.145 over 0.5 s. On landing, speed is set to 1.3
    /// and the RockWall collider is switched on.
    /// </summary>
    public void FallOffWall()
    {
        player.SetPlayerState(PlayerState.AnimState);
        player.SetAnimatorTrigger("FallDown");
        player.WalkToPoint(new Vector3(player.transform.localPosition.x, -0.145f), 0.5f, delegate { player.moveSpeed = 1.3f; player.SetPlayerState(PlayerState.WalkState); player.SetShadowEnabled(true); player.SetSpriteLayer(0); AudioController.instance.PlaySound("BasicHit");
            GameObject.Find("RockWall").GetComponent<BoxCollider2D>().enabled = true; BoxCollider2D bc2d =player.GetComponent<BoxCollider2D>();
            bc2d.offset = new Vector2(0, -0.0386f);
            bc2d.size = new Vector2(0.09f, 0.0411f);
        });
        player.SetAnimatorTrigger("OverrideToIdle", 0.5f);
        player.SetAnimatorBool("IsClimbing", false);
        GameObject.Find("FallWallLeft").GetComponent<EdgeCollider2D>().enabled = false;
        player.SetInteractable(null);
        player.SetShadowEnabled(true);
    }

    /// <summary>
    /// If Billy is not in the cave, Nugget speaks node 5 after one second. The leg object is hidden
    /// in either case.
    /// </summary>
    private void TakeLeg()
    {
        EnvironmentController.Instance.GetItem(Item.Leg);
        if (GetNPC("Billy").GetCurrentRoom() != Room.NuggetCave)
        {
            player.SetPlayerState(PlayerState.AnimState);
            GetNPC("Nugget").StartWaitToInteract(1, 5);
        }
        SetObjectStatus(false);
    }

    private void GetNuggetCaveMoney()
    {
        EnvironmentController.Instance.GetMoney(3);
    }

    /// <summary>
    /// The offering sprite is replaced with the yellow flower's item sprite before being shown.
    /// </summary>
    private void LeaveYellowFlower()
    {
        EnvironmentController.Instance.UseItem(Item.YellowFlower);
        GameObject flowerOffering = GameObject.Find("FlowerOffering");
        SpriteRenderer flowerSprite = flowerOffering.GetComponent<SpriteRenderer>();
        flowerSprite.sprite = EnvironmentController.Instance.GetItemSprite(Item.YellowFlower);
        flowerSprite.enabled = true;
    }

    /// <summary>
    /// Only shows the offering renderer with whatever sprite it already holds.
    /// </summary>
    private void LeaveGreenFlower()
    {
        EnvironmentController.Instance.UseItem(Item.GreenFlower);
        GameObject.Find("FlowerOffering").GetComponent<SpriteRenderer>().enabled = true;
    }

    private void UnlockAltarAchievement()
    {
        SteamScript.UnlockAchievement("HonorNugget");
    }

    public void CheckUndergroundEntrance()
    {
        if (GetNPC("Billy").GetCurrentRoom() == Room.NuggetCave)
        {
            if (EnvironmentController.Instance.ContainsFlag(Flag.BillySavedBob))
                SetCurrentConversation(667);
            else
                SetCurrentConversation(666);
            DoNormalInteract();
        }
        else
        {
            EnvironmentController.Instance.FadeOutRoom(Room.Underground);
        }
    }

    /// <summary>
    /// Hides this object's renderer and exchanges its sprite. When PutBlueFlower re-enables the
    /// renderer, the exchanged sprite is what appears.
    /// </summary>
    private void GetYellowFlower()
    {
        EnvironmentController.Instance.GetItem(Item.YellowFlower);
        GetComponent<SpriteRenderer>().enabled = false;
        SwapSprites();
    }

    /// <summary>
    /// Showing the flower makes the lounge card object appear through MagicallyAppear.
    /// </summary>
    private void PutBlueFlower()
    {
        GetComponent<SpriteRenderer>().enabled = true;
        EnvironmentController.Instance.UseItem(Item.BlueFlower);
        GameObject.Find("MonstermonCardLounge").GetComponent<ObjectInteractable>().MagicallyAppear();
    }

    private void GetBlueFlowerLounge()
    {
        EnvironmentController.Instance.GetItem(Item.BlueFlower);
        GetComponent<SpriteRenderer>().enabled = false;
    }

    private void UseMicrowave()
    {
        StartCoroutine(WaitMicrowave());
    }

    /// <summary>
    /// The box is taken away while the microwave runs and given back half a second after the sound
    /// stops.
    /// </summary>
    private IEnumerator WaitMicrowave()
    {
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("Microwave");
        EnvironmentController.Instance.UseItem(Item.NuggetBox);
        GameObject.Find("MicrowaveWindowLit").GetComponent<SpriteRenderer>().enabled = true;
        // Polls once per frame while the Microwave sound is reported as playing.
        while (AudioController.instance.SoundIsPlaying("Microwave"))
        {
            yield return null;
        }

        GameObject.Find("MicrowaveWindowLit").GetComponent<SpriteRenderer>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        EnvironmentController.Instance.GetItem(Item.NuggetBox);
        player.SetPlayerState(PlayerState.WalkState);

    }

    private void GetRedDrink()
    {
        EnvironmentController.Instance.GetItem(Item.SodaRed);
    }

    private void GetBlueDrink()
    {
        EnvironmentController.Instance.GetItem(Item.SodaBlue);
    }

    private void LeaveDevice()
    {
        EnvironmentController.Instance.UseItem(Item.JeromeBomb);
    }

    /// <summary>
    /// The player's world position is set in the fade callback, once the cafeteria is loaded.
    /// </summary>
    public void EnterNuggetHoleLounge()
    {
        EnvironmentController.Instance.FadeOutRoom(Room.Cafeteria, delegate
        {
            player.transform.position = new Vector3(-0.65f, -0.925f);
        });
    }

    private void UnlockDannerJacket()
    {
        EnvironmentController.Instance.UnlockFullOutfit(16);
    }

    private void SpareTheCat()
    {
        SteamScript.UnlockAchievement("NoCat");
    }

    private void LeaveLoungeKissing()
    {
        FindObjectOfType<CameraController>().ClearTarget();
        EnvironmentController.Instance.FadeOutRoom(Room.Cafeteria);
    }

    private void UnlockSeasonalOutfit()
    {
        EnvironmentController.Instance.UnlockFullOutfit(28);
    }

    /// <summary>
    /// With BillyKilledApplegate set this object's dialogue is shown. Otherwise the player goes
    /// upstairs and UnlockedMainOffice is recorded.
    /// </summary>
    public void UnlockMainOffice()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.BillyKilledApplegate))
        {
            DoNormalInteract();
        }
        else
        {
            EnvironmentController.Instance.FadeOutRoom(Room.Upstairs);
            EnvironmentController.Instance.AddFlag(Flag.UnlockedMainOffice);
        }
    }

    public void CheckUnlockedOffice()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.UnlockedMainOffice))
        {
            EnvironmentController.Instance.FadeOutRoom(Room.Office);
        }
        else
            DoNormalInteract();
    }

    /// <summary>
    /// Lily following takes priority. Then the principal being in the office blocks the way with
    /// node 22, and otherwise UnlockedOfficeDoor decides entry.
    /// </summary>
    public void CheckDumpsterDoorStatus()
    {
        if (EnvironmentController.Instance.GetFollowerName() == "Lily")
        {
            GetNPC("Lily").Interact(3);
        }
        else if (GetNPC("Principal").GetCurrentRoom() != Room.Office)
        {
            if (EnvironmentController.Instance.ContainsFlag(Flag.UnlockedOfficeDoor))
            {
                EnvironmentController.Instance.FadeOutRoom(Room.Dumpster);
            }
            else
            {
                DoNormalInteract();
            }
        }
        else
        {
            GetNPC("Principal").Interact(22);
        }       
    }

    /// <summary>
    /// Using the disk enables the printer's collider so the printout can be taken. PrintDocument
    /// hands control back once the sheet is out.
    /// </summary>
    private void StartPrinter()
    {
        EnvironmentController.Instance.UseItem(Item.PennyDisk);
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("Printer");
        GameObject.Find("PrincipalPrinter").GetComponent<BoxCollider2D>().enabled = true;
        StartCoroutine(PrintDocument());
    }

    /// <summary>
    /// The sheet steps down in four 0.2 s tweens, each starting 0.25 s apart, after a 0.6 s start:
    /// y 0.206, 0.173, 0.147, then 0.122.
    /// </summary>
    private IEnumerator PrintDocument()
    {
        Transform t = GameObject.Find("PrinterDocument").transform;
        yield return new WaitForSeconds(0.6f);
        t.DOLocalMoveY(0.206f, 0.2f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.25f);
        t.DOLocalMoveY(0.173f, 0.2f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.25f);
        t.DOLocalMoveY(0.147f, 0.2f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.25f);
        t.DOLocalMoveY(0.122f, 0.2f).SetEase(Ease.Linear);
        player.SetPlayerState(PlayerState.WalkState);
    }

    /// <summary>
    /// Taking the printout switches the printer collider off again and hides both the document and
    /// the envelope.
    /// </summary>
    private void GetPennyDocuments()
    {
        EnvironmentController.Instance.GetItem(Item.PennyDocument);
        GameObject.Find("PrincipalPrinter").GetComponent<BoxCollider2D>().enabled = false;
        GameObject.Find("PrinterDocument").GetComponent<SpriteRenderer>().enabled = false;
        GameObject.Find("PrinterEnvelope").GetComponent<SpriteRenderer>().enabled = false;
    }

    private void GetRedBook()
    {
        EnvironmentController.Instance.GetItem(Item.RedBook);
        GameObject.Find("RedBook").GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// Node 10 while the principal is in the office, node 11 otherwise, and it is shown
    /// immediately.
    /// </summary>
    public void CheckOfficeBox()
    {
        if(GetNPC("Principal").GetCurrentRoom() == Room.Office)
        {
            SetCurrentConversation(10);
        }
        else
        {
            SetCurrentConversation(11);
        }
        DoNormalInteract();
    }

    private void UnlockPrinicpalOutfit()
    {
        EnvironmentController.Instance.UnlockFullOutfit(19);
    }

    /// <summary>
    /// The principal being present gives node 23. With LockedInOffice set this object's dialogue is
    /// shown, and otherwise the player goes upstairs.
    /// </summary>
    public void CheckLockedInOffice()
    {
        if (GetNPC("Principal").GetCurrentRoom() == Room.Office)
        {
            GetNPC("Principal").Interact(23);
        }
        else if (EnvironmentController.Instance.ContainsFlag(Flag.LockedInOffice))
        {
            DoNormalInteract();
        }
        else
        {
            EnvironmentController.Instance.FadeOutRoom(Room.Upstairs);
        }
    }

    /// <summary>
    /// Squeaks and locks the player. Only on the first action at school-yard time is Penny moved
    /// from Underground to the school yard to answer. Otherwise Billy answers.
    /// </summary>
    private void UsePlushie()
    {
        AudioController.instance.PlaySound("Squeak");
        player.SetPlayerState(PlayerState.AnimState);

        if(EnvironmentController.Instance.currentActions == 1 && FindObjectOfType<WorldEventManager>().time == TimeOfDay.SchoolYardTime)
        {
            EnvironmentController.Instance.SetCharacterRoom(GetNPC("Penny").transform, Room.Underground, Room.SchoolYard);
            GetNPC("Penny").SetCameraTarget();
            GetNPC("Penny").StartWaitToInteract(1, 0);
        }
        else
            GetNPC("Billy").StartWaitToInteract(1, 0);
            

    }

    private void GoToDownstairs()
    {
        EnvironmentController.Instance.FadeOutRoom(Room.Downstairs);
    }

    /// <summary>
    /// The bell plays and node 10 of this object follows after one second, with the player held
    /// meanwhile.
    /// </summary>
    public void EndUnderground()
    {
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("Bell");
        StartWaitToInteract(1, 10);
    }

    private void ChangeToRecess()
    {
        EnvironmentController.Instance.FadeOutScene(TimeOfDay.RecessTime);
    }

    private void GetBillyHair()
    {
        EnvironmentController.Instance.GetItem(Item.BillyHair);
    }

    private void GoTo1stFloorFromUnderground()
    {
        PlayerGetInUndergroundElevator(Room.Downstairs);
    }

    /// <summary>
    /// Same door sequence as PlayerGetInElevator, for the underground doors. This version leaves
    /// the player's collider on and plays the elevator sound a second time when the doors close.
    /// </summary>
    private void PlayerGetInUndergroundElevator(Room d)
    {
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("Elevator");
        GameObject elevatorDoorRight = GameObject.Find("ElevatorUndergroundDoorRight");
        GameObject elevatorDoorLeft = GameObject.Find("ElevatorUndergroundDoorLeft");
        elevatorDoorRight.transform.DOLocalMoveX(0.362f, 1);
        elevatorDoorLeft.transform.DOLocalMoveX(-0.362f, 1).OnComplete(delegate {
            player.WalkToPoint(new Vector3(-0.97f, 0.1f), 1, delegate {
                AudioController.instance.PlaySound("Elevator");
                elevatorDoorLeft.GetComponent<SpriteRenderer>().sortingOrder = 0;
                elevatorDoorRight.GetComponent<SpriteRenderer>().sortingOrder = 0;
                elevatorDoorRight.transform.DOLocalMoveX(0.115f, 1);
                elevatorDoorLeft.transform.DOLocalMoveX(-0.115f, 1).OnComplete(delegate {
                        EnvironmentController.Instance.FadeOutRoom(d, delegate { elevatorDoorLeft.GetComponent<SpriteRenderer>().sortingOrder = -9; elevatorDoorRight.GetComponent<SpriteRenderer>().sortingOrder = -9; });
                });
            });
        });
    }

    /// <summary>
    /// The school yard is reachable from below only once the bars are unscrewed.
    /// </summary>
    public void RunBarsInteractUnderground()
    {
        if (!EnvironmentController.Instance.ContainsFlag(Flag.UnscrewedNuggetBars)) {
            DoNormalInteract();
        }
        else
        {
            EnvironmentController.Instance.FadeOutRoom(Room.SchoolYard);
        }
    }

    private void GetBillyBoxCard()
    {
        UnlockMonstermon(47);
    }

    private void UnlockBillyHoodie()
    {
        EnvironmentController.Instance.UnlockFullOutfit(10);
    }

    /// <summary>
    /// The claw is chosen by this object's current node: 3–4 moves the green claw, 5 and above the
    /// blue one, and anything else the red one.
    /// </summary>
    private void MoveClawLeft()
    {
        AudioController.instance.PlaySound("ClawMove");
        player.SetPlayerState(PlayerState.AnimState);

        float delta = -1.75f;
        string clawName = "Red Claw";
        bool rel = true;

        int x = GetCurrentConversation().NodeID;
        // Green moves to the absolute local x -1 (rel false). Red and blue move 1.75 left of where
        // they are; for example, x 0.5 becomes -1.25.
        if (x > 2 && x < 5) {
            delta = -1;
            clawName = "Green Claw";
            rel = false;
        }
        else if (x > 4)
        {
            clawName = "Blue Claw";
        }

        // Control returns to the player only when the 0.5 s tween completes.
        GameObject.Find(clawName).transform.DOLocalMoveX(delta, 0.5f).SetRelative(rel).OnComplete(delegate {
            player.SetPlayerState(PlayerState.WalkState);
        });
    }

    /// <summary>
    /// Same claw choice as MoveClawLeft, but every move here is relative: +1.75 for red and blue,
    /// and +1 for green.
    /// </summary>
    private void MoveClawRight()
    {
        AudioController.instance.PlaySound("ClawMove");
        player.SetPlayerState(PlayerState.AnimState);
        float delta = 1.75f;
        string clawName = "Red Claw";
        int x = GetCurrentConversation().NodeID;
        if (x > 2 && x < 5)
        {
            clawName = "Green Claw";
            delta = 1f;

        }
        else if (x > 4)
        {
            clawName = "Blue Claw";
        }
            
        GameObject.Find(clawName).transform.DOLocalMoveX(delta, 0.5f).SetRelative().OnComplete(delegate {
            player.SetPlayerState(PlayerState.WalkState);
        });
    }

    /// <summary>
    /// In LairPhase2 on node 0 the red claw's final grab plays and the camera goes to Nugget.
    /// Otherwise the selected claw grabs if CheckClawSuccess passes, or a fail sound plays and the
    /// player is released.
    /// </summary>
    private void PressClawButton()
    {
        player.SetPlayerState(PlayerState.AnimState);

        string clawName = "Red Claw";
        int x = GetCurrentConversation().NodeID;

        if (EnvironmentController.Instance.ContainsFlag(Flag.LairPhase2) && x == 0)
        {
            AudioController.instance.PlaySound("RobotArm");
            GameObject.Find(clawName + "/ClawRoot").GetComponent<Animator>().SetTrigger("GrabFinal");
            GetNPC("Nugget").SetCameraTarget();
        }
        else
        {
            if (x > 2 && x < 5)
                clawName = "Green Claw";
            else if (x > 4)
                clawName = "Blue Claw";

            // On success the player stays in AnimState here, and the grab animation follows.
            if (CheckClawSuccess())
            {
                AudioController.instance.PlaySound("RobotArm");
                GameObject.Find(clawName + "/ClawRoot").GetComponent<Animator>().SetTrigger("Grab");
            }
            else
            {
                AudioController.instance.PlaySound("Failed");
                FindObjectOfType<PlayerController>().SetPlayerState(PlayerState.WalkState);
            }

            // On node 0 before LairPhase2 the camera moves to the principal after the grab
            // attempt.
            if(!EnvironmentController.Instance.ContainsFlag(Flag.LairPhase2) && GetCurrentConversation().NodeID == 0)
            {
                GetNPC("Principal").SetCameraTarget();
            }            
        }
    }

    /// <summary>
    /// Success cases: node 4 while Creature1 lives, node 7 while Creature3 lives, node 0 always,
    /// and node 3 in LairPhase2. Any other node, for example 4 after Creature1Dead, fails.
    /// </summary>
    private bool CheckClawSuccess()
    {
        if (GetCurrentConversation().NodeID == 4 && !EnvironmentController.Instance.ContainsFlag(Flag.Creature1Dead))
        {
            return true;
        }
        if (GetCurrentConversation().NodeID == 7 && !EnvironmentController.Instance.ContainsFlag(Flag.Creature3Dead))
        {
            return true;
        }
        if (GetCurrentConversation().NodeID == 0)
        {
            return true;
        }
        if (GetCurrentConversation().NodeID == 3 && EnvironmentController.Instance.ContainsFlag(Flag.LairPhase2))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fires the laser from this object's position toward a fixed local point over 0.25 s.
    /// BillyTrigger is set to node 22 and LilyTrigger is disabled before the shot lands.
    /// </summary>
    private void ShootCreature2()
    {
        player.SetPlayerState(PlayerState.AnimState);
        GameObject laser = GameObject.Find("PennyLaser");
        laser.transform.position = this.transform.position;
        AudioController.instance.PlaySound("MontyLaser");
        GameObject.Find("BillyTrigger").GetComponent<ObjectInteractable>().SetCurrentConversation(22);
        GameObject.Find("LilyTrigger").GetComponent<BoxCollider2D>().enabled = false;
        laser.transform.DOLocalMove(new Vector3(0.48f, -0.29f), 0.25f).SetEase(Ease.Linear).OnComplete(delegate {
            AudioController.instance.PlaySound("GoreSplat2");
            // Moving the laser to y 100 parks it out of the scene area rather than disabling it,
            // so it can be reused from its next start position.
            laser.transform.position = new Vector3(0, 100);
            GetNPC("Creature2").SetAnimatorTrigger("Blasted");
            GameObject.Find("Creature2Explosion").GetComponent<ParticleSystem>().Play();
            GameObject.Find("Creature2Stream").GetComponent<ParticleSystem>().Play();
            GetNPC("Creature2").transform.DOLocalMoveX(-0.3f, 0.25f).SetRelative();
            GetNPC("Lily").SetAnimatorBool("Squirm", false, 0.5f);
            EnvironmentController.Instance.UnlockFullOutfit(27);
            // Lily's follow-up is node 10 if Creature1 is already dead, otherwise node 12.
            if (EnvironmentController.Instance.ContainsFlag(Flag.Creature1Dead))
            {
                GetNPC("Lily").StartWaitToInteract(1, 10);
            }
            else
            {
                GetNPC("Lily").StartWaitToInteract(1, 12);
            }
        });
    }

    private void UnlockCreatureOutfit()
    {
        EnvironmentController.Instance.UnlockFullOutfit(24);
    }

    /// <summary>
    /// Turns this object's collider and sprite back on with a sound and particles.
    /// </summary>
    public void MagicallyAppear()
    {
        AudioController.instance.PlaySound("CardAppear");
        SetObjectStatus(true);
        // GetComponentInChildren also searches this object itself, so a ParticleSystem on this
        // object or on any child works.
        GetComponentInChildren<ParticleSystem>().Play();
    }

    /// <summary>
    /// Any object whose name contains MonstermonCard is treated as a pickup: after the unlock it is
    /// hidden and the player is detached from it.
    /// </summary>
    public void UnlockMonstermon(int x)
    {
        AudioController.instance.PlaySound("GetItem");
        EnvironmentController.Instance.UnlockMonstermon(x);
        if (transform.name.Contains("MonstermonCard"))
        {
            player.SetInteractable(null);
            SetObjectStatus(false);
        }
    }

    private void GetBooger() {
        UnlockMonstermon(1);
        SetObjectStatus(false);
        player.SetInteractable(null);
    }

    private void GetOnion() {
        UnlockMonstermon(40);
        SetObjectStatus(false);
        player.SetInteractable(null);
    }

    private void UseLeg() {
        EnvironmentController.Instance.UseItem(Item.Leg);
        UnlockMonstermon(4);
    }

    private void UnlockDooDooBug()
    {
        UnlockMonstermon(26);
    }

    private void GetHiveCard()
    {
        UnlockMonstermon(21);
    }

    private void GetTomatoCard()
    {
        UnlockMonstermon(27);
    }

    private void UnlockChair()
    {
        UnlockMonstermon(11);
    }

    private void GetSlide()
    {
        EnvironmentController.Instance.GetItem(Item.Slide);
    }

    /// <summary>
    /// The blank Slide is swapped for a sample slide here and in GetPlantSlide. The Use methods
    /// then consume that sample.
    /// </summary>
    private void GetSquidSlide()
    {
        EnvironmentController.Instance.UseItem(Item.Slide);
        EnvironmentController.Instance.GetItem(Item.SlideSquid);
    }

    private void UseSquidSlide()
    {
        EnvironmentController.Instance.UseItem(Item.SlideSquid);
    }

    private void GetTinySquid()
    {
        UnlockMonstermon(6);
    }

    private void GetPlantSlide()
    {
        EnvironmentController.Instance.UseItem(Item.Slide);
        EnvironmentController.Instance.GetItem(Item.SlidePlant);
    }

    private void UsePlantSlide()
    {
        EnvironmentController.Instance.UseItem(Item.SlidePlant);
    }

    private void GetChillStump()
    {
        UnlockMonstermon(22);
    }

    private void GetHermitFrog()
    {
        UnlockMonstermon(8);
        GameObject.Find("CubbyMonstermon").GetComponent<SpriteRenderer>().enabled = false;
    }

    private void UnlockBook()
    {
        UnlockMonstermon(32);
    }

    private void NukeCat()
    {
        StartCoroutine(KillCat());
    }

    /// <summary>
    /// The three Enable methods copy the sprite from a named reference object onto MicrowaveCat.
    /// This changes what KillCat shows without touching the reference objects.
    /// </summary>
    private void EnableGravy()
    {
        GameObject.Find("MicrowaveCat").GetComponent<SpriteRenderer>().sprite = GameObject.Find("MicrowaveGravy").GetComponent<SpriteRenderer>().sprite;
    }

    private void EnableSmoky()
    {
        GameObject.Find("MicrowaveCat").GetComponent<SpriteRenderer>().sprite = GameObject.Find("MicrowaveSmoky").GetComponent<SpriteRenderer>().sprite;
    }

    private void EnableTenders()
    {
        GameObject.Find("MicrowaveCat").GetComponent<SpriteRenderer>().sprite = GameObject.Find("MicrowaveTenders").GetComponent<SpriteRenderer>().sprite;
    }

    /// <summary>
    /// Timeline: lock, open door, show the contents after 0.5 s, close and start after another 0.5
    /// s, scream at 1.5 s, pop at a further 1 s, then wait until the sound ends and run node 6.
    /// </summary>
    private IEnumerator KillCat()
    {
        // The first yield defers the whole sequence by one frame after NukeCat starts it.
        yield return null;

        player.SetPlayerState(PlayerState.AnimState);
        GameObject.Find("MicrowaveOpen").GetComponent<SpriteRenderer>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        GameObject.Find("MicrowaveCat").GetComponent<SpriteRenderer>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        AudioController.instance.PlaySound("DumpsterClose");
        GameObject.Find("MicrowaveOpen").GetComponent<SpriteRenderer>().enabled = false;
        GameObject.Find("MicrowaveWindowLit").GetComponent<SpriteRenderer>().enabled = true;
        AudioController.instance.PlaySound("Microwave");
        yield return new WaitForSeconds(1.5f);
        AudioController.instance.PlaySound("CatScream");
        yield return new WaitForSeconds(1);
        AudioController.instance.PlaySound("CatPop");
        GameObject.Find("MicrowaveBlood").GetComponent<SpriteRenderer>().enabled = true;
        GameObject.Find("MicrowaveGravy").GetComponent<SpriteRenderer>().enabled = false;
        // Like WaitMicrowave, this polls each frame until the Microwave sound ends before the
        // window light goes off.
        while (AudioController.instance.SoundIsPlaying("Microwave"))
        {            
            yield return null;
        }
        GameObject.Find("MicrowaveWindowLit").GetComponent<SpriteRenderer>().enabled = false;
        Interact(6);        
    }

    /// <summary>
    /// The camera override is set before the three-second walk out. When the player arrives, input
    /// is set to NullState and the end-of-day screen opens.
    /// </summary>
    private void PlayerLeave()
    {
        player.SetPlayerState(PlayerState.AnimState);
        FindObjectOfType<CameraController>().overrideCamera = true;
        player.WalkToPoint(new Vector3(-1.55f, -1.342f), 3, delegate { player.SetPlayerState(PlayerState.NullState); UI.OpenEndDay(); });
    }

    /// <summary>
    /// Exactly 50 cards opens the shelf. Any other count, for example 49, plays a fail sound after
    /// 1 s and runs node 2 of this object after 1.5 s.
    /// </summary>
    private void PressMonstermonButton()
    {
        player.SetAnimatorTrigger("SinglePunch");
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySoundOnDelay("Beep", 0.25f);

        if (EnvironmentController.Instance.saveFile.TotalMonstermon() == 50)
        {
            StartCoroutine(RunMonstermonShelf());
        }
        else
        {
            AudioController.instance.PlaySoundOnDelay("Failed", 1);
            StartWaitToInteract(1.5f, 2);
        }
        

    }

    /// <summary>
    /// After 1 s the shelf rises to local y 1.15 over 5 s with matching camera shake, and Nugget
    /// speaks 6 s later, once the rise has finished.
    /// </summary>
    private IEnumerator RunMonstermonShelf()
    {
        yield return new WaitForSeconds(1);
        AudioController.instance.PlaySound("Rumble");
        player.SetDirection(false);
        GameObject.Find("MonstermonShelf").GetComponent<DepthPositioner>().overrideDepth = true;
        GameObject.Find("MonstermonShelf").transform.DOLocalMoveY(1.15f, 5).SetEase(Ease.Linear);
        FindObjectOfType<CameraController>().CameraShake(5);
        yield return new WaitForSeconds(6);
        GetNPC("Nugget").Interact();
    }
}
