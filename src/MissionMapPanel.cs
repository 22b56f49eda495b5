/// <summary>
/// The mission map, opened by UIController.OpenMissionMap,
/// which dimmed the background and stored the player's state; closing hands control back.
/// </summary>
public class MissionMapPanel : PanelBehavior
{
    public override void OnStartClose()
    {
        base.OnStartClose();
        HandBackToPlayer();
    }
}
