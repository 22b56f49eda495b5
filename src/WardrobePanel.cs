/// <summary>
/// The wardrobe menu, opened by UIController.OpenWardrobe.
/// </summary>
public class WardrobePanel : PanelBehavior
{
}
