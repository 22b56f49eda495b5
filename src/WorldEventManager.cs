/*
 * Drives scene-level events. Start fires a configurable UnityEvent and sets a dim grey ambient
 * light. CallEndDay chooses between two coroutines on the BeatTheGame flag. Both coroutines turn
 * off colliders and then march NPCs to line-up spots one after another, with short waits between
 * them, skipping characters whose death or progress flags say so. The ordinary end-of-day routine
 * then picks one finishing conversation from a prioritised chain of flags, or opens the end-day
 * screen. InitializeBedroom reveals trophies that the save file marks as unlocked.
 */
using DialogueTree;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class WorldEventManager : MonoBehaviour
{
    [System.Serializable]
    public class BaseEvent : UnityEvent { public Event worldEvent; }

    public TimeOfDay time;
    public BaseEvent startWorldEvent;

    void Start()
    {
        // Listeners run synchronously here, before the ambient light is set on the next line.
        startWorldEvent.Invoke();
        // 0.2265 on all three channels gives a uniform dark grey ambient light.
        RenderSettings.ambientLight = new Color(0.2265f, 0.2265f, 0.2265f);
    }

    public void CallEndDay()
    {
        if (!EnvironmentController.Instance.ContainsFlag(Flag.BeatTheGame))
        {
            StartCoroutine(RunEndDay());
        }
        else
        {
            StartCoroutine(RunFinalDay());
        }

    }
    private IEnumerator RunFinalDay()
    {
        var p = GameObject.FindObjectOfType<PlayerController>();
        // The player collider goes off immediately, but NPC colliders only after the 1-second
        // wait, before anyone starts walking.
        p.SetColliderEnabled(false);

        yield return new WaitForSeconds(1.0f);
        NPCManager.instance.DisableAllNpcColliders();
        // The final day uses AnimState, while RunEndDay uses NullState.
        p.SetPlayerState(PlayerState.AnimState);


        if (!EnvironmentController.Instance.ContainsFlag(Flag.CindyDead))
        {
            // x is random in [-0.5, 0.5], so characters scatter along the line at y -1.5. Here z
            // is given as -1.55 and speed 4, whereas RunEndDay uses a two-argument Vector3 (z = 0)
            // and speed 5.
            NPCManager.instance.GetNPC("Cindy").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f, -1.55f), 4);
            yield return new WaitForSeconds(0.75f);
        }
        if (!EnvironmentController.Instance.ContainsFlag(Flag.JeromeDead))
        {
            NPCManager.instance.GetNPC("Jerome").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f, -1.55f), 4);
            // Jerome's stagger is 1 second; the other departures are spaced 0.75 seconds apart.
            yield return new WaitForSeconds(1.0f);
        }

        NPCManager.instance.GetNPC("Felix").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f, -1.55f), 4);
        yield return new WaitForSeconds(0.75f);
        NPCManager.instance.GetNPC("Ted").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f, -1.55f), 4);
        yield return new WaitForSeconds(0.75f);
        NPCManager.instance.GetNPC("Carla").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f, -1.55f), 4);
        yield return new WaitForSeconds(0.75f);
        NPCManager.instance.GetNPC("Buggs").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f, -1.55f), 4);
        yield return new WaitForSeconds(0.75f);
        // The camera follows Ozzy, and Madison's Interact is passed to WalkToPoint as Ozzy's
        // callback rather than being timed.
        NPCManager.instance.GetNPC("Ozzy").SetCameraTarget();
        NPCManager.instance.GetNPC("Ozzy").WalkToPoint(new Vector3(0, -1), 4, () =>
        {
            NPCManager.instance.GetNPC("Madison").Interact();
        });
        yield return new WaitForSeconds(0.75f);
        // Monty walks to a fixed x of 0.5 with no wait afterwards; the coroutine ends here.
        NPCManager.instance.GetNPC("Monty").WalkToPoint(new Vector3(0.5f, -1.5f, -1.55f), 4);



    }

    private IEnumerator RunEndDay()
    {
        var p = GameObject.FindObjectOfType<PlayerController>();
        p.SetColliderEnabled(false);

        yield return new WaitForSeconds(1.0f);
        NPCManager.instance.DisableAllNpcColliders();
        p.SetPlayerState(PlayerState.NullState);


        if (!EnvironmentController.Instance.ContainsFlag(Flag.CindyDead))
        {
            NPCManager.instance.GetNPC("Cindy").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f), 5);
            yield return new WaitForSeconds(0.75f);
        }
        if (!EnvironmentController.Instance.ContainsFlag(Flag.JeromeDead))
        {
            NPCManager.instance.GetNPC("Jerome").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f), 5);
            yield return new WaitForSeconds(0.75f);
        }

        // Ted's completion takes priority. Felix and Ted both go to side spots. Otherwise, with
        // Felix completed, only one of them goes to (-1.36, -0.9), chosen by TedInOnIt, and no
        // wait follows. Otherwise both join the random line.
        if (EnvironmentController.Instance.ContainsFlag(Flag.CompletedTed))
        {

            NPCManager.instance.GetNPC("Felix").WalkToPoint(new Vector3(-1.36f, -0.9f), 5);
            yield return new WaitForSeconds(0.75f);
            NPCManager.instance.GetNPC("Ted").WalkToPoint(new Vector3(-1.1f, -0.9f), 5);
            yield return new WaitForSeconds(0.75f);


        }
        else if (EnvironmentController.Instance.ContainsFlag(Flag.CompletedFelix))
        {

            if (EnvironmentController.Instance.ContainsFlag(Flag.TedInOnIt))
            {
                NPCManager.instance.GetNPC("Ted").WalkToPoint(new Vector3(-1.36f, -0.9f), 5);
            }
            else
            {
                NPCManager.instance.GetNPC("Felix").WalkToPoint(new Vector3(-1.36f, -0.9f), 5);
            }

        }
        else
        {
            NPCManager.instance.GetNPC("Felix").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f), 5);
            yield return new WaitForSeconds(0.75f);
            NPCManager.instance.GetNPC("Ted").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f), 5);
            yield return new WaitForSeconds(0.75f);

        }
        // Carla goes to the side spot if she finished science, with no wait after. Otherwise she
        // joins the line only if she is not flagged dead.
        if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaCompletedScience))
        {
            NPCManager.instance.GetNPC("Carla").WalkToPoint(new Vector3(-1.36f, -0.9f), 5);
        }
        else
        {
            if (!EnvironmentController.Instance.ContainsFlag(Flag.CarlaDead))
            {
                NPCManager.instance.GetNPC("Carla").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f), 5);
                yield return new WaitForSeconds(0.75f);


            }
        }

        if (!EnvironmentController.Instance.ContainsFlag(Flag.BuggsDead))
        {
            // A living Buggs goes to the side spot if completed, or to the line if not; the
            // 0.75-second wait applies either way.
            if (EnvironmentController.Instance.ContainsFlag(Flag.CompletedBuggs))
            {
                NPCManager.instance.GetNPC("Buggs").WalkToPoint(new Vector3(-1.36f, -0.9f), 5);
            }
            else
            {
                NPCManager.instance.GetNPC("Buggs").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f), 5);
            }

            yield return new WaitForSeconds(0.75f);
        }
        if (!EnvironmentController.Instance.ContainsFlag(Flag.OzzyDead))
        {
            NPCManager.instance.GetNPC("Ozzy").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f), 5);
            yield return new WaitForSeconds(0.75f);


        }
        // An uncompleted Nugget walks only if Felix is not completed and NuggetBangedHeadToDeath
        // is unset. No wait follows either branch.
        if (!EnvironmentController.Instance.ContainsFlag(Flag.CompletedNugget))
        {
            if (!EnvironmentController.Instance.ContainsFlag(Flag.CompletedFelix) && !EnvironmentController.Instance.ContainsFlag(Flag.NuggetBangedHeadToDeath))
            {
                NPCManager.instance.GetNPC("Nugget").WalkToPoint(new Vector3(Random.Range(-0.5f, 0.5f), -1.5f), 5);
            }
        }
        else
        {
            NPCManager.instance.GetNPC("Nugget").WalkToPoint(new Vector3(-1.36f, -0.9f), 5);
        }
         // Monty's 0.75-second wait sits inside this branch, so it is skipped when he is stuck
         // upstairs or his wheelchair was unscrewed.
         if (!EnvironmentController.Instance.ContainsFlag(Flag.MontyStuckUpstairs) && !EnvironmentController.Instance.ContainsFlag(Flag.UnscrewedMontyWheelchair))
        {
            yield return new WaitForSeconds(0.75f);
            NPCManager.instance.GetNPC("Monty").WalkToPoint(new Vector3(0.5f, -1.5f), 5);
        }

        
        // Started as a separate coroutine so its 2-second delay overlaps the player's walk instead
        // of pausing this routine.
        StartCoroutine(SendPrincipalBackInside());

        yield return new WaitForSeconds(0.75f);

        // In this else-if chain the first matching flag wins: Janitor (completed or penny fall),
        // Teacher ingredients, Ted, Nugget, Buggs, Felix, Carla. For example, with both
        // CompletedTed and CompletedBuggs set, only Ted.Interact(700) runs.
        if (EnvironmentController.Instance.ContainsFlag(Flag.CompletedJanitor) || EnvironmentController.Instance.ContainsFlag(Flag.JanitorPennyFellDownStairs))
        {
            p.WalkToPoint(new Vector3(0.15f, -0.75f, -0.78f), 5);
            // The interaction is timed with a fixed 5-second wait after starting the walk, not a
            // walk callback.
            yield return new WaitForSeconds(5.0f);
            // CompletedJanitor takes precedence over JanitorPennyFellDownStairs and selects 700;
            // the penny case alone gives 710.
            if (EnvironmentController.Instance.ContainsFlag(Flag.CompletedJanitor)){
                NPCManager.instance.GetNPC("Janitor").Interact(700);
            }else
            {
                NPCManager.instance.GetNPC("Janitor").Interact(710);
            }
        }
        else if (EnvironmentController.Instance.ContainsFlag(Flag.TeacherHasAllIngredients))
        {

            p.WalkToPoint(new Vector3(0.15f, -0.75f, -0.78f), 5);
            yield return new WaitForSeconds(5.0f);
            NPCManager.instance.GetNPC("Teacher").Interact(700);

        }

        else if (EnvironmentController.Instance.ContainsFlag(Flag.CompletedTed))
        {
            p.WalkToPoint(new Vector3(-0.8f, -0.9f, -0.965f), 5);
            yield return new WaitForSeconds(4.0f);
            NPCManager.instance.GetNPC("Ted").Interact(700);
        }
        else if (EnvironmentController.Instance.ContainsFlag(Flag.CompletedNugget))
        {
            p.WalkToPoint(new Vector3(-1f, -0.9f, -0.965f), 5);
            yield return new WaitForSeconds(5.0f);
            NPCManager.instance.GetNPC("Nugget").Interact(700);
        }
        else if (EnvironmentController.Instance.ContainsFlag(Flag.CompletedBuggs))
        {
            p.WalkToPoint(new Vector3(-1f, -0.9f, -0.965f), 5);
            yield return new WaitForSeconds(5.0f);
            NPCManager.instance.GetNPC("Buggs").Interact(700);
        }
        else if (EnvironmentController.Instance.ContainsFlag(Flag.CompletedFelix))
        {
            p.WalkToPoint(new Vector3(-1f, -0.9f, -0.965f), 5);
            yield return new WaitForSeconds(5.0f);
            // TedInOnIt picks whether Ted or Felix receives Interact(1000).
            if (EnvironmentController.Instance.ContainsFlag(Flag.TedInOnIt))
            {
                NPCManager.instance.GetNPC("Ted").Interact(1000);
            } else { 
                NPCManager.instance.GetNPC("Felix").Interact(1000);
            }
        }
        else if (EnvironmentController.Instance.ContainsFlag(Flag.CarlaCompletedScience))
        {
            p.WalkToPoint(new Vector3(-1f, -0.9f, -0.965f), 5);
            yield return new WaitForSeconds(5.0f);
            NPCManager.instance.GetNPC("Carla").Interact(700);
        }
        else
        {
            // With no completion flag, the player walks off to the line at y -1.5, and 2 seconds
            // later the first UIController found opens the end-day screen.
            p.SetColliderEnabled(false);
            p.WalkToPoint(new Vector3(0f, -1.5f, -1.55f), 5);
            yield return new WaitForSeconds(2.0f);
            GameObject.FindObjectOfType<UIController>().OpenEndDay();
        }

        


    }

    private IEnumerator SendPrincipalBackInside()
    {
        yield return new WaitForSeconds(2f);
        // The Principal stops waving before walking back to (0, 1.6).
        NPCManager.instance.GetNPC("Principal").SetAnimatorBool("IsWaving", false);
        NPCManager.instance.GetNPC("Principal").WalkToPoint(new Vector3(0, 1.6f), 5);
    }

    /// <summary>
    /// Each Unlocked* field in the save file makes one named bedroom object's sprite opaque white;
    /// locked objects keep their scene colour. Every named object must be findable by
    /// GameObject.Find when its flag is set.
    /// </summary>
    public void InitializeBedroom()
    {
        SaveData saveFile = EnvironmentController.Instance.saveFile;
        // White at full alpha shows the sprite in its own colours with no tint.
        Color tempColor = new Color(1f,1f,1f,1f);

        if (saveFile.UnlockedAPlus)
        {
            GameObject.Find("APlus").GetComponent<SpriteRenderer>().color = tempColor;
        }

        if (saveFile.UnlockedToolBelt)
        {
            GameObject.Find("ToolBelt").GetComponent<SpriteRenderer>().color = tempColor;
        }

        if (saveFile.UnlockedPin)
        {
            GameObject.Find("ApplesoftPin").GetComponent<SpriteRenderer>().color = tempColor;
        }

        if (saveFile.UnlockedPlushie)
        {
            GameObject.Find("MonstermonPlush").GetComponent<SpriteRenderer>().color = tempColor;
        }

        if (saveFile.UnlockedChemical)
        {
            GameObject.Find("Chemical").GetComponent<SpriteRenderer>().color = tempColor;
        }

        if (saveFile.UnlockedLaser)
        {
            GameObject.Find("Laser").GetComponent<SpriteRenderer>().color = tempColor;
        }

        if (saveFile.UnlockedBomb)
        {
            GameObject.Find("Bomb").GetComponent<SpriteRenderer>().color = tempColor;
        }

        if (saveFile.UnlockedRemote)
        {
            GameObject.Find("Remote").GetComponent<SpriteRenderer>().color = tempColor;
        }

    }

}
