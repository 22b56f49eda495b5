/*
 * Direction puzzle in the woods. Each move tweens the player off one edge, then checks the
 * direction against an eight-step sequence. A right step brings the player back in from the
 * opposite side, and a wrong one sends them to the side yard and restarts the sequence. The eighth
 * correct step, which must be up, fades to the pedestal room.
 */
using DG.Tweening;
using UnityEngine;

public class WoodsBehavior : MonoBehaviour
{
    PlayerController p;
    /// <summary>
    /// Number of correct steps so far and the index into code for the next check.
    /// </summary>
    int count;
    /// <summary>
    /// Expected directions in order, where 0 is left, 1 is up and 2 is right; the first correct
    /// move is up.
    /// </summary>
    int[] code = new int[] { 1, 0, 1, 2, 1, 2, 0, 1 };

    private void Start()
    {
        p = FindObjectOfType<PlayerController>();
    }

    private void Update()
    {
    }

    /// <summary>
    /// Restores the collider switched off at the start of a move and clears progress.
    /// </summary>
    public void ResetWoods()
    {
        p.SetColliderEnabled(true);
        EnvironmentController.Instance.GetCurrentRoomEventManager().ChangeRoom("SideYard");
        AudioController.instance.PlaySound("Failed");
        count = 0;
    }

    public void PlayerGoLeft()
    {
        p.SetInteractable(null);
        // Locks player control and collision while the scripted walk plays.
        p.SetPlayerState(PlayerState.AnimState);
        p.SetColliderEnabled(false);
        p.transform.DOLocalMoveX(-2.7f, 1).SetEase(Ease.Linear).OnComplete(() =>
        {
            if (CheckAnswer(0))
            {
                count++;
                // Places the player at the right edge so the walk back in looks like entering a
                // new clearing.
                p.transform.localPosition = new Vector3(2.66f, -0.128f);
                p.transform.DOLocalMoveX(0.05f, 1).SetEase(Ease.Linear).OnComplete(() => {
                    p.SetPlayerState(PlayerState.WalkState);
                    p.SetColliderEnabled(true);
                });
            }
            else
            {
                ResetWoods();
            }
        });
    }

    public void PlayerGoRight()
    {
        p.SetPlayerState(PlayerState.AnimState);
        p.SetColliderEnabled(false);
        p.SetInteractable(null);
        p.transform.DOLocalMoveX(2.7f, 1).SetEase(Ease.Linear).OnComplete(() =>
        {
            if (CheckAnswer(2))
            {
                count++;
                // Mirror of the left move: the player enters from the left edge.
                p.transform.localPosition = new Vector3(-2.66f, -0.128f);
                p.transform.DOLocalMoveX(-0.05f, 1).SetEase(Ease.Linear).OnComplete(() => {
                    p.SetPlayerState(PlayerState.WalkState);
                    p.SetColliderEnabled(true);
                });
            }
            else
            {
                ResetWoods();
            }

        });
    }

    public void PlayerGoUp()
    {
        p.SetInteractable(null);
        p.SetPlayerState(PlayerState.AnimState);
        p.SetColliderEnabled(false);
        p.transform.DOLocalMoveY(1.377f, 1).SetEase(Ease.Linear).OnComplete(() => {
            if (CheckAnswer(1))
            {
                p.SetColliderEnabled(true);
                count++;
                // Only an up move can finish, since the last entry of code is 1.
                if (count == 8)
                {
                    EnvironmentController.Instance.FadeOutRoom(Room.Pedestal);
                }
                else
                {
                    p.transform.localPosition = new Vector3(0, -1.5f);
                    // The walk-in here ends with only the state restored, because the collider was
                    // already switched back on above.
                    p.transform.DOLocalMoveY(-0.65f, 1).SetEase(Ease.Linear).OnComplete(() => { p.SetPlayerState(PlayerState.WalkState); });
                }
            }
            else
            {
                ResetWoods();
            }

        });
    }

    public bool CheckAnswer(int m)
    {
        return code[count] == m;
    }
}
