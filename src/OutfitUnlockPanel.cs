/// <summary>
/// The "new outfit" pop-up; its sprites are the outfits by index.
/// </summary>
public class OutfitUnlockPanel : UnlockPopUp
{
    public void ShowUnlockOutfit(int outfitIndex)
    {
        Show(outfitIndex);
    }
}
