/*
 * Runs one character's scripted scenes for the day. CheckStatus reads the shared
 * EnvironmentController flags at each time of day and sets his expression, position and current
 * conversation from them. Most private methods are not called inside this class; they are scene
 * steps that move characters, grant items, flags or Monstermon, and often end by opening the next
 * conversation node with Interact inside a walk-completion delegate. Many steps lock the player in
 * AnimState, and only some callbacks set WalkState again. WaitToGetBall and PlayCatch are
 * coroutines for an endless game of catch with Felix.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DG.Tweening;

// Ted's special behaviors and triggers used during his Node events.
public class Ted : NPCBehavior {

    public override void CheckStatus(TimeOfDay t) {
        // The anger set here comes before the switch, so a later expression set in the RecessTime
        // case (FoodFight) replaces it.
        if (EnvironmentController.Instance.ContainsFlag (Flag.TedInOnIt)) {
            SetFacialExpression (FacialExpression.Angry);
        }

        switch (t) {
            case TimeOfDay.MorningTime:
                // Ted's own schoolyard flag is checked before Felix's, so it wins when both are
                // set. With neither flag, the conversation is left as it was.
                if (EnvironmentController.Instance.ContainsFlag (Flag.TedCompletedSchoolYard)) {
                    SetCurrentConversation (1);
                } else if (EnvironmentController.Instance.ContainsFlag (Flag.FelixCompletedSchoolYard)) {
                    SetCurrentConversation (70);
                }
                break;
            case TimeOfDay.LunchTime:
                if (EnvironmentController.Instance.ContainsFlag (Flag.TedCompletedMorningTime)) {
                    SetPosition (new Vector3 (-0.228f, -1.068f));
                    SetCurrentConversation (10);
                    // Position and conversation are set first, because the queued Interact only
                    // runs later, when the cafeteria's start actions fire.
                    EnvironmentController.Instance.GetRoomEventManager (Room.Cafeteria).AddStartAction (Interact);
                } else if (EnvironmentController.Instance.ContainsFlag (Flag.FelixCompletedSchoolYard)) {
                    if (!EnvironmentController.Instance.ContainsFlag (Flag.TedInOnIt)) {
                        SetCurrentConversation (26);
                    } else {
                        SetCurrentConversation (27);
                    }
                }
                break;
            case TimeOfDay.RecessTime:
                if (EnvironmentController.Instance.ContainsFlag (Flag.CarlaStartedFoodFight) || EnvironmentController.Instance.ContainsFlag (Flag.BuggsFoodFight)) {
                    SetFacialExpression (FacialExpression.FoodFight);
                }

                // Both flags are needed here. In the else branch the checks run in order, so when
                // FelixStartedLunch is also set, conversation 80 or 81 replaces the 10 chosen from
                // TalkToTedInCafeteria.
                if (EnvironmentController.Instance.ContainsFlag (Flag.BlockedOzzyFromBathroom) && EnvironmentController.Instance.ContainsFlag (Flag.TedCompletedMorningTime)) {
                    if (EnvironmentController.Instance.ContainsFlag(Flag.TedCompletedLunch)) {
                        SetCurrentConversation (5);
                    } else {
                        SetCurrentConversation (1);
                    }
                } else {
                    if (EnvironmentController.Instance.ContainsFlag(Flag.TalkToTedInCafeteria)) {
                        SetCurrentConversation (10);
                    }
                    if (EnvironmentController.Instance.ContainsFlag (Flag.FelixStartedLunch)) {
                        SetPosition (new Vector3 (-1.416f, -0.66f));
                        if (EnvironmentController.Instance.ContainsFlag (Flag.TedInOnIt)) {
                            SetCurrentConversation (81);
                        } else {
                            SetCurrentConversation (80);
                        }
                    }
                }
                break;
            case TimeOfDay.SupportTime:
                if (EnvironmentController.Instance.ContainsFlag(Flag.TedStartedMorningTime)) {
                    SetCurrentConversation (5);
                }
                break;
        }
	}

    private void GiveGum() {
        // Ted and Felix both stop being held facing one way before the gum is used up.
        dontTurnAround = false;
        GetNPC ("Felix").dontTurnAround = false;
        EnvironmentController.Instance.UseItem (Item.Gum);
    }

    private void StickGumInCarlaHair() {
        player.SetPlayerState (PlayerState.AnimState);
        GetNPC ("Cindy").SetDirection (right);
        // Node 20 opens only when Ted arrives. Carla is then turned toward him and locked so she
        // keeps facing him.
        WalkToPoint (new Vector3 (0.793f, -1.097f), 1f, delegate {
            Interact (20);
            SetDirection (right);
            GetNPC ("Carla").SetDirection (left);
            GetNPC ("Carla").dontTurnAround = true;
        });
    }
    private void StickGum() {
        SetDirection (right);
        SetAnimatorTrigger ("SinglePunch");
        // The coroutine times the rest of the step: the gum expression appears 0.25 s after the
        // punch trigger, and node 22 starts 1 s after that.
        StartCoroutine (WaitPutGum ());
    }
    private IEnumerator WaitPutGum() {
        player.SetPlayerState (PlayerState.AnimState);
        yield return new WaitForSeconds (0.25f);
        GetNPC ("Carla").SetFacialExpression (FacialExpression.Gum);
        yield return new WaitForSeconds (1f);
        Interact (22);
        yield break;
    }
    private void WalkBackToPlayerSchoolYard() {
        player.SetPlayerState (PlayerState.AnimState);
        // Ted returns to pStartPos. On arrival Carla is released from facing Ted and given
        // conversation 80.
        WalkToPoint (pStartPos, 1f, delegate {
            Interact (25);
            GetNPC ("Carla").dontTurnAround = false;
            GetNPC ("Carla").SetCurrentConversation (80);
        });
    }
    private void WalkToTedSchoolYard() {
        // No callback is passed, so Cindy's conversation 55 is set at once, while she is still
        // walking.
        GetNPC ("Cindy").WalkToPoint (new Vector3 (0.772f, -0.614f), 0f);
        GetNPC ("Cindy").SetCurrentConversation (55);
    }
    private void GiveTedContract() {
        EnvironmentController.Instance.UseItem (Item.FelixContract);
        SetFacialExpression (FacialExpression.Sad);
    }
    private void SetMadExpression() {
        SetFacialExpression (FacialExpression.Angry);
    }
    private void GetEmptyJar() {
        EnvironmentController.Instance.GetItem (Item.EmptyJar);
    }
    private void FelixWalkOver() {
        GetNPC ("Felix").SetCameraTarget ();
        player.SetPlayerState (PlayerState.AnimState);
        // The camera follows Felix while the player is locked. On his arrival node 11 opens and
        // the camera target is cleared.
        GetNPC ("Felix").WalkToPoint (new Vector3 (1.266f, -1.068f), 0f, delegate {
            Interact (11);
            ClearCameraTarget ();
        });
    }
    private void WalkToCondiments() {
        player.SetPlayerState (PlayerState.AnimState);
        player.WalkToPoint (new Vector3 (2.361f, -0.42f), 0f);
        GetNPC ("Felix").WalkToPoint (new Vector3 (-1.835f, -0.88f), 0f);
        // All three walks start together, but only Ted's arrival opens node 15, whether or not the
        // player and Felix have arrived yet.
        WalkToPoint (new Vector3 (2f, -0.42f), 0f, delegate {
            Interact (15);
        });
    }
    private void GetFork() {
        EnvironmentController.Instance.GetItem (Item.Fork);
    }
    private void WalkBackToFelix() {
        // This walk has no callback and leaves the player state alone.
        WalkToPoint (new Vector3 (-1.44f, -0.88f, 0f), 3f);
    }
    private void WalkBackToCafeteriaStart() {
        SetCameraTarget ();
        player.SetPlayerState (PlayerState.AnimState);
        WalkToPoint (new Vector3 (-1.44f, -0.87f), 0f, delegate {
            ClearCameraTarget ();
            player.SetPlayerState (PlayerState.WalkState);
        });
    }
    private void TedGetBurger() {
        player.SetPlayerState (PlayerState.AnimState);
        // Burgers are taken in order. If Burger2Taken is set, Burger3 is taken; otherwise, if
        // Burger1Taken is set, Burger2 is taken. If neither flag is set, no walk starts.
        if (EnvironmentController.Instance.ContainsFlag (Flag.Burger2Taken)) {
            // The burger is looked up before the walk and captured by the delegate. On arrival its
            // sprite is hidden, not destroyed, and the pickup is played with "EmptyObject".
            GameObject gottenBurger = GameObject.Find ("Burger3");
            WalkToPoint (new Vector3 (-0.192f, -0.26f, 0f), 0f, delegate {
                gottenBurger.GetComponent<SpriteRenderer>().enabled = false;
                PickUpItem ("EmptyObject", delegate {
                    WalkToPoint (new Vector3 (-1.44f, -0.878f, 0f), 1.5f, delegate {
                        EnvironmentController.Instance.GetItem (Item.BurgerMeal);
                        // This branch grants the meal, sets Burger3Taken and opens node 112. The
                        // Burger2 branch does the same with Burger2Taken and node 110.
                        EnvironmentController.Instance.AddFlag (Flag.Burger3Taken);
                        Interact (112);
                    });
                });
            });
        } else if (EnvironmentController.Instance.ContainsFlag (Flag.Burger1Taken)) {
            GameObject gottenBurger = GameObject.Find ("Burger2");
            WalkToPoint (new Vector3 (-0.362f, -0.26f, 0f), 0f, delegate {
                gottenBurger.GetComponent<SpriteRenderer>().enabled = false;
                PickUpItem ("EmptyObject", delegate {
                    WalkToPoint (new Vector3 (-1.44f, -0.878f, 0f), 1.5f, delegate {
                        EnvironmentController.Instance.AddFlag (Flag.Burger2Taken);
                        EnvironmentController.Instance.GetItem (Item.BurgerMeal);
                        Interact (110);
                    });
                });
            });
        }
    }
    private void ActivateLunchLadyGetBurgers() {
        // The first argument is 4 minus currentActions; for example, it is 3 when currentActions
        // is 1. The callback opens the lunch lady's node 30.
        EnvironmentController.Instance.GetRoomEventManager (Room.Cafeteria).AddRoomAction (4 - EnvironmentController.Instance.currentActions, null,
            delegate {
                GetNPC ("LunchLady").Interact (30);
        });
    }
    private void StartFollowingToCarla() {
        StartFollowingPlayer ();
    }
    private void StartMontyDistraction() {
        StopFollowingPlayer ();
        player.SetPlayerState (PlayerState.AnimState);
        SetCameraTarget ();
        // The flag is set before the walk begins, so it already holds while Ted is still walking
        // to Monty.
        EnvironmentController.Instance.AddFlag (Flag.TedDistractingMonty);
        WalkToPoint (new Vector3 (0.186f, -0.92f), 0f, delegate {
            ClearCameraTarget ();
            player.SetPlayerState (PlayerState.WalkState);
            GetNPC ("Monty").SetDirection (left);
            SetDirection (right);
            GetNPC ("Monty").SetCurrentConversation (15);
            GetNPC ("Monty").dontTurnAround = true;
            dontTurnAround = true;
            // Enabling the trigger collider happens only after Ted has reached Monty and both are
            // locked facing each other.
            GameObject.Find ("MontyScrewTrigger").GetComponent<BoxCollider2D> ().enabled = true;
            // EndMontyDistraction is queued as the next Recess room action, so the distraction
            // lasts only until then.
            EnvironmentController.Instance.GetRoomEventManager (Room.Recess).AddNextRoomAction (face, EndMontyDistraction);
        });
    }
    private void EndMontyDistraction() {
        dontTurnAround = false;
        // If the wheelchair was not unscrewed while Monty was distracted, node 55 plays. Otherwise
        // Ted is just released from his facing.
        if (!EnvironmentController.Instance.ContainsFlag (Flag.UnscrewedMontyWheelchair)) {
            Interact (55);
        }
    }
    private void TedWalkTowardCarla() {
        dontTurnAround = false;
        player.SetPlayerState (PlayerState.AnimState);
        SetCameraTarget ();
        // Ted stops 0.2 units short of Carla's local position, with the camera following him.
        // Control returns to the player on arrival.
        WalkNearPoint (GetNPC ("Carla").transform.localPosition, 0.2f, 0f, delegate {
            player.SetPlayerState (PlayerState.WalkState);
            ClearCameraTarget ();
        });
    }

    private void SetFailNodeGym() {
        GetNPC ("Felix").SetCurrentConversation (4);
    }

    public IEnumerator WaitToGetBall() {
        yield return new WaitForSeconds (1f);
        // After a fixed 1 s wait, this polls each frame while layer 0 is still in the
        // Kid_Press_Button state. Only after that does Ted walk into place and start PlayCatch.
        while (pAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Base.Kid_Press_Button")) {
            yield return null;
        }
        WalkToPoint (new Vector3 (-0.3f, -1f), 1f, delegate {
            SetDirection (right);
            StartCoroutine (PlayCatch ());
        });
        yield break;
    }

    public IEnumerator PlayCatch() {
        // Felix is found by type and the ball by name once, before the loop, so these references
        // are held for the whole game of catch.
        Felix f = FindObjectOfType<Felix> ();
        GameObject ball = GameObject.Find ("DodgeballBottom");
        dontTurnAround = true;
        f.dontTurnAround = true;
        // ballPos is where the ball rests on Ted's side and ballPos1 on Felix's side. The spin
        // loops below pin the ball there every frame while the player is outside the Gym.
        Vector3 ballPos = new Vector3 (-10.25f, -1f);
        Vector3 ballPos1 = new Vector3 (-9.8f, -1f);
        yield return new WaitForSeconds (1f);
        // This loop never exits, so catch continues until the coroutine stops, for example when
        // this object is deactivated. Each throw, pickup or wait is guarded by a loop that pauses
        // while currentRoom is not Gym.
        while (true) {
            while (EnvironmentController.currentRoom != Room.Gym) {
                yield return null;
                ball.transform.position = ballPos;
            }
            // Ted throws to a point 0.5 units right of his local position. Felix later throws to
            // 0.5 units left of his own, so the ball goes back and forth.
            ThrowItem (transform.localPosition + new Vector3 (0.5f, 0), 0.45f);
            while (EnvironmentController.currentRoom != Room.Gym) {
                yield return null;
                ball.transform.position = ballPos1;
            }
            yield return new WaitForSeconds (1f);
            // Felix picks up the ball 1 s after Ted's throw, giving the throw time to land.
            f.PickUpItem (ball);
            while (EnvironmentController.currentRoom != Room.Gym) {
                yield return null;
                ball.transform.position = ballPos1;
            }
            yield return new WaitForSeconds (1f);
            while (EnvironmentController.currentRoom != Room.Gym) {
                yield return null;
                ball.transform.position = ballPos1;
            }
            f.ThrowItem (f.transform.localPosition - new Vector3 (0.5f, 0), 0.45f);
            yield return new WaitForSeconds (1f);
            while (EnvironmentController.currentRoom != Room.Gym) {
                yield return null;
                ball.transform.position = ballPos;
            }
            PickUpItem (ball);
            while (EnvironmentController.currentRoom != Room.Gym) {
                yield return null;
                ball.transform.position = ballPos;
            }
            yield return new WaitForSeconds (1f);
        }
    }

    public void GetHitByDodgeball() {
        SetAnimatorTrigger ("IsGettingHit");
    }

    private void GetPin() {
        // The pin is both added and marked unlocked.
        EnvironmentController.Instance.GetItem(Item.ApplesoftPin);
        EnvironmentController.Instance.SetUnlockedItem (Item.ApplesoftPin);
    }

    private void TedWalkOffScreen() {
        // Monstermon 14 is unlocked before the walk. Ted leaves at speed 2, and Felix's node 100
        // opens when he arrives.
        EnvironmentController.Instance.UnlockMonstermon (14);
        player.SetPlayerState (PlayerState.AnimState);
        WalkToPoint (new Vector3 (-0.66f, -1.52f, -1.57f), 2f, delegate {
            GetNPC ("Felix").Interact (100);
        });
    }

    private void GetChemical() {
        EnvironmentController.Instance.GetItem (Item.Chemical);
    }

    private void TedWalkOff() {
        // The chemical is unlocked before the walk here. EndDayTedChemical unlocks it only in its
        // arrival callback.
        EnvironmentController.Instance.SetUnlockedItem (Item.Chemical);
        player.SetPlayerState (PlayerState.AnimState);
        // On arrival the player is sent walking and the end-of-day UI opens straight away, without
        // waiting for the player's walk to finish.
        WalkToPoint (new Vector3(-0.5f, -1.5f), 0f, delegate {
            player.WalkToPoint (new Vector3 (0f, -1.5f), 0f);
            UI.OpenEndDay ();
        });
    }

    private void EndDayTedChemical() {
        player.SetPlayerState (PlayerState.AnimState);
        // This mirrors TedWalkOffScreen's exit point at speed 3, but it ends the day instead of
        // handing over to Felix.
        WalkToPoint (new Vector3 (-0.66f, -1.52f, -1.57f), 3f, delegate {
            player.WalkToPoint (new Vector3 (0f, -1.6f, 0f), 0f);
            EnvironmentController.Instance.SetUnlockedItem (Item.Chemical);
            UI.OpenEndDay ();
        });
    }

    private void GetKnight() {
        // The only effect is unlocking Monstermon 45.
        EnvironmentController.Instance.UnlockMonstermon (45);
    }
}
