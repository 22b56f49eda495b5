/*
 * Animates a circle of card sprites appearing. Start records each card's laid-out position, then
 * collapses the cards to one origin and makes them transparent. SummonCards runs a coroutine that
 * sends the cards back out one at a time, lights a torch after every tenth card, sets each card
 * bobbing, and finally starts an interaction with Nugget.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MonstermonCircle : MonoBehaviour
{
    /// <summary>
    /// GetComponentsInChildren includes this object's own transform at index 0. The loops therefore
    /// start at 1 and expect 50 card children after it.
    /// </summary>
    private Transform[] cards;
    private Vector3[] cardPos = new Vector3[51];
    // Start is called before the first frame update
    void Start()
    {
        cards = GetComponentsInChildren<Transform>();
        Vector3 origin = new Vector3(-0.243f, 0.762f, 0);
        for (int i = 1; i < 51; i++) {
            cardPos[i] = cards[i].localPosition;
            cards[i].localPosition = origin;
            cards[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        }
    }

    public void SummonCards() {
        
        StartCoroutine(RunCards());
    }

    /// <summary>
    /// Each card fades in over 0.2 seconds and moves back over 1 second with InBack, and a new card
    /// starts every 0.1 seconds. Cards 10, 20, 30, 40 and 50 light Torch0 through Torch4.
    /// </summary>
    private IEnumerator RunCards() {
        int x = 0;
        for (int i = 1; i < 51; i++) {
            cards[i].GetComponent<SpriteRenderer>().DOFade(1, 0.2f);
            StartCoroutine(WaitStartCardBounce(cards[i]));
            cards[i].DOLocalMove(cardPos[i], 1).SetEase(Ease.InBack).OnComplete(delegate {
                AudioController.instance.PlaySound("DrawCard");
            });
            yield return new WaitForSeconds(0.1f);
            if (i % 10 == 0) {
                StartCoroutine(EnableTorch(x));
                x++;
            }
            
        }
        yield return new WaitForSeconds(1f);
        NPCManager.instance.GetNPC("Nugget").Interact(5);
    }

    private IEnumerator EnableTorch(int x) {
        // The 0.9-second wait here plus the 0.1-second wait that preceded it roughly match the
        // 1-second card move, so the torch lights as that tenth card lands.
        yield return new WaitForSeconds(0.9f);
        AudioController.instance.PlaySound("Torch");
        GameObject g = GameObject.Find("Torch" + x);
        g.GetComponentInChildren<Light>().enabled = true;
        g.GetComponent<ParticleSystem>().Play();
    }

    private IEnumerator WaitStartCardBounce(Transform t) {
        yield return new WaitForSeconds(1);
        // SetRelative with an infinite Yoyo loop bobs the card 0.05 up and back down from wherever
        // it sits after one second.
        t.DOLocalMoveY(0.05f, 1).SetRelative(true).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }
}
