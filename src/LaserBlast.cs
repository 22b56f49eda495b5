using UnityEngine;
using DG.Tweening;

public class LaserBlast : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void FireLaser(Vector3 v) {
        // Linear move to v over 0.2 s. The completion callback does nothing.
        transform.DOMove(v, 0.2f).SetEase(Ease.Linear).OnComplete(delegate {
            
        });
        
    }
}
