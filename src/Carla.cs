/// <summary>
/// Carla; the dodgeball can hit her.
/// </summary>
public class Carla : NPCBehavior
{
    /// <summary>
    /// At recess she is on the trampoline unless study hall or Applegate's death keeps her away
    /// (Cindy takes it then).
    /// </summary>
    public override void CheckStatus(TimeOfDay t)
    {
        if (t == TimeOfDay.RecessTime && !EnvironmentController.Instance.ContainsFlag(Flag.CarlaHasStudyHall) && !EnvironmentController.Instance.ContainsFlag(Flag.BillyKilledApplegate))
            EnvironmentController.Instance.AddFlag(Flag.CarlaOnTrampoline);
    }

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
