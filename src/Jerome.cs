/// <summary>
/// Jerome; the dodgeball can hit him.
/// </summary>
public class Jerome : NPCBehavior
{
    public void GetHitByDodgeball()
    {
        SetAnimatorTrigger("IsGettingHit");
        SetFacialExpression(FacialExpression.Flinch);
    }

    private void UnlockDewdrop()
    {
        EnvironmentController.Instance.UnlockMonstermon(30);
    }
}
