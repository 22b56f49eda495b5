/*
 * Drives one scripted character through the school day. CheckStatus is given a time of day and
 * reads story flags from EnvironmentController; from these it places the character in a room,
 * toggles scene objects, and queues start actions and numbered room actions on room event
 * managers. Most private methods here are never called inside this class. They reach it as
 * delegates in those queues or in walk and tween callbacks, or are invoked from elsewhere, and
 * many chain on by calling Interact with a number. Scripted sequences usually set the player to
 * AnimState, and some callbacks restore WalkState. Walks that must ignore normal movement set
 * overrideMovementCode first and clear it in the walk's callback.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Billy : NPCBehavior {
    /// <summary>
    /// SupportTime does nothing, and any time not tested here falls through unchanged.
    /// </summary>
    public override void CheckStatus(TimeOfDay t) {
        if (t == TimeOfDay.MorningTime) {
            // The morning setup runs only after BillyStartedMission. It puts him at local y 1.5,
            // rotated 180 degrees about z, with the classroom trigger on. BillyDescend later
            // tweens him to 0.86, and BillyRise returns him to 1.5 and turns the same trigger off.
            if (EnvironmentController.Instance.ContainsFlag(Flag.BillyStartedMission)) {
                EnvironmentController.Instance.SetCharacterRoom(transform, Room.DumbClassroom, new Vector3(-1.332f, 1.5f));
                transform.eulerAngles = new Vector3(0f, 0f, 180f);
                SetDirection(left);
                dontTurnAround = true;
                GameObject.Find("BillyDumbClassTrigger").GetComponent<BoxCollider2D>().enabled = true;
            }
        } else if (t == TimeOfDay.LunchTime) {
            // Registered every lunch, before any flag check. FullReveal removes this exact
            // delegate from slot 4 and puts EndUndergroundBilly there, so both must use the same
            // slot number.
            EnvironmentController.Instance.GetRoomEventManager(Room.Underground).AddRoomAction(4, null, EndUndergroundPlayer);
            if (EnvironmentController.Instance.ContainsFlag(Flag.BillyStartedMorningTime)) {
                GameObject.Find("CondimentsMask").GetComponent<SpriteMask>().enabled = true;
                EnableSpriteMasks();
                // Placed at x 2.35, near the point (2.352, -0.083) that BillyHideCafeteria and
                // BillyLeaveCafeteria walk to.
                EnvironmentController.Instance.SetCharacterRoom(transform, Room.Cafeteria, new Vector3(2.35f, 0.118f));
                SetDirection(left);
                EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddStartAction(delegate {
                    SetCameraTarget();
                    Interact();
                }, true);
            }
        } else if (t == TimeOfDay.RecessTime) {
            // Nothing happens at recess until BillyRevealed is set. After that,
            // BillyGaveNuggetDiggingEquipment picks between the cave placement and showing the
            // body, head and blood effects.
            if (EnvironmentController.Instance.ContainsFlag(Flag.BillyRevealed)) {
                if (EnvironmentController.Instance.ContainsFlag(Flag.BillyGaveNuggetDiggingEquipment)) {
                    EnvironmentController.Instance.SetCharacterRoom(transform, Room.NuggetCave, new Vector3(1.11f, -0.353f));
                } else {
                    GameObject.Find("BillyBody").GetComponent<ObjectInteractable>().SetObjectStatus(true);
                    GameObject.Find("BillyHead").GetComponent<ObjectInteractable>().SetObjectStatus(true);
                    GameObject.Find("BillyBloodPuddle").GetComponent<SpriteRenderer>().enabled = true;
                    GameObject.Find("BillyHeadBloodStream").GetComponent<ParticleSystem>().Play();
                    GameObject.Find("BillyBodyBloodStream").GetComponent<ParticleSystem>().Play();
                }
            }
        } else if (t == TimeOfDay.SupportTime) {

        } else if (t == TimeOfDay.LairTime) {
            SetFacialExpression(FacialExpression.Neutral);
        } else if (t == TimeOfDay.Lair2Time) {
            // Uses whichever room is current rather than a named room, and queues a start action
            // plus room actions in slots 4 and 1.
            EnvironmentController.Instance.GetCurrentRoomEventManager().AddStartAction(delegate { Interact(20); });
            EnvironmentController.Instance.GetCurrentRoomEventManager().AddRoomAction(4, GameObject.Find("JackHammerObject").GetComponent<SpriteRenderer>().sprite, delegate { FindObjectOfType<Nugget>().NuggetFinishLair(); });
            BeastBehavior b = FindObjectOfType<BeastBehavior>();
            EnvironmentController.Instance.GetCurrentRoomEventManager().AddRoomAction(1, b.deathSprite, b.InhaleKids);
            AudioController.instance.StartLairTheme();
        } else if (t == TimeOfDay.EndTime) {
            SetFacialExpression(FacialExpression.Neutral);
        }
    }

    /// <summary>
    /// Trades the PennyController item, which DropRemote grants, for the JackHammer, which
    /// BillyLeaveCafeteria later uses up.
    /// </summary>
    private void GetJackHammer() {
        EnvironmentController.Instance.UseItem(Item.PennyController);
        EnvironmentController.Instance.GetItem(Item.JackHammer);
        GetNPC("Lily").SetCurrentConversation(2);
    }

    private void ReturnToSchoolYard() {
        EnvironmentController.Instance.FadeOutRoom(Room.SchoolYard);
        EnvironmentController.Instance.SetCharacterRoom(GetNPC("Monty").transform, Room.SideYard, new Vector3(-2f, -0.827f));
    }

    public void BillyDescend() {
        SetCameraTarget();
        // Interact(10) runs at once; it does not wait for the 0.5 second tween.
        transform.DOLocalMoveY(0.86f, 0.5f);
        Interact(10);
    }

    private void DropRemote() {
        // The remote starts at Billy's local position and slides to the player's in 0.25 seconds.
        // Only when the slide completes is the item granted and the object parked at y -100, out
        // of view.
        Transform t = GameObject.Find("RemoteDumbClass").transform;
        t.localPosition = transform.localPosition;
        t.DOLocalMove(player.transform.localPosition, 0.25f).SetEase(Ease.Linear).OnComplete(delegate {
            EnvironmentController.Instance.GetItem(Item.PennyController);
            t.position = new Vector3(0f, -100f);
        });
    }

    private void BillyRise() {
        transform.DOLocalMoveY(1.5f, 0.5f);
        ClearCameraTarget();
        GameObject.Find("BillyDumbClassTrigger").GetComponent<BoxCollider2D>().enabled = false;
    }

    private void WalkToBillyLunch() {
        // Both recruits present gives 1. If Cindy is missing the result is 16, whatever the Buggs
        // flag says. Cindy present but Buggs missing gives 17.
        player.SetPlayerState(PlayerState.AnimState);
        ClearCameraTarget();
        player.WalkToPoint(new Vector3(2.25f, -0.211f), 0f, delegate {
            if (EnvironmentController.Instance.ContainsFlag(Flag.BillyRecruitedCindy) && EnvironmentController.Instance.ContainsFlag(Flag.BillyRecruitedBuggs)) {
                Interact(1);
            } else if (!EnvironmentController.Instance.ContainsFlag(Flag.BillyRecruitedCindy)) {
                Interact(16);
            } else {
                Interact(17);
            }
        });
    }

    private void CarlaWalkToCondiments() {
        GetNPC("Carla").SetCurrentConversation(66);
        GetNPC("Carla").WalkToPoint(new Vector3(1.971f, -0.168f), 0f);
    }

    private void TradeBombs() {
        // Gives JeromeBomb for UltraBomb and enables the lounge trigger. Beep3Times later uses up
        // JeromeBomb.
        EnvironmentController.Instance.GetItem(Item.JeromeBomb);
        EnvironmentController.Instance.UseItem(Item.UltraBomb);
        GetNPC("Carla").SetCurrentConversation(65);
        GameObject.Find("JeromeBombTriggerLounge").GetComponent<BoxCollider2D>().enabled = true;
    }

    private void CarlaWalkBack() {
        // The player stays locked until Carla arrives, then walks again while Billy hides.
        // CarlaWalkBackNoHide makes the same walk without the lock or the hide.
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Carla").WalkToPoint(new Vector3(0.765f, -0.549f), 0f, delegate {
            player.SetPlayerState(PlayerState.WalkState);
            BillyHideCafeteria();
        });
    }

    private void CarlaWalkBackNoHide() {
        GetNPC("Carla").WalkToPoint(new Vector3(0.765f, -0.549f), 0f);
    }

    private void BillyHideCafeteria() {
        // The flag is cleared only in the walk callback, so an interrupted walk leaves it set.
        overrideMovementCode = true;
        WalkStraightLine(new Vector3(2.352f, -0.083f), 0f, delegate { overrideMovementCode = false; });
    }

    private void BillyLeaveCafeteria() {
        overrideMovementCode = true;
        EnvironmentController.Instance.UseItem(Item.JackHammer);
        WalkStraightLine(new Vector3(2.352f, -0.083f), 0f, delegate {
            overrideMovementCode = false;
            // Moved to x -100 in the Underground room, far from the visible area.
            EnvironmentController.Instance.SetCharacterRoom(transform, Room.Underground, new Vector3(-100f, 0f, 0f));
        });
    }

    public void AddReturnFromLoungeEvent() {
        // Queues both the climb-out sequence and the direct placement as the next Cafeteria
        // action, with this character's face.
        EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddNextRoomAction(face, BillyTalkAboutLoungeHole, BillyLoungeHoleInactive);
    }
    
    private void BillyLeaveRescueLily() {
        WalkStraightLine(new Vector3(1.944f, -1.26f), 0f, delegate {
            GetNPC("LunchLady").SetCameraTarget();
            GetNPC("LunchLady").Interact();
        });
    }

    /// <summary>
    /// Billy climbs back out of the cafeteria's hole, the way BillyEnterLoungeHole took him down,
    /// walks to the player and talks about the device.
    /// </summary>
    private void BillyTalkAboutLoungeHole() {
        player.SetPlayerState(PlayerState.AnimState);
        // Reverses BillyEnterLoungeHole: he appears at the bottom point y -1.778 and walks up to
        // -1, and the hole mask is on only during the climb.
        SpriteMask sm = GameObject.Find("NuggetHoleMaskCafeteria").GetComponent<SpriteMask>();
        EnvironmentController.Instance.SetCharacterRoom(transform, Room.Cafeteria, new Vector3(-0.671f, -1.778f));
        SetAnimatorBool("IsJumping", true);
        EnableSpriteMasks();
        sm.enabled = true;
        WalkToPoint(new Vector3(-0.671f, -1f), 0.5f, delegate {
            SetAnimatorBool("IsJumping", false);
            sm.enabled = false;
            DisableSpriteMasks();
            WalkToPlayer(TalkAboutDevice);
        });
    }

    public void BillyLoungeHoleInactive() {
        // Skips the climb: he is placed at (-0.338, -0.844) with masks off, and the device talk is
        // queued for when the room starts.
        EnvironmentController.Instance.SetCharacterRoom(transform, Room.Cafeteria, new Vector3(-0.338f, -0.844f));
        DisableSpriteMasks();
        EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddStartAction(TalkAboutDevice);
    }

    private void TalkAboutDevice() {
        // BillyLeftDevice picks conversation 25; otherwise 41.
        if (EnvironmentController.Instance.ContainsFlag(Flag.BillyLeftDevice)) {
            Interact(25);
        } else {
            Interact(41);
        }
    }

    private IEnumerator Beep3Times() {
        // Three beeps 0.5 seconds apart, about 1.5 seconds in all, before the bomb is used up and
        // the explosion and death call run.
        for (int i = 0; i < 3; i++) {
            AudioController.instance.PlaySound("Beep");
            yield return new WaitForSeconds(0.5f);
        }
        EnvironmentController.Instance.UseItem(Item.JeromeBomb);
        player.Explode();
        player.SetPlayerState(PlayerState.AnimState);
        FindObjectOfType<CameraController>().CameraShake(0.25f);
        UI.CallDeath(47, 3f);
    }

    private void ExplodePlayer() {
        // The player is locked before the coroutine starts, so they cannot move during the beeps.
        player.SetPlayerState(PlayerState.AnimState);
        StartCoroutine(Beep3Times());
    }

    private void BillyEnterLoungeHole() {
        player.SetPlayerState(PlayerState.AnimState);
        SpriteMask sm = GameObject.Find("NuggetHoleMaskCafeteria").GetComponent<SpriteMask>();
        // Walks to the hole edge (-0.671, -1), then drops to -1.778 with jumping and masks on. The
        // hole's conversation switches to 7 at the start of the drop. When the drop ends the
        // player is freed and Billy moves to the Lounge with no position given.
        WalkToPoint(new Vector3(-0.671f, -1f), 1f, delegate {
            SetAnimatorBool("IsJumping", true);
            GameObject.Find("NuggetHoleCafeteria").GetComponent<ObjectInteractable>().SetCurrentConversation(7);
            EnableSpriteMasks();
            sm.enabled = true;
            WalkToPoint(new Vector3(-0.671f, -1.778f), 0.5f, delegate {
                SetAnimatorBool("IsJumping", false);
                player.SetPlayerState(PlayerState.WalkState);
                sm.enabled = false;
                EnvironmentController.Instance.SetCharacterRoom(transform, Room.Lounge);
            });
        });
    }

    private void MoveAllToElevator() {

    }

    private void SetAngry() {
        SetFacialExpression(FacialExpression.Angry);
    }

    private void RevealBilly() {
        // The player's walk starts with no callback, so the two walks run at once.
        player.WalkToPoint(new Vector3(1.26f, -0.283f), 0f);
        EnableSpriteMasks();
        // Billy starts at x 1.63 with masks on and walks left to 1.405, then the masks are
        // switched off after Interact(1).
        SetPosition(new Vector3(1.63f, -0.072f));
        player.SetPlayerState(PlayerState.AnimState);
        WalkStraightLine(new Vector3(1.405f, -0.072f), 0.5f, delegate {
            Interact(1);
            DisableSpriteMasks();
        });
    }

    private void RevealLily() {
        GetNPC("Lily").EnableSpriteMasks();
        // RevealLily mirrors RevealBilly from the other side: she starts at x 1.044 and walks
        // right to 1.232, and then Billy's conversation 2 runs.
        GetNPC("Lily").SetPosition(1.044f, 0f, 0f);
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Lily").WalkStraightLine(new Vector3(1.232f, -0.072f), 0.5f, delegate {
            Interact(2);
            GetNPC("Lily").DisableSpriteMasks();
        });
    }

    private void PullBackHoods() {
        SetFacialExpression(FacialExpression.Hood);
        GetNPC("Lily").SetFacialExpression(FacialExpression.Hood);
    }

    private void FullReveal() {
        SetFacialExpression(FacialExpression.Neutral);
        GetNPC("Lily").SetFacialExpression(FacialExpression.Neutral);
        // Swaps the lunch ending in Underground slot 4: from here the bell waits on Billy
        // (conversation 50) rather than on the box trigger.
        EnvironmentController.Instance.GetRoomEventManager(Room.Underground).RemoveRoomAction(4, EndUndergroundPlayer);
        EnvironmentController.Instance.GetRoomEventManager(Room.Underground).AddRoomAction(4, face, EndUndergroundBilly);
        EnvironmentController.Instance.UnlockFullOutfit(13);
        EnvironmentController.Instance.UnlockFullOutfit(14);
    }

    private void EndUndergroundPlayer() {
        player.dontTurnAround = true;
        AudioController.instance.PlaySound("Bell");
        player.SetPlayerState(PlayerState.AnimState);
        // heightOffset is set before the wait on the box trigger starts, which then leads to
        // conversation 10.
        GameObject.Find("BillyBoxTrigger").GetComponent<ObjectInteractable>().heightOffset = 10f;
        GameObject.Find("BillyBoxTrigger").GetComponent<ObjectInteractable>().StartWaitToInteract(1f, 10);
    }

    private void EndUndergroundBilly() {
        AudioController.instance.PlaySound("Bell");
        player.SetPlayerState(PlayerState.AnimState);
        StartWaitToInteract(1f, 50);
    }

    private void ChangeToRecess() {
        // Moves the day forward one step: SchoolYard to Morning, Morning to Lunch, Lunch to
        // Recess. t is read once, so at most one branch fires, and any other time does nothing.
        TimeOfDay t = FindObjectOfType<WorldEventManager>().time;
        if (t == TimeOfDay.LunchTime) {
            EnvironmentController.Instance.FadeOutScene(TimeOfDay.RecessTime);
        }
        if (t == TimeOfDay.MorningTime) {
            EnvironmentController.Instance.FadeOutScene(TimeOfDay.LunchTime);
        }
        if (t == TimeOfDay.SchoolYardTime) {
            EnvironmentController.Instance.FadeOutScene(TimeOfDay.MorningTime);
        }
    }

    private void OpenAcidPit() {
        GetNPC("Lily").SetCurrentConversation(75);
        GetNPC("Principal").SetCameraTarget();
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("AcidDoorOpen");
        GameObject.Find("AcidPoolCollider").GetComponent<BoxCollider2D>().enabled = true;
        // Both doors slide 0.8 outward over 1 second. When the right door finishes, the mask is
        // moved to (100, 100) and the cannon opens.
        GameObject.Find("AcidDoorLeft").transform.DOLocalMoveX(-0.8f, 1f).SetEase(Ease.Linear);
        GameObject.Find("AcidDoorRight").transform.DOLocalMoveX(0.8f, 1f).SetEase(Ease.Linear).OnComplete(delegate {
            GameObject.Find("AcidDoorMask").transform.position = new Vector3(100f, 100f, 0f);
            FindObjectOfType<Monty>().OpenCannon();
        });
        GameObject.Find("AcidLight").GetComponent<Light>().DOIntensity(1f, 1f);
        // The light tween and the wait for conversation 3 start at once; neither waits for the
        // doors.
        StartWaitToInteract(1f, 3);
    }

    private void GetUp() {
        SetDirection(left);
        player.SetPlayerState(PlayerState.AnimState);
        SetAnimatorBool("Squirm", false);
        StartWaitToInteract(1f, 11);
        // The flag is added after the wait starts, in the same call.
        EnvironmentController.Instance.AddFlag(Flag.FailedToSaveBilly);
    }

    private void CreatureKillBilly() {
        // Creature3 faces right and stabs only after reaching (1.051, -0.8).
        GetNPC("Creature3").WalkToPoint(new Vector3(1.051f, -0.8f), 0f, delegate {
            GetNPC("Creature3").SetDirection(right);
            GetNPC("Creature3").SetAnimatorTrigger("StabOnce");
        });
    }

    public void GetStabbed() {
        SetDirection(left);
        SetAnimatorTrigger("FallDown");
        // The live head sprite is hidden and a separate dead head takes its place. It is made
        // Dynamic, pushed right at 1 unit per second with torque, and its particle systems all
        // play.
        GameObject g = GameObject.Find("BillyDeadHead");
        ParticleSystem[] p = g.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < p.Length; i++) {
            p[i].Play();
        }
        pHeadSprite.enabled = false;
        g.transform.position = pHeadSprite.transform.position;
        Rigidbody2D rb = g.GetComponent<Rigidbody2D>();
        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.velocity = new Vector2(1f, 0f);
        rb.AddTorque(1f);
        // The catcher collider is enabled in the same call that launches the head.
        GameObject.Find("BillyCatcher").GetComponent<BoxCollider2D>().enabled = true;
        UI.CallBillyDeath(29, 2f);
    }

    private void FocusOnRubble() {
        FindObjectOfType<CameraController>().SetTargetNPC(GameObject.Find("RubbleParticles").transform);
    }

    private void GetSuckedIn() {
        // Billy, Lily and the player go through the same steps: movement override, masks, sorting
        // order 9, no shadow, Flail, a move toward x -4 and a 0.25 second roll to -90 degrees.
        // Their times are 2, 2.5 and 3 seconds.
        ClearCameraTarget();
        overrideMovementCode = true;
        EnableSpriteMasks();
        SetSpriteOrder(9);
        HideShadow();
        SetAnimatorBool("Flail", true);
        WalkStraightLine(new Vector3(-4f, -0.34f), 2f);
        transform.DOLocalRotate(new Vector3(0f, 0f, -90f), 0.25f).SetEase(Ease.Linear);

        NPCBehavior lily = GetNPC("Lily");
        lily.overrideMovementCode = true;
        lily.EnableSpriteMasks();
        lily.SetSpriteOrder(9);
        lily.HideShadow();
        lily.SetAnimatorBool("Flail", true);
        lily.WalkStraightLine(new Vector3(-4f, -0.54f), 2.5f);
        lily.transform.DOLocalRotate(new Vector3(0f, 0f, -90f), 0.25f).SetEase(Ease.Linear);

        player.SetOverrideMovement(true);
        player.SetSpriteMasking(true);
        player.SetSpriteLayer(9);
        player.SetShadowEnabled(false);
        player.SetAnimatorBool("Flail", true);
        player.transform.DOLocalMove(new Vector3(-4f, -0.54f), 3f).SetEase(Ease.Linear);
        player.transform.DOLocalRotate(new Vector3(0f, 0f, -90f), 0.25f).SetEase(Ease.Linear);
        FindObjectOfType<BeastBehavior>().SetAnimatorTrigger("StopInhale");
        // The death call starts together with the pull.
        UI.CallDeath(31, 4f);
    }

    private void FadeToDumpster() {
        // The Agnes start action is queued before the fade begins, so it is already waiting when
        // the Dumpster room starts.
        EnvironmentController.Instance.GetRoomEventManager(Room.Dumpster).AddStartAction(delegate {
            GetNPC("Agnes").Interact(50);
        });
        EnvironmentController.Instance.FadeOutRoom(Room.Dumpster);
    }
}
