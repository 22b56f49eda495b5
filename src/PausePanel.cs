/// <summary>
/// The pause menu, opened by UIController.OpenPausePanel.
/// </summary>
public class PausePanel : PanelBehavior
{
}
