/// <summary>
/// The unlocked-items menu, opened by UIController.OpenUnlockables.
/// </summary>
public class UnlockableItemsPanel : PanelBehavior
{
}
