using UnityEngine;

/// <summary>
/// The screen-wipe image effect on the camera. EnvironmentController ramps the material's
/// "_Cutoff" before the Monstermon battle; drawing the screen through it is the renderer's part.
/// </summary>
public class SimpleBlit : MonoBehaviour
{
    public Material TransitionMaterial;
}
