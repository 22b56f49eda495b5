/// <summary>
/// The mission map, opened by UIController.OpenMissionMap.
/// </summary>
public class MissionMapPanel : PanelBehavior
{
}
