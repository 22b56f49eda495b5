using UnityEngine;

public class SplatNoiseMaker : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        // The int max is exclusive, giving 1 or 2: GoreSplat1 or GoreSplat2.
        int r = Random.Range(1, 3);
        AudioController.instance.PlaySoundInterrupt("GoreSplat" + r);
    }
}
