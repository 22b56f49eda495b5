/*
 * Decides what a claw grab does and stages the result. CheckGrab reads the current conversation
 * node of the linked interactable to choose between grabbing a creature, grabbing the principal,
 * clamping the beast, or handing control back to the player. The chosen branch plays sounds and
 * particles, reparents the grabbed NPC under clawParent and queues follow-up interactions. It
 * records progress as EnvironmentController flags, so a branch guarded by a flag falls through
 * once that flag is set. FinalGrab plays the end sequence and sets BeatTheGame.
 */
using UnityEngine;
using DG.Tweening;

public class ClawAnimationEvents : MonoBehaviour
{
    /// <summary>
    /// The NodeID of this interactable's current conversation selects the CheckGrab branch.
    /// </summary>
    public ObjectInteractable interactable;
    /// <summary>
    /// Grabbed NPCs are reparented under this transform so they follow the claw's animation.
    /// </summary>
    public Transform clawParent;


    /// <summary>
    /// Branches are tested in order: node 4 unless Creature1Dead, node 7 unless Creature3Dead, node
    /// 0, then node 3 only with LairPhase2. Anything else returns the player to WalkState. For
    /// example, node 4 with Creature1Dead already set fails the first test, matches no other, and
    /// reverts to walking.
    /// </summary>
    public void CheckGrab() {
        AudioController.instance.PlaySound("MetalClank");
        if (interactable.GetCurrentConversation().NodeID == 4 && !EnvironmentController.Instance.ContainsFlag(Flag.Creature1Dead)) {
            if (!EnvironmentController.Instance.ContainsFlag(Flag.Creature1Dead)) {
                AudioController.instance.PlaySound("GoreSplat2");

                // Moving Billy's trigger to conversation 21 means the next interaction with him
                // continues from here.
                GameObject.Find("BillyTrigger").GetComponent<ObjectInteractable>().SetCurrentConversation(21);

                GetComponent<Animator>().SetTrigger("GrabbedCreature");

                NPCBehavior c = NPCManager.instance.GetNPC("Creature1");
                // The creature is reparented before its "Grabbed" trigger fires, so it plays that
                // animation while riding the claw.
                c.transform.SetParent(clawParent);
                GameObject.Find("Creature1Explosion").GetComponent<ParticleSystem>().Play();
                GameObject.Find("Creature1Stream").GetComponent<ParticleSystem>().Play();

                c.SetAnimatorTrigger("Grabbed");
                c.SetSpriteOrder(1);
                c.HideShadow();
                // Setting this flag makes a later grab on node 4 skip this branch.
                EnvironmentController.Instance.AddFlag(Flag.Creature1Dead);

                NPCManager.instance.GetNPC("Billy").StartWaitToInteract(2f, 0);

                EnvironmentController.Instance.UnlockFullOutfit(26);
            }
            
        }else if (interactable.GetCurrentConversation().NodeID == 7 && !EnvironmentController.Instance.ContainsFlag(Flag.Creature3Dead)) {
            if (!EnvironmentController.Instance.ContainsFlag(Flag.Creature3Dead)) {
                AudioController.instance.PlaySound("GoreSplat2");
                // Unlike the Creature1 branch, Billy's trigger collider is switched off here
                // rather than given a new conversation.
                GameObject.Find("BillyTrigger").GetComponent<BoxCollider2D>().enabled = false;
                    
                GetComponent<Animator>().SetTrigger("GrabbedCreature");

                NPCBehavior c = NPCManager.instance.GetNPC("Creature3");
                c.transform.SetParent(clawParent);
                GameObject.Find("Creature3Explosion").GetComponent<ParticleSystem>().Play();
                GameObject.Find("Creature3Stream").GetComponent<ParticleSystem>().Play();

                c.SetAnimatorTrigger("Grabbed");
                c.SetSpriteOrder(1);
                c.HideShadow();
                EnvironmentController.Instance.AddFlag(Flag.Creature3Dead);

                FindObjectOfType<Principal>().SetAngry();

                NPCManager.instance.GetNPC("Billy").StartWaitToInteract(2f, 1);

                EnvironmentController.Instance.UnlockFullOutfit(25);
            }

        } else if (interactable.GetCurrentConversation().NodeID == 0) {
            // This principal grab is skipped once LairPhase2 is set, even though node 0 still
            // matches.
            if (!EnvironmentController.Instance.ContainsFlag(Flag.LairPhase2)) {
                GetComponent<Animator>().SetTrigger("GrabbedCreature");

                NPCBehavior p = NPCManager.instance.GetNPC("Principal");
                p.SetSpriteOrder(10);

                FindObjectOfType<Principal>().SetFlinch();

                p.transform.SetParent(clawParent);
                // The move is local because the principal is now a child of clawParent, so it
                // eases into a fixed spot on the claw over 0.25 seconds.
                p.transform.DOLocalMove(new Vector3(0.0641f, -0.3175f), 0.25f).SetEase(Ease.Linear);
                p.transform.localEulerAngles = new Vector3(0, 0, -3.5f);
                p.HideShadow();
                p.SetAnimatorTrigger("Panic");
                p.SetCameraTarget();
                // Masks are enabled here and then disabled again in each branch except the last.
                // They stay on only when all three creature flags are set.
                p.EnableSpriteMasks();
                // The first creature flag still missing picks the interaction index: 0, 2 or 4, or
                // 6 when all three are set. For example, Creature1Dead and Creature2Dead set
                // without Creature3Dead gives index 4.
                if (!EnvironmentController.Instance.ContainsFlag(Flag.Creature1Dead)) {
                    p.DisableSpriteMasks();
                    p.StartWaitToInteract(1f, 0);
                } else if (!EnvironmentController.Instance.ContainsFlag(Flag.Creature2Dead)) {
                    p.DisableSpriteMasks();
                    p.StartWaitToInteract(1f, 2);
                } else if (!EnvironmentController.Instance.ContainsFlag(Flag.Creature3Dead)) {
                    p.DisableSpriteMasks();
                    p.StartWaitToInteract(1f, 4);
                } else {
                    p.StartWaitToInteract(1f, 6);
                }
            }
            
        }else if (interactable.GetCurrentConversation().NodeID == 3 && EnvironmentController.Instance.ContainsFlag(Flag.LairPhase2)) {
            EnvironmentController.Instance.AddFlag(Flag.BeastClamped);

            AudioController.instance.PlaySound("BeastMoan");
            // Speed 0 freezes the claw's animation where it stands, and nothing in this method
            // restores it.
            GetComponent<Animator>().speed = 0;
            FindObjectOfType<BeastBehavior>().SetAnimatorTrigger("CloseMouth");

            NPCManager.instance.GetNPC("Billy").StartWaitToInteract(1f, 25);
            GameObject.Find("RubbleParticles").GetComponent<ParticleSystem>().Play();

            GameObject.Find("GreenSwitch").GetComponent<ObjectInteractable>().SetCurrentConversation(12);
        }else {
            print("revert");
            FindObjectOfType<PlayerController>().SetPlayerState(PlayerState.WalkState);
        }
    }
    
    /// <summary>
    /// This plays the closing grab, sets the game-complete flag and returns the player to walking.
    /// </summary>
    public void FinalGrab() {
        AudioController.instance.PlaySound("MetalClank");
        AudioController.instance.PlaySound("BeastMoan");
        FindObjectOfType<BeastBehavior>().SetAnimatorTrigger("Vulnerable");

        EnvironmentController.Instance.AddFlag(Flag.BeatTheGame);
        FindObjectOfType<PlayerController>().SetPlayerState(PlayerState.WalkState);
    }
}
