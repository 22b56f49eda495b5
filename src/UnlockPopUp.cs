using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A pop-up announcing an unlock, shared by the outfit and card notices. This object stays active
/// so FindObjectOfType finds it; the notice under it is shown only while it pops.
/// </summary>
public class UnlockPopUp : MonoBehaviour
{
    public RectTransform notice;
    public Image image;
    public Text text;
    /// <summary>
    /// One sprite per unlock index, each named after what it unlocks.
    /// </summary>
    public Sprite[] sprites;

    /// <summary>
    /// A new unlock replaces one still on show.
    /// </summary>
    protected void Show(int index)
    {
        StopAllCoroutines();
        StartCoroutine(RunShowUnlock(sprites[index]));
    }

    IEnumerator RunShowUnlock(Sprite s)
    {
        notice.gameObject.SetActive(true);
        image.sprite = s;
        text.text = s.name;
        notice.DOKill();
        notice.localScale = Vector3.zero;
        notice.DOScale(1f, 0.3f).SetEase(Ease.OutBounce);
        yield return new WaitForSeconds(2.5f);
        notice.DOScale(0f, 0.3f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.3f);
        notice.gameObject.SetActive(false);
    }
}
