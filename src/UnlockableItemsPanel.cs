/// <summary>
/// The unlocked-items menu, opened by UIController.OpenUnlockables,
/// which dimmed the background and stored the player's state; closing hands control back.
/// </summary>
public class UnlockableItemsPanel : PanelBehavior
{
    public override void OnStartClose()
    {
        base.OnStartClose();
        HandBackToPlayer();
    }
}
