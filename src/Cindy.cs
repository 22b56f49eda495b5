/*
 * Sets up one school NPC for each period of the day and runs her scripted scenes. CheckStatus
 * reads global flags from the EnvironmentController singleton and picks her room, position,
 * facing, expression and starting conversation node. Most private methods have no caller in this
 * class. They act as scene steps: moving characters, giving or using items, setting flags, and
 * then going on with a conversation through Interact or StartWaitToInteract. Many scenes lock the
 * player in AnimState, start a walk, and in the walk's completion callback either give control
 * back or open the next conversation node.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Cindy : NPCBehavior
{
    /// <summary>
    /// Each period is handled on its own. Within a period, a later SetCurrentConversation
    /// overwrites an earlier one, and an else-if chain lets only the first matching flag act.
    /// </summary>
    public override void CheckStatus(TimeOfDay t)
    {
        if (t.Equals(TimeOfDay.MorningTime))
        {
            // The two morning checks are independent. With both flags set she gets node 40 and is
            // also moved and handed the doll.
            if (EnvironmentController.Instance.ContainsFlag(Flag.AskedCindyAboutFlower))
            {
                SetCurrentConversation(40);
            }

            if (EnvironmentController.Instance.ContainsFlag(Flag.StartInSmartClass))
            {
                SetPosition(new Vector3(-1.18f, -0.635f));
                PickUpItem(GameObject.Find("Doll"));
            }
        }
        else if (t.Equals(TimeOfDay.LunchTime))
        {

            // In this chain the first flag that is set wins. If both DeliveredLoveLetter and
            // CindyGaveLoveLetter are set, she gets node 10 at the new spot, not node 1.
            if (EnvironmentController.Instance.ContainsFlag(Flag.DeliveredLoveLetter))
            {
                SetPosition(new Vector3(-1.65f, -0.874f, -63f));
                SetDirection(left);
                SetCurrentConversation(10);
            }
            else if (EnvironmentController.Instance.ContainsFlag(Flag.CindyGaveLoveLetter))
            {
                SetCurrentConversation(1);
            }
            else if (EnvironmentController.Instance.ContainsFlag(Flag.BillyRecruitedCindy))
            {
                EnvironmentController.Instance.SetCharacterRoom(transform, Room.BathroomGirl, new Vector3(0.482f, -0.14f));
            }
        }
        else if (t.Equals(TimeOfDay.RecessTime))
        {
            // Either food-fight flag takes priority over the trampoline branch below, so that
            // branch and its CindyOnTrampoline flag are skipped during a food fight.
            if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaStartedFoodFight) || EnvironmentController.Instance.ContainsFlag(Flag.BuggsFoodFight))
            {
                EnvironmentController.Instance.SetCharacterRoom(transform, Room.DumbClassroom, new Vector3(1.09f, -0.945f));
                SetDirection(right);
                SetCurrentConversation(70);
                SetFacialExpression(FacialExpression.FoodFight);
            }
            else if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaHasStudyHall) || EnvironmentController.Instance.ContainsFlag(Flag.BillyKilledApplegate))
            {
                SetPosition(-1.89f, 0.21f, -0.15f);
                StartJumping();
                if (EnvironmentController.Instance.ContainsFlag(Flag.FelixGaveVeganMeal))
                {
                    SetCurrentConversation(1);
                }
                else if (EnvironmentController.Instance.ContainsFlag(Flag.FelixTalkAboutVegan))
                {
                    SetCurrentConversation(8);
                }
                else if (EnvironmentController.Instance.ContainsFlag(Flag.BillyKilledApplegate))
                {
                    SetCurrentConversation(500);
                }
                else
                {
                    SetCurrentConversation(7);
                }
                SetDirection(right);
                // GetCindyOffTrampoline removes this flag again when she leaves the trampoline.
                EnvironmentController.Instance.AddFlag(Flag.CindyOnTrampoline);
            }
        }
        else if (t.Equals(TimeOfDay.SupportTime))
        {
            // CheckForFlowerStart runs first, so ChangeToChemistry's node 40 overrides its node 10
            // when both apply.
            CheckForFlowerStart();

            if (EnvironmentController.Instance.ContainsFlag(Flag.ChangeToChemistry))
            {
                SetCurrentConversation(40);
            }
        }
    }

    private void GetTissue()
    {
        EnvironmentController.Instance.GetItem(Item.Tissue);
    }

    /// <summary>
    /// Moves the player aside and sends the Teacher to her. On arrival the Teacher targets her and
    /// attacks, and IsAttacking stays on until StopApplegateHit or EndSpat clears it.
    /// </summary>
    private void TeacherWalkToCindy()
    {
        player.SetPlayerState(PlayerState.AnimState);
        player.WalkStraightLine(new Vector3(-0.397f, -0.611f), 1f);
        FindObjectOfType<Teacher>().TriggerSnap();
        GetNPC("Teacher").WalkToPoint(new Vector3(-0.236f, -0.459f, 0f), 0f, delegate () {
            SetDirection(right);
            dontTurnAround = true;
            GetNPC("Teacher").GetAnimationEvents().SetTargetCharacter("Cindy");
            GetNPC("Teacher").SetAnimatorBool("IsAttacking", true);
            // Control goes back to the dialogue if a conversation is still open, otherwise to the
            // option menu.
            if (FindObjectOfType<UIController>().dialogueRunning)
            {
                player.SetPlayerState(PlayerState.DialogueState);
            } else
            {
                player.SetPlayerState(PlayerState.OptionState);
            }
            
        });
    }

    private void FocusPrincipal()
    {
        GetNPC("Principal").SetCameraTarget();
    }

    /// <summary>
    /// Same return-of-control rule as TeacherWalkToCindy, with the camera following the Principal
    /// during the walk.
    /// </summary>
    private void PrincipalWalkToCindy()
    {
        GetNPC("Principal").SetCameraTarget();
        FindObjectOfType<Principal>().SetAngry();
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Principal").WalkToPoint(new Vector3(-0.341f, -0.293f), 1f, delegate () {
            if (FindObjectOfType<UIController>().dialogueRunning)
            {
                player.SetPlayerState(PlayerState.DialogueState);
            }
            else
            {
                player.SetPlayerState(PlayerState.OptionState);
            }
        });
    }

    private void StopApplegateHit()
    {
        GetNPC("Teacher").SetAnimatorBool("IsAttacking", false);
    }

    private void PrincipalReturnFromCindy()
    {
        FindObjectOfType<Principal>().SetHappy();
        GetNPC("Principal").SetCameraTarget();
        player.SetPlayerState(PlayerState.AnimState);
        // On arrival the conversation continues at node 42 if TeacherSnap2 is set, otherwise at
        // node 38.
        GetNPC("Principal").WalkToPoint(new Vector3(0f, 0.362f, 0f), 1f, delegate () {
            ClearCameraTarget();
            if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherSnap2))
            {
                Interact(42);
            }
            else
            {
                Interact(38);
            }
        });
    }

    private void TeacherWalkBackCindy()
    {
        GetNPC("Teacher").WalkToPoint(new Vector3(0.5f, -0.055f), 1f, delegate () {
            GetNPC("Teacher").SetDirection(left);
            GetNPC("Teacher").SetCurrentConversation(20);
        });
    }

    /// <summary>
    /// Both the Teacher and the LunchLady are moved to the Lounge only when the Teacher's walk
    /// finishes.
    /// </summary>
    private void TeacherGoInsideCoolOff()
    {
        GetNPC("Teacher").SetCameraTarget();
        GetNPC("Teacher").WalkToPoint(new Vector3(0.229f, 0.387f), 1.5f, delegate () {
            ClearCameraTarget();
            EnvironmentController.Instance.SetCharacterRoom(GetNPC("Teacher").transform, Room.Lounge);
            EnvironmentController.Instance.SetCharacterRoom(GetNPC("LunchLady").transform, Room.Lounge);
        });
    }

    private void TriggerBuggsClue()
    {
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Buggs").SetCameraTarget();
        GetNPC("Buggs").WalkToPlayer(delegate ()
        {
            ClearCameraTarget();
            GetNPC("Buggs").Interact(50);
        });
    }

    /// <summary>
    /// Both characters start walking at the same time. The spat conversation (node 20) starts from
    /// Ted's callback, so it fires when Ted arrives, whether or not she has reached her own spot.
    /// </summary>
    private void HaveSpat()
    {
        GetNPC("Ted").StopFollowingPlayer();
        GameObject.Find("Doll").GetComponent<SpriteRenderer>().enabled = false;
        player.SetPlayerState(PlayerState.AnimState);
        WalkToPoint(new Vector3(-1.965f, -0.322f), 2f, delegate ()
        {
            dontTurnAround = true;
        });
        GetNPC("Ted").WalkToPoint(new Vector3(-2.12f, -0.321f), 1.5f, delegate ()
        {
            Interact(20);
            SetDirection(left);
            GetNPC("Ted").SetDirection(right);
        });
    }

    /// <summary>
    /// Sets IsPunching on and then passes 0.1f to the overload that turns it off, so it plays as a
    /// single short punch.
    /// </summary>
    private void PunchTed()
    {
        pAnimationEvents.SetTargetCharacter("Ted");
        SetAnimatorBool("IsPunching", true);
        SetAnimatorBool("IsPunching", false, 0.1f);
    }

    /// <summary>
    /// IsPunching stays on here until EndSpat or EndSpatTeacherLeft clears it. EndSpat is
    /// registered with the DumbClassroom event manager and also removes DistractedTeacher.
    /// SpatIsHappening is not removed by any method shown in this class.
    /// </summary>
    private void StartRepeatPunchingTed()
    {
        StartWaitToInteract(1f, 27);
        EnvironmentController.Instance.AddFlag(Flag.SpatIsHappening);
        EnvironmentController.Instance.AddFlag(Flag.DistractedTeacher);
        EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddTwoDownRoomAction(face, EndSpat, 0);
        player.SetPlayerState(PlayerState.AnimState);
        SetAnimatorBool("IsPunching", true);
        GetNPC("Teacher").SetCameraTarget();
    }

    /// <summary>
    /// After the Teacher arrives, SpatCollider is turned on and the player gets WalkState, so the
    /// player can move about while the Teacher hits. EndSpat turns the collider off again.
    /// </summary>
    private void TeacherWalkToSpat()
    {
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Teacher").WalkToPoint(new Vector3(-1.77f, -0.322f), 0f, delegate ()
        {
            GetNPC("Teacher").SetDirection(left);
            GetNPC("Teacher").dontTurnAround = true;
            ClearCameraTarget();
            FindObjectOfType<Teacher>().StartHittingChildNoFlinch();
            GameObject.Find("SpatCollider").GetComponent<BoxCollider2D>().enabled = true;
            player.SetPlayerState(PlayerState.WalkState);
        });
    }

    /// <summary>
    /// Timing: after 2 s the Teacher shakes for 6 s with its movement code overridden. The next
    /// wait is 7 s, so the shake ends about 1 s before the camera locks on and the Teacher opens
    /// node 3.
    /// </summary>
    private IEnumerator RunTeacherFreakOut()
    {
        yield return new WaitForSeconds(2f);
        AudioController.instance.PlaySound("Ticking");
        GetNPC("Teacher").overrideMovementCode = true;
        GetNPC("Teacher").transform.DOShakePosition(6f, 0.01f, 90, 90f, false, false);
        FindObjectOfType<CameraController>().SlowPanRight();
        yield return new WaitForSeconds(7f);
        FindObjectOfType<CameraController>().SetTargetNPC(GetNPC("Teacher").transform);
        FindObjectOfType<CameraController>().CameraShake();
        GetNPC("Teacher").overrideMovementCode = false;
        GetNPC("Teacher").Interact(3);
    }

    /// <summary>
    /// Resets the dontTurnAround locks set by the earlier scenes. Ted only walks to the player once
    /// the Teacher has reached the front.
    /// </summary>
    private void TeacherWalkBackToFront()
    {
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Teacher").dontTurnAround = false;
        GetNPC("Cindy").dontTurnAround = false;
        GetNPC("Teacher").WalkToPoint(new Vector3(2.264f, -0.73f), 0f, delegate ()
        {
            GetNPC("Teacher").SetDirection(left);
            GetNPC("Ted").WalkToPlayer(delegate()
            {
                GetNPC("Ted").Interact(50);
            });
        });
    }

    /// <summary>
    /// Undoes what StartRepeatPunchingTed and TeacherWalkToSpat set: the collider, the
    /// DistractedTeacher flag and both attack animations.
    /// </summary>
    public void EndSpat()
    {
        Interact(30);
        GameObject.Find("SpatCollider").GetComponent<BoxCollider2D>().enabled = false;
        EnvironmentController.Instance.RemoveFlag(Flag.DistractedTeacher);
        SetAnimatorBool("IsPunching", false);
        GetNPC("Teacher").SetAnimatorBool("IsAttacking", false);
    }

    /// <summary>
    /// Only stops her punching and resumes node 30. The collider, the flag and the Teacher's attack
    /// are left as they are.
    /// </summary>
    public void EndSpatTeacherLeft()
    {
        SetAnimatorBool("IsPunching", false);
        Interact(30);
    }

    private void GetLoveLetter()
    {
        EnvironmentController.Instance.GetItem(Item.LoveLetter);
    }

    private void GetGum()
    {
        EnvironmentController.Instance.GetItem(Item.Gum);
    }

    /// <summary>
    /// The first summon plays node 303 and records PennySummonedDumbclass. Every later summon plays
    /// node 315 instead.
    /// </summary>
    private void SummonPennyDumbClass()
    {
        NPCBehavior p = GetNPC("Penny");
        EnvironmentController.Instance.SetCharacterRoom(p.transform, Room.DumbClassroom, Room.Downstairs);
        p.SetCameraTarget();
        p.SetDirection(right);
        if (EnvironmentController.Instance.ContainsFlag(Flag.PennySummonedDumbclass))
        {
            StartWaitToInteract(1f, 315);
        }
        else
        {
            StartWaitToInteract(1f, 303);
            EnvironmentController.Instance.AddFlag(Flag.PennySummonedDumbclass);
        }
        player.SetPlayerState(PlayerState.AnimState);
    }

    /// <summary>
    /// The player and Penny walk at the same time. Node 306 opens when Penny arrives.
    /// </summary>
    private void PennyWalkToCindyDumbClass()
    {
        player.SetPlayerState(PlayerState.AnimState);
        player.WalkToPoint(new Vector3(-0.543f, -0.847f), 0f);
        GetNPC("Penny").WalkToPoint(new Vector3(-0.765f, -0.837f), 1f, delegate () {
            Interact(306);
            ClearCameraTarget();
        });
    }

    private void GumPenny()
    {
        player.SetAnimatorTrigger("SinglePunch");
        StartCoroutine(WaitPutGum());
    }

    /// <summary>
    /// The 0.25 s wait lets the punch animation started in GumPenny play before the gum is used and
    /// Penny's face changes. Node 307 follows 1 s later, and the player stays in AnimState until
    /// then.
    /// </summary>
    IEnumerator WaitPutGum()
    {
        player.SetPlayerState(PlayerState.AnimState);
        yield return new WaitForSeconds(.25f);
        EnvironmentController.Instance.UseItem(Item.Gum);
        GetNPC("Penny").SetFacialExpression(FacialExpression.Gum);
        yield return new WaitForSeconds(1f);
        Interact(307);
    }

    /// <summary>
    /// Penny is moved Upstairs only after she reaches the exit point, and node 320 follows.
    /// </summary>
    private void PennyLeaveDumbClass()
    {
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Penny").WalkToPoint(new Vector3(-1.786f, -1.27f), 0f, delegate () {
            EnvironmentController.Instance.SetCharacterRoom(GetNPC("Penny").transform, Room.Upstairs);
            Interact(320);
        });
    }

    private void GetKilledByPenny()
    {
        PlayerShotByPenny(26);
    }

    /// <summary>
    /// The walks run one after another: the player only starts moving once she has arrived, and
    /// node 110 follows the player's walk.
    /// </summary>
    private void WalkToDollHouse()
    {
        player.SetPlayerState(PlayerState.AnimState);
        WalkToPoint(new Vector3(-0.486f, -0.78f), 1f, delegate() {
            player.WalkToPoint(new Vector3(-0.674f, -0.78f), 1f, delegate ()
            {
                Interact(110);
            });
        });
    }

    /// <summary>
    /// The HasItem guard makes repeat calls do nothing, so the doll is not added twice. The spray
    /// bottle sprite is hidden along with the doll.
    /// </summary>
    private void GetDoll()
    {
        if (!EnvironmentController.Instance.HasItem(Item.Doll))
        {
            EnvironmentController.Instance.GetItem(Item.Doll);
            GameObject.Find("Doll").GetComponent<SpriteRenderer>().enabled = false;
            GameObject.Find("SprayBottleDumbClassroom").GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// After 1.5 s, node 130 plays if either stall is clogged, otherwise node 122.
    /// </summary>
    private void CallCops()
    {
        AudioController.instance.PlaySound("PhoneDial");
        player.SetPlayerState(PlayerState.AnimState);
        if (EnvironmentController.Instance.ContainsFlag(Flag.ClogStall1) || EnvironmentController.Instance.ContainsFlag(Flag.ClogStall2))
        {
            StartWaitToInteract(1.5f, 130);
        }
        else
        {
            StartWaitToInteract(1.5f, 122);
        }
    }

    private void JanitorComeToClass()
    {
        player.SetPlayerState(PlayerState.AnimState);
        EnvironmentController.Instance.SetCharacterRoom(GetNPC("Janitor").transform, Room.DumbClassroom, Room.Downstairs);
        GetNPC("Janitor").SetCameraTarget();
        GetNPC("Janitor").WalkToPlayer(delegate ()
        {
            Interact(126);
        });
    }

    private void JanitorKillPlayer()
    {
        FindObjectOfType<Janitor>().KillPlayer(44);
    }

    /// <summary>
    /// Only this first spray puts the bottle in the player's hand. SprayCindy2 and SprayCindy3
    /// expect it to be there already and only move her expression on, from Squinting to RedEyes to
    /// Gassed.
    /// </summary>
    private void SprayCindy()
    {
        player.PutItemInHand(GameObject.Find("SprayBottleDumbClassroom"), new Vector3(.024f, .007f, -.0001f), Vector3.zero);
        AudioController.instance.PlaySound("SprayBottle");
        GameObject.Find("SprayParticles").GetComponent<ParticleSystem>().Play();
        SetAnimatorTrigger("IsGettingHit");
        SetFacialExpression(FacialExpression.Squinting);
    }

    private void SprayCindy2()
    {
        AudioController.instance.PlaySound("SprayBottle");
        GameObject.Find("SprayParticles").GetComponent<ParticleSystem>().Play();
        SetAnimatorTrigger("IsGettingHit");
        SetFacialExpression(FacialExpression.RedEyes);
    }

    private void SprayCindy3()
    {
        AudioController.instance.PlaySound("SprayBottle");
        GameObject.Find("SprayParticles").GetComponent<ParticleSystem>().Play();
        SetAnimatorTrigger("IsGettingHit");
        SetFacialExpression(FacialExpression.Gassed);
    }

    private void CindyFallOver()
    {
        SetAnimatorTrigger("FallDown");
    }

    public void WalkToPlayerForFlower()
    {
        SetCameraTarget();
        StartCoroutine(GetCindyOffTrampoline());
    }

    /// <summary>
    /// IsJumping is cleared first, and the loop waits frame by frame until the Kid_Jump state ends,
    /// so the walk never starts in mid-jump.
    /// </summary>
    IEnumerator GetCindyOffTrampoline()
    {
        player.SetPlayerState(PlayerState.AnimState);
        EnvironmentController.Instance.RemoveFlag(Flag.CindyOnTrampoline);
        SetAnimatorBool("IsJumping", false);
        while (pAnimator.GetCurrentAnimatorStateInfo(0).IsName("Kid_Jump"))
        {
            yield return null;
        }
        WalkToPoint(new Vector3(-1.761f, 0.198f, .138f), 0.25f);
        yield return new WaitForSeconds(0.25f);
        // overrideMovementCode lets the DOTween move own the transform. IsJumping is on for a
        // single frame to start the jump animation, and the 0.3 s wait matches the tween's
        // duration before normal movement is restored.
        overrideMovementCode = true;
        SetAnimatorBool("IsJumping", true);
        yield return null;
        transform.DOLocalMove(new Vector3(-1.51f, 0.123f, 0.063f), 0.3f).SetEase(Ease.Linear);
        SetAnimatorBool("IsJumping", false);
        yield return new WaitForSeconds(0.3f);
        overrideMovementCode = false;
        yield return new WaitForSeconds(1f);
        // After a 1 s pause she walks to this point, and node 2 opens when she gets there.
        WalkToPoint(new Vector3(0.867f, -0.392f), 0f, delegate ()
        {
            Interact(2);
        });
    }

    private void GivePinkFlower()
    {
        EnvironmentController.Instance.GetItem(Item.PurpleFlower);
    }

    private void GetWeed()
    {
        EnvironmentController.Instance.GetItem(Item.BagOfWeed);
    }

    /// <summary>
    /// Unlocks outfit 20, uses up the Gravy item, and shows the Gravy sprite during the HoldCat
    /// animation.
    /// </summary>
    private void GiveGravy()
    {
        EnvironmentController.Instance.UnlockFullOutfit(20);
        EnvironmentController.Instance.UseItem(Item.Gravy);
        SetAnimatorTrigger("HoldCat");
        GameObject.Find("Gravy").GetComponent<SpriteRenderer>().enabled = true;
    }

    /// <summary>
    /// The AllCats check runs after this unlock, so it counts the monster just added.
    /// </summary>
    private void GetGrease()
    {
        EnvironmentController.Instance.UnlockMonstermon(34);
        if (EnvironmentController.Instance.saveFile.GotAllCats())
        {
            SteamScript.UnlockAchievement("AllCats");
        }
    }

    private void UnlockMarshmallow()
    {
        EnvironmentController.Instance.UnlockMonstermon(33);
        // Achievements are only attempted when a SteamScript instance exists. If all battles are
        // already beaten, AllBattles is unlocked instead of FirstBattle.
        if (SteamScript.instance)
        {
            if (EnvironmentController.Instance.saveFile.BeatAllBattles())
            {
                SteamScript.UnlockAchievement("AllBattles");
            }
            else
            {
                SteamScript.UnlockAchievement("FirstBattle");
            }
        }
    }

    /// <summary>
    /// Sets node 10 only when the GreenFlower is held. Otherwise the current conversation is left
    /// unchanged.
    /// </summary>
    public void CheckForFlowerStart()
    {
        if (EnvironmentController.Instance.HasItem(Item.GreenFlower))
        {
            SetCurrentConversation(10);
        }
    }

    private void GiveFlowerAndFork()
    {
        EnvironmentController.Instance.UseItem(Item.Fork);
        EnvironmentController.Instance.UseItem(Item.GreenFlower);
    }

    /// <summary>
    /// She first picks up ScienceFork, and only then walks to the outlet. On arrival the
    /// ScienceTeacher faces her and is held in place by dontTurnAround before node 30 opens.
    /// </summary>
    private void WalkToOutlet()
    {
        player.SetPlayerState(PlayerState.AnimState);
        SetCameraTarget();
        PickUpItem("ScienceFork", delegate ()
        {
            WalkToPoint(new Vector3(2.02f, -0.004f), 3f, delegate ()
            {
                SetDirection(left);
                GetNPC("ScienceTeacher").SetDirection(right);
                GetNPC("ScienceTeacher").dontTurnAround = true;
                Interact(30);
            });
        });
    }

    /// <summary>
    /// Her own collider is turned off and the CindyBody collider is turned on in its place.
    /// CindyDead is set at once, while the lights go out 2 s later in WaitToTurnLightsOff.
    /// </summary>
    private void ElectrocuteSelf()
    {
        SetDirection(right);
        SetCollider(false);
        GameObject.Find("CindyBody").GetComponent<BoxCollider2D>().enabled = true;
        SetFacialExpression(FacialExpression.Haircut);
        player.SetPlayerState(PlayerState.AnimState);
        SetAnimatorBool("PushButton", true);
        SetAnimatorTrigger("Electrocution");
        StartCoroutine(WaitToTurnLightsOff());
        EnvironmentController.Instance.AddFlag(Flag.CindyDead);
    }

    /// <summary>
    /// Lights-out happens 2 s in: the flag is set, the room lights go off, the computer sprites
    /// swap and a sound plays. After 2 s more the camera is released and the ScienceTeacher opens
    /// node 301.
    /// </summary>
    IEnumerator WaitToTurnLightsOff()
    {
        yield return new WaitForSeconds(2f);
        EnvironmentController.Instance.AddFlag(Flag.LightsAreOut);
        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).SetLights(false);
        GameObject.Find("Computer1").GetComponent<ObjectInteractable>().SwapSprites();
        GameObject.Find("Computer2").GetComponent<ObjectInteractable>().SwapSprites();
        AudioController.instance.PlaySound("PowerDown");
        yield return new WaitForSeconds(2f);
        ClearCameraTarget();
        GetNPC("ScienceTeacher").Interact(301);
    }

    private void GiveFakeDiamond()
    {
        EnvironmentController.Instance.UseItem(Item.FakeDiamond);
    }

    private void LeaveWithGem()
    {
        player.SetPlayerState(PlayerState.AnimState);
        SetCameraTarget();
        WalkToPoint(new Vector3(-1.916f, -1.272f), 2f, delegate ()
        {
            Interact(45);
        });
    }

    /// <summary>
    /// Places her at (0, 1000) instead of changing her room, and removes TakeTurnAtChemistry from
    /// the science room's actions under key 2, so she stops taking turns.
    /// </summary>
    private void CindyLeaveScience()
    {
        ClearCameraTarget();
        SetPosition(new Vector3(0f, 1000f));
        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).RemoveRoomAction(2, TakeTurnAtChemistry);
    }

    /// <summary>
    /// Handles three cases. If Monty is in the room and TeacherTalkedToMonty is set, Monty walks to
    /// the player and opens node 73, and the player stays locked until then. If Monty is there
    /// without that flag, Monty steps aside, and his arrival frees the player. If Monty is absent,
    /// the camera follows her walk and control returns when she arrives.
    /// </summary>
    public void TakeTurnAtChemistry()
    {
        player.SetPlayerState(PlayerState.AnimState);
        if (GetNPC("Monty").GetCurrentRoom() == Room.ScienceClassroom)
        {
            if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherTalkedToMonty))
            {
                WalkToPoint(new Vector3(-1.893f, -0.5f), 1f);
                GetNPC("Monty").WalkToPlayer(delegate () {
                        GetNPC("Monty").Interact(73);
                    }
                );
            } else
            {
                GetNPC("Monty").WalkToPoint(new Vector3(-2.232f, -0.319f), 1f, delegate () {
                    SetDirection(right);
                    player.SetPlayerState(PlayerState.WalkState);
                });
                WalkToPoint(new Vector3(-1.893f, -0.5f), 1f);
            }
        }
        else
        {
            SetCameraTarget();
            WalkToPoint(new Vector3(-1.893f, -0.5f), 1f, delegate () {
                player.SetPlayerState(PlayerState.WalkState);
                ClearCameraTarget();
            });
        }
    }
}
