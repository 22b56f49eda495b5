/// <summary>
/// The wardrobe menu, opened by UIController.OpenWardrobe,
/// which dimmed the background and stored the player's state; closing hands control back.
/// </summary>
public class WardrobePanel : PanelBehavior
{
    public override void OnStartClose()
    {
        base.OnStartClose();
        HandBackToPlayer();
    }
}
