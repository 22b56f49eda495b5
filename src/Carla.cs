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
}
