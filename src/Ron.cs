/*
 * Ron gets slimed at every time of day except LairTime.
 */
using UnityEngine;

public class Ron : NPCBehavior {

    public override void CheckStatus(TimeOfDay t)
    {
        if (t != TimeOfDay.LairTime)
        {
            GetSlimed();
        }
    }
}
