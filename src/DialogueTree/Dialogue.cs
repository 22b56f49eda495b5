using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace DialogueTree
{
    /// <summary>
    /// One dialogue tree: its nodes by NodeID and the node the talk is at.
    /// </summary>
    public class Dialogue
    {
        public Dictionary<int, DialogueNode> Nodes;
        public int currentConversation;

        public Dialogue()
        {
            Nodes = new Dictionary<int, DialogueNode>();
        }

        /// <summary>
        /// Throws KeyNotFoundException when the current node is not in the tree.
        /// </summary>
        public DialogueNode GetCurrentNode()
        {
            return Nodes[currentConversation];
        }

        /// <summary>
        /// Reads an &lt;ArrayOfDialogueNode&gt; file into its nodes, in file order.
        /// </summary>
        public static List<DialogueNode> GetNodeList(TextAsset file)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<DialogueNode>));
            using (StringReader reader = new StringReader(file.text))
            {
                return serializer.Deserialize(reader) as List<DialogueNode>;
            }
        }
    }
}
