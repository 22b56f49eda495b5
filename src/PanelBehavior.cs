using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Base of the menu panels. Opening activates the panel, reloads its data and fades its
/// CanvasGroup in; closing fades it out and deactivates it. Subclasses hook into each step.
/// </summary>
public class PanelBehavior : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of the open and close fades.
    /// </summary>
    const float FadeTime = 0.2f;

    protected CanvasGroup mCanvasGroup;

    /// <summary>
    /// Set here rather than in Start, since DeathPanel declares its own private Start.
    /// </summary>
    void Awake()
    {
        mCanvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Texts are reloaded on every open, so a panel always shows the current save and prefs. The
    /// base has nothing to load.
    /// </summary>
    public virtual void LoadData()
    {
    }

    /// <summary>
    /// Hook run as the fade in starts, before LoadData. The base has nothing to do here.
    /// </summary>
    public virtual void OnStartOpen()
    {
    }

    /// <summary>
    /// Runs when the fade in is done: the first button of the panel is selected, so gamepad and
    /// keyboard navigation start there (AssignmentsPanel reads the selection right after).
    /// </summary>
    public virtual void OnCompleteOpen()
    {
        Selectable first = GetComponentInChildren<Selectable>();
        if (first)
        {
            EventSystem.current.SetSelectedGameObject(first.gameObject);
        }
    }

    /// <summary>
    /// Hook run as the fade out starts. The base has nothing to do here; CallClose itself already
    /// stops the panel taking input.
    /// </summary>
    public virtual void OnStartClose()
    {
    }

    /// <summary>
    /// For a menu opened over the world (UIController dimmed the background and stored the
    /// player's state): the background goes and the stored state returns.
    /// </summary>
    protected void HandBackToPlayer()
    {
        FindObjectOfType<UIController>().HideBackgroundPanel();
        FindObjectOfType<PlayerController>().RestorePlayerState();
    }

    /// <summary>
    /// The panel may have been inactive until now, so its CanvasGroup is fetched here if Awake
    /// has not run. Interaction is turned back on, since DeathPanel switches it off.
    /// </summary>
    public void CallOpen()
    {
        gameObject.SetActive(true);
        if (!mCanvasGroup)
        {
            mCanvasGroup = GetComponent<CanvasGroup>();
        }
        OnStartOpen();
        LoadData();
        mCanvasGroup.DOKill();
        mCanvasGroup.alpha = 0f;
        mCanvasGroup.interactable = true;
        mCanvasGroup.DOFade(1f, FadeTime).OnComplete(() => OnCompleteOpen());
    }

    public void CallClose()
    {
        CallClose(null);
    }

    /// <summary>
    /// Fades out, deactivates the panel and then opens next, if one is given. The panel takes no
    /// input while it fades, so a button cannot fire twice.
    /// </summary>
    public void CallClose(PanelBehavior next)
    {
        OnStartClose();
        mCanvasGroup.DOKill();
        mCanvasGroup.interactable = false;
        mCanvasGroup.DOFade(0f, FadeTime).OnComplete(() =>
        {
            gameObject.SetActive(false);
            if (next)
            {
                next.CallOpen();
            }
        });
    }
}
