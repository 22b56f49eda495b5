/// <summary>
/// The "new card" pop-up; its sprites are the cards by index (card id - 1).
/// </summary>
public class MonstermonUnlockPanel : UnlockPopUp
{
    public void ShowUnlockMonstermon(int cardIndex)
    {
        Show(cardIndex);
    }
}
