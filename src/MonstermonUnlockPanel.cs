using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The "new card" pop-up. This object stays active so FindObjectOfType finds it; the notice
/// under it is shown only while it pops.
/// </summary>
public class MonstermonUnlockPanel : MonoBehaviour
{
    public RectTransform notice;
    public Image cardImage;
    public Text cardText;
    /// <summary>
    /// One sprite per card index (card id - 1), each named after its card.
    /// </summary>
    public Sprite[] cardSprites;

    /// <summary>
    /// A new unlock replaces one still on show.
    /// </summary>
    public void ShowUnlockMonstermon(int cardIndex)
    {
        StopAllCoroutines();
        StartCoroutine(RunShowUnlock(cardSprites[cardIndex]));
    }

    IEnumerator RunShowUnlock(Sprite s)
    {
        notice.gameObject.SetActive(true);
        cardImage.sprite = s;
        cardText.text = s.name;
        notice.DOKill();
        notice.localScale = Vector3.zero;
        notice.DOScale(1f, 0.3f).SetEase(Ease.OutBounce);
        yield return new WaitForSeconds(2.5f);
        notice.DOScale(0f, 0.3f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.3f);
        notice.gameObject.SetActive(false);
    }
}
