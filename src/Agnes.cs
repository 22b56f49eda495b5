/*
 * Agnes is an NPC whose actions are built from DOTween moves, dumpster sprites looked up by name,
 * sounds, and item and room calls on the shared controllers. It rises out of a dumpster and sinks
 * back into it. It gives or takes items through EnvironmentController. It can also be dissolved,
 * after which the game fades to the schoolyard. The two "return" variants that involve the Janitor
 * lock the player into AnimState first, then hand control to the Janitor once the sink tween ends.
 * Several methods use the inherited player field and GetNPC helper.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Agnes : NPCBehavior
{
    /// <summary>
    /// Facing is set by the sign of the x scale, which mirrors the whole object and its children;
    /// both branches also reset y and z scale to 1.
    /// </summary>
    public override void SetDirection(bool right)
    {
        if (right)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
            transform.localScale = new Vector3(-1, 1, 1);
    }

    public void RiseFromDumpster()
    {
        
        // DOLocalMoveY tweens local y to 0.2 over 2 seconds and returns at once, so the lid sprite
        // and sound below fire at the start of the rise, not at its end.
        transform.DOLocalMoveY(0.2f, 2);
        GameObject.Find("DumpsterOpenRight").GetComponent<SpriteRenderer>().enabled = true;
        AudioController.instance.PlaySound("DumpsterOpen");

    }

    private void TakeGoo()
    {
        EnvironmentController.Instance.UseItem(Item.GreenGoo);
    }

    private void OpenDumpster()
    {
        GameObject.Find("DumpsterOpenLeft").GetComponent<SpriteRenderer>().enabled = true;
        AudioController.instance.PlaySound("DumpsterOpen");
    }

    private void ReturnToDumpster()
    {
        // The lid is hidden and the close sound played only in OnComplete, i.e. after the 2-second
        // descent to local y -0.18 finishes.
        transform.DOLocalMoveY(-0.18f, 2).OnComplete(() => { GameObject.Find("DumpsterOpenRight").GetComponent<SpriteRenderer>().enabled = false;
        AudioController.instance.PlaySound("DumpsterClose");
        } 
        );
    }

    private void ReturnToDumpsterJanitor()
    {
        // The player is put in AnimState before the descent starts, and the Janitor's Interact(30)
        // runs only after the tween completes, so control passes straight from Agnes to the
        // Janitor.
        player.SetPlayerState(PlayerState.AnimState);
        transform.DOLocalMoveY(-0.18f, 2).OnComplete(() => {
            GameObject.Find("DumpsterOpenRight").GetComponent<SpriteRenderer>().enabled = false;
            NPCManager.instance.GetNPC("Janitor").Interact(30);
            AudioController.instance.PlaySound("DumpsterClose");
        }
        );
    }

    private void ReturnToDumpsterJanitorNoGoo()
    {
        player.SetPlayerState(PlayerState.AnimState);
        transform.DOLocalMoveY(-0.18f, 2).OnComplete(() => {
            GameObject.Find("DumpsterOpenRight").GetComponent<SpriteRenderer>().enabled = false;
            // Same sequence as ReturnToDumpsterJanitor except the Janitor gets Interact(22)
            // instead of 30.
            NPCManager.instance.GetNPC("Janitor").Interact(22);
            AudioController.instance.PlaySound("DumpsterClose");
        }
        );
    }

    private void GiveBurger()
    {
        EnvironmentController.Instance.UseItem(Item.BurgerMeal);
        
    }

    private void GiveVegan()
    {
        EnvironmentController.Instance.UseItem(Item.VeganMeal);
    }

    private void GiveNuggets()
    {
        EnvironmentController.Instance.UseItem(Item.NuggetBox);
        
    }

    private void GetPassbook()
    {
        EnvironmentController.Instance.GetItem(Item.PassBook);
    }

    private void GetTenders()
    {
        EnvironmentController.Instance.GetItem(Item.Tenders);
    }

    private void GetSmoky()
    {
        EnvironmentController.Instance.GetItem(Item.Smoky);
    }

    private void GetGravy()
    {
        EnvironmentController.Instance.GetItem(Item.Gravy);
    }

    private void DissolveAgnes()
    {
        player.SetPlayerState(PlayerState.AnimState);
        // The first active NPCAtomizer in the scene is asked to atomize this NPC while the player
        // stays locked in AnimState.
        FindObjectOfType<NPCAtomizer>().AtomizeNPC(this);
        StartCoroutine(FadeBackToSchoolyard());
    }

    IEnumerator FadeBackToSchoolyard()
    {
        yield return new WaitForSeconds(3);
        // The start action is registered on the SchoolYard event manager before the fade is
        // requested, so the Nugget camera and interaction are queued ahead of the room change.
        EnvironmentController.Instance.GetRoomEventManager(Room.SchoolYard).AddStartAction(() =>
        {
            GetNPC("Nugget").SetCameraTarget();
            GetNPC("Nugget").Interact(100);
        });
        EnvironmentController.Instance.FadeOutRoom(Room.SchoolYard, () =>
        {
            // Passed to FadeOutRoom as its callback; it resets the player's sprite layer to 0.
            player.SetSpriteLayer(0);
        });
    }

    private void UnlockThwarter()
    {
        EnvironmentController.Instance.UnlockMonstermon(46);
    }

}
