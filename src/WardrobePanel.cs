using UnityEngine;

/// <summary>
/// The wardrobe menu, opened by UIController.OpenWardrobe,
/// which dimmed the background and stored the player's state; closing hands control back.
/// </summary>
public class WardrobePanel : PanelBehavior
{
    /// <summary>
    /// The button of outfit i, calling SelectOutfit(i); only owned outfits show.
    /// </summary>
    public GameObject[] outfits;

    public override void LoadData()
    {
        for (int i = 0; i < outfits.Length; i++)
        {
            outfits[i].SetActive(EnvironmentController.Instance.saveFile.Outfits[i]);
        }
    }

    /// <summary>
    /// Saves outfit x with the hair of the same index, as UnlockFullOutfit unlocks them together,
    /// and dresses the player in it.
    /// </summary>
    public void SelectOutfit(int x)
    {
        EnvironmentController.Instance.saveFile.SetCurrentHairAndOutfit(x, x);
        FindObjectOfType<PlayerController>().ApplyOutfit(x);
    }

    public override void OnStartClose()
    {
        base.OnStartClose();
        HandBackToPlayer();
    }
}
