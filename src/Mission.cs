/// <summary>
/// A mission on the map. UIController takes one in its AddMission, CompleteMission and FailMission.
/// </summary>
public class Mission
{
}
