using UnityEngine;

public class PiranhaPlantAnimationEvents : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void TakeBiteOutOfPlayer() {
        // Damage happens only when the flower was failed; otherwise the bite is just animation.
        if (EnvironmentController.Instance.ContainsFlag(Flag.FailedFlower)) {
            FindObjectOfType<PlayerController>().GetFaceEaten();
            AudioController.instance.PlaySound("GoreSplat2");
        }
        
    }

    public void PlayChewSound() {
        AudioController.instance.PlaySound("PlantEating");
    }

}
