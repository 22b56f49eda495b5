using UnityEngine;

/// <summary>
/// Nugget digs with the shovel (the rig's dig animation calls AnimationEvents.DigHole, which calls
/// ShovelHole, then CheckStopDigging), is freed from the schoolyard grate, and finishes the lair.
/// </summary>
public class Nugget : NPCBehavior
{
    /// <summary>
    /// Shovelfuls that make a hole; after that many the StopDigging trigger ends the dig loop.
    /// </summary>
    const int ShovelsPerHole = 3;
    int mShovels;

    public void ShovelHole()
    {
        mShovels++;
    }

    public void CheckStopDigging()
    {
        if (mShovels >= ShovelsPerHole)
        {
            SetAnimatorTrigger("StopDigging");
            mShovels = 0;
        }
    }

    /// <summary>
    /// The last lair action: Nugget's part of the day is done and the day ends.
    /// </summary>
    public void NuggetFinishLair()
    {
        player.SetPlayerState(PlayerState.AnimState);
        SetCameraTarget();
        EnvironmentController.Instance.AddFlag(Flag.CompletedNugget);
        EnvironmentController.Instance.FadeOutScene(TimeOfDay.EndTime);
    }

    public void GetHitByDodgeball()
    {
        SetAnimatorTrigger("IsGettingHit");
        SetFacialExpression(FacialExpression.Flinch);
    }

    /// <summary>
    /// Penny's laser broke the grate: he is out, and the way down is open.
    /// </summary>
    public void FreeNuggetNoTalk()
    {
        EnvironmentController.Instance.AddFlag(Flag.PennyFreedNugget);
        EnvironmentController.Instance.AddFlag(Flag.NuggetRescuedFromGrate);
    }

    /// <summary>
    /// When the player drops into his cave, Nugget talks to them once on arrival.
    /// </summary>
    public void AddNuggetCaveEvents()
    {
        EnvironmentController.Instance.GetRoomEventManager(Room.NuggetCave).AddStartAction(Interact, true);
    }

    /// <summary>
    /// In his cave Nugget calls up the card circle; when it is done he talks at node 5.
    /// </summary>
    private void SummonCards()
    {
        player.SetPlayerState(PlayerState.AnimState);
        FindObjectOfType<MonstermonCircle>().SummonCards();
    }

    private void UnlockZombie()
    {
        EnvironmentController.Instance.UnlockMonstermon(16);
    }

    /// <summary>
    /// After his talk at the day's end the end-of-day screen opens, as the other finales do.
    /// </summary>
    private void EndDayNugget()
    {
        player.SetPlayerState(PlayerState.AnimState);
        UI.OpenEndDay();
    }
}
