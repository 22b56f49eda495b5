/*
 * Tutorial pager that shows one page of the tutorials array at a time and returns to the help
 * panel when paging past either end.
 */
using UnityEngine;

public class ControlsPanel : PanelBehavior
{
    public GameObject[] tutorials;
    int mIndex;
    public PanelBehavior helpPanel;

    public override void OnCompleteOpen()
    {
        base.OnCompleteOpen();
        // Hides the page left open last time; page 0 is skipped because it is shown again on the
        // next line.
        if (mIndex != 0)
        {
            tutorials[mIndex].SetActive(false);
        }
        mIndex = 0;
        tutorials[mIndex].SetActive(true);
    }

    public void NextPanel()
    {
        AudioController.instance.PlaySound("Confirm");
        // On the last page, Next closes to the help panel instead of advancing.
        if (mIndex < tutorials.Length-1)
        {
            tutorials[mIndex].SetActive(false);
            mIndex++;
            tutorials[mIndex].SetActive(true);
        }
        else
        {
            CallClose(helpPanel);
        }
    }

    public void PrevPanel()
    {
        AudioController.instance.PlaySound("Confirm");
        // On the first page, Prev leaves to the help panel as well.
        if (mIndex > 0)
        {
            tutorials[mIndex].SetActive(false);
            mIndex--;
            tutorials[mIndex].SetActive(true);
        }
        else
        {
            CallClose(helpPanel);
        }
    }
}
