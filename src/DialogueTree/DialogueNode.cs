/*
 * Serializable data for a dialogue tree. A DialogueNode carries text, speaker, a function name,
 * IDs and its choices. A DialogueOption carries one choice's text, destination, flags to require,
 * block or set, a money lock and an item.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DialogueTree
{
    [System.Serializable]
    public class DialogueNode
    {
        public string DialogueText;
        public List<DialogueOption> Options;

        public string NPC;
        public string FunctionCall;
        public int NodeID = -1;
        public int JumpNode = -2;
        public int ResolutionID = -1;

        /// <summary>
        /// Both constructors create an empty Options list, so options can be added without a null
        /// check.
        /// </summary>
        public DialogueNode()
        {
            Options = new List<DialogueOption>();
        }

        public DialogueNode(string text)
        {
            DialogueText = text;
            Options = new List<DialogueOption>();
        }
        
    }

    [System.Serializable]
    public class DialogueOption
    {



        public string OptionText;
        public int DestinationID;
        public int ResolutionID;
        public string FunctionCall;

        public Flag Flag;
        public Flag BlockFlag;
        public Flag SetFlag;
        public float MoneyLock;
        public Item ItemToUse;
        public bool UsesAction;




        /// <summary>
        /// Unlike the string constructor, this one leaves DestinationID at the int default of 0
        /// rather than -1.
        /// </summary>
        public DialogueOption()
        {

        }

        public DialogueOption(string t)
        {
            OptionText = t;
            DestinationID = -1;
        }
    }
}
