/*
 * Renders a card face-down, with the back sprite and six blanked texts, or face-up with the given
 * monster's sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Monstermon_Card : MonoBehaviour
{
    public Sprite cardBack;
    public bool isCovered;
    public TMP_Text txtName, txtType, txtActionCost, txtReactionCost, txtActionDescription, txtReactionDescription;
    public Image image;

    void Start()
    {
    }

    void RefreshCardInfo(MonstermonInfo m)
    {
        // The covered branch never reads m, so m may be null here.
        if (this.isCovered == true)
        {
            this.image.sprite = this.cardBack;
            this.txtName.text = "";
            this.txtType.text = "";
            this.txtActionCost.text = "";
            this.txtReactionCost.text = "";
            this.txtActionDescription.text = "";
            this.txtReactionDescription.text = "";
        }
        else
        {
            // Only the sprite changes here; the six text fields are not written.
            this.image.sprite = m.sprite;
        }
       
    }
}
