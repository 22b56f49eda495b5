/*
 * Runs Madison's lair sequence in three phases, each step being a conversation callback that
 * starts animations and resumes dialogue at a given node through StartWaitToInteract or Interact.
 * Phase one blows up Penny and transforms the kids; phase two sets creatures on Lily, Billy and
 * the player and registers timed death actions that a set creature-dead flag cancels; phase three
 * gathers the group. The player is put in AnimState whenever a scripted move takes control.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class Madison : NPCBehavior
{
    /// <summary>
    /// At any time other than LairTime she is slimed instead of getting lair actions.
    /// </summary>
    public override void CheckStatus(TimeOfDay t)
    {
        if (t == TimeOfDay.LairTime)
        {
            EnvironmentController.Instance.GetRoomEventManager(Room.Lair).AddStartAction(Interact);
            // The controller is handed out only once, so re-entering the lair doesn't give it
            // twice.
            if (!EnvironmentController.Instance.HasItem(Item.PennyController))
            {
                EnvironmentController.Instance.GetItem(Item.PennyController);
            }
        }
        else
        {
            GetSlimed();
        }
    }

    //phase 1
    private void PrincipalWalkDownWalkWay()
    {
        // Walks the principal to a fixed point on the walkway with no callback.
        GetNPC("Principal").WalkToPoint(new Vector3(-1.462f, -.159f), 0);
    }

    private void BlowUpPenny()
    {
        AudioController.instance.PlaySound("Beep");
        player.SetPlayerState(PlayerState.AnimState);
        StartCoroutine(BlowUpPennyCoroutine());
    }

    /// <summary>
    /// The exploded body is placed at Penny's current position before Penny is moved to y 100, so
    /// this order must stay.
    /// </summary>
    IEnumerator BlowUpPennyCoroutine()
    {
        yield return new WaitForSeconds(1f);
        ExplodedBodyBehavior ebb = FindObjectOfType<ExplodedBodyBehavior>();
        ebb.SetPosition(GetNPC("Penny").transform.localPosition);
        GetNPC("Penny").SetPosition(0, 100, 0);
        GetNPC("Penny").SetFacialExpression(FacialExpression.Decapitated);
        ebb.ApplyForce();
        // Dialogue resumes at node 13 one second after the explosion force is applied.
        StartWaitToInteract(1f, 13);
    }

    private void TransformKids()
    {
        Principal p = FindObjectOfType<Principal>();
        p.TransformKids();
        // Waits seven seconds for the transformation before node 15.
        StartWaitToInteract(7f, 15);
        player.SetPlayerState(PlayerState.AnimState);
    }


    //phase 2
    private void SetUpLair()
    {
        // Starts Billy's and Lily's attacks and registers the death actions in the same frame,
        // then has Lily speak after two seconds.
        player.SetPlayerState(PlayerState.AnimState);
        SetUpBilly();
        StartCoroutine(SetUpLily());
        AddDeathEvents();
        GetNPC("Creature1").WalkStraightLine(new Vector3(0.368f, -0.621f), 1f, () => {
            GetNPC("Creature1").SetDirection(right);
        });
        GetNPC("Lily").StartWaitToInteract(2f);
        GameObject pennyHead = GameObject.Find("PennyDeadHead");
        // Making Penny's head kinematic and moving it to layer 0 takes it out of the physics it
        // had after the explosion.
        pennyHead.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        pennyHead.layer = 0;
        // Colliders of the principal and Monty are disabled with an override set.
        GetNPC("Principal").SetCollider(false);
        GetNPC("Principal").SetOverrideCollider(true);
        GetNPC("Monty").SetCollider(false);
        GetNPC("Monty").SetOverrideCollider(true);
    }

    private void SetUpBilly()
    {
        GetNPC("Billy").WalkToPoint(new Vector3(0.557f, -0.887f), 0.5f, () => {
            //billy jump
            GetNPC("Billy").overrideMovementCode = true;
            GetNPC("Billy").SetDirection(right);
            GetNPC("Billy").SetAnimatorTrigger("SingleJump");
            GetNPC("Billy").SetSpriteOrder(1);
            GetNPC("Billy").WalkStraightLine(new Vector3(0.814f, -0.75f), .5f, () =>
            {
                GetNPC("Billy").SetDirection(left);
                GetNPC("Billy").overrideMovementCode = false;
            });
        });
        // Once Creature3 reaches Billy and starts stabbing, BillyTrigger is enabled so the player
        // can step in.
        GetNPC("Creature3").WalkStraightLine(new Vector3(0.368f, -0.882f, -1.1f), 2f, () => {
            GetNPC("Creature3").SetAnimatorBool("Stab", true);
            GameObject.Find("BillyTrigger").GetComponent<BoxCollider2D>().enabled = true;
        });
    }

    /// <summary>
    /// The delays let the slash play before Lily falls, and let her fall before Creature2 walks in
    /// to eat and LilyTrigger turns on.
    /// </summary>
    IEnumerator SetUpLily()
    {
        GetNPC("Lily").dontTurnAround = true;
        GetNPC("Creature2").SetAnimatorTrigger("Slash");
        yield return new WaitForSeconds(.25f);
        GetNPC("Lily").SetAnimatorTrigger("FallDown");
        GetNPC("Lily").SetAnimatorBool("Squirm", true);
        yield return new WaitForSeconds(1f);
        GetNPC("Creature2").WalkToPoint(new Vector3(0.294f, -0.279f), .25f, () => {
            GetNPC("Creature2").SetAnimatorTrigger("Eating", 0.1f);
            GameObject.Find("LilyTrigger").GetComponent<BoxCollider2D>().enabled = true;
        });
    }
    /// <summary>
    /// Each death runs at its own room action index (0, 1, 3 and 4), which gives the player a set
    /// number of actions to save each one.
    /// </summary>
    private void AddDeathEvents()
    {
        RoomEventManager rem = FindObjectOfType<RoomEventManager>();
        rem.AddRoomAction(0, GetNPC("Creature1").face, Creature1KillPlayer);
        rem.AddRoomAction(1, GetNPC("Lily").face, Creature2KillLily);
        rem.AddRoomAction(3, GetNPC("Billy").face, Creature3KillBilly);
        rem.AddRoomAction(4, GetNPC("Principal").face, PrincipalKillAll);
    }
    /// <summary>
    /// If Creature1 is already dead, its trigger is disabled instead.
    /// </summary>
    private void Creature1KillPlayer() {
        if (EnvironmentController.Instance.ContainsFlag(Flag.Creature1Dead) == false)
        {
            player.SetPlayerState(PlayerState.AnimState);
            GameObject.Find("Creature1").GetComponent<CreatureBehavior>().KillPlayer2();
        }
        else { GameObject.Find("Creature1Trigger").GetComponent<BoxCollider2D>().enabled = false; }
    }
    private void Creature2KillLily() {
        if (EnvironmentController.Instance.ContainsFlag(Flag.Creature2Dead) == false)
        {
            player.SetPlayerState(PlayerState.AnimState);
            NPCBehavior c = GetNPC("Creature2");
            NPCBehavior l = GetNPC("Lily");
            GetNPC("Creature2").WalkStraightLine(new Vector3(0.71f, -0.279f), 0, () => {
                // FailedToSaveLily is set only once Creature2 reaches Lily, and she then resumes
                // at node 3 after one second.
                EnvironmentController.Instance.AddFlag(Flag.FailedToSaveLily);
                c.SetDirection(left);
                c.SetAnimatorTrigger("Eating", 0.1f);
                l.SetFacialExpression(FacialExpression.Bloody);
                l.StartWaitToInteract(1, 3);
            });
        }       
    }
    private void Creature3KillBilly() {
        if (EnvironmentController.Instance.ContainsFlag(Flag.Creature3Dead) == false)
        {
            GetNPC("Creature3").SetAnimatorBool("Stab", false);
            GetNPC("Billy").SetCameraTarget();
            player.SetPlayerState(PlayerState.AnimState);
            // dontTurnAround is cleared just for this SetDirection and then restored.
            GetNPC("Billy").dontTurnAround = false;
            GetNPC("Billy").SetDirection(left);
            GetNPC("Billy").dontTurnAround = true;
            GetNPC("Billy").WalkStraightLine(new Vector3(1.29f, -0.853f), 0.25f, () => {
                GetNPC("Billy").SetDirection(left);
                GetNPC("Billy").SetSpriteOrder(0);
            });
            GetNPC("Billy").SetAnimatorTrigger("FallDown");
            GetNPC("Billy").SetAnimatorBool("Squirm", true);
            GetNPC("Billy").StartWaitToInteract(.5f, 10);
        }
    }
    /// <summary>
    /// Skipped once LairPhase2 is set.
    /// </summary>
    private void PrincipalKillAll()
    {
        if (!EnvironmentController.Instance.ContainsFlag(Flag.LairPhase2))
        {
            player.SetPlayerState(PlayerState.AnimState);
            // The cannon opens on the player before the principal's node 10 fires it.
            FindObjectOfType<Monty>().OpenCannon();
            GetNPC("Principal").StartWaitToInteract(1f, 10);
        }
    }

    //phase 3
    private void MadisonRunToOzzy()
    {
        // Makes Madison the camera target, then runs to Ozzy and opens node 2 when she arrives.
        SetSpriteOrder(0);
        SetCameraTarget();
        player.SetPlayerState(PlayerState.AnimState);
        WalkToPoint(new Vector3(-0.185f, -1f), 2f, () => {
            GetNPC("Ozzy").SetDirection(left);
            GetNPC("Ozzy").dontTurnAround = true;
            Interact(2);
        });
    }

    /// <summary>
    /// The group walk starts only after Ozzy's walk completes and the camera is released.
    /// </summary>
    private void OzzyLeave()
    {
        player.SetPlayerState(PlayerState.AnimState);
        WalkStraightLine(new Vector3(-0.185f, -1.6f), 2f);
        GetNPC("Ozzy").WalkStraightLine(new Vector3(0f, -1.6f), 3f, () => {
            ClearCameraTarget();
            player.WalkToPoint(new Vector3(0, -.75f), 5);
            StartCoroutine(StaggerWalks());
        });
    }

    IEnumerator StaggerWalks()
    {
        // A frame passes between each NPC's walk call, so the walks start one after another.
        yield return null;
        GetNPC("Lily").WalkToPoint(new Vector3(0.119f, -0.9f), 5);
        yield return null;
        GetNPC("Billy").WalkToPoint(new Vector3(0.254f, -0.75f), 5);
        yield return null;
        GetNPC("Nugget").WalkToPoint(new Vector3(-0.112f, -.9f), 5);
        yield return null;
        GetNPC("Alice").WalkToPoint(new Vector3(-.248f, -.75f), 5);
        yield return null;
        GetNPC("Ron").WalkToPoint(new Vector3(-.427f, -.75f), 5);
        // After 5.1 seconds the group turns to face the center and Lily starts the next
        // conversation.
        yield return new WaitForSeconds(5.1f);
        GetNPC("Ron").SetDirection(right);
        GetNPC("Alice").SetDirection(right);
        GetNPC("Nugget").SetDirection(right);
        GetNPC("Lily").SetDirection(left);
        GetNPC("Billy").SetDirection(left);
        GetNPC("Lily").Interact();
    }
}
