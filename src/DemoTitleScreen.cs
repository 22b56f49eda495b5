/*
 * Demo title screen that runs a timed intro animation and then offers play and quit. Both choices
 * disable the buttons and fade to black before loading the game scenes or quitting.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DemoTitleScreen : MonoBehaviour
{
    public Image appleIcon;
    public Image fader;
    public GameObject playButton;
    public GameObject quitButton;
    public AudioSource popSound;
    public AudioSource confirmSound;

    /// <summary>
    /// Intro timeline: the icon bounces in from 1.5 to 2 s, the play button scales at 3 s and quit
    /// at 3.25 s, and at 4.25 s a named text fades in.
    /// </summary>
    IEnumerator Start()
    {
        appleIcon.rectTransform.DOScale(1, 0.5f).SetDelay(1.5f).SetEase(Ease.OutBounce);

        yield return new WaitForSeconds(3);

        playButton.transform.DOScale(1, 0.5f);

        yield return new WaitForSeconds(0.25f);

        quitButton.transform.DOScale(1, 0.5f);

        yield return new WaitForSeconds(1f);

        GameObject.Find("TwitterPlug").GetComponent<Text>().DOFade(1, 1);

        // Selected last, so controller navigation starts only once the buttons are visible.
        EventSystem.current.SetSelectedGameObject(playButton);
    } 

    public void StartDemo()
    {
        confirmSound.Play();
        DisableButtons();
        fader.DOFade(1, 1).OnComplete(() =>
        {
            // The single-mode load replaces the current scenes first, and the second scene is then
            // added on top of it.
            SceneManager.LoadScene("MasterScene");
            SceneManager.LoadScene("SchoolYardTime", LoadSceneMode.Additive);
        });
    }

    public void PlayPop()
    {
        popSound.Play();
    }

    public void QuitDemo()
    {
        DisableButtons();
        fader.DOFade(1, 1).OnComplete(() =>
        {
            Application.Quit();
        });
    }

    private void DisableButtons()
    {
        // Locks the button group so a second press can't start another fade.
        GameObject.Find("Buttons").GetComponent<CanvasGroup>().interactable = false;
    }

    private void Update()
    {
    }
}
