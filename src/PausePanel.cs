/// <summary>
/// The pause menu, opened by UIController.OpenPausePanel after PlayerController has stored its
/// state. Its sub-panels (audio, controls) close back to it; only CallResume hands control back.
/// </summary>
public class PausePanel : PanelBehavior
{
    /// <summary>
    /// The resume button: the dimmed background goes and the state stored at pausing returns.
    /// </summary>
    public void CallResume()
    {
        HandBackToPlayer();
        CallClose();
    }
}
