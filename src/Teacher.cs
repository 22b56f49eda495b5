/*
 * Scripts the teacher NPC's part in each period of the school day. CheckStatus is the entry point
 * for a period: it restores the snap face from global flags, then positions the teacher, swaps
 * scene objects and registers callbacks with the room event managers for the given TimeOfDay. The
 * private methods are those callbacks and conversation-driven steps. Most follow one pattern: put
 * the player in AnimState, move the camera, walk one or more NPCs, and in the walk-completion
 * delegate hand control back with Interact, a new conversation or a restored player state. Story
 * progress lives in EnvironmentController flags and items that these methods both read and write.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// NPC subclass that adds the teacher's schedule, cutscenes and snap escalation on top of
/// NPCBehavior's walking, dialogue and animator helpers.
/// </summary>
public class Teacher : NPCBehavior
{

    /// <summary>
    /// Flips the sprite horizontally through localScale.x. Facing right mirrors the model (x = -1)
    /// and facing left uses x = 1. GetHitByBasketball reads this sign back to pick its animation.
    /// </summary>
    public override void SetDirection(bool right)
    {
        if (!right)
        {
            this.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            this.transform.localScale = new Vector3(-1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Sets up the teacher when a period starts. The snap face is rebuilt first from flags, so it
    /// survives a scene change. Then exactly one TimeOfDay case registers that period's events;
    /// other TimeOfDay values only get the face.
    /// </summary>
    public override void CheckStatus(TimeOfDay t)
    {
        // Flags are tested from most to least severe, so TeacherSnapped wins even when
        // TeacherSnap1 and TeacherSnap2 are also set. With no snap flag, the face is left as it
        // is.
        if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherSnapped))
        {
            this.SetFacialExpression(FacialExpression.Snap3, "Snap3");
        }
        else if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherSnap2))
        {
            this.SetFacialExpression(FacialExpression.Snap2, "Snap2");
        }
        else if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherSnap1))
        {
            this.SetFacialExpression(FacialExpression.Snap1, "Snap1");
        }
        switch (t)
        {
            case TimeOfDay.SchoolYardTime:
                // The 4 passed to AddRoomAction comes before this.face and the callback. Every
                // room action registered in this file uses the same 4, except the girls' bathroom
                // one, which uses 1.
                EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddRoomAction(4, this.face, this.EnterClassroomSchoolyard);
                // Owning the Penny controller at school-yard time adds a one-off start action that
                // opens teacher dialogue 30 and moves Carla and the lunch lady to conversations 90
                // and 15 together.
                if (EnvironmentController.Instance.HasItem(Item.PennyController))
                {
                    EnvironmentController.Instance.GetRoomEventManager(Room.SchoolYard).AddStartAction(delegate
                    {
                        this.Interact(30);
                        GetNPC("Carla").SetCurrentConversation(90);
                        GetNPC("LunchLady").SetCurrentConversation(15);
                    }, true);
                }
                break;
            case TimeOfDay.MorningTime:
                // Starting in the smart class arms the kick-out chain instead of the normal class
                // start. The TeacherKickOutTrigger collider is enabled here, so it only works in
                // that case.
                if (EnvironmentController.Instance.ContainsFlag(Flag.StartInSmartClass))
                {
                    EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddStartAction(this.AddKickOutEvent, true);
                    GameObject.Find("TeacherKickOutTrigger").GetComponent<BoxCollider2D>().enabled = true;
                }
                else
                {
                    EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddStartAction(this.StartClassroom, true);
                }
                // Shows the firecracker sprite in the cubby when an earlier period left that flag
                // set.
                if (EnvironmentController.Instance.ContainsFlag(Flag.FirecrackerInCubby))
                {
                    GameObject.Find("FirecrackerCubby").GetComponent<SpriteRenderer>().enabled = true;
                }
                break;
            case TimeOfDay.LunchTime:
                // When the teacher is searching for pills, this empty branch keeps both of the
                // other lunch setups from running, so the stall is not touched.
                if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherSearchingForPills))
                {
                }
                else if (EnvironmentController.Instance.ContainsFlag(Flag.BillyRecruitedCindy))
                {
                    GameObject.Find("GirlStall3Open").GetComponent<ObjectInteractable>().SwapSprites();
                    GameObject.Find("GirlStall3Open").GetComponent<SpriteRenderer>().sortingOrder = 0;
                    // Places the teacher in the stall spot. The RecessTime dead-body branch uses
                    // the same coordinates in the girls' bathroom.
                    this.SetPosition(new Vector3(0.831f, -0.552f));
                    // The failed-attack ending is only queued when Billy has recruited both Cindy
                    // and Buggs.
                    if (EnvironmentController.Instance.ContainsFlag(Flag.BillyRecruitedBuggs))
                    {
                        EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddRoomAction(4, this.face, this.EndLunchFailedAttack);
                    }
                }
                else
                {
                    GameObject.Find("GirlStall3Open").GetComponent<ObjectInteractable>().SwapSprites();
                    GameObject.Find("GirlStall3Open").GetComponent<SpriteRenderer>().sortingOrder = 0;
                    // LeaveStall is the active callback for the bathroom room action and
                    // LeaveStallInactive the other one. The stall object also gets Interact as its
                    // trigger event, so touching it starts teacher dialogue.
                    EnvironmentController.Instance.GetRoomEventManager(Room.BathroomGirl).AddRoomAction(1, this.face, this.LeaveStall, this.LeaveStallInactive);
                    GameObject.Find("GirlStall3Open").GetComponent<ObjectInteractable>().AddTriggerEvent(this.Interact);
                }
                break;
            case TimeOfDay.RecessTime:
                // Two exclusive recess setups: the living teacher with its recess events, or the
                // dead body in the girls' bathroom once BillyKilledApplegate is set.
                if (!EnvironmentController.Instance.ContainsFlag(Flag.BillyKilledApplegate))
                {
                    // SendToSupport is registered for every living-teacher recess. The
                    // forced-study-hall start dialogue (120) is added on top when that flag is
                    // set.
                    EnvironmentController.Instance.GetRoomEventManager(Room.Recess).AddRoomAction(4, this.face, this.SendToSupport);
                    if (EnvironmentController.Instance.ContainsFlag(Flag.ForceToStudyHall))
                    {
                        EnvironmentController.Instance.GetRoomEventManager(Room.Recess).AddStartAction(delegate
                        {
                            this.Interact(120);
                        });
                    }
                    // The chase-out scene wins over the pill-search scene. Both teacher and Nugget
                    // are placed at fixed recess spots before StartRecessScissors runs on room
                    // start.
                    if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherChasedNuggetOut))
                    {
                        this.SetPosition(new Vector3(-0.25f, -0.65f));
                        GetNPC("Nugget").SetDirection(left);
                        EnvironmentController.Instance.SetCharacterRoom(GetNPC("Nugget").transform, Room.Recess, new Vector3(-0.57f, -0.65f));
                        EnvironmentController.Instance.GetRoomEventManager(Room.Recess).AddStartAction(this.StartRecessScissors, true);
                    }
                    else if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherSearchingForPills) && GetNPC("Nugget").GetCurrentRoom() == Room.Recess)
                    {
                        this.SetFacialExpression(FacialExpression.Snap1, "Snap1");
                        this.SetPosition(new Vector3(0, 100, 0));
                        EnvironmentController.Instance.GetRoomEventManager(Room.Recess).AddStartAction(this.BlockNuggetCave, true);
                    }
                }
                else
                {
                    // Builds the stabbed body: moves the teacher into the girls' bathroom, plays
                    // StartDead, and parents the knife to a body bone so it follows the pose. It
                    // then plays the blood particles and slows the animator to 0.05 speed.
                    EnvironmentController.Instance.SetCharacterRoom(this.transform, Room.BathroomGirl, new Vector3(0.831f, -0.552f));
                    this.SetAnimatorTrigger("StartDead");
                    GameObject buggsKnife = GameObject.Find("BuggsKnifeForTeacher");
                    buggsKnife.transform.SetParent(GetNPC("Teacher").transform.Find("TeacherRoot/bodyBone/body/New bone"));
                    buggsKnife.transform.localPosition = new Vector3(0.121f, 0.146f, 2e-06f);
                    GameObject.Find("TeacherStabbedBloodStream").GetComponent<ParticleSystem>().Play();
                    // Turns the collider off, sets pOverrideCollider and stops the body from
                    // turning. ApplegateBodyTrigger then becomes the object the player interacts
                    // with.
                    this.SetCollider(false);
                    this.pOverrideCollider = true;
                    this.dontTurnAround = true;
                    pAnimator.speed = 0.05f;
                    this.transform.Find("shadow").localPosition = new Vector3(-0.099f, -0.098f);
                    GameObject.Find("ApplegateBodyTrigger").GetComponent<ObjectInteractable>().SetObjectStatus(true);
                }
                break;
            case TimeOfDay.SupportTime:
                // Support period: sets the gym face trigger and queues EndSupport as the gym room
                // action.
                this.SetAnimatorTrigger("GymFace");
                EnvironmentController.Instance.GetRoomEventManager(Room.Gym).AddRoomAction(4, this.face, this.EndSupport);
                break;
        }
    }

    /// <summary>
    /// Snaps the teacher, then walks her to the lounge door with the camera following. The teacher
    /// is parked at x = 1000, off screen, and the lunch lady is moved into the lounge.
    /// </summary>
    private void GoInsideCoolOff()
    {
        this.TriggerSnap();
        this.SetCameraTarget();
        this.WalkToPoint(new Vector3(0.229f, 0.387f), 0f, delegate()
        {
            this.ClearCameraTarget();
            this.SetPosition(new Vector3(1000f, 0f, 0f));
            EnvironmentController.Instance.SetCharacterRoom(GetNPC("LunchLady").transform, Room.Lounge);
        });
    }

    /// <summary>
    /// Locks the player and lets Buggs walk over with the camera on him. Buggs' dialogue 50 only
    /// starts once he reaches the player.
    /// </summary>
    private void TriggerBuggsClue()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Buggs").SetCameraTarget();
        GetNPC("Buggs").WalkToPlayer(delegate
        {
            this.ClearCameraTarget();
            GetNPC("Buggs").Interact(50);
        });
    }

    /// <summary>
    /// Moves the face one step up the snap ladder and records it as a flag. First call: no
    /// TeacherSnap1, so Snap1 is shown and the flag added. Second call: TeacherSnap1 is present, so
    /// Snap2 is shown and TeacherSnap2 added. Later calls stay on Snap2, because only TeacherSnap1
    /// is tested. Snap3 comes only from SetSnap3 or the TeacherSnapped flag in CheckStatus.
    /// </summary>
    public void TriggerSnap()
    {
        AudioController.instance.PlaySound("Snap");
        if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherSnap1))
        {
            this.SetFacialExpression(FacialExpression.Snap2, "Snap2");
            EnvironmentController.Instance.AddFlag(Flag.TeacherSnap2);
        }
        else
        {
            this.SetFacialExpression(FacialExpression.Snap1, "Snap1");
            EnvironmentController.Instance.AddFlag(Flag.TeacherSnap1);
        }
    }

    /// <summary>
    /// Shows the Snap3 face without adding any flag, so CheckStatus will not restore it unless
    /// TeacherSnapped is set elsewhere.
    /// </summary>
    public void SetSnap3()
    {
        this.SetFacialExpression(FacialExpression.Snap3, "Snap3");
    }

    /// <summary>
    /// School-yard bell: the teacher enters the dumb classroom from Downstairs and the player is
    /// locked. After a 1 second wait, dialogue 199 starts.
    /// </summary>
    private void EnterClassroomSchoolyard()
    {
        AudioController.instance.PlaySound("Bell");
        EnvironmentController.Instance.SetCharacterRoom(this.transform, Room.DumbClassroom, Room.Downstairs);
        this.player.SetPlayerState(PlayerState.AnimState);
        this.SetCameraTarget();
        this.StartWaitToInteract(1f, 199);
    }

    private void WalkToPlayerDumbclassSchoolyard()
    {
    }

    private void ChangeToMorningTime()
    {
        EnvironmentController.Instance.FadeOutScene(TimeOfDay.MorningTime);
    }

    /// <summary>
    /// Only runs Penny's entrance while the player holds contraband; otherwise the scene fades
    /// straight to morning time. Penny walks to the player with the camera on her, then teacher
    /// dialogue 210 starts.
    /// </summary>
    private void EnterPennyDumbClass()
    {
        if (EnvironmentController.Instance.HasContraband())
        {
            EnvironmentController.Instance.SetCharacterRoom(GetNPC("Penny").transform, Room.DumbClassroom, Room.Downstairs);
            this.player.SetPlayerState(PlayerState.AnimState);
            GetNPC("Penny").SetCameraTarget();
            GetNPC("Penny").WalkToPlayer(delegate
            {
                this.ClearCameraTarget();
                this.Interact(210);
            });
            // Records the contraband state as Flag.HasContraband. This runs as soon as the walk is
            // started, not when it finishes.
            if (EnvironmentController.Instance.HasContraband())
            {
                EnvironmentController.Instance.AddFlag(Flag.HasContraband);
            }
        }
        else
        {
            this.ChangeToMorningTime();
        }
    }

    private void FocusPrincipal()
    {
        GetNPC("Principal").SetCameraTarget();
    }

    private void FocusBob()
    {
        GetNPC("Bob").SetCameraTarget();
    }

    /// <summary>
    /// Moves the teacher to conversation 39 and arms Penny's remote detection events.
    /// FindObjectOfType takes the first Penny instance found.
    /// </summary>
    public void AddPennyEvents()
    {
        SetCurrentConversation(39);
        FindObjectOfType<Penny>().AddRemoteDetectionEvents();
    }

    public void StartClassroom()
    {
        this.Interact();
    }

    /// <summary>
    /// Registers KickOutOfClass and IgnoreKickOut for the next dumb classroom room action.
    /// IgnoreKickOut queues this method again as a start action, so a skipped kick-out is re-armed
    /// on the next entry.
    /// </summary>
    private void AddKickOutEvent()
    {
        EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddNextRoomAction(this.face, this.KickOutOfClass, this.IgnoreKickOut);
    }

    /// <summary>
    /// Called from outside; the kick-out dialogue (110) only plays if the teacher is currently in
    /// the dumb classroom.
    /// </summary>
    public void CheckKickOut()
    {
        if (this.GetCurrentRoom() == Room.DumbClassroom)
        {
            this.Interact(110);
        }
    }

    /// <summary>
    /// Picks dialogue 115 when Cindy has been sprayed three times, otherwise 110. The teacher then
    /// walks to the player. KillPlayerAfterKickOut is queued for the next dumb classroom start, so
    /// coming back into the room ends with dialogue 111.
    /// </summary>
    private void KickOutOfClass()
    {
        this.SetCameraTarget();
        if (EnvironmentController.Instance.ContainsFlag(Flag.CindySprayed3))
        {
            this.Interact(115);
        }
        else
        {
            this.Interact(110);
        }
        this.WalkToPlayer();
        EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddStartAction(this.KillPlayerAfterKickOut);
    }

    private void GetKickedOut()
    {
        this.ClearCameraTarget();
        EnvironmentController.Instance.FadeOutRoom(Room.Downstairs);
    }

    private void IgnoreKickOut()
    {
        EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddStartAction(this.AddKickOutEvent, true);
    }

    private void KillPlayerAfterKickOut()
    {
        this.Interact(111);
    }

    /// <summary>
    /// Penny shoots the player with 54 as the argument; ShootPlayerPenny uses the no-argument
    /// overload.
    /// </summary>
    private void KillPlayerMorningTime()
    {
        this.PlayerShotByPenny(54);
    }

    private void TakeSprayBottle()
    {
        GameObject.Find("SprayBottleDumbClassroom").GetComponent<SpriteRenderer>().enabled = false;
        EnvironmentController.Instance.UseItem(Item.SprayBottle);
    }

    /// <summary>
    /// Like GetKickedOut, but also gives the player the doll and hides its sprite in the classroom.
    /// </summary>
    private void GetKickedOutWithDoll()
    {
        this.ClearCameraTarget();
        EnvironmentController.Instance.FadeOutRoom(Room.Downstairs);
        EnvironmentController.Instance.GetItem(Item.Doll);
        GameObject.Find("Doll").GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// Sends the kids to the toy corner in parallel chains of walk, pick up and walk on. The player
    /// is locked at the start. Control is handed back in Cindy's chain only when Billy has not
    /// started his mission. It is also handed back, with the camera cleared, at the end of Nugget's
    /// chain, which only runs if Nugget was rescued from the grate.
    /// </summary>
    private void SendKidsToToys()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        if (EnvironmentController.Instance.ContainsFlag(Flag.BillyStartedMission))
        {
            // With Billy's mission started, Billy opens his dialogue 0 after a 1 second wait.
            // Cindy's chain then leaves the player state to that scene.
            GetNPC("Billy").StartWaitToInteract(1f, 0);
        }
        GetNPC("Cindy").WalkToPoint(new Vector3(-1.19f, -0.6f), 1.5f, delegate
        {
            GetNPC("Cindy").PickUpItem(GameObject.Find("Doll"), delegate
            {
                GetNPC("Cindy").WalkToPoint(new Vector3(-0.668f, -0.76f), 1f);
                if (!EnvironmentController.Instance.ContainsFlag(Flag.BillyStartedMission))
                {
                    this.player.SetPlayerState(PlayerState.WalkState);
                }
            });
        });
        // Ted only goes for the toy car if he is not already on his own mission.
        if (!EnvironmentController.Instance.ContainsFlag(Flag.TedStartedMission))
        {
            GetNPC("Ted").WalkToPoint(new Vector3(-1.471f, -0.736f), 1.6f, delegate
            {
                GetNPC("Ted").PickUpItem("DumbClassroomToyCar", delegate
                {
                    GetNPC("Ted").WalkToPoint(new Vector3(-1.485f, -1f), 0f);
                });
            });
        }
        GetNPC("Ozzy").WalkToPoint(new Vector3(-1.2f, -0.51f), 1.4f, delegate
        {
            GetNPC("Ozzy").PickUpItem("DumbClassroomDestructotron", delegate
            {
                GetNPC("Ozzy").WalkToPoint(new Vector3(-0.54f, -0.16f), 0f);
            });
        });
        if (EnvironmentController.Instance.ContainsFlag(Flag.NuggetRescuedFromGrate))
        {
            GetNPC("Nugget").WalkToPoint(new Vector3(-1.218f, -0.668f), 1.5f, delegate
            {
                GetNPC("Nugget").PickUpItem(GameObject.Find("FidgetSpinner"), delegate
                {
                    // DOTween spins the fidget spinner by a relative 180 degrees each second at
                    // linear speed. SetLoops(-1) repeats this without end.
                    GameObject.Find("FidgetSpinner").transform.DOLocalRotate(new Vector3(0, 0, 180), 1, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1).SetRelative();
                    GetNPC("Nugget").WalkToPoint(new Vector3(0.56f, -0.63f), 1f, delegate()
                    {
                        this.player.SetPlayerState(PlayerState.WalkState);
                        this.ClearCameraTarget();
                    });
                });
            });
        }
    }

    private void SendKidsToToysInactive()
    {
    }

    /// <summary>
    /// Starts the attack animation with Ted as the animation-event target.
    /// </summary>
    public void StartHittingTed()
    {
        this.StartHittingChild("Ted");
    }

    /// <summary>
    /// Ted stops following the player and walks to the teacher with the camera on him. On arrival,
    /// dialogue 32 starts and the two are turned to face each other.
    /// </summary>
    private void TedWalkToTeacher()
    {
        GetNPC("Ted").SetCameraTarget();
        GetNPC("Ted").StopFollowingPlayer();
        GetNPC("Ted").WalkToPoint(new Vector3(2.075f, -0.65f), 0f, delegate
        {
            this.Interact(32);
            this.SetDirection(left);
            GetNPC("Ted").SetDirection(right);
        });
    }

    /// <summary>
    /// Stops the attack first, then walks Ted back to the player. He starts following again as soon
    /// as the walk is issued, and dialogue 40 opens on arrival.
    /// </summary>
    private void TedWalkBackToPlayerDumbClass()
    {
        this.SetAnimatorBool("IsAttacking", false);
        GetNPC("Ted").WalkToPlayer(0f, delegate
        {
            GetNPC("Ted").Interact(40);
            this.ClearCameraTarget();
        });
        GetNPC("Ted").StartFollowingPlayer();
    }

    /// <summary>
    /// Decides whether the player may leave the dumb classroom. The smart-class start always
    /// leaves. Otherwise the teacher blocks (stored conversation, dialogue 50) when she is still in
    /// the room and not distracted, or whenever a hall pass was shown. Example:
    /// TeacherLeftDumbClassroom is set and there is no hall pass, so the else branch fades to
    /// Downstairs.
    /// </summary>
    public void CheckLeaveRoom()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.StartInSmartClass))
        {
            EnvironmentController.Instance.FadeOutRoom(Room.Downstairs);
        }
        else if ((!EnvironmentController.Instance.ContainsFlag(Flag.TeacherLeftDumbClassroom) && !EnvironmentController.Instance.ContainsFlag(Flag.DistractedTeacher)) || EnvironmentController.Instance.ContainsFlag(Flag.ShowedHallPass))
        {
            this.SetStoreConversation();
            this.Interact(50);
        }
        else
        {
            EnvironmentController.Instance.FadeOutRoom(Room.Downstairs);
        }
    }

    private void ChangeToDownstairs()
    {
        EnvironmentController.Instance.FadeOutRoom(Room.Downstairs);
    }

    /// <summary>
    /// Lunch bell only rings when the teacher is in the dumb classroom. The player is locked and
    /// dialogue 100 opens after 1 second.
    /// </summary>
    public void SendToLunch()
    {
        if (this.GetCurrentRoom() == Room.DumbClassroom)
        {
            this.player.SetPlayerState(PlayerState.AnimState);
            AudioController.instance.PlaySound("Bell");
            this.StartWaitToInteract(1f, 100);
        }
    }

    private void ChangeToLunch()
    {
        EnvironmentController.Instance.FadeOutScene("LunchTime");
    }

    /// <summary>
    /// The teacher runs out of class. When she reaches the door she is moved Downstairs, facing
    /// left and crying, and TeacherLeftDumbClassroom is set so CheckLeaveRoom lets the player out.
    /// Stevie and the teacher move to conversations 60 and 10. An ongoing spat is ended through
    /// Cindy.
    /// </summary>
    private void RunOutofClass()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        this.WalkToPoint(new Vector3(-1.91f, -1.26f), 0f, delegate
        {
            this.ClearCameraTarget();
            this.player.SetPlayerState(PlayerState.WalkState);
            EnvironmentController.Instance.SetCharacterRoom(this.transform, Room.Downstairs, new Vector3(-1.92f, -0.153f, 0f));
            this.SetDirection(left);
            EnvironmentController.Instance.AddFlag(Flag.TeacherLeftDumbClassroom);
            GetNPC("Stevie").SetCurrentConversation(60);
            this.SetCurrentConversation(10);
            this.SetFacialExpression(FacialExpression.Sad, "Crying");
            if (EnvironmentController.Instance.ContainsFlag(Flag.SpatIsHappening))
            {
                FindObjectOfType<Cindy>().EndSpatTeacherLeft();
            }
        });
    }

    /// <summary>
    /// The teacher faces left and is locked from turning while Nugget walks to the front. Dialogue
    /// 123 opens when Nugget arrives.
    /// </summary>
    private void NuggetFrontAndCenter()
    {
        this.SetDirection(left);
        this.dontTurnAround = true;
        this.player.SetPlayerState(PlayerState.AnimState);
        this.SetCameraTarget();
        GetNPC("Nugget").WalkToPoint(new Vector3(1.55f, -0.6f, 0f), 1.5f, delegate
        {
            this.Interact(123);
            this.ClearCameraTarget();
        });
    }

    /// <summary>
    /// Teacher and Nugget both walk to the same exit point, with starting delays of 2 s for Nugget
    /// and 2.5 s for the teacher. Each is moved into Recess on arrival. The player is only released
    /// in the teacher's callback.
    /// </summary>
    private void TeacherChaseNuggetOut()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        this.SetCameraTarget();
        GetNPC("Nugget").WalkToPoint(new Vector3(-1.822f, -1.256f), 2f, delegate
        {
            EnvironmentController.Instance.SetCharacterRoom(GetNPC("Nugget").transform, Room.Recess);
        });
        this.WalkToPoint(new Vector3(-1.822f, -1.256f), 2.5f, delegate
        {
            EnvironmentController.Instance.SetCharacterRoom(this.transform, Room.Recess);
            this.player.SetPlayerState(PlayerState.WalkState);
            this.ClearCameraTarget();
        });
    }

    private void StevieOpenDoor()
    {
        GetNPC("Stevie").WalkToPoint(new Vector3(2.407f, -0.6f, 0f), 1f);
    }

    /// <summary>
    /// Parks the teacher off screen at x = 1000 instead of moving her to another room.
    /// </summary>
    private void WalkOutside()
    {
        this.SetPosition(new Vector3(1000f, 0f, 0f));
    }

    private void ClearFace()
    {
        this.SetFacialExpression(FacialExpression.Neutral, "ClearFace");
    }

    /// <summary>
    /// Brings the teacher back from the hallway after a 3 second delay and places her in the dumb
    /// classroom. It sets new conversations for Stevie (65), the hall monitor (400) and the teacher
    /// (120), and disables Stevie's upstairs trigger.
    /// </summary>
    private void ReturnToDumbClass()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        this.SetCameraTarget();
        this.WalkToPoint(new Vector3(1.9f, -0.03f), 3f, delegate
        {
            EnvironmentController.Instance.SetCharacterRoom(this.transform, Room.DumbClassroom, new Vector3(2.264f, -0.73f));
            this.ClearCameraTarget();
            this.player.SetPlayerState(PlayerState.WalkState);
            GetNPC("Stevie").SetCurrentConversation(65);
            GetNPC("HallMonitor").SetCurrentConversation(400);
            GameObject.Find("StevieUpstairsTrigger").GetComponent<BoxCollider2D>().enabled = false;
            this.SetCurrentConversation(120);
            this.SetDirection(left);
        });
    }

    /// <summary>
    /// Stevie walks in a straight line to the door. Only then are both the teacher and Stevie moved
    /// to the side yard, which takes the teacher with him.
    /// </summary>
    private void StevieGoHelpFindPills()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Stevie").WalkStraightLine(new Vector3(2.4f, -0.5f, 0f), 0f, delegate
        {
            EnvironmentController.Instance.SetCharacterRoom(this.transform, Room.SideYard);
            EnvironmentController.Instance.SetCharacterRoom(GetNPC("Stevie").transform, Room.SideYard);
            this.player.SetPlayerState(PlayerState.WalkState);
        });
    }

    /// <summary>
    /// The teacher comes out of stall 3. Swapping the sprite and dropping the stall's sortingOrder
    /// to -3 draws the open door behind the characters. Dialogue 1 is used if the janitor finished
    /// morning time, else 10.
    /// </summary>
    private void LeaveStall()
    {
        GameObject stallOpen = GameObject.Find("GirlStall3Open");
        stallOpen.GetComponent<ObjectInteractable>().SwapSprites();
        stallOpen.GetComponent<SpriteRenderer>().sortingOrder = -3;
        AudioController.instance.PlaySound("ToiletFlush");
        if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorCompletedMorningTime))
        {
            this.Interact(1);
        }
        else
        {
            this.Interact(10);
        }
        this.player.SetPlayerState(PlayerState.AnimState);
        this.SetCameraTarget();
        this.WalkToPoint(new Vector3(0.511f, -0.413f), 1f, delegate
        {
            // When the walk ends, the player state depends on whether dialogue is still running:
            // DialogueState if so, OptionState otherwise.
            if (UI.dialogueRunning)
            {
                this.player.SetPlayerState(PlayerState.DialogueState);
            }
            else
            {
                this.player.SetPlayerState(PlayerState.OptionState);
            }
        });
    }

    private void TeacherPause()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        // Locks the player and runs the look-around coroutine; control returns through Interact(2)
        // at its end.
        StartCoroutine(PauseAndLook());
    }

    /// <summary>
    /// Waits 1 s between turns (left, right, left), about 3 s in total, then opens dialogue 2 and
    /// walks back to the stall. The completion swaps the stall sprite back and restores
    /// sortingOrder 0, undoing LeaveStall's -3.
    /// </summary>
    private IEnumerator PauseAndLook()
    {
        yield return new WaitForSeconds(1f);
        SetDirection(left);
        yield return new WaitForSeconds(1f);
        SetDirection(right);
        yield return new WaitForSeconds(1f);
        SetDirection(left);
        Interact(2);
        WalkToPoint(new Vector3(0.483f, -0.143f, 0f), 1f, delegate
        {
            GameObject stallOpen = GameObject.Find("GirlStall3Open");
            stallOpen.GetComponent<ObjectInteractable>().SwapSprites();
            stallOpen.GetComponent<SpriteRenderer>().sortingOrder = 0;
            ClearCameraTarget();
        });
    }

    /// <summary>
    /// Empty; passed as the second callback for the girls' bathroom room action, so that path does
    /// nothing.
    /// </summary>
    private void LeaveStallInactive()
    {
    }

    /// <summary>
    /// Plays FallDown at once while Buggs walks to a fixed spot. He faces right and opens his
    /// dialogue 0 a second after arriving.
    /// </summary>
    private void TeacherDie()
    {
        this.SetAnimatorTrigger("FallDown");
        this.player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Buggs").WalkToPoint(new Vector3(0.29f, -0.91f), 0f, delegate
        {
            GetNPC("Buggs").SetDirection(right);
            GetNPC("Buggs").StartWaitToInteract(1f, 0);
        });
    }

    public void TeacherNoticePlayer()
    {
        this.Interact(30);
    }

    private void ShootPlayerPenny()
    {
        this.PlayerShotByPenny();
    }

    /// <summary>
    /// Lily is shot before the player, and the player's death uses 54's sibling argument 46.
    /// </summary>
    private void ShootPlayerAndLily()
    {
        GetNPC("Lily").GetShot();
        this.PlayerShotByPenny(46);
    }

    /// <summary>
    /// Failed-attack ending at lunch: the bell rings and the teacher enters the cafeteria from
    /// Downstairs at Snap1. The player is locked and the default StartWaitToInteract runs after 1
    /// second.
    /// </summary>
    private void EndLunchFailedAttack()
    {
        AudioController.instance.PlaySound("Bell");
        EnvironmentController.Instance.SetCharacterRoom(this.transform, Room.Cafeteria, Room.Downstairs);
        this.SetFacialExpression(FacialExpression.Snap1, "Snap1");
        this.SetCameraTarget();
        this.player.SetPlayerState(PlayerState.AnimState);
        this.StartWaitToInteract(1f);
    }

    /// <summary>
    /// Fades to end time and sets the Danner, Cindy and Buggs death flags in the same call.
    /// </summary>
    private void GoHome()
    {
        EnvironmentController.Instance.FadeOutScene(TimeOfDay.EndTime);
        EnvironmentController.Instance.AddFlag(Flag.BillyKilledDanner);
        EnvironmentController.Instance.AddFlag(Flag.CindyDead);
        EnvironmentController.Instance.AddFlag(Flag.BuggsDead);
    }

    private void SendPlayerBackToCafeteria()
    {
        EnvironmentController.Instance.FadeOutRoom(Room.Cafeteria);
    }

    /// <summary>
    /// Brings the parked teacher into Recess from the cafeteria side and opens dialogue 60.
    /// </summary>
    private void BlockNuggetCave()
    {
        EnvironmentController.Instance.SetCharacterRoom(this.transform, Room.Recess, Room.Cafeteria);
        this.Interact(60);
    }

    /// <summary>
    /// Giving either soda removes it from the inventory and clears the snap face back to Neutral.
    /// The snap flags stay set.
    /// </summary>
    private void UseSodaRed()
    {
        EnvironmentController.Instance.UseItem(Item.SodaRed);
        this.SetFacialExpression(FacialExpression.Neutral, "ClearFace");
    }

    private void UseSodaBlue()
    {
        EnvironmentController.Instance.UseItem(Item.SodaBlue);
        this.SetFacialExpression(FacialExpression.Neutral, "ClearFace");
    }

    /// <summary>
    /// Walks to the cave, locks turning, then opens dialogue 61 and plays the pick-up animation.
    /// </summary>
    private void WalkToPickUpCave()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        this.WalkToPoint(new Vector3(-0.605f, -0.526f), 0f, delegate
        {
            this.dontTurnAround = true;
            this.Interact(61);
            this.SetAnimatorTrigger("Pickup");
        });
    }

    /// <summary>
    /// Clears TeacherSearchingForPills before the put-down finishes. From here, CheckLeaveRecess
    /// and CheckStatus no longer see the search.
    /// </summary>
    private void PutNuggetDownCave()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        this.SetAnimatorTrigger("PutDown");
        EnvironmentController.Instance.RemoveFlag(Flag.TeacherSearchingForPills);
        StartCoroutine(WaitFinishPutDown());
    }

    /// <summary>
    /// After 1 s the teacher may turn again and walks back. Nugget opens dialogue 2 if he finished
    /// lunch time, otherwise 50, and the teacher moves to conversation 67.
    /// </summary>
    private IEnumerator WaitFinishPutDown()
    {
        yield return new WaitForSeconds(1f);
        this.dontTurnAround = false;
        this.WalkToPoint(new Vector3(1.583f, -0.7f), 0f, delegate
        {
            this.SetDirection(left);
            if (EnvironmentController.Instance.ContainsFlag(Flag.NuggetCompletedLunchTime))
            {
                GetNPC("Nugget").Interact(2);
            }
            else
            {
                GetNPC("Nugget").Interact(50);
            }
            this.SetCurrentConversation(67);
        });
    }

    /// <summary>
    /// Recess bell: the player is locked, the camera moves to the teacher and dialogue 100 opens
    /// after 1 second.
    /// </summary>
    public void SendToSupport()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("Bell");
        this.SetCameraTarget();
        this.StartWaitToInteract(1f, 100);
    }

    public void ChangeToSupport()
    {
        EnvironmentController.Instance.FadeOutScene("SupportTime");
    }

    /// <summary>
    /// Both characters are locked from turning and Nugget's collider is turned off so they can
    /// stand close together. They walk to neighbouring spots. Only Nugget's arrival triggers the
    /// pick-up and dialogue 10, so the teacher's walk must finish first or run alongside.
    /// </summary>
    private void StartRecessScissors()
    {
        this.SetCameraTarget();
        this.dontTurnAround = true;
        GetNPC("Nugget").dontTurnAround = true;
        this.player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Nugget").SetCollider(false);
        this.WalkToPoint(new Vector3(-1.485f, -0.65f), 1f);
        GetNPC("Nugget").WalkToPoint(new Vector3(-1.65f, -0.65f), 1f, delegate
        {
            this.SetAnimatorTrigger("Pickup");
            this.Interact(10);
        });
    }

    private void GiveScissors()
    {
        EnvironmentController.Instance.UseItem(Item.Scissors);
    }

    /// <summary>
    /// Plays the scissors animation, then waits 3 s before dialogue 16 so the cut can finish.
    /// </summary>
    private void CutNuggetHair()
    {
        this.SetAnimatorTrigger("Scissors");
        this.player.SetPlayerState(PlayerState.AnimState);
        this.StartWaitToInteract(3f, 16);
    }

    /// <summary>
    /// Nugget runs to the corner. On arrival the teacher may turn again, dialogue 20 opens, Nugget
    /// moves to conversation 30 and the player receives Nugget's hair.
    /// </summary>
    private void NuggetRunToCorner()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        this.SetCameraTarget();
        GetNPC("Nugget").WalkToPoint(new Vector3(-2f, -1.1f), 0f, delegate
        {
            this.dontTurnAround = false;
            this.ClearCameraTarget();
            this.Interact(20);
            GetNPC("Nugget").SetCurrentConversation(30);
            EnvironmentController.Instance.GetItem(Item.NuggetHair);
        });
    }

    private void GetTeacherHair()
    {
        EnvironmentController.Instance.GetItem(Item.TeacherHair);
    }

    private void GetScissors()
    {
        EnvironmentController.Instance.GetItem(Item.Scissors);
    }

    /// <summary>
    /// Leaving recess: away from Recess, or holding the bathroom pass, always fades to the
    /// cafeteria. Otherwise the first matching rule wins. Chase-out lets the player go. During the
    /// pill search, the teacher blocks (dialogue 50) only if Nugget banged his head to death. With
    /// no flags, the teacher blocks.
    /// </summary>
    public void CheckLeaveRecess()
    {
        if (this.GetCurrentRoom() == Room.Recess)
        {
            if (EnvironmentController.Instance.HasItem(Item.PassBookBathroom))
            {
                EnvironmentController.Instance.FadeOutRoom(Room.Cafeteria);
            }
            else if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherChasedNuggetOut))
            {
                EnvironmentController.Instance.FadeOutRoom(Room.Cafeteria);
            }
            else if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherSearchingForPills))
            {
                if (EnvironmentController.Instance.ContainsFlag(Flag.NuggetBangedHeadToDeath))
                {
                    this.Interact(50);
                }
                else
                {
                    EnvironmentController.Instance.FadeOutRoom(Room.Cafeteria);
                }
            }
            else
            {
                this.Interact(50);
            }
        }
        else
        {
            EnvironmentController.Instance.FadeOutRoom(Room.Cafeteria);
        }
    }

    /// <summary>
    /// Trades the pass book for the bathroom pass, which CheckLeaveRecess tests first.
    /// </summary>
    private void GetBathroomPassRecess()
    {
        EnvironmentController.Instance.UseItem(Item.PassBook);
        EnvironmentController.Instance.GetItem(Item.PassBookBathroom);
    }

    private void ChangeToCafeteria()
    {
        EnvironmentController.Instance.FadeOutRoom(Room.Cafeteria);
    }

    /// <summary>
    /// Shows every child of DodgeballSquares and sends the players to their squares in parallel.
    /// Felix, Carla and Jerome each walk to a ball, pick it up, stand on an opposing front square
    /// and face left. Buggs, Ted and Nugget go straight to squares, and Nugget opens dialogue 10 on
    /// arrival. The player is walked onto the middle front square.
    /// </summary>
    private void StartDodgeball()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        Transform dodgeballSquares = GameObject.Find("DodgeballSquares").transform;
        foreach (Transform square in dodgeballSquares)
        {
            square.GetComponent<SpriteRenderer>().enabled = true;
        }
        this.WalkToPoint(new Vector3(1.2f, -0.065f, 0f), 0f);
        GetNPC("Felix").WalkNearPoint(GameObject.Find("DodgeballBottom").transform.localPosition, 0.1f, 0f, delegate
        {
            GetNPC("Felix").PickUpItem(GameObject.Find("DodgeballBottom"), delegate
            {
                GetNPC("Felix").WalkToPoint(GameObject.Find("OpposingSquareLowFront").transform.localPosition, 0f, delegate
                {
                    GetNPC("Felix").SetDirection(left);
                });
            });
        });
        GetNPC("Carla").WalkNearPoint(GameObject.Find("DodgeballMiddle").transform.localPosition, 0.1f, 0f, delegate
        {
            GetNPC("Carla").PickUpItem(GameObject.Find("DodgeballMiddle"), delegate
            {
                GetNPC("Carla").WalkToPoint(GameObject.Find("OpposingSquareMidFront").transform.localPosition, 0f, delegate
                {
                    GetNPC("Carla").SetDirection(left);
                });
            });
        });
        GetNPC("Jerome").WalkNearPoint(GameObject.Find("DodgeballTop").transform.localPosition, 0.1f, 0f, delegate
        {
            GetNPC("Jerome").PickUpItem(GameObject.Find("DodgeballTop"), delegate
            {
                GetNPC("Jerome").WalkToPoint(GameObject.Find("OpposingSquareTopFront").transform.localPosition, 0f, delegate
                {
                    GetNPC("Jerome").SetDirection(left);
                });
            });
        });
        GetNPC("Buggs").WalkToPoint(GameObject.Find("OpposingSquareTopBack").transform.localPosition, 0f);
        GetNPC("Ted").WalkToPoint(GameObject.Find("OpposingSquareLowBack").transform.localPosition, 0f);
        GetNPC("Nugget").WalkToPoint(GameObject.Find("DodgeballSquareMidBack").transform.localPosition, 0f, delegate
        {
            GetNPC("Nugget").Interact(10);
        });
        this.player.WalkToPoint(GameObject.Find("DodgeballSquareMidFront").transform.localPosition, 0f);
    }

    /// <summary>
    /// Opens Monty's cannon and sets 62 as its death index. FindObjectOfType is called for each
    /// line.
    /// </summary>
    private void OpenCannonGym()
    {
        FindObjectOfType<Monty>().OpenCannon();
        FindObjectOfType<Monty>().SetCannonDeathIndex(62);
    }

    private void FireCannon()
    {
        FindObjectOfType<Monty>().FireCannon();
    }

    /// <summary>
    /// Gym entry. Looks up the PlayerController again so this.player is set for both branches. A
    /// paid lab fee skips the gym: the player is placed in the science classroom facing right, the
    /// camera is refreshed, lights switch from gym to lab, the apple panel is refreshed and the
    /// state is NullState.
    /// </summary>
    public void CheckPaidLab()
    {
        this.player = FindObjectOfType<PlayerController>();
        if (EnvironmentController.Instance.ContainsFlag(Flag.PaidLabFee))
        {
            EnvironmentController.Instance.SetCharacterRoom(this.player.transform, Room.ScienceClassroom, new Vector3(-2.237f, -0.6398f, -0.697f));
            this.player.SetDirection(right);
            FindObjectOfType<CameraController>().RefreshScreen(EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).transform);
            this.player.SetPlayerState(PlayerState.NullState);
            EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).SetLights(true);
            EnvironmentController.Instance.GetRoomEventManager(Room.Gym).SetLights(false);
            UI.RefreshApplePanel();
        }
        else
        {
            // Without the fee: the elevator-key conversation (155) beats the hair-cut one (150),
            // otherwise the current conversation is kept. Interact is queued for gym start and the
            // gym outfit is applied.
            if (EnvironmentController.Instance.ContainsFlag(Flag.MontyGaveElevatorKey))
            {
                this.SetCurrentConversation(155);
            }
            else if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherCutNuggetHair))
            {
                this.SetCurrentConversation(150);
            }
            EnvironmentController.Instance.GetRoomEventManager(Room.Gym).AddStartAction(this.Interact, true);
            this.player.ApplyOutfit(player.gymClothes);
        }
    }

    public void StartSupport()
    {
        this.Interact();
    }

    /// <summary>
    /// Several walks are issued at once. Only the teacher's callback releases the player, and only
    /// if Felix has not started the Monty deal; otherwise Felix walks to the player and opens
    /// dialogue 9. If the janitor's Penny stairs flag is set, the walkie-talkie dialogue 500 plays
    /// as well.
    /// </summary>
    private void WalkToBleachers()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        this.WalkToPoint(new Vector3(1.2f, -0.065f, -0.12f), 2f, delegate()
        {
            if (!EnvironmentController.Instance.ContainsFlag(Flag.FelixStartedMontyDeal))
            {
                this.player.SetPlayerState(PlayerState.WalkState);
            }
            else
            {
                NPCManager.instance.GetNPC("Felix").WalkToPlayer(delegate
                {
                    GetNPC("Felix").Interact(9);
                });
            }
            if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorPennyFellDownStairs))
            {
                AudioController.instance.PlaySound("WalkieTalkie");
                GetNPC("Janitor").Interact(500);
            }
        });
        NPCManager.instance.GetNPC("Carla").WalkToPoint(new Vector3(-1.291f, -0.546f, -0.6f), 0f, delegate
        {
            GetNPC("Carla").SetAnimatorBool("Pull", true);
            GetNPC("Carla").dontTurnAround = true;
        });
        NPCManager.instance.GetNPC("Jerome").WalkToPoint(new Vector3(-1.51f, -0.546f, -0.6f), 0f, delegate
        {
            GetNPC("Jerome").SetDirection(right);
            GetNPC("Jerome").SetAnimatorBool("Pull", true);
            GetNPC("Jerome").dontTurnAround = true;
        });
        // Before Felix finishes recess, Ted waits for the bottom ball and picks it up while Felix
        // walks nearby. Afterwards Ted just stands facing right.
        if (!EnvironmentController.Instance.ContainsFlag(Flag.FelixCompletedRecess))
        {
            NPCManager.instance.GetNPC("Ted").WalkToPoint(new Vector3(0.125f, -0.812f, -0.87f), 0f, delegate
            {
                StartCoroutine(FindObjectOfType<Ted>().WaitToGetBall());
                NPCManager.instance.GetNPC("Ted").PickUpItem(GameObject.Find("DodgeballBottom"));
            });
            NPCManager.instance.GetNPC("Felix").WalkToPoint(new Vector3(0.31f, -1f, -1.05f), 0f);
        }
        else
        {
            NPCManager.instance.GetNPC("Ted").WalkToPoint(new Vector3(-0.3f, -1f, -1f), 0f, delegate
            {
                GetNPC("Ted").SetDirection(right);
            });
        }
        if (!EnvironmentController.Instance.ContainsFlag(Flag.NuggetBangedHeadToDeath))
        {
            GetNPC("Nugget").WalkToPoint(new Vector3(-1.45f, 0.527f, 0.467f), 0f);
        }
        GetNPC("Buggs").WalkToPoint(new Vector3(2f, -0.041f, -0.1f), 0f);
    }

    /// <summary>
    /// Turning is locked only around the Interact call. The hit animation is then chosen from the
    /// current facing. Example: after SetDirection(right), localScale.x is -1, so HitInHead is set
    /// to 2; facing left gives x = 1 and HitInHead 1.
    /// </summary>
    public void GetHitByBasketball()
    {
        this.SetCameraTarget();
        this.dontTurnAround = true;
        this.Interact(40);
        this.dontTurnAround = false;
        if (this.transform.localScale.x == -1f)
        {
            this.pAnimator.SetInteger("HitInHead", 2);
        }
        else
        {
            this.pAnimator.SetInteger("HitInHead", 1);
        }
    }

    private void WalkToJeromeAndCarla()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        this.WalkToPoint(new Vector3(-1.3f, -0.3f), 0f, delegate
        {
            this.Interact(41);
        });
    }

    /// <summary>
    /// Walks to Jerome, then starts the attack with Jerome as the animation target.
    /// </summary>
    private void GoHitJerome()
    {
        this.WalkToPoint(new Vector3(-1.31f, -0.5f), 0f, delegate
        {
            this.StartHittingChild("Jerome");
        });
    }

    /// <summary>
    /// Stops attacking and faces right while Jerome walks out of the gym. He reappears in the dumb
    /// classroom dead: fall animation, blood particles, JeromeDead flag, dead face, conversation 1
    /// and the stick sprite shown.
    /// </summary>
    private void JeromeLeave()
    {
        this.pAnimator.SetBool("IsAttacking", false);
        this.SetDirection(right);
        GetNPC("Jerome").WalkToPoint(new Vector3(2.395f, -0.454f), 1.75f, delegate()
        {
            EnvironmentController.Instance.SetCharacterRoom(GetNPC("Jerome").transform, Room.DumbClassroom, new Vector3(0.29f, -0.585f));
            GetNPC("Jerome").SetDirection(left);
            GetNPC("Jerome").SetAnimatorTrigger("FallDown", 2);
            GameObject.Find("JeromeBloodStream").GetComponent<ParticleSystem>().Play();
            EnvironmentController.Instance.AddFlag(Flag.JeromeDead);
            GetNPC("Jerome").SetFacialExpression(FacialExpression.Dead);
            GetNPC("Jerome").SetCurrentConversation(1);
            GameObject.Find("JeromeStick").GetComponent<SpriteRenderer>().enabled = true;
        });
    }

    /// <summary>
    /// TeacherLeftGym is set right away, before the walk ends, so CheckLeaveGym treats the teacher
    /// as gone straight away. On arrival she is placed tired in the dumb classroom and Carla opens
    /// dialogue 10. EndDayDumbClassGym is queued as that room's action.
    /// </summary>
    private void TeacherLeaveGym()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        this.SetCameraTarget();
        this.WalkToPoint(new Vector3(2.395f, -0.454f, -0.454f), 2.25f, delegate
        {
            EnvironmentController.Instance.SetCharacterRoom(this.transform, Room.DumbClassroom, new Vector3(0, -0.6f));
            GetNPC("Carla").Interact(10);
            this.ClearCameraTarget();
            this.SetAnimatorTrigger("Tired", 1f);
            this.SetCurrentConversation(150);
            EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddRoomAction(4, this.face, this.EndDayDumbClassGym);
        });
        EnvironmentController.Instance.AddFlag(Flag.TeacherLeftGym);
    }

    /// <summary>
    /// Support bell. If the teacher is elsewhere she enters the gym from Downstairs facing left and
    /// uses dialogue 101. If she is already in the gym she uses 100. Both start after 1 second.
    /// </summary>
    public void EndSupport()
    {
        AudioController.instance.PlaySound("Bell");
        this.player.SetPlayerState(PlayerState.AnimState);
        if (this.GetCurrentRoom() != Room.Gym)
        {
            EnvironmentController.Instance.SetCharacterRoom(this.transform, Room.Gym, Room.Downstairs);
            this.SetDirection(left);
            this.StartWaitToInteract(1f, 101);
        }
        else
        {
            this.StartWaitToInteract(1f, 100);
        }
    }

    /// <summary>
    /// With the teacher still in the gym, she blocks the exit (dialogue 30). Once she has left,
    /// Felix decides. Before he finishes recess, or once he allows it, the player fades to
    /// Downstairs. If Nugget gave the arm, Felix walks over and opens dialogue 30; otherwise he
    /// opens 29 where he stands.
    /// </summary>
    public void CheckLeaveGym()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherLeftGym))
        {
            if (!EnvironmentController.Instance.ContainsFlag(Flag.FelixCompletedRecess))
            {
                EnvironmentController.Instance.FadeOutRoom(Room.Downstairs);
            }
            else if (EnvironmentController.Instance.ContainsFlag(Flag.FelixAllowPlayerToLeaveGym))
            {
                EnvironmentController.Instance.FadeOutRoom(Room.Downstairs);
            }
            else if (EnvironmentController.Instance.ContainsFlag(Flag.NuggetGaveArm))
            {
                GetNPC("Felix").WalkToPlayer();
                GetNPC("Felix").Interact(30);
            }
            else
            {
                GetNPC("Felix").Interact(29);
            }
        }
        else
        {
            this.Interact(30);
        }
    }

    /// <summary>
    /// End-of-day bell in the dumb classroom: the player is locked and dialogue 250 opens after 1
    /// second.
    /// </summary>
    private void EndDayDumbClassGym()
    {
        AudioController.instance.PlaySound("Bell");
        this.player.SetPlayerState(PlayerState.AnimState);
        this.StartWaitToInteract(1f, 250);
    }

    private void ChangeToEndTime()
    {
        EnvironmentController.Instance.FadeOutScene("EndTime");
    }

    /// <summary>
    /// Walks the teacher to the room origin with a 2 s delay, camera following, then opens dialogue
    /// 701.
    /// </summary>
    private void PanToTeacher()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        this.SetCameraTarget();
        this.WalkToPoint(new Vector3(0f, 0f, 0f), 2f, delegate()
        {
            this.Interact(701);
        });
    }

    private void RunToPlayerEndDay()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        this.WalkToPoint(new Vector3(0.35f, -0.75f, -0.78f), 1f, delegate()
        {
            this.Interact(702);
        });
    }

    private void GivePill()
    {
        EnvironmentController.Instance.UseItem(Item.Pill);
        this.SetFacialExpression(FacialExpression.Neutral, "ClearFace");
    }

    /// <summary>
    /// Unlocks the Penny controller before adding it to the inventory.
    /// </summary>
    private void GetPennyRemote()
    {
        EnvironmentController.Instance.SetUnlockedItem(Item.PennyController);
        EnvironmentController.Instance.GetItem(Item.PennyController);
    }

    /// <summary>
    /// Walks the teacher down to y = -3, below the visible area, after a 2 second delay.
    /// </summary>
    private void WalkOffScreenEndDay()
    {
        this.WalkToY(-3f, 2f);
    }

    /// <summary>
    /// The player is walked off the bottom of the screen while the end-of-day UI opens; the UI is
    /// not waiting for the walk.
    /// </summary>
    private void EndDayTeacher()
    {
        this.player.SetPlayerState(PlayerState.AnimState);
        this.player.WalkToPoint(new Vector3(0, -1.6f), 0f);
        UI.OpenEndDay();
    }

    private void NoPillsEnd()
    {
        this.SetFacialExpression(FacialExpression.Sad, "Crying");
    }

    /// <summary>
    /// Locks turning and walks straight to Nugget, then opens dialogue 201.
    /// </summary>
    private void WalkToNuggetEndWorld()
    {
        this.dontTurnAround = true;
        this.player.SetPlayerState(PlayerState.AnimState);
        this.WalkStraightLine(new Vector3(-0.048f, -0.8f), 1f, delegate()
        {
            this.Interact(201);
        });
    }

    /// <summary>
    /// Lightning death. End-world audio starts and the player is locked. The teacher's skinned mesh
    /// is hidden and replaced by the exploded body placed at her local position with a force
    /// applied. Shadow collisions are turned on, and the sprite order drops to -20 with the scorch
    /// mark shown. The lightning bolt is moved to her world position.
    /// </summary>
    private void GetStruckByLightning()
    {
        AudioController.instance.StartEndWorld();
        this.player.SetPlayerState(PlayerState.AnimState);
        ExplodedBodyBehavior explodedBody = GameObject.Find("TeacherExplodedBody").GetComponent<ExplodedBodyBehavior>();
        this.EnableShadowCollisions();
        this.SetSpriteOrder(-20);
        this.HideShadow();
        this.ShowScorchMark();
        base.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
        explodedBody.SetPosition(this.transform.localPosition);
        explodedBody.ApplyForce();
        StartCoroutine(WaitStopPhysics());
        GameObject.Find("LightningBolt").transform.position = this.transform.position;
    }

    /// <summary>
    /// After 3 s the shadow and exploded-body collisions are turned off and the janitor opens
    /// dialogue 75.
    /// </summary>
    private IEnumerator WaitStopPhysics()
    {
        yield return new WaitForSeconds(3);
        DisableShadowCollision();
        GameObject.Find("TeacherExplodedBody").GetComponent<ExplodedBodyBehavior>().CancelCollisions();
        GetNPC("Janitor").Interact(75);
    }

    /// <summary>
    /// Sets the animation-event target before turning IsAttacking on, so the hit events of the
    /// attack apply to the named character.
    /// </summary>
    public void StartHittingChild(string x)
    {
        this.pAnimationEvents.SetTargetCharacter(x);
        this.SetAnimatorBool("IsAttacking", true);
    }

    /// <summary>
    /// Same attack, but with an empty target name passed to the animation events.
    /// </summary>
    public void StartHittingChildNoFlinch()
    {
        this.pAnimationEvents.SetTargetCharacter(string.Empty);
        this.SetAnimatorBool("IsAttacking", true);
    }

}
