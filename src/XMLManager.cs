/*
 * Awake sets the static instance and, for every Room enum value, loads a TextAsset from Resources
 * at XML/Objects/<room name> and parses it into a node list. Rooms without a file get no
 * dictionary entry. GetObjectDialogue builds a fresh Dialogue from a room's list, keyed by NodeID.
 */
using DialogueTree;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System;

public class XMLManager : MonoBehaviour
{
    public static XMLManager instance;

    public Dictionary<Room, List<DialogueNode>> objectXMLs;

    void Awake()
    {
        instance = this;
        objectXMLs = new Dictionary<Room, List<DialogueNode>>();


        foreach (Room r in Enum.GetValues(typeof(Room)))
        {
            TextAsset file = Resources.Load("XML/Objects/" + r.ToString(), typeof(TextAsset)) as TextAsset;
            if (file)
            {
                objectXMLs.Add(r, DialogueTree.Dialogue.GetNodeList(file));
            }
        }
        
    }

    public Dialogue GetObjectDialogue(Room r)
    {
        Dialogue d = new Dialogue();

        // Indexing throws KeyNotFoundException for a room whose XML file was not found in Awake.
        foreach (var node in (objectXMLs[r]))
        {
            // For duplicate NodeIDs, the first node in list order is kept and later ones are
            // skipped.
            if (d.Nodes.ContainsKey(node.NodeID)) continue;

            d.Nodes.Add(node.NodeID, node);
        }

        return d;

    }

}
