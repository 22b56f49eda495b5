/// <summary>
/// Carla; the dodgeball can hit her.
/// </summary>
public class Carla : NPCBehavior
{
    public void GetHitByDodgeball()
    {
        SetAnimatorTrigger("IsGettingHit");
        SetFacialExpression(FacialExpression.Flinch);
    }

    private void UnlockCoral()
    {
        EnvironmentController.Instance.UnlockMonstermon(7);
    }

    /// <summary>
    /// After her talk at the day's end the end-of-day screen opens, as the other finales do.
    /// </summary>
    private void EndDayCarla()
    {
        player.SetPlayerState(PlayerState.AnimState);
        UI.OpenEndDay();
    }
}
