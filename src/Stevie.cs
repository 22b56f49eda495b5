using UnityEngine;

/// <summary>
/// Stevie, the hall monitor downstairs. His idle looks up and down the hall (Animator bool
/// LookAround).
/// </summary>
public class Stevie : NPCBehavior
{
    public void StopLookAround()
    {
        SetAnimatorBool("LookAround", false);
    }

    /// <summary>
    /// After the janitor's beating, Stevie ends the morning in his room: the bell rings and he
    /// speaks from his current node.
    /// </summary>
    public void AddEndMorningTimeCrippled()
    {
        EnvironmentController.Instance.GetRoomEventManager(GetCurrentRoom()).AddRoomAction(4, face, delegate
        {
            player.SetPlayerState(PlayerState.AnimState);
            AudioController.instance.PlaySound("Bell");
            SetCameraTarget();
            StartWaitToInteract(1f);
        });
    }

    public void GetShotByMonty()
    {
        StopLookAround();
        GetShot();
    }
}
