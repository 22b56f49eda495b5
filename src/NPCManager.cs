using UnityEngine;

/// <summary>
/// Registry of the NPCs in the loaded scenes, found by GameObject name. At each scene start it
/// runs every NPC's CheckStatus for the scene's time of day.
/// </summary>
public class NPCManager : MonoBehaviour
{
    public static NPCManager instance;

    /// <summary>
    /// Name of the NPC the next card battle is against; it picks the opponent's deck.
    /// </summary>
    public string monstermonOpponent;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The NPC whose GameObject is named name, or null.
    /// </summary>
    public NPCBehavior GetNPC(string name)
    {
        foreach (NPCBehavior n in FindObjectsOfType<NPCBehavior>())
        {
            if (n.name == name)
                return n;
        }
        return null;
    }

    public void RefreshNPCs()
    {
        TimeOfDay t = FindObjectOfType<WorldEventManager>().time;
        foreach (NPCBehavior n in FindObjectsOfType<NPCBehavior>())
            n.CheckStatus(t);
    }

    /// <summary>
    /// For the end sequence: nobody can be talked to any more.
    /// </summary>
    public void DisableAllNpcColliders()
    {
        foreach (NPCBehavior n in FindObjectsOfType<NPCBehavior>())
            n.SetCollider(false);
    }
}
