/*
 * Wraps the plant's child Animator, cached in Start, to trigger its bite, dance and nod
 * animations.
 */
using UnityEngine;

public class PiranhaPlantBehavior : MonoBehaviour
{
    private Animator mAnimator;
    public Sprite faceEaten;
    // Start is called before the first frame update
    void Start()
    {
        mAnimator = GetComponentInChildren<Animator>();
    }

    public void CallBite()
    {
        mAnimator.SetTrigger("Bite");
    }

    public void CallDance() {
        mAnimator.SetBool("Dance", true);
    }

    public void CallNod() {
        mAnimator.SetTrigger("Nod");
    }

    
}
