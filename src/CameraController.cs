/*
 * Keeps an orthographic camera following a target transform, which is the player by default or any
 * transform passed in, clamped inside per-room bounds. RefreshScreen reads marker children of a
 * room's "CameraBounds" object to build the clamp rectangle, then snaps the camera there.
 * LateUpdate eases toward the clamped target unless overrideCamera is set. Shake and pan tweens
 * set that flag so following stops; the first two shake overloads clear it on completion.
 */
using UnityEngine;
using DG.Tweening;

public class CameraController : MonoBehaviour {

    public bool overrideCamera;
    private Transform mTarget, mNPC;
    private float mMinX, mMaxX, mMinY, mMaxY;
    private Camera cam;
    private float inventoryHeight = (4f/15f);

    // Use this for initialization
    void Start () {
        cam = GetComponent<Camera>();
        SetPlayer();

    }
    public void SetPlayer () {
        mTarget = FindObjectOfType<PlayerController>().transform;
    }

    public void SetTargetNPC (Transform t) {
        mTarget = t;
    }

    public void ClearTarget () {
        SetPlayer();
    }

    public void RefreshScreen(Transform r) {
        inventoryHeight = cam.orthographicSize / 9 * cam.aspect;
        Transform b = r.Find("CameraBounds");
        if (b) {
            float x = b.position.x;
            float y = b.position.y;
            // Insets the left edge by the half view width. Example: local x -10, aspect 16/9, size
            // 3 gives -10+5.33 = -4.67, and max becomes 4.67, mirrored about b before adding x.
            mMinX = b.GetChild(0).localPosition.x + cam.aspect * cam.orthographicSize;
            mMaxX = -mMinX;

            mMinX += x;
            mMaxX += x;

            mMaxY = b.GetChild(2).localPosition.y - cam.orthographicSize + y;
            mMinY = b.GetChild(3).localPosition.y + cam.orthographicSize - inventoryHeight + y;
        }
        transform.position = new Vector3(Mathf.Clamp(mTarget.position.x, mMinX, mMaxX), Mathf.Clamp(mTarget.position.y, mMinY, mMaxY), -30);

    }

    void LateUpdate () {
        if (!overrideCamera) {

            // Each frame covers 20% of the remaining gap, so the follow speed depends on frame
            // rate.
            transform.position = Vector3.Lerp(transform.position, new Vector3(Mathf.Clamp(mTarget.position.x, mMinX, mMaxX), Mathf.Clamp(mTarget.position.y, mMinY, mMaxY), -30), 0.2f);
        }

	}

    
    public void CameraShake () {
        overrideCamera = true;
        transform.DOShakePosition(2, 0.5f, 50, 90, false, true).OnComplete(delegate { overrideCamera = false; });
    }

    public void CameraShake(float duration) {
        overrideCamera = true;
        transform.DOShakePosition(duration, 0.05f, 50, 90, false, true).OnComplete(delegate { overrideCamera = false; });
    }

    /// <summary>
    /// Leaves overrideCamera unchanged, so following keeps running during this shake.
    /// </summary>
    public void CameraShake (float d, bool x) {
        transform.DOShakePosition(d, 0.5f, 50, 90, false, true);
    }

    public float GetMaxX () {
        return mMaxX;
    }
    public float GetMinX() {
        return mMinX;
    }


    public void SlowPanRight () {
        overrideCamera = true;
        transform.DOMove(new Vector3(mMaxX, mMinY, -10f), 5.0f);
    }


}
