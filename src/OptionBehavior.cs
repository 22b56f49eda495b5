using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// One reply button, "Option1" to "Option6" under DialogueOptionsPanel. UIController fills it in;
/// selecting it makes it UIController's current option.
/// </summary>
public class OptionBehavior : MonoBehaviour, ISelectHandler
{
    public RectTransform rectTransform;
    /// <summary>
    /// The button on this object.
    /// </summary>
    public Selectable selectable;
    public Image actionIcon;
    public Image itemIcon;
    public Text optionText;
    Image mBackground;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        selectable = GetComponent<Selectable>();
        mBackground = GetComponent<Image>();
    }

    /// <summary>
    /// Locks or unlocks the option. Locked options stay on show (blank), so either way an option
    /// that CloseAllForReset shrank grows back.
    /// </summary>
    public void SetSelectable(bool x)
    {
        selectable.interactable = x;
        if (rectTransform.localScale != Vector3.one)
        {
            rectTransform.DOKill();
            rectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutExpo);
        }
    }

    /// <summary>
    /// Tints the button to the dialogue box colour.
    /// </summary>
    public void SetColor(Color c)
    {
        mBackground.color = c;
    }

    /// <summary>
    /// "Option3" is option 2.
    /// </summary>
    public void OnSelect(BaseEventData e)
    {
        FindObjectOfType<UIController>().SetCurrentOption(int.Parse(name.Substring("Option".Length)) - 1);
    }
}
