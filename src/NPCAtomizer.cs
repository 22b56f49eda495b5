using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The principal's atomizer ray: the struck NPC fades out and is then parked off screen at
/// y = 1000, where GameObject.Find still sees it.
/// </summary>
public class NPCAtomizer : MonoBehaviour
{
    const float FadeTime = 1.5f;

    public void AtomizeNPC(NPCBehavior n)
    {
        n.SetCollider(false);
        AudioController.instance.PlaySound("RayGun");
        StartCoroutine(Dissolve(n.transform));
    }

    /// <summary>
    /// Monty goes with his laser cannon.
    /// </summary>
    public void AtomizeMonty(NPCBehavior n)
    {
        AtomizeNPC(n);
        MontyLaserCannon cannon = FindObjectOfType<MontyLaserCannon>();
        if (cannon)
            StartCoroutine(Dissolve(cannon.transform));
    }

    IEnumerator Dissolve(Transform t)
    {
        foreach (SpriteRenderer s in t.GetComponentsInChildren<SpriteRenderer>())
            s.DOFade(0, FadeTime);
        yield return new WaitForSeconds(FadeTime);
        t.position = new Vector3(0, 1000, 0);
    }
}
