using UnityEngine;

/// <summary>
/// Base of everything the player can talk to or use: scene objects (ObjectInteractable) and
/// characters (NPCBehavior). It holds the dialogue tree and opens a talk; the subclasses decide
/// what a node shows and what a chosen option does.
/// </summary>
public abstract class Interactable : MonoBehaviour
{
    protected PlayerController player;
    protected UIController UI;
    protected DialogueTree.Dialogue dialogue;
    /// <summary>
    /// Set by PlayerController when the player confirms an option, just before DoBaseFunction.
    /// </summary>
    public DialogueTree.DialogueOption lastSelectedOption;
    /// <summary>
    /// Height of the exclamation mark over this object. 0 means unset.
    /// </summary>
    public float heightOffset;

    /// <summary>
    /// Taken in Awake, so a start action can open a talk before this object's Start.
    /// </summary>
    protected virtual void Awake()
    {
        player = FindObjectOfType<PlayerController>();
        UI = FindObjectOfType<UIController>();
    }

    /// <summary>
    /// Common start of a talk: the player now answers to this interactable.
    /// </summary>
    public virtual void Interact()
    {
        player.SetInteractable(this);
    }

    /// <summary>
    /// Opens the talk at the given node. It does not go through an overridden Interact(), so a
    /// subclass's triggered event is not fired again.
    /// </summary>
    public void Interact(int node)
    {
        dialogue.currentConversation = node;
        player.SetInteractable(this);
        DoNormalInteract();
    }

    public virtual bool ActivateOnTouch()
    {
        return false;
    }

    /// <summary>
    /// Shows the current node.
    /// </summary>
    public abstract void DoNormalInteract();

    /// <summary>
    /// Applies lastSelectedOption after the player picks it.
    /// </summary>
    public abstract void DoBaseFunction();

    public virtual DialogueTree.DialogueOption[] GetCurrentOptions()
    {
        return dialogue.GetCurrentNode().Options.ToArray();
    }

    /// <summary>
    /// Confirms a node that has no options.
    /// </summary>
    public abstract void DoJumpFunction();

    public virtual int GetOptionCount()
    {
        return GetCurrentOptions().Length;
    }

    public DialogueTree.DialogueNode GetCurrentConversation()
    {
        return dialogue.GetCurrentNode();
    }

    public void ClearCameraTarget() { FindObjectOfType<CameraController>().ClearTarget(); }

    /// <summary>
    /// Leaves for the next part of the day: the bell NPCs' nodes and the RoomEnder's node 0 name it.
    /// </summary>
    protected void GoToNextArea()
    {
        ClearCameraTarget();
        EnvironmentController.Instance.FadeOutScene(FindObjectOfType<WorldEventManager>().time + 1);
    }

    protected void UpdateOptions()
    {
        UI.UpdateOptionsPanel(GetCurrentOptions());
    }
}
