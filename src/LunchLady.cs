/*
 * Scripts the lunch lady NPC across the school day: CheckStatus registers room actions for each
 * time of day, and those actions later drive walks, deaths, the vegan-meal and burger errands, and
 * the food fight. Her errands to the kitchen follow a fixed pattern: hide the counter door and
 * trigger, walk through, swap to decolored sprites, then schedule a return action. Each action is
 * registered with an Inactive twin that jumps straight to the same end state without walking. The
 * default sprites cached by ChangeToDecolor are shared state that ResetSprites later restores.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class LunchLady : NPCBehavior
{
    /// <summary>
    /// Holds the first four child sprites saved by ChangeToDecolor; ResetSprites reads it, so
    /// ChangeToDecolor must run first.
    /// </summary>
    private Sprite[] mDefaultSprites;
    
    //Need for food fight;
    public Sprite[] decoloredSprites;
    public Sprite[] foodFight;

    public Sprite cafeteriaFoodFightBG;
    public Sprite emptyArm;

    /// <summary>
    /// Only three times of day register anything; RecessTime, SupportTime and any unlisted time add
    /// nothing.
    /// </summary>
    public override void CheckStatus(TimeOfDay t)
    {
        switch (t)
        {
            case TimeOfDay.SchoolYardTime:
                
                EnvironmentController.Instance.GetRoomEventManager(Room.Downstairs).AddStartAction(WalkToPlayerDownstairs);
                break;
            case TimeOfDay.MorningTime:
                EnvironmentController.Instance.GetRoomEventManager(Room.SchoolYard).AddRoomAction(4, face, WalkToKillPlayerOutside);
                EnvironmentController.Instance.GetRoomEventManager(Room.SideYard).AddRoomAction(4, face, WalkToKillPlayerOutside);
                break;
            case TimeOfDay.LunchTime:
                // Once the BillyRecruitedBuggs flag is set, the recess-bell action is not added to
                // the cafeteria.
                if (!EnvironmentController.Instance.ContainsFlag(Flag.BillyRecruitedBuggs))
                {
                    EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddRoomAction(4, face, GoToRecess);
                }
                break;
            case TimeOfDay.RecessTime:
                break;
            case TimeOfDay.SupportTime:
                break;
        }
    }

    #region schoolyard/downstairs methods
    /// <summary>
    /// Runs only if she is actually downstairs when the room starts, and locks the player in
    /// AnimState while she walks up.
    /// </summary>
    private void WalkToPlayerDownstairs()
    {
        if (GetCurrentRoom() == Room.Downstairs)
        {
            player.SetPlayerState(PlayerState.AnimState);
            // When the conversation sits at node 15 she walks to a different spot and resumes at
            // node 15; otherwise she opens her default conversation.
            if(GetCurrentConversation().NodeID != 15)
            {
                WalkStraightLine(new Vector3(2.054f, -0.62f), 0, () => Interact());           
            }
            else
            {
                WalkStraightLine(new Vector3(-0.204f, -1.091f), 0, () => Interact(15));
            }
        }
    }

    private void ReturnPlayerToSchoolYard()
    {
        // Only with no actions left does the bell scene play; otherwise the schoolyard fades out.
        if (EnvironmentController.Instance.currentActions == 0) 
        {
            player.SetPlayerState(PlayerState.AnimState);
            AudioController.instance.PlaySound("Bell");
            // Waits one second after the bell before starting conversation node 10.
            StartCoroutine(WaitToInteract(1f, 10));
        }
        else { EnvironmentController.Instance.FadeOutRoom(Room.SchoolYard); }
    }

    /// <summary>
    /// The death shown depends on the room and, downstairs, on the conversation node; whichever
    /// branch runs, outfit 21 is unlocked at the end.
    /// </summary>
    private void KillPlayer()
    {
        SetSpriteOrder(1);
        player.SetPlayerState(PlayerState.AnimState);
        pAnimationEvents.SetTargetCharacter("Player");
        SetAnimatorTrigger("IsAttacking");
        if (EnvironmentController.currentRoom == Room.Downstairs)
        {
            if (GetCurrentConversation().NodeID != 17)
            {
                UI.CallDeath(27, 4f);
            }
            else
            {
                UI.CallDeath(48, 4f); //downstairs
            }
        }
        else if (EnvironmentController.currentRoom == Room.SchoolYard) 
        {
            // In the schoolyard the world time picks the death: SchoolYardTime gives 51, any other
            // time gives 58, the same as the side yard.
            var wem = FindObjectOfType<WorldEventManager>();
            if (wem.time == TimeOfDay.SchoolYardTime)
            {
                UI.CallDeath(51, 4f); //schoolyard
            }
            else
            {
                UI.CallDeath(58, 4f);
            }

        }
        else if (EnvironmentController.currentRoom == Room.SideYard)
        {
            UI.CallDeath(58, 4f);
        }
        else if (EnvironmentController.currentRoom == Room.Cafeteria)
        {
        }
        EnvironmentController.Instance.UnlockFullOutfit(21);
    }

    /// <summary>
    /// Looks up the arm by a fixed child path, so renaming LunchLadyRoot or armRight breaks this
    /// lookup.
    /// </summary>
    public void SwapArmSprite()
    {
        SpriteRenderer armRight = transform.Find("LunchLadyRoot/armRight").GetComponent<SpriteRenderer>();
        armRight.sprite = emptyArm;
    }


    /// <summary>
    /// In the schoolyard she is placed at a fixed point; in the side yard she is first moved into
    /// that room from Downstairs. Either way she then walks to the player and opens node 10.
    /// </summary>
    private void WalkToKillPlayerOutside()
    {
        player.SetPlayerState(PlayerState.AnimState);
        if (EnvironmentController.currentRoom == Room.SchoolYard)
        {
            SetPosition(new Vector3(0f, 0.343f));
           
        }
        else
        {
           
            EnvironmentController.Instance.SetCharacterRoom(transform, Room.SideYard, Room.Downstairs);
        }
        WalkToPlayer(() => Interact(10));
    }
    #endregion

    /// <summary>
    /// Both NPCs are shot before the player, whose death is then given 55.
    /// </summary>
    private void KillBillyNugget()
    {
        GetNPC("Billy").GetShot();
        GetNPC("Nugget").GetShot();
        PlayerShotByPenny(55);
    }
    /// <summary>
    /// The bell sounds and conversation node 100 starts after one second, with the player held in
    /// AnimState meanwhile.
    /// </summary>
    public void GoToRecess()
    {
        player.SetPlayerState(PlayerState.AnimState);
        StartWaitToInteract(1f, 100);
        AudioController.instance.PlaySound("Bell");
    }

    /// <summary>
    /// While the LunchLadyDistracted flag is set, talking to her runs Carla's distraction object
    /// instead of her own conversation.
    /// </summary>
    public void CheckLunchLineStatus()
    {
        if(!EnvironmentController.Instance.ContainsFlag(Flag.LunchLadyDistracted))
        {
            Interact();
        }
        else
        {
            GameObject.Find("CarlaLunchLadyDistraction").GetComponent<ObjectInteractable>().Interact();
        }
    }
    public void AddVeganEvent()
    {
        // Registers the errand with the cafeteria's room actions under index 1, with the Inactive
        // version as the alternative.
        EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddRoomAction(1, null, GoGetVeganMeal, GoGetVeganMealInactive);
    }
    public void GoGetVeganMeal()
    {
        // The counter trigger is turned off first so the player can't start the counter
        // conversation while she is away.
        GameObject.Find("LunchCounterTrigger").GetComponent<BoxCollider2D>().enabled = false;
        player.SetPlayerState(PlayerState.AnimState);
        SetCollider(false);
        SetDirection(right);
        WalkToPoint(new Vector3(-0.04f, -0.05f), 0, () => { 

            // Hiding the counter door's sprite and collider lets her walk through the gap.
            GameObject ccd = GameObject.Find("CafeteriaCounterDoor");
            ccd.GetComponent<BoxCollider2D>().enabled = false;
            ccd.GetComponent<SpriteRenderer>().enabled = false;
            WalkToX(-0.04f, 0.75f, () => WalkToPoint(new Vector3(1.372f, -0.06f, -0.1f), 0, () =>
            { 
                SetDirection(left);
                // She is now behind the counter, so her sprites switch to the decolored set and
                // become visible only inside the mask.
                ChangeToDecolor();
                SetPosition(new Vector3(1.4f, 0.126f, 0.08f));

                WalkToX(0.42f, 2, () => 
                { 
                    player.SetPlayerState(PlayerState.WalkState); 
                    // The return walk is queued as the next cafeteria action, so she comes back
                    // one action later.
                    EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddNextRoomAction(face, WalkBackToCounter, WalkBackToCounterInactive);
                });
            }));
        });
    }
    /// <summary>
    /// Reaches the same state as GoGetVeganMeal without animation: door and trigger off, decolored,
    /// standing at x 0.42.
    /// </summary>
    public void GoGetVeganMealInactive()
    {
        GameObject.Find("LunchCounterTrigger").GetComponent<BoxCollider2D>().enabled = false;
        GameObject ccd = GameObject.Find("CafeteriaCounterDoor");
        ccd.GetComponent<BoxCollider2D>().enabled = false;
        ccd.GetComponent<SpriteRenderer>().enabled = false;

        ChangeToDecolor();
        SetCollider(false);
        SetPosition(new Vector3(0.42f, 0.126f, 0f));
        EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddNextRoomAction(face, WalkBackToCounter, WalkBackToCounterInactive);
    }
    
    /// <summary>
    /// Comes back through the counter and, depending on where the player stands, either confronts
    /// them or goes back to her post.
    /// </summary>
    private void WalkBackToCounter()
    {
        SetDirection(right);
        GameObject.Find("LunchCounterTrigger").GetComponent<BoxCollider2D>().enabled = true;

        GameObject ccd = GameObject.Find("CafeteriaCounterDoor");
        player.SetPlayerState(PlayerState.AnimState);
        WalkToX(1.372f, 1f, () =>
        {
            ResetSprites();
            SetDirection(left);
            SetPosition(new Vector3(1.372f, -0.06f, -0.1f));

            // The player counts as in the forbidden area when y > -0.03 and -1.12 < x < 0.32; a
            // player at (0, 0) is inside, so she walks to x 0.71 and opens node 50.
            if(player.transform.localPosition.y > -0.03f && player.transform.localPosition.x > -1.12f &&  player.transform.localPosition.x < 0.32f)
            {
                WalkToX(0.71f, 1f, () => Interact(50));
                
            }
            else
            {

              
                WalkToX(0f, 2f, () =>
                {
                    SetDirection(right);
                    // The door is restored only after she has passed back through it.
                    ccd.GetComponent<BoxCollider2D>().enabled = true;
                    ccd.GetComponent<SpriteRenderer>().enabled = true;

                    WalkToX(0f, 0.75f, () =>
                    {
                        SetDirection(left);
                        WalkToX(-0.95f, 1f, () =>
                        {
                            player.SetPlayerState(PlayerState.WalkState);
                            SetCollider(true);
                            // Her conversation is set to node 25 only after the walk ends, so
                            // talking to her mid-walk still uses the old node.
                            SetCurrentConversation(25);
                        });
                    });
                });
            }
        });
    }
    /// <summary>
    /// Instant version of WalkBackToCounter's normal ending: sprites reset, start position, door
    /// and trigger back, conversation 25.
    /// </summary>
    private void WalkBackToCounterInactive()
    {
        ResetSprites();
        ReturnToStartPos();
        GameObject.Find("LunchCounterTrigger").GetComponent<BoxCollider2D>().enabled = true;

        GameObject ccd = GameObject.Find("CafeteriaCounterDoor");
        ccd.GetComponent<BoxCollider2D>().enabled = true;
        ccd.GetComponent<SpriteRenderer>().enabled = true;
        SetCollider(true);
        SetCurrentConversation(25);
    }

    //get burgers
    public void GoGetMoreBurgers()
    {
        // Follows the same route as the vegan errand, except the first leg uses WalkToX and the
        // return is scheduled by action count.
        GameObject.Find("LunchCounterTrigger").GetComponent<BoxCollider2D>().enabled = false;
        player.SetPlayerState(PlayerState.AnimState);
        SetCollider(false);
        SetDirection(right);
        WalkToX(-0.04f, 1f, () => { 

            GameObject ccd = GameObject.Find("CafeteriaCounterDoor");
            ccd.GetComponent<BoxCollider2D>().enabled = false;
            ccd.GetComponent<SpriteRenderer>().enabled = false;
            WalkToX(-0.04f, 0.75f, () => WalkToPoint(new Vector3(1.372f, -0.06f, -0.1f), 0, () =>
            { 
                SetDirection(left);
                ChangeToDecolor();
                SetPosition(new Vector3(1.4f, 0.126f, 0.08f));

                WalkToX(0.42f, 2, () =>
                {
                    player.SetPlayerState(PlayerState.WalkState);
                    // The return time depends on currentActions: at 3 it is registered with
                    // AddRoomAction(3, ...), at 2 with AddRoomAction(4, ...), and any other count
                    // uses AddNextRoomAction.
                    if (EnvironmentController.Instance.currentActions == 3)
                    {
                        EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddRoomAction(3, face, WalkBackToCounterBurgers, WalkBackToCounterBurgersInactive);
                    }
                    else if(EnvironmentController.Instance.currentActions == 2)
                    {
                        EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddRoomAction(4, face, WalkBackToCounterBurgers, WalkBackToCounterBurgersInactive);
                    }
                    else { EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddNextRoomAction(face, WalkBackToCounterBurgers, WalkBackToCounterBurgersInactive); }
                    
                });
            }));
        });
    }

    private void WalkBackToCounterBurgers()
    {
        SetDirection(right);
        GameObject ccd = GameObject.Find("CafeteriaCounterDoor");
        player.SetPlayerState(PlayerState.AnimState);
        WalkToX(1.372f, 1f, () =>
        {
            ResetSprites();
            SetDirection(left);
            SetPosition(new Vector3(1.372f, -0.06f, -0.1f));

            if (player.transform.localPosition.y > -0.03f && player.transform.localPosition.x > -1.12f && player.transform.localPosition.x < 0.32f)
            {
                WalkToX(0.71f, 1f, () => Interact(50));

            }
            else
            {
                // Unlike WalkBackToCounter, here the counter trigger is re-enabled only on the
                // path where the player is not caught.
                GameObject.Find("LunchCounterTrigger").GetComponent<BoxCollider2D>().enabled = true;

                WalkToX(0f, 2f, () =>
                {
                    SetDirection(right);
                    ccd.GetComponent<BoxCollider2D>().enabled = true;
                    ccd.GetComponent<SpriteRenderer>().enabled = true;

                    WalkToX(0f, 0.75f, () =>
                    {
                        SetDirection(left);
                        WalkToX(-0.95f, 1f, () =>
                        {
                            // All three burgers reappear on the counter, so the pile is full again
                            // after she restocks.
                            GameObject.Find("Burger1").GetComponent<SpriteRenderer>().enabled = true;
                            GameObject.Find("Burger2").GetComponent<SpriteRenderer>().enabled = true;
                            GameObject.Find("Burger3").GetComponent<SpriteRenderer>().enabled = true;
                            player.SetPlayerState(PlayerState.WalkState);
                            SetCollider(true);
                        });
                    });
                });
            }
        });
    }
    /// <summary>
    /// Instant version of the burger return: she is placed at x -0.95 with door, trigger, collider
    /// and all three burgers restored.
    /// </summary>
    public void WalkBackToCounterBurgersInactive()
    {
        ResetSprites();
        SetPosition(-0.95f, -0.05f, 0f);
        GameObject.Find("LunchCounterTrigger").GetComponent<BoxCollider2D>().enabled = true;
        GameObject ccd = GameObject.Find("CafeteriaCounterDoor");
        ccd.GetComponent<BoxCollider2D>().enabled = true;
        ccd.GetComponent<SpriteRenderer>().enabled = true;
        SetCollider(true);
        GameObject.Find("Burger1").GetComponent<SpriteRenderer>().enabled = true;
        GameObject.Find("Burger2").GetComponent<SpriteRenderer>().enabled = true;
        GameObject.Find("Burger3").GetComponent<SpriteRenderer>().enabled = true;
    }



    private void GetVeganMeal()
    {
        EnvironmentController.Instance.GetItem(Item.VeganMeal);
    }

    /// <summary>
    /// Only the first four renderers are changed, so s needs at least four entries whenever the
    /// object has four or more renderers.
    /// </summary>
    public void ApplySprites(Sprite[] s)
    {

       
        SpriteRenderer[] comps = GetComponentsInChildren<SpriteRenderer>();
        for(int i = 0; i < comps.Length; i++)
        {
            if(i<4)
            {
                comps[i].sprite = s[i];
            }
        }
    }

    /// <summary>
    /// Switches the lunch lady, the cafeteria background and several students into the food-fight
    /// state in a single call.
    /// </summary>
    public void ApplyFoodFight()
    {
        ApplySprites(foodFight);
        
   
        GameObject cafeteria = GameObject.Find("Cafeteria");
        cafeteria.GetComponent<SpriteRenderer>().sprite = cafeteriaFoodFightBG;
        Transform foodColliders = GameObject.Find("FoodFightColliders").transform;

        // Each child of FoodFightColliders needs a SpriteRenderer, since GetComponent is used
        // without a null check.
        foreach (Transform child in foodColliders)
        {
            child.GetComponent<SpriteRenderer>().enabled = true;
        }

        // Turning off the base colliders leaves only the food-fight collider set active.
        GameObject.Find("CafeteriaBaseColliders").SetActive(false);
        SetFacialExpression(FacialExpression.FoodFight);
        GetNPC("Ted").SetFacialExpression(FacialExpression.FoodFight);
        GetNPC("Buggs").SetFacialExpression(FacialExpression.FoodFight);
        GetNPC("Ozzy").SetFacialExpression(FacialExpression.FoodFight);
        GetNPC("Cindy").SetFacialExpression(FacialExpression.FoodFight);
        GetNPC("Nugget").SetFacialExpression(FacialExpression.FoodFight);
        GetNPC("Jerome").SetFacialExpression(FacialExpression.FoodFight);
        // Buggs also moves to conversation node 7 to match the new scene.
        GetNPC("Buggs").SetCurrentConversation(7);
    }

    public void ChangeToDecolor()
    {
        SpriteRenderer[] comps = GetComponentsInChildren<SpriteRenderer>();
        // The cache is rebuilt on every call, so calling this twice in a row stores the decolored
        // sprites as the defaults.
        mDefaultSprites = new Sprite[comps.Length];

        for (int i = 0; i < comps.Length; i++)
        {
            if (i<4)
            {
                mDefaultSprites[i] = comps[i].sprite;
                comps[i].sprite = decoloredSprites[i];
            }           
            // Unlike the sprite swap, the mask mode applies to every renderer, not just the first
            // four.
            comps[i].maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        }
    }

    public void ResetSprites()
    {
        SpriteRenderer[] comps = GetComponentsInChildren<SpriteRenderer>();
        
        for (int i = 0; i < comps.Length; i++)
        {
            if (i < 4)
            {
                comps[i].sprite = mDefaultSprites[i];
            }
            // Masking is cleared on all renderers, reversing ChangeToDecolor.
            comps[i].maskInteraction = SpriteMaskInteraction.None;
        }
    }


    /// <summary>
    /// Burgers are taken in order 1, 2, 3 by checking flags from highest to lowest: with only
    /// Burger1Taken set, the second branch hides Burger2 and sets Burger2Taken.
    /// </summary>
    private void GetBurger()
    {
        EnvironmentController.Instance.GetItem(Item.BurgerMeal);
        if(EnvironmentController.Instance.ContainsFlag(Flag.Burger2Taken))
        {
            GameObject.Find("Burger3").GetComponent<SpriteRenderer>().enabled = false;
            EnvironmentController.Instance.AddFlag(Flag.Burger3Taken);
        }
        else if(EnvironmentController.Instance.ContainsFlag(Flag.Burger1Taken))
        {
            GameObject.Find("Burger2").GetComponent<SpriteRenderer>().enabled = false;
            EnvironmentController.Instance.AddFlag(Flag.Burger2Taken);
        }
        else
        {
            GameObject.Find("Burger1").GetComponent<SpriteRenderer>().enabled = false;
            EnvironmentController.Instance.AddFlag(Flag.Burger1Taken);
        }
    }

    private void AddGoGetMoreBurgersEvent()
    {
        // Queues conversation node 30 on the current cafeteria action, with 1 as the second
        // argument.
        EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria).AddCurrentRoomAction(() => Interact(30), 1);
    }

    /// <summary>
    /// Uses the same sprites and expression as the full food fight, but only on herself.
    /// </summary>
    public void GetHitByFood()
    {
        ApplySprites(foodFight);
        SetFacialExpression(FacialExpression.FoodFight);
    }
}
