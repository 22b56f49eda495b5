/*
 * Makes an NPC creature react to the time of day and run a kill sequence on the player.
 * CheckStatus acts only at recess, either enabling a trigger or queuing KillPlayer to run when the
 * Underground room starts. KillPlayer roars, then a coroutine walks the creature up beside the
 * player and fires "Lift". KillPlayer2 skips the roar and approaches from a fixed side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CreatureBehavior : NPCBehavior
{
    public override void CheckStatus(TimeOfDay t) {
        switch (t) {
            case TimeOfDay.MorningTime:
                
                break;
            case TimeOfDay.LunchTime:
                break;
            case TimeOfDay.RecessTime:
                // If Billy is revealed but has not given the digging equipment, the creature waits
                // behind its trigger. Otherwise entering Underground starts the kill.
                if (EnvironmentController.Instance.ContainsFlag(Flag.BillyRevealed) &&  !EnvironmentController.Instance.ContainsFlag(Flag.BillyGaveNuggetDiggingEquipment)) {
                    GameObject.Find("CreatureTrigger").GetComponent<BoxCollider2D>().enabled = true;

                } else {
                    EnvironmentController.Instance.GetRoomEventManager(Room.Underground).AddStartAction(KillPlayer);
                }
                break;
            case TimeOfDay.SupportTime:
                break;
            default:
                break;
        }
    }

    public void KillPlayer() {
        // The sequence is skipped when BillySavedBob is set, except in the Lair, where it runs
        // regardless of that flag.
        if (!EnvironmentController.Instance.ContainsFlag(Flag.BillySavedBob) || EnvironmentController.currentRoom == Room.Lair) {
            if (EnvironmentController.Instance.ContainsFlag(Flag.BillyRevealed) && EnvironmentController.currentRoom == Room.Underground) {
                // An outfit is unlocked only for a kill in Underground after Billy has been
                // revealed.
                EnvironmentController.Instance.UnlockFullOutfit(9);
            }
            
            SetAnimatorTrigger("Roar");
            SetCameraTarget();

            player.SetPlayerState(PlayerState.AnimState);
            StartCoroutine(WaitFinishRoar());
        }
        
    }

    

    /// <summary>
    /// After a 1-second wait for the roar, the creature stops 0.25 to whichever side of the player
    /// it is already on. A creature to the player's right targets +0.25.
    /// </summary>
    private IEnumerator WaitFinishRoar() {
        yield return new WaitForSeconds(1f);
        float x = -0.25f;
        if (transform.position.x > player.transform.position.x) {
            x =  0.25f;
        }
        WalkToPoint(player.transform.localPosition + new Vector3(x, 0.05f), 0, delegate {
            SetAnimatorTrigger("Lift");
        });
    }

    /// <summary>
    /// This path skips the roar and wait, approaches at a fixed -0.25 offset, and calls
    /// CheckTurnAround on arrival before lifting.
    /// </summary>
    public void KillPlayer2() {
        player.SetPlayerState(PlayerState.AnimState);
        WalkToPoint(player.transform.localPosition + new Vector3(-0.25f, 0.05f), 0, delegate {
            CheckTurnAround();
            SetAnimatorTrigger("Lift");
        });
    }
}
