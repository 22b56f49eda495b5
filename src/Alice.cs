/*
 * Alice calls GetSlimed and returns whenever CheckStatus is given any time of day other than
 * LairTime; at LairTime it does nothing.
 */
using DialogueTree;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Alice : NPCBehavior
{
    public override void CheckStatus(TimeOfDay t)
    {
        if (t != TimeOfDay.LairTime)
        {
            GetSlimed();
            return;
        }
        
    }
}
