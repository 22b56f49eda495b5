/*
 * Turns a character into loose flying pieces. ApplySprites dresses the head, body and arms, then
 * calls ApplyForce; ApplyTeacherForce is a variant with a wider spread. Both play the particle
 * effects, fire two sounds through the shared AudioController, and launch each child Rigidbody2D
 * with spin and upward speed. CancelCollisions takes the child bodies back out of the physics
 * simulation.
 */
using UnityEngine;

public class ExplodedBodyBehavior : MonoBehaviour
{
    public ParticleSystem explosion;
    public SpriteRenderer head;
    public SpriteRenderer body;
    public SpriteRenderer arm1;
    public SpriteRenderer arm2;
    public SpriteRenderer leg1;
    public SpriteRenderer leg2;

    /// <summary>
    /// When true, every piece gets torque 20 and velocity (1, 4) instead of random values, so the
    /// burst looks the same each time.
    /// </summary>
    public bool noRandomForce = false;


    public void ApplySprites(Sprite h, Sprite b, Sprite a)
    {
        this.head.sprite = h;
        this.body.sprite = b;
        this.arm1.sprite = a;
        // Both arms share one sprite, and the legs keep whatever sprites they already have.
        this.arm2.sprite = a;
        ApplyForce();
    }

    public void SetPosition(Vector3 v)
    {
        this.transform.localPosition = v;
    }
    public void ApplyForce()
    {
        this.explosion.Play();

        AudioController.instance.PlaySound("Bang");
        AudioController.instance.PlaySound("GoreSplat2");
        Rigidbody2D[] allBodies = GetComponentsInChildren<Rigidbody2D>();
        ParticleSystem[] allParticles = GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem ps in allParticles)
        {
            ps.Play();
        }

        foreach (Rigidbody2D r2D in allBodies)
        {
            // Bodies are made dynamic first, because torque and velocity only move a dynamic body.
            r2D.bodyType = RigidbodyType2D.Dynamic;
            if (noRandomForce)
            {
                r2D.AddTorque(20);
                r2D.velocity = new Vector2(1, 4);
            }
            else
            {
                // Integer Random.Range excludes its max, so torque runs from -20 to 19, x speed
                // from -2 to 1 and y speed from 3 to 5.
                r2D.AddTorque(UnityEngine.Random.Range(-20, 20));
                r2D.velocity = new Vector2(UnityEngine.Random.Range(-2, 2), UnityEngine.Random.Range(3, 6));
            }
            
        }
    }

    public void ApplyTeacherForce()
    {
        this.explosion.Play();

        AudioController.instance.PlaySound("Bang");
        AudioController.instance.PlaySound("GoreSplat2");
        Rigidbody2D[] allBodies = GetComponentsInChildren<Rigidbody2D>();
        ParticleSystem[] allParticles = GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem ps in allParticles)
        {
            ps.Play();
        }

        foreach (Rigidbody2D r2D in allBodies)
        {
            r2D.bodyType = RigidbodyType2D.Dynamic;
            if (noRandomForce)
            {
                r2D.AddTorque(20);
                r2D.velocity = new Vector2(1, 4);
            }
            else
            {
                // Compared with ApplyForce, torque runs from -30 to 29, x speed is only -1 or 0,
                // and y speed runs from 3 to 9.
                r2D.AddTorque(UnityEngine.Random.Range(-30, 30));
                r2D.velocity = new Vector2(UnityEngine.Random.Range(-1, 1), UnityEngine.Random.Range(3, 10));
            }

        }
    }

    public void CancelCollisions()
    {
        Rigidbody2D[] allBodies = GetComponentsInChildren<Rigidbody2D>();

        foreach (Rigidbody2D r2D in allBodies)
        {
            r2D.bodyType = RigidbodyType2D.Kinematic;
            // With simulation off, the pieces stop moving and colliding.
            r2D.simulated = false;

        }
    }
}
