/*
 * Runs in edit mode too and, each frame, sets z to 0.01 times the collider's bottom y minus the
 * parent's y. A collider bottom 1 unit below the parent gives z = -0.01. overrideDepth or a
 * missing parent skips it.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Collider2D))]
public class DepthPositioner : MonoBehaviour
{
    public bool overrideDepth = false;

    Collider2D mCollider;


	void Start ()
    {
        mCollider = GetComponent<Collider2D>();
	}
	
	void Update ()
    {
        if (!overrideDepth && mCollider && transform.parent)
            transform.position = new Vector3(transform.position.x, transform.position.y, 0.01f * (mCollider.bounds.min.y - transform.parent.position.y));
    }
}
