using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The unlocked-items menu, opened by UIController.OpenUnlockables,
/// which dimmed the background and stored the player's state; closing hands control back.
/// </summary>
public class UnlockableItemsPanel : PanelBehavior
{
    /// <summary>
    /// The eight items in the order of SaveData.GetUnlockedItemsArray; unlocked ones are lit, the
    /// others dark.
    /// </summary>
    public Image[] items;

    public override void LoadData()
    {
        bool[] unlocked = EnvironmentController.Instance.saveFile.GetUnlockedItemsArray();
        for (int i = 0; i < items.Length; i++)
        {
            items[i].color = unlocked[i] ? Color.white : Color.black;
        }
    }

    public override void OnStartClose()
    {
        base.OnStartClose();
        HandBackToPlayer();
    }
}
