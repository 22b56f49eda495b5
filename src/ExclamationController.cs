using UnityEngine;

/// <summary>
/// The "!" marker over whoever is speaking. One lives in the master scene; it is parented to the
/// speaker so it follows them, and unparented again before a room change.
/// </summary>
public class ExclamationController : MonoBehaviour
{
    SpriteRenderer mSprite;

    void Awake()
    {
        mSprite = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Places the marker target.heightOffset above the target's position.
    /// </summary>
    public void AttachExclamation(Interactable target)
    {
        transform.SetParent(target.transform);
        transform.position = target.transform.position + Vector3.up * target.heightOffset;
        mSprite.enabled = true;
    }

    /// <summary>
    /// Hides the marker and takes it off the speaker, so it does not go with them.
    /// </summary>
    public void DetachExclamation()
    {
        mSprite.enabled = false;
        transform.SetParent(null);
    }
}
