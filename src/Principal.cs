/*
 * Runs the principal's scripted scenes across the school day. CheckStatus is called with a
 * TimeOfDay and queues steps on the room event managers of EnvironmentController.Instance; the
 * other methods are the steps themselves. A typical step puts the player in AnimState, moves or
 * points the camera at characters, and hands off to the next step through Interact,
 * StartWaitToInteract, a coroutine or a walk callback. Characters are found by name through GetNPC
 * and scene objects through GameObject.Find, so those names must exist in the loaded scene. Story
 * progress is read and written as flags and items on EnvironmentController.Instance.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// Each face sprite is paired with a FacialExpression value in the calls below: Happy with
/// happyFace, Angry with angryFace, Flinch with shockedFace.
/// </summary>
public class Principal : NPCBehavior
{
    public Sprite happyFace;
    public Sprite angryFace;
    public Sprite shockedFace;

    /// <summary>
    /// MorningTime and SupportTime add nothing, and any TimeOfDay without a case here is ignored.
    /// </summary>
    public override void CheckStatus(TimeOfDay t)
    {
        switch(t)
        {
            case TimeOfDay.SchoolYardTime:

                // SendToClass runs as a SchoolYard room action rather than straight away.
                EnvironmentController.Instance.GetRoomEventManager(Room.SchoolYard).AddRoomAction(4, face, SendToClass);

                break;
            case TimeOfDay.MorningTime:

                break;
            case TimeOfDay.LunchTime:

                // Both recruit flags are needed. With both set, the Office start action points the
                // camera at the principal and calls Interact(55); with either missing, it calls
                // the parameterless Interact instead.
                if(EnvironmentController.Instance.ContainsFlag(Flag.BillyRecruitedBuggs) && EnvironmentController.Instance.ContainsFlag(Flag.BillyRecruitedCindy))
                {
                    EnvironmentController.Instance.GetRoomEventManager(Room.Office).AddStartAction(delegate { SetCameraTarget();Interact(55);}, true);
                }

                else
                {
                    EnvironmentController.Instance.GetRoomEventManager(Room.Office).AddStartAction(Interact, true);
                }
                break;
            case TimeOfDay.RecessTime:

                // Without BillyKilledApplegate, no Recess action is queued and the principal does
                // nothing at recess.
                if(EnvironmentController.Instance.ContainsFlag(Flag.BillyKilledApplegate))
                {
                    EnvironmentController.Instance.GetRoomEventManager(Room.Recess).AddRoomAction(4, face, EndDayLockDown, EndDayLockDown);
                }
                break;
            case TimeOfDay.SupportTime:

                break;
            case TimeOfDay.LairTime:
                SetSpriteOrder(4);
                break;
            case TimeOfDay.EndOfWorldTime:

                // Like the lunch branch above, but queued on the SchoolYard with Interact(75).
                EnvironmentController.Instance.GetRoomEventManager(Room.SchoolYard).AddStartAction(delegate { SetCameraTarget(); Interact(75); }, true);
                break;
        }
    }

    /// <summary>
    /// Asks EnvironmentController for Item.PrincipalPass; nothing else changes here.
    /// </summary>
    void GetPrincipalLunchPass()
    {
        EnvironmentController.Instance.GetItem(Item.PrincipalPass);
    }

    /// <summary>
    /// Start actions queued on Downstairs are cleared first, so none of them fire later in this
    /// scene. The coroutine's first statement is a wait, so both SetDirection calls below run
    /// before the lunch lady is moved.
    /// </summary>
    void CallLunchLady()
    {
        EnvironmentController.Instance.GetRoomEventManager(Room.Downstairs).RemoveAllStartActions();
        player.SetPlayerState(PlayerState.AnimState);
        StartCoroutine(LunchLadyTurnAndStart());
        SetDirection(right);
        GetNPC("LunchLady").SetDirection(right);
    }

    /// <summary>
    /// One second after CallLunchLady, the lunch lady is placed in the SchoolYard at a fixed point,
    /// the principal's interaction starts, and she is turned right again.
    /// </summary>
    IEnumerator LunchLadyTurnAndStart()
    {
        yield return new WaitForSeconds(1.0f);
        EnvironmentController.Instance.SetCharacterRoom(GetNPC("LunchLady").transform,Room.SchoolYard, new Vector3(0.364f, 0.382f, 0));
        Interact();
        GetNPC("LunchLady").SetDirection(right);
    }

    void FlipLunchLady()
    {
        // Looks the lunch lady up through NPCManager.instance directly instead of the inherited
        // GetNPC.
        NPCManager.instance.GetNPC("LunchLady").SetDirection(left);
    }

    void WalkToGrate()
    {
        player.SetPlayerState(PlayerState.AnimState);
        // The NuggetGrate collider is turned off before the walk begins, and Interact runs only
        // when the lunch lady arrives.
        GameObject.Find("NuggetGrate").GetComponent<BoxCollider2D>().enabled = false;
        GetNPC("LunchLady").WalkToPoint(new Vector3(1.90f, -0.028f, -0.068f), 0.0f, delegate { Interact(); });
    }

    /// <summary>
    /// The bell plays in both cases. Holding contraband sets ForceToStudyHall and starts
    /// interaction 101 after one second; otherwise interaction 100 starts with the same delay.
    /// </summary>
    public void SendToClass()
    {
        SetCameraTarget();
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("Bell");
        if(EnvironmentController.Instance.HasContraband())
        {
            EnvironmentController.Instance.AddFlag(Flag.ForceToStudyHall);
            StartWaitToInteract(1.0f,101);
        }
        else
        {
            StartWaitToInteract(1.0f, 100);
        }
    }

    void PennyWalkToPlayer()
    {
        GetNPC("Penny").SetCameraTarget();
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Penny").WalkToPlayer(delegate { Interact(103); });
    }

    /// <summary>
    /// Each of the three items is checked separately, so any mix the player holds is used up.
    /// UseItem is called only for items HasItem reports as held.
    /// </summary>
    void TakeContraband()
    {
        if (EnvironmentController.Instance.HasItem(Item.UltraBomb))
        {
            EnvironmentController.Instance.UseItem(Item.UltraBomb);
        }

        if (EnvironmentController.Instance.HasItem(Item.Lighter))
        {
            EnvironmentController.Instance.UseItem(Item.Lighter);
        }

        if (EnvironmentController.Instance.HasItem(Item.Firecracker))
        {
            EnvironmentController.Instance.UseItem(Item.Firecracker);
        }
    }

    void ChangeToMorningTime()
    {
        // Passes a scene name string, while SendToRecess and SendToEndDay pass a TimeOfDay value
        // to FadeOutScene.
        EnvironmentController.Instance.FadeOutScene("MorningTime");
    }

    public void WalkIntoOffice()
    {
        player.SetPlayerState(PlayerState.AnimState);
        // The flag is read when the player reaches the desk point, not when this method is called.
        player.WalkToPoint(new Vector3(-0.585f, -0.803f, -0.86f), 2.0f, delegate
        {
            if(!EnvironmentController.Instance.ContainsFlag(Flag.BuggsFoodFight))
            {
                // Interaction 1 also queues EndOffice as an Office room action; the food-fight
                // branch (30) queues nothing.
                Interact(1);
                EnvironmentController.Instance.GetRoomEventManager(Room.Office).AddRoomAction(4, face, EndOffice);
            }

            else
            {
                Interact(30);
            }
        });
    }

    /// <summary>
    /// Rings the bell and starts interaction 115 one second later.
    /// </summary>
    void EndOffice()
    {
        AudioController.instance.PlaySound("Bell");
        player.SetPlayerState(PlayerState.AnimState);
        StartWaitToInteract(1.0f , 115);
    }

    void SendToRecess()
    {
        EnvironmentController.Instance.FadeOutScene(TimeOfDay.RecessTime);
    }

    /// <summary>
    /// ApplyFoodFight goes to the first LunchLady component FindObjectOfType returns.
    /// </summary>
    void LunchLadyEnterOffice()
    {
        FindObjectOfType<LunchLady>().ApplyFoodFight();
        EnvironmentController.Instance.SetCharacterRoom(GetNPC("LunchLady").transform, Room.Office, Room.Upstairs);
        SetDirection(right);
        // Keeps the principal facing right while the lunch lady walks in; ReturnToOffice sets it
        // back to false.
        dontTurnAround = true;
        GetNPC("LunchLady").SetCameraTarget();
        GetNPC("LunchLady").WalkToPoint(new Vector3(-0.02f, -0.3f),1.5f);
        SetFacialExpression(FacialExpression.Angry, angryFace);
    }

    /// <summary>
    /// The principal and the lunch lady both walk to the same exit point (2.32, -0.47), and each is
    /// moved to the Cafeteria in its own arrival callback.
    /// </summary>
    void LeaveOfficeFoodFight()
    {
        EnvironmentController.Instance.AddFlag(Flag.LockedInOffice);
        player.SetPlayerState(PlayerState.AnimState);
        this.WalkToPoint(new Vector3(2.32f,-0.47f), 0, delegate
        {
            EnvironmentController.Instance.SetCharacterRoom(transform, Room.Cafeteria);
            player.SetPlayerState(PlayerState.WalkState);
            GameObject.Find("PrincipalComputer").GetComponent<BoxCollider2D>().enabled = true;
        });

        GetNPC("LunchLady").WalkToPoint(new Vector3(2.32f, -0.47f), 0, delegate
        {
            ClearCameraTarget();
            EnvironmentController.Instance.SetCharacterRoom(GetNPC("LunchLady").transform, Room.Cafeteria);
        });
        // ReturnToOffice is queued so the principal comes back through an Office room action.
        EnvironmentController.Instance.GetRoomEventManager(Room.Office).AddRoomAction(3,face,ReturnToOffice);

        // Sets the cafeteria state for the scene that follows: Buggs is placed and turned, and
        // each listed character gets a fixed conversation number.
        GetNPC("Buggs").SetPosition(new Vector3(-1.47f, -0.55f));
        GetNPC("Buggs").SetDirection(right);
        GetNPC("Buggs").SetCurrentConversation(7);
        GetNPC("Monty").SetCurrentConversation(1);
        GetNPC("Ted").SetCurrentConversation(501);
        GetNPC("Cindy").SetCurrentConversation(501);
        GetNPC("Ozzy").SetCurrentConversation(501);
        GetNPC("Felix").SetCurrentConversation(510);
        GetNPC("Nugget").SetCurrentConversation(501);
        GetNPC("Penny").SetCurrentConversation(501);
        GetNPC("Carla").SetCurrentConversation(501);
        GetNPC("Jerome").SetCurrentConversation(501);
        // The Janitor is reassigned only when GaveMontyLaser is not set; otherwise his
        // conversation is left as it was.
        if (!EnvironmentController.Instance.ContainsFlag(Flag.GaveMontyLaser))
        {
            GetNPC("Janitor").SetCurrentConversation(500);
        }

        EnvironmentController.Instance.AddFlag(Flag.JeromeHasStudyHall);
    }

    /// <summary>
    /// Undoes what LunchLadyEnterOffice and LeaveOfficeFoodFight set: happy face, turning allowed,
    /// camera on the principal, and the principal back in the Office from Upstairs. It then starts
    /// interaction 40.
    /// </summary>
    void ReturnToOffice()
    {
        SetFacialExpression(FacialExpression.Happy, happyFace);
        dontTurnAround = false;
        FindObjectOfType<CameraController>().SetTargetNPC(transform);
        EnvironmentController.Instance.SetCharacterRoom(transform, Room.Office, Room.Upstairs);
        Interact(40);
    }

    void ReturnToLunch()
    {
        ClearCameraTarget();
        EnvironmentController.Instance.FadeOutRoom(Room.Cafeteria);
    }

    void SetBuggsReturnCafeteria()
    {
           
    }

    void PennyLeaveOffice()
    {
        GetNPC("Penny").dontTurnAround = false;
        player.SetPlayerState(PlayerState.AnimState);
        GetNPC("Penny").SetCameraTarget();
        // Penny has to reach the exit before the rest runs.
        GetNPC("Penny").WalkToPoint(new Vector3(2.4f, -0.36f),2.0f, delegate
        {
            ClearCameraTarget();
            EnvironmentController.Instance.SetCharacterRoom(GetNPC("Penny").transform, Room.Cafeteria);
            // The player walks back to the desk point that WalkIntoOffice uses. No callback is
            // passed, so Interact(59) starts while the player is still walking.
            player.WalkToPoint(new Vector3(-0.585f, -0.803f, -0.86f), 2.0f);
            Interact(59);
        });
    }

    /// <summary>
    /// The desk copy of the book is hidden right away. The shelf copy appears only when the
    /// principal reaches the shelf point, and Interact(61) waits until the principal is back at
    /// pStartPos.
    /// </summary>
    void PutBookAway()
    {
        GameObject.Find("RedBookOnDesk").GetComponent<SpriteRenderer>().enabled = false;
        this.WalkToPoint(new Vector3(-1.49f, -0.135f),0, delegate
        {
            GameObject.Find("RedBook").GetComponent<SpriteRenderer>().enabled = true;
            this.WalkToPoint(pStartPos,0, delegate { Interact(61); });
        });
    }

    /// <summary>
    /// Sound, a 0.25 camera shake and the angry face happen together, and interaction 62 follows
    /// one second later.
    /// </summary>
    void PlayExplosion()
    {
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("Explosion");
        FindObjectOfType<CameraController>().CameraShake(0.25f);
        SetFacialExpression(FacialExpression.Angry, angryFace);
        StartWaitToInteract(1.0f, 62);
    }

    /// <summary>
    /// Brings the lunch lady into the Office from Upstairs, facing left, and points the camera at
    /// her.
    /// </summary>
    void EnterLunchLadyDeadDanner()
    {
        EnvironmentController.Instance.SetCharacterRoom(GetNPC("LunchLady").transform, Room.Office, Room.Upstairs);
        GetNPC("LunchLady").SetCameraTarget();
        GetNPC("LunchLady").SetDirection(left);
    }

    /// <summary>
    /// After the principal walks out and is moved to the Cafeteria, the lunch lady is parked at (0,
    /// 100, 0). That is the same spot StartWaving and WaitShowCreatures use to take characters off
    /// their places.
    /// </summary>
    void LeaveOfficeWithLunchLady()
    {
        player.SetPlayerState(PlayerState.AnimState);
        SetCameraTarget();
        this.WalkToPoint(new Vector3(2.4f, -0.36f), 0, delegate
        {
            ClearCameraTarget();
            EnvironmentController.Instance.SetCharacterRoom(transform, Room.Cafeteria);
            GetNPC("LunchLady").SetPosition(new Vector3(0,100,0));
            StartCoroutine(WaitEnterLily());
        });
    }

    /// <summary>
    /// Two seconds after the principal leaves, Lily enters the Office and the camera follows her.
    /// Half a second later she starts walking.
    /// </summary>
    IEnumerator WaitEnterLily()
    {
        yield return new WaitForSeconds(2.0f);
        EnvironmentController.Instance.SetCharacterRoom(GetNPC("Lily").transform,Room.Office,Room.Upstairs);
        GetNPC("Lily").SetCameraTarget();
        yield return new WaitForSeconds(0.5f);
        // The camera is cleared only when Lily reaches the player, but Lily.Interact below runs at
        // once, without waiting for her walk to finish.
        GetNPC("Lily").WalkToPlayer(delegate { ClearCameraTarget(); });
        GetNPC("Lily").Interact();
        GameObject.Find("UpstairsVendingMachine").GetComponent<ObjectInteractable>().SetCurrentConversation(25);
    }

    void StartSendBackToRecess()
    {
        Interact(0);
    }

    void SendBackToRecess()
    {
        EnvironmentController.Instance.FadeOutRoom(Room.Downstairs);
    }

    /// <summary>
    /// The bell plays now and the PASystem sound one second later. Interaction 10 starts after two
    /// seconds.
    /// </summary>
    void EndDayLockDown()
    {
        AudioController.instance.PlaySound("Bell");
        AudioController.instance.PlaySoundOnDelay("PASystem", 1.0f);
        player.SetPlayerState(PlayerState.AnimState);
        StartWaitToInteract(2.0f, 10);
    }

    /// <summary>
    /// Outside NuggetCave the day simply fades to EndTime. Inside it, the player is held and
    /// interaction 11 or 14 starts after one second, depending on whether Penny is also in the
    /// cave.
    /// </summary>
    void SendToEndDay()
    {
        if(EnvironmentController.currentRoom != Room.NuggetCave)
        {
            EnvironmentController.Instance.FadeOutScene(TimeOfDay.EndTime);
        }
        else
        {
            player.SetPlayerState(PlayerState.AnimState);
            if(GetNPC("Penny").GetCurrentRoom() == Room.NuggetCave)
            {
                StartWaitToInteract(1.0f,11);
            }
            else
            {
                StartWaitToInteract(1.0f, 14);
            }
        }
    }

    /// <summary>
    /// Fades to EndTime wherever the player is.
    /// </summary>
    void SendToEndDayForReal()
    {
        EnvironmentController.Instance.FadeOutScene(TimeOfDay.EndTime);
    }

    /// <summary>
    /// Picks 50 in Downstairs and 60 in every other room for the inherited PlayerShotByPenny.
    /// </summary>
    void PlayerShotByPennyPrincipal()
    {
        if(EnvironmentController.currentRoom == Room.Downstairs)
        {
            PlayerShotByPenny(50);
        }
        else
        {
            PlayerShotByPenny(60);
        }
    }

    public void StartWaving()
    {
        // Any one of the three flags parks the principal at (0, 100, 0) instead of waving.
        if(EnvironmentController.Instance.ContainsFlag(Flag.BeatTheGame) || EnvironmentController.Instance.ContainsFlag(Flag.CompletedBuggs) || EnvironmentController.Instance.ContainsFlag(Flag.BillyKilledDanner))
        {
            SetPosition(new Vector3(0, 100, 0));
        }
        else
        {
            SetAnimatorBool("IsWaving", true);
        }
    }

    /// <summary>
    /// The coroutine runs up to its first wait before StartCoroutine returns, so Lily turns and the
    /// creature references are cached before Monty's collider is switched off.
    /// </summary>
    public void TransformKids()
    {
        StartCoroutine(WaitShowCreatures());
        GetNPC("Monty").SetCollider(false);
    }

    /// <summary>
    /// Timed from the start: Madison, Ron and Alice get the Electrocution trigger at 0.25 s, 0.35 s
    /// and 0.45 s. The flash and the swap come at 1.45 s, the flash fades at 1.7 s, the roars come
    /// at 2.2 s and the slash at 4.2 s. The glass breaks at 4.45 s, and creatures 1, 3 and 2 jump
    /// at 4.95 s, 5.45 s and 5.95 s.
    /// </summary>
    IEnumerator WaitShowCreatures()
    {
        GetNPC("Lily").SetDirection(left);
        NPCBehavior creature1 = GetNPC("Creature1");
        NPCBehavior creature2 = GetNPC("Creature2");
        NPCBehavior creature3 = GetNPC("Creature3");
        yield return new WaitForSeconds(0.25f);
        GetNPC("Madison").SetAnimatorTrigger("Electrocution");
        yield return new WaitForSeconds(0.1f);
        GetNPC("Ron").SetAnimatorTrigger("Electrocution");
        yield return new WaitForSeconds(0.1f);
        GetNPC("Alice").SetAnimatorTrigger("Electrocution");
        yield return new WaitForSeconds(1.0f);
        // The flash sprite is moved to z 20 before it fades in.
        GameObject.Find("FlashOfLight").transform.position = new Vector3(0, 0, 20);
        GameObject.Find("FlashOfLight").GetComponent<SpriteRenderer>().DOFade(1.0f, 0.25f);
        // Each creature takes a child's localPosition before the children are moved away:
        // creature1 takes Madison's, creature2 Alice's and creature3 Ron's.
        creature1.SetPosition(GetNPC("Madison").transform.localPosition);
        creature2.SetPosition(GetNPC("Alice").transform.localPosition);
        creature3.SetPosition(GetNPC("Ron").transform.localPosition);
        GetNPC("Madison").SetPosition(0.0f, 100f, 0);
        GetNPC("Ron").SetPosition(0.0f, 100f, 0);
        GetNPC("Alice").SetPosition(0.0f, 100f, 0);
        yield return new WaitForSeconds(0.25f);
        GameObject.Find("FlashOfLight").GetComponent<SpriteRenderer>().DOFade(0.0f, 1.0f);
        yield return new WaitForSeconds(0.5f);
        creature1.SetAnimatorTrigger("Roar");
        creature2.SetAnimatorTrigger("Roar", 0.5f);
        creature3.SetAnimatorTrigger("Roar", 1.0f);
        yield return new WaitForSeconds(2.0f);
        creature1.SetAnimatorTrigger("Slash");
        yield return new WaitForSeconds(0.25f);
        AudioController.instance.PlaySound("GlassShatter");
        GameObject.Find("ContainerGlass").GetComponent<SpriteRenderer>().enabled = false;
        AudioController.instance.StartLairTheme();
        GameObject.Find("GlassShatterParticles").GetComponent<ParticleSystem>().Play();
        GameObject.Find("KidContainer").GetComponent<ObjectInteractable>().SwapSprites();
        yield return new WaitForSeconds(0.5f);
        creature1.SetAnimatorTrigger("Jump");
        // The shadow is hidden for the jump and shown again in the callback once the straight-line
        // move ends.
        creature1.HideShadow();
        creature1.WalkStraightLine(new Vector3(0.001f,-0.50f,0), 0.8f, delegate { creature1.ShowShadow(); });
        yield return new WaitForSeconds(0.5f);
        creature3.SetAnimatorTrigger("Jump");
        creature3.HideShadow();
        creature3.WalkStraightLine(new Vector3(-0.221f, -0.360f,0), 0.8f, delegate { creature3.ShowShadow(); });
        yield return new WaitForSeconds(0.5f);
        creature2.SetAnimatorTrigger("Jump");
        creature2.HideShadow();
        creature2.WalkStraightLine(new Vector3(0.214f,-0.351f,0), 0.8f, delegate { creature2.ShowShadow(); });
    }

    /// <summary>
    /// Finds the creature by GameObject name and reads its CreatureBehavior, rather than going
    /// through GetNPC.
    /// </summary>
    void SendCreatureKillPlayer(string x)
    {
        GameObject.Find(x).GetComponent<CreatureBehavior>().KillPlayer();
    }

    void Creature1KillPlayer()
    {
        SendCreatureKillPlayer("Creature1");
    }

    void Creature2KillPlayer()
    {
        SendCreatureKillPlayer("Creature2");
    }

    void Creature3KillPlayer()
    {
        // Only Creature3 has its Stab animator bool cleared before the kill.
        GetNPC("Creature3").SetAnimatorBool("Stab", false);
        SendCreatureKillPlayer("Creature3");
    }

    /// <summary>
    /// The claw drop trigger, the reparenting under Interactables and the descent to y -1.571 are
    /// started in the same frame.
    /// </summary>
    void DropInAcid()
    {
        SetSpriteOrder(2);
        GameObject.Find("Red Claw/ClawRoot").GetComponent<Animator>().SetTrigger("Drop");
        player.SetPlayerState(PlayerState.AnimState);
        transform.SetParent(GameObject.Find("Interactables").transform);
        // The camera is released and the music fades only when the principal reaches the target y.
        WalkToY(-1.571f,0.5f,delegate { ClearCameraTarget();
            AudioController.instance.FadeOutMusic();
        });
        StartCoroutine(WaitActiveAcidParticles());
        // Lily's interaction 15 is scheduled three seconds out, independent of the descent
        // callback.
        GetNPC("Lily").StartWaitToInteract(3.0f, 15);
        GameObject.Find("AcidPoolMask").GetComponent<SpriteMask>().enabled = true;
    }

    /// <summary>
    /// The acid burst, the splash and closing Monty's cannon all come 0.4 s after DropInAcid.
    /// </summary>
    IEnumerator WaitActiveAcidParticles()
    {
        yield return new WaitForSeconds(0.4f);
        GameObject.Find("AcidExplosion").GetComponent<ParticleSystem>().Play();
        AudioController.instance.PlaySound("Splash");
        FindObjectOfType<Monty>().CloseCannon();
    }

    /// <summary>
    /// Atomizes Cindy, puts on the shocked face and starts interaction 80 after two seconds.
    /// </summary>
    void CindyDissolve()
    {
        FindObjectOfType<NPCAtomizer>().AtomizeNPC(GetNPC("Cindy"));
        player.SetPlayerState(PlayerState.AnimState);
        StartWaitToInteract(2.0f,80);
        SetFacialExpression(FacialExpression.Flinch, shockedFace);
    }

    void FocusCindy()
    {
        GetNPC("Cindy").SetCameraTarget();
    }

    void FocusScienceTeacher()
    {
        GetNPC("ScienceTeacher").SetCameraTarget();
    }

    void FocusTeacher()
    {
        GetNPC("Teacher").SetCameraTarget();
    }

    void FocusLunchLady()
    {
        GetNPC("LunchLady").SetCameraTarget();
    }

    void FocusTed()
    {
        // Ted gets a sad face as well as the camera.
        GetNPC("Ted").SetFacialExpression(FacialExpression.Sad);
        GetNPC("Ted").SetCameraTarget();
    }

    void FocusMonty()
    {
        GetNPC("Monty").SetCameraTarget();
    }

    /// <summary>
    /// Differs from CallLunchLady in four ways: the lunch lady faces left, the principal and Felix
    /// stop turning around, the coroutine starts interaction 82, and the coroutine does not turn
    /// her again.
    /// </summary>
    void CallLunchLadyEnd()
    {
        EnvironmentController.Instance.GetRoomEventManager(Room.Downstairs).RemoveAllStartActions();
        player.SetPlayerState(PlayerState.AnimState);
        StartCoroutine(LunchLadyTurnAndStartEnd());
        SetDirection(right);
        dontTurnAround = true;
        GetNPC("LunchLady").SetDirection(left);
        GetNPC("Felix").dontTurnAround = true;
    }

    /// <summary>
    /// The delay is always two seconds. With the three-second interactions in the strike chain, the
    /// camera moves one second before the next interaction starts.
    /// </summary>
    IEnumerator WaitFocus(string x)
    {
        yield return new WaitForSeconds(2.0f);
        GetNPC(x).SetCameraTarget();
    }

    IEnumerator LunchLadyTurnAndStartEnd()
    {
        yield return new WaitForSeconds(1.0f);
        EnvironmentController.Instance.SetCharacterRoom(GetNPC("LunchLady").transform, Room.SchoolYard, new Vector3(0.364f, 0.382f, 0));
        Interact(82);
    }

    /// <summary>
    /// Atomizes the lunch lady and gives Ozzy an angry face; interaction 86 follows after two
    /// seconds.
    /// </summary>
    void DissolveLunchLady()
    {
        FindObjectOfType<NPCAtomizer>().AtomizeNPC(GetNPC("LunchLady"));
        player.SetPlayerState(PlayerState.AnimState);
        StartWaitToInteract(2.0f, 86);
        GetNPC("Ozzy").SetFacialExpression(FacialExpression.Angry);
    }

    /// <summary>
    /// Each dissolve step atomizes one character, points the camera at the next one after two
    /// seconds, and starts the next numbered interaction at the same moment. The order is Ted (90),
    /// Monty (91), Bob (92), Jerome (94), ScienceTeacher (95) and Penny (96).
    /// </summary>
    void DissolveTed()
    {
        FindObjectOfType<NPCAtomizer>().AtomizeNPC(GetNPC("Ted"));
        player.SetPlayerState(PlayerState.AnimState);
        StartWaitToInteract(2.0f, 90);
        StartCoroutine(WaitFocus("Monty"));
        
    }

    void SetTedSad()
    {
        GetNPC("Ted").SetFacialExpression(FacialExpression.Sad);
    }

    void DissolveMonty()
    {
        // Monty goes through AtomizeMonty instead of AtomizeNPC.
        FindObjectOfType<NPCAtomizer>().AtomizeMonty(GetNPC("Monty"));
        player.SetPlayerState(PlayerState.AnimState);
        StartWaitToInteract(2.0f, 91);
        StartCoroutine(WaitFocus("Bob"));
        
    }

    void DissolveBob()
    {
        FindObjectOfType<NPCAtomizer>().AtomizeNPC(GetNPC("Bob"));
        player.SetPlayerState(PlayerState.AnimState);
        StartCoroutine(WaitFocus("Jerome"));
        StartWaitToInteract(2.0f, 92);
        
    }

    void DissolveJerome()
    {
        FindObjectOfType<NPCAtomizer>().AtomizeNPC(GetNPC("Jerome"));
        player.SetPlayerState(PlayerState.AnimState);
        StartCoroutine(WaitFocus("ScienceTeacher"));
        StartWaitToInteract(2.0f, 94);
    }

    void DissolveScienceTeacher()
    {
        FindObjectOfType<NPCAtomizer>().AtomizeNPC(GetNPC("ScienceTeacher"));
        player.SetPlayerState(PlayerState.AnimState);
        // Penny is set to Crying before the camera reaches her.
        GetNPC("Penny").SetFacialExpression(FacialExpression.Crying);
        StartCoroutine(WaitFocus("Penny"));
        StartWaitToInteract(2.0f, 95);
    }

    void DissolvePenny()
    {
        FindObjectOfType<NPCAtomizer>().AtomizeNPC(GetNPC("Penny"));
        player.SetPlayerState(PlayerState.AnimState);
        StartCoroutine(WaitFocus("Principal"));
        StartWaitToInteract(2.0f, 96);
    }

    /// <summary>
    /// The Stevie start action is registered on Upstairs before the fade begins. The player's
    /// sprite layer changes to -20 in the fade callback.
    /// </summary>
    void ShowMonitors()
    {
        EnvironmentController.Instance.GetRoomEventManager(Room.Upstairs).AddStartAction(delegate { GetNPC("Stevie").Interact(10); });
        EnvironmentController.Instance.FadeOutRoom(Room.Upstairs, delegate { player.SetSpriteLayer(-20); });
    }

    /// <summary>
    /// Strike chain: each WaitStrike step focuses the next target and starts its interaction after
    /// three seconds (Buggs 120, Carla 121, Felix 122, Ozzy 123). Each Strike step explodes its
    /// target and then calls the next WaitStrike step directly.
    /// </summary>
    public void WaitStrikeBuggs()
    {
        player.SetPlayerState(PlayerState.AnimState);
        StartCoroutine(WaitFocus("Buggs"));
        StartWaitToInteract(3.0f, 120);
    }

    void StrikeBuggs()
    {
        StrikeCharacter("Buggs");
        WaitStrikeCarla();
    }

    void WaitStrikeCarla()
    {
        player.SetPlayerState(PlayerState.AnimState);
        StartCoroutine(WaitFocus("Carla"));
        StartWaitToInteract(3.0f, 121);
    }

    void StrikeCarla()
    {
        StrikeCharacter("Carla");
        WaitStrikeFelix();
    }

    void WaitStrikeFelix()
    {
        player.SetPlayerState(PlayerState.AnimState);
        StartCoroutine(WaitFocus("Felix"));
        StartWaitToInteract(3.0f, 122);
    }

    void StrikeFelix()
    {
        StrikeCharacter("Felix");
        WaitStrikeOzzy();
    }

    void WaitStrikeOzzy()
    {
        player.SetPlayerState(PlayerState.AnimState);
        StartCoroutine(WaitFocus("Ozzy"));
        StartWaitToInteract(3.0f, 123);
    }

    void StrikeOzzy()
    {
        StrikeCharacter("Ozzy");
        // Iterating a Transform visits only its direct children, and each of them must carry a
        // BoxCollider2D.
        Transform colliders = GameObject.Find("FinalColliders").transform;
        foreach(Transform t in colliders)
        {
            t.GetComponent<BoxCollider2D>().enabled = true;
        }
        StartCoroutine(WaitShowStevie());
    }

    /// <summary>
    /// Three seconds after Ozzy, Stevie is placed at the same SchoolYard point the lunch lady uses,
    /// and interaction 124 starts.
    /// </summary>
    IEnumerator WaitShowStevie()
    {
        yield return new WaitForSeconds(3.0f);
        GetNPC("Stevie").SetCameraTarget();
        EnvironmentController.Instance.SetCharacterRoom(GetNPC("Stevie").transform, Room.SchoolYard, new Vector3(0.364f, 0.382f, 0));
        Interact(124);
    }

    void StevieWalkToStrike()
    {
        // Stevie is struck only when the straight-line walk ends. The principal then gets the
        // camera and interaction 130 after three seconds.
        GetNPC("Stevie").WalkStraightLine(new Vector3(0.0f,-0.67f,0.0f), 2.0f, delegate
        {
            StrikeCharacter("Stevie");
            StartCoroutine(WaitFocus("Principal"));
            StartWaitToInteract(3.0f, 130);
        });
        // The music stops as the walk starts, not when Stevie arrives.
        AudioController.instance.StopMusic();
    }

    /// <summary>
    /// The principal strikes itself by name through GetNPC("Principal"), and Nugget's interaction
    /// 105 follows after four seconds.
    /// </summary>
    void StrikePrincipal()
    {
        player.SetPlayerState(PlayerState.AnimState);
        StrikeCharacter("Principal");
        StartCoroutine(WaitFocus("Nugget"));
        GetNPC("Nugget").StartWaitToInteract(4.0f, 105);
    }

    /// <summary>
    /// Relies on a naming pair: for "Buggs" the body object must be named "BuggsExplosion". The
    /// body is placed at the character's localPosition before force is applied. WaitStopPhysics
    /// later undoes the shadow collisions turned on here.
    /// </summary>
    void StrikeCharacter(string x)
    {
        player.SetPlayerState(PlayerState.AnimState);
        ExplodedBodyBehavior body = GameObject.Find(x + "Explosion").GetComponent<ExplodedBodyBehavior>();
        GetNPC(x).EnableShadowCollisions();
        GetNPC(x).SetSpriteOrder(-20);
        GetNPC(x).HideShadow();
        GetNPC(x).ShowScorchMark();
        body.SetPosition(GetNPC(x).transform.localPosition);
        body.ApplyForce();
        StartCoroutine(WaitStopPhysics(x,x+"Explosion"));
    }

    /// <summary>
    /// n is the character name and x the explosion object name. After three seconds the character's
    /// shadow collision is disabled and the body's collisions are cancelled.
    /// </summary>
    IEnumerator WaitStopPhysics(string n, string x)
    {
        yield return new WaitForSeconds(3.0f);
        GetNPC(n).DisableShadowCollision();
        GameObject.Find(x).GetComponent<ExplodedBodyBehavior>().CancelCollisions();
    }

    /// <summary>
    /// Public wrappers that pair each expression with its matching sprite, as the private scene
    /// steps do.
    /// </summary>
    public void SetHappy()
    {
        SetFacialExpression(FacialExpression.Happy, happyFace);
    }

    public void SetAngry()
    {
        SetFacialExpression(FacialExpression.Angry, angryFace);
    }

    public void SetFlinch()
    {
        SetFacialExpression(FacialExpression.Flinch, shockedFace);
    }

    /// <summary>
    /// deathIndex is set on the first MontyLaserCannon found before the fire trigger is sent to the
    /// LaserCannon animator.
    /// </summary>
    void FireCannon()
    {
        FindObjectOfType<MontyLaserCannon>().deathIndex = 30;
        GameObject.Find("LaserCannon").GetComponent<Animator>().SetTrigger("Fire_Cannon");
    }
}
