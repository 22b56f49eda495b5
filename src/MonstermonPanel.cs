/// <summary>
/// The Monstermon card collection.
/// </summary>
public class MonstermonPanel : PanelBehavior
{
    bool mFromWorld;

    /// <summary>
    /// x is true when opened from the world (UIController.OpenMonstermon), which dimmed the
    /// background and stored the player's state; closing then hands control back. A menu button
    /// passes false and leaves both alone.
    /// </summary>
    public void CallOpen(bool x)
    {
        mFromWorld = x;
        CallOpen();
    }

    public override void OnStartClose()
    {
        base.OnStartClose();
        if (mFromWorld)
        {
            HandBackToPlayer();
        }
    }
}
