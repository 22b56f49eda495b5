/*
 * Drives one teacher NPC through the school day by registering handlers with per-room event
 * managers and choosing his conversation from global state. CheckStatus runs with the current
 * TimeOfDay, reads flags and items from EnvironmentController, and registers room action slots,
 * start actions and next-room actions on the rooms involved. The other methods are single scene
 * steps. Each one continues a scene by walking characters with completion callbacks, waiting in
 * coroutines or StartWaitToInteract, adding further room actions, or setting flags. Scenes put the
 * player in AnimState while they play and return WalkState when control goes back. Deaths go
 * through Shoot.
 */
using Rewired;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ScienceTeacher : NPCBehavior
{
    /// <summary>
    /// Body sprite that PutOnJetPack puts on the Body renderer under ScienceTeacherRoot.
    /// </summary>
    public Sprite jetPack;
    public Sprite sleepingBody;
    public Sprite angryBody;

    /// <summary>
    /// Sets up his handlers for one period of the day. Only the morning, lunch, recess and support
    /// values have a case, so any other TimeOfDay registers nothing.
    /// </summary>
    public override void CheckStatus(TimeOfDay t)
    {
        switch (t)
        {
            // In the morning, the science room is set up for one of two starts: a smart-class
            // start that ends at slot 4, or a kick-out start. In both cases Carla's assessment is
            // placed in slot 0.
            case TimeOfDay.MorningTime:
                {
                    if (EnvironmentController.Instance.ContainsFlag(Flag.StartInSmartClass))
                    {
                        // Slot 4 of the science room ends the class in the smart-class start.
                        // Otherwise the kick-out trigger and a one-shot start action that arms it
                        // on the next entry are used instead.
                        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(4, face, EndSmartClass);
                    }
                    else
                    {
                        // Turns on the kick-out trigger collider in the science room. Only the
                        // non-smart-class start does this.
                        GameObject.Find("DannerKickOutTrigger").GetComponent<BoxCollider2D>().enabled = true;
                        // true makes the room's start function one-shot: it sets up the kick-out
                        // on the next entry and is then cleared; NullifyKickOutEvent re-arms it.
                        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddStartAction(AddKickOutEvent, true);
                    }
                    // Slot 0 runs CarlaStartAssessment when it plays out.
                    // CarlaStartAssessmentInactive is the second handler; it puts Jerome and Felix
                    // back at their start positions and moves Felix to conversation 1.
                    EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(0, GetNPC("Carla").face, CarlaStartAssessment,CarlaStartAssessmentInactive);
                    break;
                }
            // At lunch he talks on each entry to the lounge, and slot 2 of the cafeteria moves him
            // through the cafeteria and on to the science room.
            case TimeOfDay.LunchTime:
                {
                    // This start action has no one-shot argument. WalkThroughCafeteria removes it
                    // again by the same Interact method group.
                    EnvironmentController.Instance.GetRoomEventManager(Room.Lounge).AddStartAction(Interact);
                    // Once the mission flag is set, lunch talks start at conversation 10 instead
                    // of his default.
                    if (EnvironmentController.Instance.ContainsFlag(Flag.DannerStartedMission))
                    {
                        SetCurrentConversation(10);
                    }
                    EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddRoomAction(2, face, WalkThroughCafeteria);
                    break;
                }
            case TimeOfDay.RecessTime:
                {
                    // Holding the yellow flower hides the lounge copy of it, so the flower does
                    // not appear both in the inventory and in the room.
                    if (EnvironmentController.Instance.HasItem(Item.YellowFlower))
                    {
                        GameObject.Find("LoungeFlower").GetComponent<SpriteRenderer>().enabled = false;
                    }
                    // Recess splits first on whether he is dead. If he is alive, the study hall
                    // setup follows. If BillyKilledDanner is set, the lounge is shown as a
                    // destroyed scene.
                    if (!EnvironmentController.Instance.ContainsFlag(Flag.BillyKilledDanner))
                    {
                        // When forced to study hall, the dumb classroom opens with StartStudyHall
                        // once, and slot 4 of the science room catches the player there with
                        // EnterScienceRecess.
                        if (EnvironmentController.Instance.ContainsFlag(Flag.ForceToStudyHall))
                        {
                            EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddStartAction(StartStudyHall, true);
                            EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(4, face, EnterScienceRecess);
                        }
                        else
                        {
                            // Without the forced study hall, slot 0 makes him leave for the boys'
                            // bathroom. The one-shot CheckNoAction only talks if he is still in
                            // the room when it runs.
                            EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddRoomAction(0, face, LeaveStudyHall,LeaveStudyHallInactive);
                            EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddStartAction(CheckNoAction, true);
                        }
                        // The next action in the dumb classroom depends on whether Carla started
                        // the food fight. Without it he runs conversation 5. With it he begins the
                        // sleep conversation (12).
                        if (!EnvironmentController.Instance.ContainsFlag(Flag.CarlaStartedFoodFight))
                        {
                            EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddNextRoomAction(face, delegate
                            {
                                Interact(5);
                            });
                        }
                        else
                        {
                            EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddNextRoomAction(face, BeginSleepConversation);
                        }
                    }
                    else
                    {
                        // With him dead he is moved to y 100, and the lounge table is swapped for
                        // its destroyed sprite.
                        SetPosition(0, 100, 0);
                        GameObject.Find("LoungeTableDestroyed").GetComponent<SpriteRenderer>().enabled = true;
                        GameObject.Find("LoungeTable").GetComponent<SpriteRenderer>().enabled = false;
                        // Every sprite, particle system and collider under DeadDannerScene is
                        // turned on, so the whole scene appears, animates and can be interacted
                        // with.
                        Transform sceneRoot = GameObject.Find("DeadDannerScene").transform;
                        SpriteRenderer[] renderers = sceneRoot.GetComponentsInChildren<SpriteRenderer>();
                        ParticleSystem[] particles = sceneRoot.GetComponentsInChildren<ParticleSystem>();
                        BoxCollider2D[] colliders = sceneRoot.GetComponentsInChildren<BoxCollider2D>();
                        foreach (SpriteRenderer r in renderers)
                        {
                            r.enabled = true;
                        }
                        foreach (ParticleSystem p in particles)
                        {
                            p.Play();
                        }
                        foreach (BoxCollider2D c in colliders)
                        {
                            c.enabled = true;
                        }
                    }
                    break;
                }
            // The support period applies only while Monty is not stuck upstairs. It sets a
            // one-shot talk on entry to the science room and a slot 4 bell that ends the class.
            case TimeOfDay.SupportTime:
                {
                    if (EnvironmentController.Instance.HasItem(Item.YellowFlower))
                    {
                        GameObject.Find("LoungeFlower").GetComponent<SpriteRenderer>().enabled = false;
                    }
                    if (!EnvironmentController.Instance.ContainsFlag(Flag.MontyStuckUpstairs))
                    {
                        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddStartAction(Interact,true);
                        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(4, face, EndScienceSupport);
                        // The lesson variants are checked in a fixed order: magnets, then
                        // chemistry, then robotics, then the started mission, then the default
                        // 200. If several flags are set, the first match wins. Each equipment
                        // variant parks the potted plant at y 100 and puts its own prop at the
                        // same local spot (-1.885, -0.64).
                        if (EnvironmentController.Instance.ContainsFlag(Flag.ChangeToMagnets))
                        {
                            GameObject.Find("PottedPlant").transform.position = new Vector3(0, 100, 0);
                            GameObject.Find("MagnetBase").transform.localPosition = new Vector3(-1.885f, -0.64f, 0);
                            SetCurrentConversation(600);
                        }
                        else if (EnvironmentController.Instance.ContainsFlag(Flag.ChangeToChemistry))
                        {
                            GameObject.Find("PottedPlant").transform.position = new Vector3(0, 100, 0);
                            GameObject.Find("ChemistrySet").transform.localPosition = new Vector3(-1.885f, -0.64f, 0);
                            // Chemistry uses conversation 700 only while neither the wheelchair
                            // flag nor the elevator key flag is set. Either flag switches it to
                            // 1700.
                            if (!EnvironmentController.Instance.ContainsFlag(Flag.UnscrewedMontyWheelchair) && !EnvironmentController.Instance.ContainsFlag(Flag.MontyGaveElevatorKey))
                            {
                                SetCurrentConversation(700);
                            }
                            else
                            {
                                SetCurrentConversation(1700);
                            }
                        }
                        else if (EnvironmentController.Instance.ContainsFlag(Flag.ChangeToRobotics))
                        {
                            GameObject.Find("PottedPlant").transform.position = new Vector3(0, 100, 0);
                            GameObject.Find("HydraulicPress").transform.localPosition = new Vector3(-1.885f, -0.64f, 0);
                            SetCurrentConversation(800);
                        }
                        else if (EnvironmentController.Instance.ContainsFlag(Flag.DannerStartedMission))
                        {
                            // CheckFlowers runs before conversation 500 is chosen, so
                            // DannerCollectedAllFlowers is already set when it applies.
                            CheckFlowers();
                            SetCurrentConversation(500);
                        }
                        else
                        {
                            SetCurrentConversation(200);
                        }
                    }
                    break;
                }
        }
    }

    private void GetFlowerBook()
    {
        EnvironmentController.Instance.GetItem(Item.FlowerBook);
    }

    /// <summary>
    /// Places the player directly in the science room when the day starts in the smart class. The
    /// lights are turned on there and off in the dumb classroom, and StartMorning is queued once as
    /// the room's start action. The player is set to NullState until that start action runs.
    /// </summary>
    public void CheckStartInSmartClass()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.StartInSmartClass))
        {
            EnvironmentController.Instance.SetCharacterRoom(player.transform, Room.ScienceClassroom, new Vector3(0.070f, -0.800f, -0.008f));
            UI.RefreshApplePanel();
            FindObjectOfType<CameraController>().RefreshScreen(EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).transform);
            player.SetPlayerState(PlayerState.NullState);
            EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddStartAction(StartMorning, true);
            EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).SetLights(true);
            EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).SetLights(false);
        }
    }

    /// <summary>
    /// Start action for the kick-out start. It prepares conversation 50 and sets the next room
    /// action. If that action plays, he yells. If it is skipped, NullifyKickOutEvent queues this
    /// method again as a one-shot start action, so the kick-out waits for a later entry.
    /// </summary>
    private void AddKickOutEvent()
    {
        SetCurrentConversation(50);
        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddNextRoomAction(face, YellAtForEnteringScience, NullifyKickOutEvent);
    }

    private void NullifyKickOutEvent()
    {
        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddStartAction(AddKickOutEvent, true);
    }

    /// <summary>
    /// Chooses the line by EnvironmentController.currentActions: 0 gives conversation 53, and any
    /// other count gives 50.
    /// </summary>
    public void YellAtForEnteringScience()
    {
        SetCameraTarget();
        if (EnvironmentController.Instance.currentActions == 0)
        {
            Interact(53);
        }
        else
        {
            Interact(50);
        }
    }

    /// <summary>
    /// Rings the bell and runs conversation 54 after a one-second wait. The player is locked in
    /// AnimState first so the bell scene cannot be walked out of.
    /// </summary>
    private void RingBellDuringKickOut()
    {
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("Bell");
        StartWaitToInteract(1, 54);
    }

    /// <summary>
    /// Runs as the science room's start action after a kick-out. He walks to (-0.96, -1.11) at
    /// speed 1.5 and talks with conversation 51 on arrival.
    /// </summary>
    private void ReenterScienceClass()
    {
        player.SetPlayerState(PlayerState.AnimState);
        SetCameraTarget();
        WalkToPoint(new Vector3(-0.960f, -1.110f), 1.5f, delegate
        {
            Interact(51);
        });
    }

    /// <summary>
    /// Sends the player upstairs and then registers ReenterScienceClass. That start action has no
    /// one-shot argument, so it is set again on each kick-out.
    /// </summary>
    private void KickOutOfScience()
    {
        ClearCameraTarget();
        EnvironmentController.Instance.FadeOutRoom(Room.Upstairs);
        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddStartAction(ReenterScienceClass);
    }

    private void ShootPlayerReenterScience()
    {
        Shoot("Player", 4);
    }

    public void StartMorning()
    {
        SetCameraTarget();
        Interact();
    }

    /// <summary>
    /// Decides what happens when the player leaves the science room. Outside the smart-class start
    /// the player just fades to Upstairs. In the smart class, before the assessment he gets
    /// conversation 10; after it, 76 if LeftScienceOnce is already set.
    /// </summary>
    public void CheckLeaveSmartClassroom()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.StartInSmartClass))
        {
            SetStoreConversation();
            SetCameraTarget();
            if (EnvironmentController.Instance.ContainsFlag(Flag.TookAssessment))
            {
                if (!EnvironmentController.Instance.ContainsFlag(Flag.LeftScienceOnce))
                {
                    // The first leave after the assessment depends on who follows the player. With
                    // Carla following he gets conversation 15 and LeftScienceOnce is set, so the
                    // next leave goes to 76. Otherwise he gets 12, the flag stays unset, and this
                    // check repeats on the next leave.
                    if (EnvironmentController.Instance.GetFollowerName() == "Carla")
                    {
                        Interact(15);
                        EnvironmentController.Instance.AddFlag(Flag.LeftScienceOnce);
                    }
                    else
                    {
                        Interact(12);
                    }
                }
                else
                {
                    Interact(76);
                }
            }
            else
            {
                Interact(10);
            }
        }
        else
        {
            EnvironmentController.Instance.FadeOutRoom(Room.Upstairs);
        }
    }


    private void ChangeToUpstairs()
    {
        ClearCameraTarget();
        EnvironmentController.Instance.FadeOutRoom(Room.Upstairs);
    }

    /// <summary>
    /// Walks him, Jerome and Felix to their assessment spots. Player control comes back only in
    /// Felix's arrival callback, so the player stays in AnimState until Felix arrives.
    /// </summary>
    private void StartDailyAssessments()
    {
        ClearCameraTarget();
        player.SetPlayerState(PlayerState.AnimState);
        WalkToPoint(new Vector2(1.938f, -0.187f), 1f);
        GetNPC("Jerome").WalkToPoint(new Vector2(1.595f, -0.080f), 1);
        GetNPC("Felix").WalkToPoint(new Vector2(1.091f, -0.080f), 1, delegate
        {
            player.SetPlayerState(PlayerState.WalkState);
        });
    }
    /// <summary>
    /// Moves Felix to conversation 1 only if he is still on node 0. After Jerome arrives, he talks
    /// (conversation 20), Jerome faces right and becomes the camera target, and Carla walks up.
    /// </summary>
    private void CarlaStartAssessment()
    {
        player.SetPlayerState(PlayerState.AnimState);
        if (GetNPC("Felix").GetCurrentConversation().NodeID == 0)
        {
            GetNPC("Felix").SetCurrentConversation(1);
        }
        GetNPC("Felix").WalkToPoint(new Vector2(0.850f, -0.350f), 0.5f);
        GetNPC("Jerome").WalkToPoint(new Vector2(1.664f, -0.346f), .5f, delegate
        {
            Interact(20);
            GetNPC("Jerome").SetDirection(right);
            GetNPC("Carla").WalkToPoint(new Vector2(1.155f, -0.080f), 1);
            GetNPC("Jerome").SetCameraTarget();
        });
    }
    private void CarlaStartAssessmentInactive()
    {
        GetNPC("Jerome").ReturnToStartPos();
        GetNPC("Felix").ReturnToStartPos();
        GetNPC("Felix").SetCurrentConversation(1);
    }
    /// <summary>
    /// Walks Jerome back. In his arrival callback the player gets control again and the Computer2
    /// collider is turned on, so that computer becomes usable only after the scene.
    /// </summary>
    private void SendJeromeBack()
    {
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Jerome").WalkToPoint(new Vector2(1.150f, -0.357f), 0.5f, delegate
        {
            player.SetPlayerState(PlayerState.WalkState);
            GameObject.Find("Computer2").GetComponent<BoxCollider2D>().enabled = true;
            ClearCameraTarget();
        });
    }

    private void GetToiletPaper()
    {
        EnvironmentController.Instance.GetItem(Item.ToiletPaper);
    }

    private void GetSprayBottle()
    {
        EnvironmentController.Instance.GetItem(Item.SprayBottle);
    }

    private void MontyAndPennyStartAssessment()
    {

    }

    /// <summary>
    /// Slot 4 bell for the smart class. Being on the science top shelf picks conversation 31
    /// instead of 30, each after a one-second wait.
    /// </summary>
    private void EndSmartClass()
    {
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("Bell");
        if (EnvironmentController.Instance.ContainsFlag(Flag.OnScienceTopShelf))
        {
            StartWaitToInteract(1, 31);
        }
        else
        {
            StartWaitToInteract(1, 30);
        }
    }

    private void ChangeToLunch()
    {

        EnvironmentController.Instance.FadeOutScene(TimeOfDay.LunchTime);
    }

    /// <summary>
    /// Sets his next action in the lounge to conversation 15.
    /// </summary>
    private void AddKickOutOfLounge()
    {
        EnvironmentController.Instance.GetRoomEventManager(Room.Lounge).AddNextRoomAction(face, delegate
        {
            Interact(15);
        });
    }

    /// <summary>
    /// Fades the player to the cafeteria and puts him back at pStartPos once the fade callback
    /// runs.
    /// </summary>
    private void KickOutofLounge()
    {
        EnvironmentController.Instance.FadeOutRoom(Room.Cafeteria, delegate
        {
            SetPosition(pStartPos);
        });
    }
    /// <summary>
    /// Same as KickOutofLounge, but the player is also placed at local (-0.425, -1) in the
    /// cafeteria.
    /// </summary>
    private void KickOutofLoungeHole()
    {
        EnvironmentController.Instance.FadeOutRoom(Room.Cafeteria, delegate
        {
            SetPosition(pStartPos);
            player.transform.localPosition = new Vector3(-0.425f, -1f);
        });
    }
    private void GetScienceKey()
    {
        EnvironmentController.Instance.GetItem(Item.ScienceKey);
    }

    /// <summary>
    /// Runs from cafeteria slot 2. It first removes the lounge talk added at lunch so he no longer
    /// greets there. He is placed in the cafeteria as if coming from the lounge, walks to (1.9,
    /// -1.26) at speed 3, and on arrival is moved into the science room as if from Upstairs, while
    /// the player regains control.
    /// </summary>
    public void WalkThroughCafeteria()
    {
        EnvironmentController.Instance.GetRoomEventManager(Room.Lounge).RemoveStartAction(Interact);
        player.SetPlayerState(PlayerState.AnimState);
        SetCameraTarget();
        EnvironmentController.Instance.SetCharacterRoom(transform, Room.Cafeteria, Room.Lounge);
        WalkToPoint(new Vector3(1.9f, -1.26f, -1.32f), 3f, delegate
        {
            ClearCameraTarget();
            player.SetPlayerState(PlayerState.WalkState);
            EnvironmentController.Instance.SetCharacterRoom(transform, Room.ScienceClassroom, Room.Upstairs);
        });

    }

    /// <summary>
    /// If the player stands right of x 0.5 he walks to the player before conversation 101.
    /// Otherwise 101 runs after a one-second wait where he stands. For example, a player at x 0.7
    /// is walked to, and a player at x 0.3 is not.
    /// </summary>
    private void WalkToPlayerScienceLunch()
    {
        player.SetPlayerState(PlayerState.AnimState);
        if (player.transform.localPosition.x > 0.5f)
        {
            WalkToPoint(new Vector3(0.469f, -0.718f), 0, delegate
            {
                Interact(101);
                ClearCameraTarget();
            });
        }
        else
        {
            player.SetPlayerState(PlayerState.AnimState);
            StartWaitToInteract(1, 101);
        }
    }

    /// <summary>
    /// Sets both study hall flags and then fades to recess. The recess branch of CheckStatus and
    /// CheckStudyHall both read ForceToStudyHall.
    /// </summary>
    private void ChangeToStudyHall()
    {
        EnvironmentController.Instance.AddFlag(Flag.ForceToStudyHall);
        EnvironmentController.Instance.AddFlag(Flag.JeromeHasStudyHall);
        EnvironmentController.Instance.FadeOutScene(TimeOfDay.RecessTime);
    }

    /// <summary>
    /// With ForceToStudyHall set, the player starts recess seated in the dumb classroom at (0.564,
    /// -0.552), facing right. That point lies inside the seat box that ReturnToStudyHall and
    /// EndSleepStudyHall test.
    /// </summary>
    public void CheckStudyHall()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.ForceToStudyHall))
        {
            FindObjectOfType<CameraController>().RefreshScreen(EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).transform);
            player.SetPlayerState(PlayerState.NullState);
            EnvironmentController.Instance.SetCharacterRoom(player.transform, Room.DumbClassroom, new Vector3(0.564f, -0.552f, -0.611f));
            EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).SetLights(true);
            EnvironmentController.Instance.GetRoomEventManager(Room.Recess).SetLights(false);
            player.SetDirection(right);
            UI.RefreshApplePanel();
        }
    }

    public void StartStudyHall()
    {
        if (!EnvironmentController.Instance.ContainsFlag(Flag.CarlaStartedFoodFight))
        {
            Interact(0);
        }
        else
        {
            Interact(10);
        }
    }

    /// <summary>
    /// Sets tableBig to sorting order -1, which draws it behind sprites with higher orders, and
    /// then runs death 15.
    /// </summary>
    private void KillPlayerStudyHall()
    {
        GameObject.Find("tableBig").GetComponent<SpriteRenderer>().sortingOrder = -1;
        Shoot("Player", 15);
    }

    /// <summary>
    /// Starts the coroutine that watches for the player moving during study hall.
    /// </summary>
    private void WaitForPlayerMovement()
    {
        StartCoroutine(PlayerMovementCoroutine());
    }
    /// <summary>
    /// Polls Rewired player 0 each frame while currentActions is 5 or the game is paused. Any
    /// non-zero raw horizontal or vertical input outside the pause state runs conversation 7 once
    /// and ends the loop. If currentActions changes while not paused, the loop ends with no
    /// conversation.
    /// </summary>
    private IEnumerator PlayerMovementCoroutine()
    {
        Rewired.Player mInput = ReInput.players.GetPlayer(0);
        while (EnvironmentController.Instance.currentActions == 5 || player.GetPlayerState() == PlayerState.PauseState)
        {
            if (mInput.GetAxisRaw("Horizontal") != 0 || mInput.GetAxisRaw("Vertical") != 0)
            {
                if (player.GetPlayerState() != PlayerState.PauseState)
                {
                    Interact(7);
                    yield break;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Active version of leaving study hall. After he walks to (-1.9, -1.2), he is moved into the
    /// boys' bathroom and stays facing as he is. Slot 4 of the dumb classroom then brings him back,
    /// and the bathroom opens once with StartYellAtMonitor.
    /// </summary>
    public void LeaveStudyHall()
    {
        player.SetPlayerState(PlayerState.AnimState);
        SetCameraTarget();
        WalkToPoint(new Vector3(-1.9f, -1.2f, -1.17f), 0, delegate
        {
            dontTurnAround = true;
            EnvironmentController.Instance.SetCharacterRoom(transform, Room.BathroomBoy, new Vector3(0, -0.75f));
            EnvironmentController.Instance.AddFlag(Flag.DannerLeftStudyHall);
            player.SetPlayerState(PlayerState.WalkState);
            ClearCameraTarget();
            EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddRoomAction(4, face, ReturnToStudyHall);
            EnvironmentController.Instance.GetRoomEventManager(Room.BathroomBoy).AddStartAction(StartYellAtMonitor, true);
            // If the janitor gave the chainsaw, a walkie-talkie sound plays and the janitor runs
            // conversation 300 during this scene.
            if (EnvironmentController.Instance.ContainsFlag(Flag.JanitorGaveChainsaw))
            {
                AudioController.instance.PlaySound("WalkieTalkie");
                GetNPC("Janitor").Interact(300);
            }
            // Slot 4 of six other rooms gets a catcher. Each catcher places him in that room as if
            // arriving from a neighbouring one (for example Cafeteria from Downstairs, Upstairs
            // from Downstairs), so the player is caught in whichever of these rooms they are in
            // when the slot plays.
            EnvironmentController.Instance.GetRoomEventManager(Room.Downstairs).AddRoomAction(4,face,delegate
            {
                StudyHallCatcher(Room.Downstairs, Room.BathroomBoy);
            });
            EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddRoomAction(4, face, delegate
            {
                StudyHallCatcher(Room.Cafeteria, Room.Downstairs);
            });
            EnvironmentController.Instance.GetRoomEventManager(Room.Lounge).AddRoomAction(4, face, delegate
            {
                StudyHallCatcher(Room.Lounge, Room.Cafeteria);
            });
            EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).AddRoomAction(4, face, delegate
            {
                StudyHallCatcher(Room.Upstairs, Room.Downstairs);
            });
            EnvironmentController.Instance.GetRoomEventManager(Room.BathroomGirl).AddRoomAction(4, face, delegate
            {
                StudyHallCatcher(Room.BathroomGirl, Room.Upstairs);
            });
            EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(4, face, delegate
            {
                StudyHallCatcher(Room.ScienceClassroom, Room.Upstairs);
            });

        });
    }
    private void CheckNoAction()
    {
        // Acts only when he is still in the dumb classroom, so once he has left it does nothing.
        if (GetCurrentRoom() == Room.DumbClassroom)
        {
            SetCameraTarget();
            Interact(30);
        }
    }

    /// <summary>
    /// Inactive version of LeaveStudyHall. It sets the same flag, bathroom position, slot 4 return
    /// and one-shot bathroom start. It adds no walk, no walkie-talkie and no room catchers.
    /// </summary>
    public void LeaveStudyHallInactive()
    {
        EnvironmentController.Instance.AddFlag(Flag.DannerLeftStudyHall);
        EnvironmentController.Instance.SetCharacterRoom(transform, Room.BathroomBoy, new Vector3(0, -0.75f));
        EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddRoomAction(4, face, ReturnToStudyHall);
        EnvironmentController.Instance.GetRoomEventManager(Room.BathroomBoy).AddStartAction(StartYellAtMonitor, true);
    }

    /// <summary>
    /// In the bathroom he uses conversation 0 when study hall was forced, and 5 otherwise.
    /// </summary>
    public void StartYellAtMonitor()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.ForceToStudyHall))
        {
            Interact(0);
        }
        else
        {
            Interact(5);
        }
    }

    /// <summary>
    /// Clears dontTurnAround, which LeaveStudyHall set, and faces him right.
    /// </summary>
    private void LookAtPlayer()
    {
        dontTurnAround = false;
        SetDirection(right);
    }

    /// <summary>
    /// Locks the player, places him in room `to` as if he came from `from`, and after one second
    /// runs conversation 900.
    /// </summary>
    private void StudyHallCatcher(Room to, Room from)
    {
        player.SetPlayerState(PlayerState.AnimState);
        EnvironmentController.Instance.SetCharacterRoom(transform, to, from);
        SetCameraTarget();
        StartWaitToInteract(1,900);
    }
    private void KillPlayerOutOfStudyHall()
    {
        ClearCameraTarget();
        player.SetPlayerState(PlayerState.AnimState);
        Shoot("Player", 39);
    }

    /// <summary>
    /// Slot 4 return to the dumb classroom from Downstairs. In a forced study hall the player must
    /// be in the seat box: x between 0.45 and 0.65, y between -0.7 and -0.35, all bounds exclusive.
    /// A player at (0.564, -0.552) gets conversation 8. A player at (0.7, -0.5) gets 20 and he
    /// walks over. Without the forced study hall he always says 21.
    /// </summary>
    public void ReturnToStudyHall()
    {
        dontTurnAround = false;
        SetDirection(right);
        EnvironmentController.Instance.SetCharacterRoom(transform, Room.DumbClassroom, Room.Downstairs);
        SetCameraTarget();
        if (EnvironmentController.Instance.ContainsFlag(Flag.ForceToStudyHall))
        {
            if (player.transform.localPosition.x > 0.45f &&
            player.transform.localPosition.x < 0.65f &&
            player.transform.localPosition.y > -0.7f &&
            player.transform.localPosition.y < -0.35f)
            {
                Interact(8);
            }
            else
            {
                Interact(20);
                WalkToPlayer();
            }
        }
        else
        {
            Interact(21);
        }
    }
    private void ShootPlayerBrokeIntoStudyHall()
    {
        GameObject.Find("tableBig").GetComponent<SpriteRenderer>().sortingOrder = -1;
        Shoot("Player", 59);
    }
    private void BeginSleepConversation()
    {
        Interact(12);
    }

    /// <summary>
    /// Shows the sleeping face and keeps him from turning. Slot 4 of the dumb classroom then wakes
    /// him with EndSleepStudyHall.
    /// </summary>
    private void StartSleeping()
    {
        SetFacialExpression(FacialExpression.Sleeping, "Sleeping");
        dontTurnAround = true;
        EnvironmentController.Instance.GetRoomEventManager(Room.DumbClassroom).AddRoomAction(4, face, EndSleepStudyHall);
    }

    /// <summary>
    /// Walks Carla to (0.9, -0.56) and starts her conversation 0 when she arrives.
    /// </summary>
    private void StartCarlaStudyHall()
    {
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Carla").WalkToPoint(new Vector2(0.9f, -0.56f), 1, delegate
        {
            GetNPC("Carla").Interact(0);
        });
    }
    /// <summary>
    /// Wakes him with the bell and uses the same seat box as ReturnToStudyHall. Inside it,
    /// conversation 15 runs after one second; anywhere else, 16.
    /// </summary>
    private void EndSleepStudyHall()
    {
        AudioController.instance.PlaySound("Bell");
        SetFacialExpression(FacialExpression.Neutral, "Neutral");
        player.SetPlayerState(PlayerState.AnimState);
        if (player.transform.localPosition.x > 0.45f &&
            player.transform.localPosition.x < 0.65f &&
            player.transform.localPosition.y > -0.7f &&
            player.transform.localPosition.y < -0.35f)
        {
            StartWaitToInteract(1, 15);
        }
        else
        {
            StartWaitToInteract(1, 16);
        }
    }
    private void EndStudyHall()
    {
        AudioController.instance.PlaySound("Bell");
        StartWaitToInteract(1, 9);
    }
    private void ShootPlayerBathroomBoy()
    {
        Shoot("Player", 16);
    }

    private void ChangeToSupport()
    {
        EnvironmentController.Instance.FadeOutScene("SupportTime");
    }

    /// <summary>
    /// Science room slot 4 during a forced study hall. He enters from Upstairs and runs
    /// conversation 103.
    /// </summary>
    private void EnterScienceRecess()
    {
        EnvironmentController.Instance.SetCharacterRoom(transform, Room.ScienceClassroom, Room.Upstairs);
        SetCameraTarget();
        Interact(103);
    }
    private void WalkToPlayerScienceRecess()
    {
        player.SetPlayerState(PlayerState.AnimState);
        WalkToPlayer(delegate
        {
            Interact(104);
        });
    }
    private void ShootPlayerCaughtInScience()
    {
        Shoot("Player", 17);
    }

    /// <summary>
    /// At the stall he swaps BoysStall2 to sprite 0 and makes its collider solid instead of a
    /// trigger, so it now blocks movement. The stall moves to conversation 18, his sprite order
    /// drops to -9, and the hall monitor moves to conversation 25.
    /// </summary>
    private void WalkToStall()
    {
        WalkToPoint(new Vector3(-1.146f, -0.25f), 0, delegate
        {
            GameObject bstall = GameObject.Find("BoysStall2");
            bstall.GetComponent<ObjectInteractable>().SwapSprites(0);
            bstall.GetComponent<BoxCollider2D>().isTrigger = false;
            bstall.GetComponent<ObjectInteractable>().SetCurrentConversation(18);
            SetSpriteOrder(-9);
            GetNPC("HallMonitor").SetCurrentConversation(25);
        });
    }

    /// <summary>
    /// Sets DannerCollectedAllFlowers when HasItems reports the blue, green, purple, red and yellow
    /// flowers.
    /// </summary>
    private void CheckFlowers()
    {
        if (EnvironmentController.Instance.HasItems(new Item[] { Item.BlueFlower,Item.GreenFlower,Item.PurpleFlower,Item.RedFlower,Item.YellowFlower }))
        {
            EnvironmentController.Instance.AddFlag(Flag.DannerCollectedAllFlowers);
        }
    }

    /// <summary>
    /// Sets DeadState after Shoot has put the player in AnimState.
    /// </summary>
    private void ShootPlayerFailedFlowers()
    {
        Shoot("Player", 3);
        player.SetPlayerState(PlayerState.DeadState);
    }

    /// <summary>
    /// The microscope table moves to conversation 57 first. On arrival at the door he goes
    /// Upstairs, switches to the carrying animation and parents the piranha plant to himself at
    /// local (0.155, 0.093), so it travels with him.
    /// </summary>
    private void GoGetPlantMonster()
    {
        GameObject.Find("MicroscopeTable").GetComponent<ObjectInteractable>().SetCurrentConversation(57);
        player.SetPlayerState(PlayerState.AnimState);
        WalkToPoint(new Vector3(-1.892f, -1.271f), 0, delegate
        {
            EnvironmentController.Instance.SetCharacterRoom(transform, Room.Upstairs);
            SetAnimatorBool("Carrying", true);
            SetDirection(left);
            FindObjectOfType<PiranhaPlantBehavior>().transform.SetParent(transform);
            FindObjectOfType<PiranhaPlantBehavior>().transform.localPosition = new Vector3(0.155f, 0.093f, 0);
            StartCoroutine(WaitToComeBackWithPlant());
        });
    }
    /// <summary>
    /// The plant transform is fetched while it is still his child. After he walks back, it is
    /// re-parented under the science room's Props. Cindy and Ozzy are turned right and held facing.
    /// The one-second wait before conversation 520 is counted from the WalkToPoint call, not from
    /// its arrival callback.
    /// </summary>
    private IEnumerator WaitToComeBackWithPlant()
    {
        yield return new WaitForSeconds(1.5f);
        Transform pp = FindObjectOfType<PiranhaPlantBehavior>().transform;
        EnvironmentController.Instance.SetCharacterRoom(transform, Room.ScienceClassroom, Room.Upstairs);
        WalkToPoint(new Vector3(-0.13f,-0.81f), 0, delegate
        {
            pp.SetParent(EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).transform.Find("Props"));
            pp.localPosition = new Vector3(-0.330f, -0.864f);
            pp.GetComponent<DepthPositioner>().overrideDepth = false;
            SetAnimatorBool("Carrying", false);
            dontTurnAround = false;
            SetDirection(left);
            GameObject.Find("PiranhaPlantTrigger").GetComponent<BoxCollider2D>().enabled = true;
            GetNPC("Cindy").SetDirection(right);
            GetNPC("Cindy").dontTurnAround = true;
            GetNPC("Ozzy").SetDirection(right);
            GetNPC("Ozzy").dontTurnAround = true;
        });
        yield return new WaitForSeconds(1);
        Interact(520);
    }

    /// <summary>
    /// Sends him to the underground and replaces the science room's slot 4 bell with
    /// ReturnWithNotes. That is why the support class does not end on the usual bell while he is
    /// away. Upstairs gets a start action for the hall monitor's conversation 85. Ozzy and Cindy
    /// are released from the facing hold set in WaitToComeBackWithPlant.
    /// </summary>
    private void LeaveToGetNotes()
    {
        player.SetPlayerState(PlayerState.AnimState);

        WalkToPoint(new Vector3(-1.892f, -1.271f), 0, delegate 
        {
            EnvironmentController.Instance.SetCharacterRoom(transform, Room.Underground);
            EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).RemoveRoomAction(4, EndScienceSupport);
            EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(4, face, ReturnWithNotes);
            player.SetPlayerState(PlayerState.WalkState);
            EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).AddStartAction(delegate
            {
                GetNPC("HallMonitor").Interact(85);
            });
            GetNPC("Ozzy").dontTurnAround = false;
            GetNPC("Cindy").dontTurnAround = false;
        });
    }

    /// <summary>
    /// On his return he uses conversation 540 if the green flower was fed, and 530 otherwise, each
    /// after one second.
    /// </summary>
    private void ReturnWithNotes()
    {
        player.SetPlayerState(PlayerState.AnimState);
        EnvironmentController.Instance.SetCharacterRoom(transform, Room.ScienceClassroom, Room.Upstairs);
        SetDirection(right);
        SetCameraTarget();
        if (!EnvironmentController.Instance.ContainsFlag(Flag.FedGreenFlower))
        {
            StartWaitToInteract(1, 530);
        }
        else
        {
            StartWaitToInteract(1, 540);
        }
    }
    private void RingBellFailedPlant()
    {
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("Bell");
        StartWaitToInteract(1, 531);
    }

    private void RingBellFlowerPass()
    {
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("Bell");
        StartWaitToInteract(1, 544);
    }

    /// <summary>
    /// Unlocks monstermon 20, gives the A-plus item and marks it as unlocked.
    /// </summary>
    private void GetAPlus()
    {
        EnvironmentController.Instance.UnlockMonstermon(20);
        EnvironmentController.Instance.GetItem(Item.APlus);
        EnvironmentController.Instance.SetUnlockedItem(Item.APlus);
    }

    /// <summary>
    /// Outside the science room, and in it with the lights out or AllowedOutOfScience set, the
    /// player just fades to Upstairs. Only a science room exit with lights on and no permission
    /// stops the player with conversation 250.
    /// </summary>
    public void CheckStopPlayerLeavingScience()
    {
        if (GetCurrentRoom() != Room.ScienceClassroom)
        {
            EnvironmentController.Instance.FadeOutRoom(Room.Upstairs);
        }
        else if (!EnvironmentController.Instance.ContainsFlag(Flag.LightsAreOut) && !EnvironmentController.Instance.ContainsFlag(Flag.AllowedOutOfScience))
        {
            SetStoreConversation();
            Interact(250);
        }
        else
        {
            EnvironmentController.Instance.FadeOutRoom(Room.Upstairs);
        }
    }

    private void MovePlayerAwayFromOzzy()
    {
        player.WalkToPoint(new Vector3(-0.988f, -0.927f), 0);
        player.SetDirection(left);
    }

    /// <summary>
    /// He walks out, waits two seconds Upstairs in WaitGetInhaler, then returns and walks to within
    /// 0.1 of Ozzy. TookSecondInhaler picks conversation 220 over 230.
    /// </summary>
    private void GoGetInhaler()
    {
        player.SetPlayerState(PlayerState.AnimState);
        WalkToPoint(new Vector3(-1.900f, -1.300f, -1.34f), 1, delegate
        {
            EnvironmentController.Instance.SetCharacterRoom(transform, Room.Upstairs, Room.ScienceClassroom);
            StartCoroutine(WaitGetInhaler());
        });
    }
    private IEnumerator WaitGetInhaler()
    {
        yield return new WaitForSeconds(2);
        EnvironmentController.Instance.SetCharacterRoom(transform, Room.ScienceClassroom, Room.Upstairs);
        dontTurnAround = true;
        WalkNearPoint(GetNPC("Ozzy").transform.localPosition, 0.1f, 0, delegate
        {
            if (EnvironmentController.Instance.ContainsFlag(Flag.TookSecondInhaler))
            {
                Interact(220);
            }
            else
            {
                Interact(230);
            }
        });
    }

    /// <summary>
    /// Stops Ozzy's squirm animation. On arrival he faces left, Ozzy turns angry and talks
    /// (conversation 2), and Ozzy's head colour tweens to full white over one second.
    /// </summary>
    private void OzzyGetUp()
    {
        GetNPC("Ozzy").SetAnimatorBool("Squirm", false);
        player.SetPlayerState(PlayerState.AnimState);
        WalkToPoint(new Vector3(-1f, -0.600f, -0.6f), 0, delegate 
        {
            dontTurnAround = false;
            SetDirection(left);
            GetNPC("Ozzy").SetFacialExpression(FacialExpression.Angry);
            GetNPC("Ozzy").Interact(2);
            GetNPC("Ozzy").ReturnHeadSprite().DOColor(new Color32(255,255,255,255), 1);
        });
    }

    /// <summary>
    /// Sets OzzyDead and CompletedTed and unlocks full outfit 7 at once, while the squirm slows
    /// down over the following frames.
    /// </summary>
    private void StopOzzySquirming()
    {
        StartCoroutine(SlowlyStopSquirming());
        EnvironmentController.Instance.AddFlag(Flag.OzzyDead);
        EnvironmentController.Instance.AddFlag(Flag.CompletedTed);
        EnvironmentController.Instance.UnlockFullOutfit(7);
    }

    /// <summary>
    /// Over 100 frames the animator speed drops by 0.01 each frame, from 0.99 to about 0. Only then
    /// does Ozzy get the dead face and conversation 25.
    /// </summary>
    private IEnumerator SlowlyStopSquirming()
    {
        float f = 1;
        Animator animator = GetNPC("Ozzy").GetAnimator();
        for(int i = 0; i < 100; i++)
        {
            f -= 0.01f;
            animator.speed = f;
            yield return null;
        }
        GetNPC("Ozzy").SetFacialExpression(FacialExpression.Dead);
        GetNPC("Ozzy").SetCurrentConversation(25);
    }

    private void ReturnToScieneStartPos()
    {
        player.SetPlayerState(PlayerState.AnimState);
        WalkToPoint(new Vector3(-1.141f, -0.58f), 0, delegate
        {
            SetDirection(left);
            player.SetPlayerState(PlayerState.WalkState);
        });
    }


    /// <summary>
    /// Adds the lights-on handlers to a slot chosen from currentActions when it is above 1. A value
    /// of 2 ends as slot 4, 3 gives 3, 4 gives 2, and any other value above 1 leaves 0. The same
    /// slot is used in the science room, Upstairs and the girls' bathroom.
    /// </summary>
    private void AddLightsOnEvent()
    {
        dontTurnAround = false;
        if (EnvironmentController.Instance.currentActions > 1)
        {
            int i = 0;
            int j = EnvironmentController.Instance.currentActions;
            if (j == 2) { i = 1; }
            if (j == 4) { i = 2; }
            if (j == 3) { i = 3; }
            if (j == 2) { i = 4; }

            EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(i, face, TurnLightsBackOn, TurnLightsBackOnInactive);
            EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).AddRoomAction(i, GetNPC("HallMonitor").face, TurnLightsBackOnUpstairs);
            EnvironmentController.Instance.GetRoomEventManager(Room.BathroomGirl).AddRoomAction(i, GetNPC("HallMonitor").face, TurnLightsBackOnBathroomGirl);
            // In slot 4 these two rooms have no bell of their own, so the room's default end
            // follows the hall monitor's talk.
            if (i == 4)
            {
                EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).AddRoomAction(4, null, EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).EndRoomDefault);
                EnvironmentController.Instance.GetRoomEventManager(Room.BathroomGirl).AddRoomAction(4, null, EnvironmentController.Instance.GetRoomEventManager(Room.BathroomGirl).EndRoomDefault);
            }
        }
        // The hall monitor is always moved into the girls' bathroom at (0, -0.38). If Carla
        // deactivated the bomb, she also runs conversation 111 after one second.
        EnvironmentController.Instance.SetCharacterRoom(GetNPC("HallMonitor").transform, Room.BathroomGirl, new Vector3(0, -0.38f, -0.5f));
        if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaDeactivatedBomb))
        {
            player.SetPlayerState(PlayerState.AnimState);
            GetNPC("Carla").StartWaitToInteract(1, 111);
        }
    }

    /// <summary>
    /// Clears LightsAreOut, lights the science room and swaps both computers' sprites before
    /// conversation 310.
    /// </summary>
    private void TurnLightsBackOn()
    {
        EnvironmentController.Instance.RemoveFlag(Flag.LightsAreOut);
        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).SetLights(true);
        AudioController.instance.PlaySound("PowerUp");
        GameObject.Find("Computer1").GetComponent<ObjectInteractable>().SwapSprites();
        GameObject.Find("Computer2").GetComponent<ObjectInteractable>().SwapSprites();
        Interact(310);
    }
    /// <summary>
    /// Inactive version. It only swaps the computer sprites, leaving the flag, lights and sound
    /// unchanged.
    /// </summary>
    private void TurnLightsBackOnInactive()
    {
        GameObject.Find("Computer1").GetComponent<ObjectInteractable>().SwapSprites();
        GameObject.Find("Computer2").GetComponent<ObjectInteractable>().SwapSprites();
    }
    private void TurnLightsBackOnUpstairs()
    {
        EnvironmentController.Instance.RemoveFlag(Flag.LightsAreOut);
        EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).SetLights(true);
        AudioController.instance.PlaySound("PowerUp");
        player.SetPlayerState(PlayerState.AnimState);
        StartCoroutine(WaitForHallMonitorFromLightsOut());
    }
    private void TurnLightsBackOnBathroomGirl()
    {
        EnvironmentController.Instance.RemoveFlag(Flag.LightsAreOut);
        EnvironmentController.Instance.GetRoomEventManager(Room.BathroomGirl).SetLights(true);
        AudioController.instance.PlaySound("PowerUp");
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("HallMonitor").StartWaitToInteract(1, 3);
    }
    /// <summary>
    /// The hall monitor comes up from the girls' bathroom after one second and talks (conversation
    /// 300) one second later.
    /// </summary>
    private IEnumerator WaitForHallMonitorFromLightsOut()
    {
        yield return new WaitForSeconds(1f);
        EnvironmentController.Instance.SetCharacterRoom(GetNPC("HallMonitor").transform, Room.Upstairs, Room.BathroomGirl);
        yield return new WaitForSeconds(1);
        GetNPC("HallMonitor").Interact(300);
    }

    private void ShootPlayerAfterBlackout()
    {
        Shoot("Player", 18);
    }
    private void ShootPlayerCaughtInDark()
    {
        Shoot("Player", 18);
    }

    private void UseGear()
    {
        EnvironmentController.Instance.UseItem(Item.Gear);
    }
    private void GetUpstairsPass()
    {
        EnvironmentController.Instance.GetItem(Item.HallPass);
    }

    private void PennyWalkToPlayerScience()
    {
        if (EnvironmentController.Instance.ContainsFlag(Flag.BuggsCompletedMorningTime))
        {
            player.SetPlayerState(PlayerState.AnimState);
            GetNPC("Penny").WalkToPlayer(delegate
             {
                 GetNPC("Penny").StartWaitToInteract(1, 41);
             });
        }
    }

    /// <summary>
    /// Plays the power-up sound and has Penny run conversation 50 after a two-second wait.
    /// </summary>
    private void StartUpMagnet()
    {
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("PowerUp");
        GetNPC("Penny").StartWaitToInteract(2, 50);
    }

    /// <summary>
    /// Swaps in the jetPack body sprite and hides both arm renderers, found by fixed child paths
    /// under ScienceTeacherRoot.
    /// </summary>
    private void PutOnJetPack()
    {
        transform.Find("ScienceTeacherRoot/Body_Bone/Body").GetComponent<SpriteRenderer>().sprite = jetPack;
        transform.Find("ScienceTeacherRoot/Arm_Left_Bone/Arm_Left").GetComponent<SpriteRenderer>().enabled = false;
        transform.Find("ScienceTeacherRoot/Arm_Right_Bone/Arm_Right").GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// Removes the slot 4 bell so the support class does not end while he flies. He hides his
    /// shadow, overrides depth sorting and his own movement code, then tweens his local Y to 2 over
    /// four seconds with cubic ease-in. When the tween completes, the ceiling breaks with
    /// particles, sound and a camera shake, the jet-pack loop stops, and Buggs enters two seconds
    /// later.
    /// </summary>
    private void LeaveOnJetPack()
    {
        player.SetPlayerState(PlayerState.AnimState);
        SetCameraTarget();
        GameObject.Find("JetPackParticles").GetComponent<ParticleSystem>().Play();
        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).RemoveRoomAction(4, EndScienceSupport);
        transform.Find("shadow").GetComponent<SpriteRenderer>().enabled = false;
        GetComponent<DepthPositioner>().overrideDepth = true;
        overrideMovementCode = true;
        AudioController.instance.PlaySoundLoop("JetPack");
        transform.DOLocalMoveY(2, 4).SetEase(Ease.InCubic).OnComplete(delegate
        {
            GameObject.Find("CeilingParticles").GetComponent<ParticleSystem>().Play();
            AudioController.instance.PlaySound("CeilingBreak");
            AudioController.instance.StopSound("JetPack");
            FindObjectOfType<CameraController>().CameraShake(0.5f);
            StartCoroutine(WaitForBuggs());
        });
    }

    private IEnumerator WaitForBuggs()
    {
        yield return new WaitForSeconds(2);
        FindObjectOfType<Buggs>().EnterScienceToCollectParts();
    }

    /// <summary>
    /// Slot 4 bell for the support class. It runs conversation 450 after one second.
    /// </summary>
    public void EndScienceSupport()
    {
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("Bell");
        StartCoroutine(WaitToInteract(1, 450));
    }

    /// <summary>
    /// Walks Monty to the chemistry set. Slots 1, 2 and 3 of the science room then give turns to
    /// Ozzy, Cindy and Penny in that order.
    /// </summary>
    private void MontyGoToChemistrySet()
    {
        GetNPC("Monty").WalkToPoint(new Vector3(-1.893f, -0.5f), 1);
        Ozzy o = FindObjectOfType<Ozzy>();
        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(1, o.face, o.TakeTurnAtChemistry);
        Cindy c = FindObjectOfType<Cindy>();
        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(2, c.face, c.TakeTurnAtChemistry);
        Penny p = FindObjectOfType<Penny>();
        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(3, p.face, p.TakeTurnAtChemistry);
    }
    private void SetChemistryOrder()
    {
        Ozzy o = FindObjectOfType<Ozzy>();
        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(1, o.face, o.TakeTurnAtChemistry);
        Cindy c = FindObjectOfType<Cindy>();
        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(2, c.face, c.TakeTurnAtChemistry);
        Penny p = FindObjectOfType<Penny>();
        EnvironmentController.Instance.GetRoomEventManager(Room.ScienceClassroom).AddRoomAction(3, p.face, p.TakeTurnAtChemistry);
    }

    private void GoToEndDay()
    {
        EnvironmentController.Instance.FadeOutScene("EndTime");
    }
    /// <summary>
    /// Puts the player in AnimState, sets the shoot animator bool and passes the target name to
    /// pAnimationEvents. Any y of 0 or more is passed to UI.CallDeath with 3 as the second
    /// argument. A negative y plays the shot without that call.
    /// </summary>
    public void Shoot(string x, int y)
    {
        player.SetPlayerState(PlayerState.AnimState);
        pAnimator.SetBool("Shoot", true);
        pAnimationEvents.SetTargetCharacter(x);
        if (y > -1)
        {
            UI.CallDeath(y, 3f);
        }
    }
    /// <summary>
    /// Clears the shoot bool that Shoot set.
    /// </summary>
    public void StopShooting()
    {
        pAnimator.SetBool("Shoot", false);
    }
}
