/*
 * Drives a thrown dodgeball through its 2D rigidbody. HitCarla launches it off Carla.
 * OnTriggerEnter2D dispatches on the name of the trigger it enters: it knocks down the matching
 * character and deactivates that trigger, or, on the catch trigger, stops the ball and puts it in
 * the player's hand. A back-wall collision removes horizontal speed, and the setters let other
 * code change the body type, force and velocity.
 */
using UnityEngine;

public class Dodgeball : MonoBehaviour
{
    /// <summary>
    /// This is cached in Start, so the public methods here need Start to have run first.
    /// </summary>
    private Rigidbody2D mRigidBody;
    // Start is called before the first frame update
    void Start()
    {
        mRigidBody = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void HitCarla() {
        // Making the body dynamic hands the ball to physics, and the velocity (1, 3) sends it up
        // and to the right.
        mRigidBody.bodyType = RigidbodyType2D.Dynamic;
        mRigidBody.velocity = new Vector2(1, 3);
        FindObjectOfType<Carla>().GetHitByDodgeball();
        AudioController.instance.PlaySound("DodgeballHit");
    }

    private void OnTriggerEnter2D(Collider2D c) {
        // Each hit trigger is deactivated as it is struck, so each character is hit once. The Ted
        // branch leaves the velocity unchanged, and the Nugget branch bounces the ball left at
        // -0.5.
        if (c.gameObject.transform.name == "FelixTrigger") {
            mRigidBody.velocity = new Vector2(1, 3);
            c.gameObject.SetActive(false);
            FindObjectOfType<Felix>().GetHitByDodgeball();
            AudioController.instance.PlaySound("DodgeballHit");
        } else if (c.gameObject.transform.name == "TedTrigger") {
            FindObjectOfType<Ted>().GetHitByDodgeball();
            c.gameObject.SetActive(false);
            AudioController.instance.PlaySound("DodgeballHit");
        } else if (c.gameObject.transform.name == "JeromeTrigger") {
            mRigidBody.velocity = new Vector2(1, 3);
            c.gameObject.SetActive(false);
            FindObjectOfType<Jerome>().GetHitByDodgeball();
            AudioController.instance.PlaySound("DodgeballHit");
        } else if (c.gameObject.transform.name == "NuggetTrigger") {
            mRigidBody.velocity = new Vector2(-0.5f, 3);
            c.gameObject.SetActive(false);
            FindObjectOfType<Nugget>().GetHitByDodgeball();
            AudioController.instance.PlaySound("DodgeballHit");
        } else if (c.gameObject.transform.name == "CatchTrigger") {
            PlayerController p = FindObjectOfType<PlayerController>();
            c.gameObject.SetActive(false);
            // Switching to kinematic with zero velocity and frozen rotation stops physics from
            // moving the ball before it is parented to the player's hand.
            SetRigidbodyStatus(RigidbodyType2D.Kinematic);
            mRigidBody.velocity = Vector2.zero;
            mRigidBody.freezeRotation = true;

            

            p.SetAnimatorBool("IsCatching", true);
            p.SetAnimatorBool("IsCatching", false, 0.2f);


            
            FindObjectOfType<PlayerController>().PutItemInHand(this.gameObject, Vector3.zero, Vector3.zero);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        
        if (collision.gameObject.transform.name == "DodgeballBackWall") {
            
            // Only the horizontal velocity is cleared, so the ball keeps its vertical motion and
            // drops straight down from the wall.
            mRigidBody.velocity = new Vector2(0, mRigidBody.velocity.y);
        }
    }

    public void SetRigidbodyStatus(RigidbodyType2D r) {
        mRigidBody.bodyType = r;
    }

    /// <summary>
    /// Despite the name, v is applied with AddForce (default Force mode), not added to the velocity
    /// directly. SetVelocity replaces the velocity outright.
    /// </summary>
    public void AddVelocity(Vector2 v) {
        mRigidBody.AddForce(v);
    }

    public void SetVelocity(Vector2 v) {
        mRigidBody.velocity = v;
    }
}
