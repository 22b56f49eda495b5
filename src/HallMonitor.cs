/// <summary>
/// The hall monitor. He can end the boys' bathroom morning in the janitor's place.
/// </summary>
public class HallMonitor : NPCBehavior
{
    /// <summary>
    /// A room action: the bell rings, he comes in from Downstairs unless he is there already, and
    /// speaks from his current node.
    /// </summary>
    public void EndBathroomBoyMorningTime()
    {
        player.SetPlayerState(PlayerState.AnimState);
        AudioController.instance.PlaySound("Bell");
        if (GetCurrentRoom() != Room.BathroomBoy)
            EnvironmentController.Instance.SetCharacterRoom(transform, Room.BathroomBoy, Room.Downstairs);
        SetCameraTarget();
        StartWaitToInteract(1f);
    }
}
