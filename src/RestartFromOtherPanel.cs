/// <summary>
/// The restart-from-another-area choice, opened from DeathPanel.OpenRestartOtherArea.
/// </summary>
public class RestartFromOtherPanel : PanelBehavior
{
}
