/*
 * Credits scroller that fades the music in and moves the name list up each frame, faster while any
 * button is held. Once the list passes a set height it fades the names out, shows a thank-you
 * message, fades everything out and loads the title scene.
 */
using DG.Tweening;
using Rewired;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditsScene : MonoBehaviour
{
    public RectTransform listofNames;
    public CanvasGroup listofNamesGroup;
    public AudioSource music;
    public float scrollSpeed;
    Player p;
    public CanvasGroup thanksForPlaying;

    // Start is called before the first frame update
    void Start()
    {
        p = ReInput.players.GetPlayer(0);
        StartCoroutine(RunCredits());
        // Target volume is twice the stored music volume, so the 0.1 default fades to 0.2.
        music.DOFade(PlayerPrefs.GetFloat("MusicVolume", 0.1f) * 2, 0.5f);
    }

    IEnumerator RunCredits()
    {
        yield return new WaitForSeconds(0.5f);
        // Scrolling stops once the list's anchored y reaches 2684.
        while (listofNames.anchoredPosition.y < 2684)
        {
            print(listofNames.anchoredPosition.y);
            // Moves the world position by the current speed; the speed chosen below first applies
            // on the next frame.
            listofNames.position += new Vector3(0, scrollSpeed);
            if (p.GetAnyButton())
            {
                scrollSpeed = 15;
            }
            else
            {
                scrollSpeed = 1;
            }
            yield return null;
        }
        yield return new WaitForSeconds(3);
        listofNamesGroup.DOFade(0, 1);
        yield return new WaitForSeconds(1);
        thanksForPlaying.DOFade(1, 1);
        yield return new WaitForSeconds(3);
        thanksForPlaying.DOFade(0, 1);
        music.DOFade(0, 2);
        yield return new WaitForSeconds(3);
        SceneManager.LoadScene("TitleScreen");
    }
}
