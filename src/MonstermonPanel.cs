using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Monstermon card collection: the 50 cards, owned ones shown with their art and the others
/// dark, and the 10-card deck the battle draws from (SaveData.deck, -1 for an empty place).
/// </summary>
public class MonstermonPanel : PanelBehavior
{
    /// <summary>
    /// Card i of the collection (card id i + 1); each is a button calling SelectCard(i).
    /// </summary>
    public Image[] cards;
    /// <summary>
    /// The "new" mark on card i.
    /// </summary>
    public GameObject[] newMarks;
    /// <summary>
    /// The 10 places of the deck, each showing its card.
    /// </summary>
    public Image[] deckSlots;

    bool mFromWorld;
    Sprite[] mCardSprites;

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

    /// <summary>
    /// Owned cards newly won are marked once: their new mark is cleared in the save as they are
    /// shown.
    /// </summary>
    public override void LoadData()
    {
        if (mCardSprites == null)
        {
            mCardSprites = Resources.LoadAll<Sprite>("Art/Monstermon_Full_Art/MonstermonFinalSheet");
        }
        SaveData save = EnvironmentController.Instance.saveFile;
        for (int i = 0; i < cards.Length; i++)
        {
            newMarks[i].SetActive(save.Monstermon[i] && save.newMonstermon[i]);
            if (save.Monstermon[i])
            {
                cards[i].sprite = mCardSprites[i];
                cards[i].color = Color.white;
                save.newMonstermon[i] = false;
            }
            else
            {
                cards[i].color = Color.black;
            }
        }
        save.SaveGame();
        ShowDeck();
    }

    void ShowDeck()
    {
        int[] deck = EnvironmentController.Instance.saveFile.deck;
        for (int i = 0; i < deckSlots.Length; i++)
        {
            deckSlots[i].enabled = deck[i] != -1;
            if (deck[i] != -1)
            {
                deckSlots[i].sprite = mCardSprites[deck[i]];
            }
        }
    }

    /// <summary>
    /// An owned card in the deck is taken out; one not in it goes to the first empty place, if
    /// the deck has one. The deck is saved at once.
    /// </summary>
    public void SelectCard(int x)
    {
        SaveData save = EnvironmentController.Instance.saveFile;
        if (!save.Monstermon[x])
        {
            return;
        }
        int place = System.Array.IndexOf(save.deck, x);
        if (place != -1)
        {
            save.deck[place] = -1;
        }
        else
        {
            place = System.Array.IndexOf(save.deck, -1);
            if (place == -1)
            {
                return;
            }
            save.deck[place] = x;
        }
        save.SaveGame();
        ShowDeck();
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
