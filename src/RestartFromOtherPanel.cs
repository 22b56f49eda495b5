using UnityEngine;

/// <summary>
/// The restart-from-another-area choice, opened from DeathPanel.OpenRestartOtherArea.
/// </summary>
public class RestartFromOtherPanel : PanelBehavior
{
    /// <summary>
    /// One button per TimeOfDay, in the enum's order; button i calls RestartFrom(i). Only the
    /// times that hold a checkpoint show.
    /// </summary>
    public GameObject[] timeButtons;

    public override void LoadData()
    {
        for (int i = 0; i < timeButtons.Length; i++)
        {
            timeButtons[i].SetActive(EnvironmentController.Instance.saves.ContainsKey((TimeOfDay)i));
        }
    }

    public void RestartFrom(int x)
    {
        EnvironmentController.Instance.ResetRoom((TimeOfDay)x);
        CallClose();
    }
}
