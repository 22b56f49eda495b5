using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The "new outfit" pop-up. This object stays active so FindObjectOfType finds it; the notice
/// under it is shown only while it pops.
/// </summary>
public class OutfitUnlockPanel : MonoBehaviour
{
    public RectTransform notice;
    public Image outfitImage;
    public Text outfitText;
    /// <summary>
    /// One sprite per outfit index, each named after its outfit.
    /// </summary>
    public Sprite[] outfitSprites;

    /// <summary>
    /// A new unlock replaces one still on show.
    /// </summary>
    public void ShowUnlockOutfit(int outfitIndex)
    {
        StopAllCoroutines();
        StartCoroutine(RunShowUnlock(outfitSprites[outfitIndex]));
    }

    IEnumerator RunShowUnlock(Sprite s)
    {
        notice.gameObject.SetActive(true);
        outfitImage.sprite = s;
        outfitText.text = s.name;
        notice.DOKill();
        notice.localScale = Vector3.zero;
        notice.DOScale(1f, 0.3f).SetEase(Ease.OutBounce);
        yield return new WaitForSeconds(2.5f);
        notice.DOScale(0f, 0.3f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.3f);
        notice.gameObject.SetActive(false);
    }
}
