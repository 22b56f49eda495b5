/*
 * Trophy shelf that tints each item sprite white when the matching unlock flag is set in the
 * current save. Locked items keep the color set in the editor.
 */
using UnityEngine;

public class UnlockablesShelf : MonoBehaviour
{
    public SpriteRenderer toolbelt;
    public SpriteRenderer pin;
    public SpriteRenderer aPlus;
    public SpriteRenderer plush;
    public SpriteRenderer chemical;
    public SpriteRenderer laser;
    public SpriteRenderer bomb;
    public SpriteRenderer remote;

    private void Start()
    {
        // Reads the save held by EnvironmentController, so it must be loaded before this Start
        // runs.
        SaveData saveFile = EnvironmentController.Instance.saveFile;

        if (saveFile.UnlockedToolBelt)
        {
            toolbelt.color = Color.white;
        }
        if (saveFile.UnlockedPin)
        {
            pin.color = Color.white;
        }
        if (saveFile.UnlockedAPlus)
        {
            aPlus.color = Color.white;
        }
        if (saveFile.UnlockedPlushie)
        {
            plush.color = Color.white;
        }
        // The checks run in a different order from the field list, but each flag maps to its own
        // sprite.
        if (saveFile.UnlockedLaser)
        {
            laser.color = Color.white;
        }
        if (saveFile.UnlockedChemical)
        {
            chemical.color = Color.white;
        }
        if (saveFile.UnlockedBomb)
        {
            bomb.color = Color.white;
        }
        if (saveFile.UnlockedRemote)
        {
            remote.color = Color.white;
        }
    }

    private void Update()
    {
    }
}
