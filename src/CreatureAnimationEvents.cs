/*
 * Handles a creature's attack effects on the player and other characters. StabPlayer impales the
 * player on the creature's arm blade, stores the player's height and starts blood effects.
 * ThrowPlayer then drops the player back into the room at that height and triggers a death screen
 * chosen by room and flags. SprayBlood and CheckStab play gore only when the room or a failure
 * flag calls for it, and Roar adds sound and camera shake.
 */
using UnityEngine;
using DG.Tweening;

public class CreatureAnimationEvents : MonoBehaviour
{
    /// <summary>
    /// StabPlayer writes the player's local Y here and ThrowPlayer reads it as the landing height,
    /// so StabPlayer has to run first or the landing Y is 0.
    /// </summary>
    private float mStoreY;
    public void SprayBlood() {
        // This runs only in the Underground room or after FailedToSaveLily. PlaySound also
        // receives a random value between 0.9 and 1.
        if (EnvironmentController.currentRoom == Room.Underground || EnvironmentController.Instance.ContainsFlag(Flag.FailedToSaveLily)) {
            AudioController.instance.PlaySound("CreatureEating", Random.Range(0.9f, 1f));

            GameObject.Find("LilyHeadBloodSplatter").GetComponent<ParticleSystem>().Play();
        }
        
    }

    private void CheckStab() {
        if (EnvironmentController.Instance.ContainsFlag(Flag.FailedToSaveBilly)) {
            AudioController.instance.PlaySound("GoreSplat1");
            FindObjectOfType<Billy>().GetStabbed();
        }
    }

    /// <summary>
    /// The player's collider, turning and normal movement are switched off and depth override is
    /// on, so the player can be carried as a child of "armBlade" at a fixed offset without
    /// repositioning itself.
    /// </summary>
    private void StabPlayer() {
        PlayerController p = FindObjectOfType<PlayerController>();

        p.ApplyFaceOverlay("CreatureStab");
        p.SetShadowEnabled(false);
        mStoreY = p.transform.localPosition.y;

        p.SetColliderEnabled(false);
        p.dontTurnAround = true;
        p.SetOverrideMovement(true);

        p.SetAnimatorBool("Flail", true);

        p.SetSpriteLayer(-1);

        p.transform.SetParent(transform.Find("armBlade"));
        p.transform.localPosition = new Vector3(-0.04f, -0.08f);
        p.GetComponent<DepthPositioner>().overrideDepth = true;

        ParticleSystem stream = GameObject.Find("PlayerHeadBloodStream").GetComponent<ParticleSystem>();
        ParticleSystem explosion = GameObject.Find("PlayerHeadBloodExplosion").GetComponent<ParticleSystem>();

        // Both particle systems collide with the creature's sibling "shadow" transform, which acts
        // as the floor plane for the blood.
        stream.collision.SetPlane(0, transform.parent.Find("shadow"));
        explosion.collision.SetPlane(0, transform.parent.Find("shadow"));
        stream.Play();
        explosion.Play();

        GameObject.Find("ArmBladeMask").GetComponent<SpriteMask>().enabled = true;

        AudioController.instance.PlaySound("GoreSplat1");
    }

    private void ThrowPlayer() {
        GameObject.Find("PlayerHeadBloodSplatter").GetComponent<ParticleSystem>().Play();

        PlayerController p = FindObjectOfType<PlayerController>();

        // The player is moved to the creature's grandparent, outside the creature hierarchy, and
        // the tilt picked up on the blade is tweened back to zero over 0.2 seconds.
        p.transform.SetParent(transform.parent.parent);
        p.transform.DOLocalRotate(new Vector3(), 0.2f, RotateMode.Fast);

        p.SetAnimatorTrigger("FallDown");

        if (EnvironmentController.currentRoom == Room.Underground) {
            p.WalkToPoint(new Vector3(transform.parent.position.x - 1.2f, mStoreY), 0.4f);
        } else {
            // Outside Underground the player lands 1.2 to the right, capped at x 2.5. For example,
            // a creature at x 2.0 gives min(2.5, 3.2) = 2.5.
            p.WalkToPoint(new Vector3(Mathf.Min(2.5f, transform.parent.position.x + 1.2f), mStoreY), 0.4f);
        }
        
        p.SetShadowEnabled(true);

        // The death index depends on the room and a flag: Underground chooses by BillyRevealed,
        // and elsewhere by Creature1Dead. Each death is requested with a 2-second argument.
        if (EnvironmentController.currentRoom == Room.Underground) {
            if (EnvironmentController.Instance.ContainsFlag(Flag.BillyRevealed)) {
                FindObjectOfType<UIController>().CallDeath(23, 2f);
            } else {
                FindObjectOfType<UIController>().CallDeath(22, 2f);
            }
        } else {
            
            if (!EnvironmentController.Instance.ContainsFlag(Flag.Creature1Dead)) {
                FindObjectOfType<UIController>().CallDeath(63, 2f);
            } else {
                FindObjectOfType<UIController>().CallDeath(64, 2f);
            }
        }

        AudioController.instance.PlaySound("GoreSplat2");
    }

    private void Roar() {
        AudioController.instance.PlaySound("CreatureRoar");
        FindObjectOfType<CameraController>().CameraShake(0.5f);
    }
}
