/*
 * Fires a laser blast at a stored target and applies the hit by the target's name. FireLaser
 * spawns the blast under the current room's event manager and tweens it to the target in 0.1
 * seconds. On arrival it kills the player, shoots Stevie, or plays the janitor's leg or head wound
 * effects, then moves the blast far off-screen.
 */
using UnityEngine;
using DG.Tweening;

public class MontyLaserCannon : MonoBehaviour
{
    public GameObject laserBlastPrefab;
    public Transform spawnPoint;
    /// <summary>
    /// SetTarget must be called before FireLaser, which reads this in the tween's completion
    /// callback.
    /// </summary>
    private Transform mTarget;
    /// <summary>
    /// This is passed to CallDeath when the target is the player.
    /// </summary>
    public int deathIndex = 6;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetTarget(Transform v) {
        mTarget = v;
    }

    public void FireLaser() {
        GameObject lb = Instantiate(laserBlastPrefab);
        lb.transform.SetParent(EnvironmentController.Instance.GetCurrentRoomEventManager().transform);
        lb.transform.position = spawnPoint.position;
        AudioController.instance.PlaySound("MontyLaser");
        // The destination is read when the tween starts, so a target that moves during the
        // 0.1-second flight is not followed.
        lb.transform.DOMove(mTarget.position, 0.1f).SetEase(Ease.Linear).OnComplete(delegate {
            if (mTarget.name == "Player") {
                FindObjectOfType<PlayerController>().HeadExplode();
                FindObjectOfType<UIController>().CallDeath(deathIndex, 3f);
            }else if (mTarget.name == "Stevie") {
                mTarget.GetComponent<Stevie>().GetShotByMonty();
            }else if (mTarget.name == "legRight") {
                foreach (ParticleSystem p in mTarget.GetComponentsInChildren<ParticleSystem>()) {
                    p.Play();
                }
                GameObject.Find("CafeteriaPuddle").GetComponent<SpriteRenderer>().DOColor(Color.red, 6f);
                NPCManager.instance.GetNPC("Janitor").SetAnimatorTrigger("Kneel");
            }else if (mTarget.name == "head") {
                foreach (ParticleSystem p in mTarget.GetComponentsInChildren<ParticleSystem>()) {
                    p.Play();
                }
                NPCManager.instance.GetNPC("Janitor").SetAnimatorTrigger("GetShot");
            }
            // The blast is parked at x 1000 rather than destroyed, so each shot leaves its
            // instance in the room.
            lb.transform.position = new Vector3(1000, 0);
        });
    }
}
