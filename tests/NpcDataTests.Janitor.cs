/*
 * A lunch scene played through the janitor's dialogue data. After the restart with his morning
 * flag set, his radio line calls the player to the girls' bathroom. The test then spends the
 * action count, and he is found in the cafeteria, talks and attacks. The Confirm helper waits a
 * second before each confirm so that each line and its options are on screen first.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// A scene of the janitor, Penny, the lunch lady, Agnes and the hall monitor played through their
/// shipped dialogue data, from the talk to its end.
/// </summary>
public partial class NpcDataTests
{
    static void Confirm()
    {
        World.Run(1f);
        World.Confirm(0.1f);
    }

    [Fact]
    public void JanitorsLunchRadioCallEndsInHisCafeteriaKill()
    {
        PlayerController player = World.Build(TimeOfDay.LunchTime, Room.Cafeteria, Room.BathroomGirl, Room.BathroomBoy,
            Room.Downstairs, Room.JanitorCloset, Room.Lounge, Room.Upstairs);
        Janitor janitor = World.AddNpc<Janitor>("Janitor", Room.BathroomGirl);
        Transform rig = janitor.transform.Find("JanitorRoot");
        rig.Find("bodyBone/armLeftBone").SetParent(rig);
        rig.Find("bodyBone/armRightBone").SetParent(rig);
        janitor.mBloodySprites = new Sprite[4];
        World.AddNpc<NPCBehavior>("Bob", Room.BathroomGirl);
        World.AddNpc<HallMonitor>("HallMonitor", Room.Upstairs);
        World.Make("BobRoot", World.Make("BobBody").transform).AddComponent<Animator>();
        EnvironmentController env = EnvironmentController.Instance;
        // JanitorCompletedMorningTime is set at the restart, and 1.24 s later his radio line is on
        // screen.
        World.Restart(Flag.JanitorCompletedMorningTime);
        World.Run(1.24f);
        Assert.Equal("Come to the girls' bathroom.", World.Line);
        Confirm();
        Confirm();

        // The action count is set to 1 and then spent, and the player is put in NullState. This is
        // what moves the janitor to the cafeteria within 1.5 s.
        env.currentActions = 1;
        env.DecreaseActions();
        player.SetPlayerState(PlayerState.NullState);
        World.Run(1.5f);
        Assert.Equal(Room.Cafeteria, janitor.GetCurrentRoom());
        Assert.Equal("There you are.", World.Line);
        World.Run(1f);   // his "Okay" option shows after the line
        Confirm();
        World.Run(3f);
        Assert.Equal("You're coming with me.", World.Line);
        Confirm();
        World.Run(2f);
        // The talk ends in his attack: his animator's IsAttacking is on and the player is in
        // AnimState.
        Assert.True(janitor.GetAnimator().GetBool("IsAttacking"));
        Assert.Equal(PlayerState.AnimState, player.GetPlayerState());
    }
}
