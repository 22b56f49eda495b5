using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Lists the save slots. Choosing one makes it the active file (the "ActiveFile" pref that
/// EnvironmentController and AreYouSurePanel read) and starts the game with it.
/// </summary>
public class FileSelectPanel : PanelBehavior
{
    public PanelBehavior titleScreenPanel;
    public AreYouSurePanel areYouSurePanel;
    /// <summary>
    /// One text per slot; text n shows SaveFile n.
    /// </summary>
    public Text[] fileTexts;

    /// <summary>
    /// A slot that was never played (or was erased) loads as a new file and reads "Empty";
    /// otherwise it shows its day.
    /// </summary>
    public override void LoadData()
    {
        for (int i = 0; i < fileTexts.Length; i++)
        {
            SaveData save = new SaveData().LoadSave(i);
            fileTexts[i].text = save.newFile ? "Empty" : "Day " + save.Day;
        }
    }

    /// <summary>
    /// Starts the game like UIController.FadeOutWorld: the panel and music fade out over a
    /// second, then MasterScene loads with BedroomTime added on top.
    /// </summary>
    public void SelectFile(int x)
    {
        PlayerPrefs.SetInt("ActiveFile", x);
        mCanvasGroup.interactable = false;
        mCanvasGroup.DOFade(0f, 1f).OnComplete(() =>
        {
            SceneManager.LoadScene("MasterScene");
            SceneManager.LoadSceneAsync("BedroomTime", LoadSceneMode.Additive);
        });
        AudioController.instance.FadeOutMusic();
    }

    /// <summary>
    /// The slot to erase is passed through the same pref; the are-you-sure panel reads it on
    /// open, and its Back returns here.
    /// </summary>
    public void EraseFile(int x)
    {
        PlayerPrefs.SetInt("ActiveFile", x);
        CallClose(areYouSurePanel);
    }

    public void CallBack()
    {
        CallClose(titleScreenPanel);
    }
}
