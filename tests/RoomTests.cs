/*
 * Checks what room changes and spent actions set off: moving the player, swapping the lights, and
 * running a room's start actions and room actions at the right moment. Actions spent while the
 * player is not walking wait, and their room actions run only once the player walks again. The
 * tests reach this through a real talk, through DecreaseActions called directly, and through a
 * timed science-class scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RoomTests : EngineTest
{
    [Fact]
    public void ChangingRoomMovesPlayerSwapsLightsAndRunsStartActions()
    {
        PlayerController player = World.Build(TimeOfDay.MorningTime, Room.Cafeteria, Room.Gym);
        EnvironmentController env = EnvironmentController.Instance;
        RoomEventManager gym = env.GetRoomEventManager(Room.Gym);
        int started = 0;
        // Registered with true; the count stays at 1 after the gym is entered again below.
        gym.AddStartAction(() => started++, true);

        // The player is frozen at once, in NullState, while the fade runs.
        env.FadeOutRoom(Room.Gym);
        Assert.Equal(PlayerState.NullState, player.GetPlayerState());
        World.Run(1f);
        Assert.Equal(Room.Gym, EnvironmentController.currentRoom);
        // The player lands on the gym's FromCafeteria marker under the gym's NPCs, and only the
        // current room's light stays on.
        Assert.Equal(GameObject.Find("Gym/PlayerPos/FromCafeteria").transform.position.x, player.transform.position.x, 3);
        Assert.Same(gym.transform, player.transform.parent.parent);
        Assert.False(GameObject.Find("Cafeteria/Lights/Light").GetComponent<Light>().enabled);
        Assert.True(GameObject.Find("Gym/Lights/Light").GetComponent<Light>().enabled);
        // The start action runs and walking resumes only after the fade-in ends, a second later.
        World.Run(1f);
        Assert.Equal(1, started);
        Assert.Equal(PlayerState.WalkState, player.GetPlayerState());

        // Leaving the gym and entering it again does not run the start action a second time.
        env.FadeOutRoom(Room.Cafeteria);
        World.Run(2f);
        env.FadeOutRoom(Room.Gym);
        World.Run(2f);
        Assert.Equal(1, started);
    }

    /// <summary>
    /// Lily's test talk: its first option spends an action and leads to a jump node that ends it.
    /// </summary>
    [Fact]
    public void RoomActionsRunInOrderOnceATalkThatSpentTheActionIsOver()
    {
        PlayerController player = World.Build(TimeOfDay.MorningTime, Room.Cafeteria);
        // Money for the paying first option, which costs 2 in TalkTests.
        EnvironmentController.Instance.GetMoney(5);
        RoomEventManager cafeteria = EnvironmentController.Instance.GetRoomEventManager(Room.Cafeteria);
        List<string> ran = new List<string>();
        // Two actions on slot 0 and one on slot 1; only slot 0 is spent below.
        cafeteria.AddRoomAction(0, null, () => ran.Add("first"));
        cafeteria.AddRoomAction(0, null, () => ran.Add("second"));
        cafeteria.AddRoomAction(1, null, () => ran.Add("next slot"));
        NPCBehavior lily = World.AddNpc<NPCBehavior>("Lily", Room.Cafeteria);
        World.Run(1f);
        player.SendMessage("OnTriggerEnter2D", lily.GetComponent<BoxCollider2D>());

        World.Confirm(3f);
        World.Confirm(2f);
        // The option spent an action (5 down to 4), yet nothing has run while the talk goes on.
        Assert.Equal(4, EnvironmentController.Instance.currentActions);
        Assert.Empty(ran);
        World.Confirm(1f);
        // Once the talk ends, slot 0's actions run in the order added and slot 1's do not.
        Assert.Equal(new[] { "first", "second" }, ran);
        Assert.Equal(PlayerState.WalkState, player.GetPlayerState());
    }

    /// <summary>
    /// Two options spent inside one talk, as ConfirmOption spends them, before the player walks
    /// again: each runs the slot it spent, once.
    /// </summary>
    [Fact]
    public void TwoSpendsBeforeThePlayerWalksAgainRunTheirOwnSlotsEachOnce()
    {
        PlayerController player = World.Build(TimeOfDay.MorningTime, Room.Cafeteria);
        EnvironmentController env = EnvironmentController.Instance;
        RoomEventManager cafeteria = env.GetRoomEventManager(Room.Cafeteria);
        List<string> ran = new List<string>();
        cafeteria.AddRoomAction(0, null, () => ran.Add("slot 0"));
        cafeteria.AddRoomAction(1, null, () => ran.Add("slot 1"));
        World.Run(1f);
        // NullState holds the player out of walking, so the two spends queue slots 0 and 1 without
        // running them.
        player.SetPlayerState(PlayerState.NullState);
        env.DecreaseActions();
        env.DecreaseActions();
        World.Run(0.5f);
        Assert.Empty(ran);

        player.SetPlayerState(PlayerState.WalkState);
        World.Run(1f);
        // Walking again runs each spent slot once, in spend order.
        Assert.Equal(new[] { "slot 0", "slot 1" }, ran);
    }

    /// <summary>
    /// The lights, put out with two actions left, come back on at the last one: upstairs the hall
    /// monitor says so, and the room's bell follows.
    /// </summary>
    [Fact]
    public void LightsBackOnUpstairsAtTheLastActionAreFollowedByTheBell()
    {
        World.Build(TimeOfDay.SupportTime, Room.Upstairs, Room.ScienceClassroom, Room.BathroomGirl);
        EnvironmentController env = EnvironmentController.Instance;
        ScienceTeacher teacher = World.AddNpc<ScienceTeacher>("ScienceTeacher", Room.ScienceClassroom);
        World.AddNpc<HallMonitor>("HallMonitor", Room.Upstairs);
        foreach (string o in new[] { "Computer1", "Computer2", "RoomEnder" })
            World.AddObject(o, Room.ScienceClassroom, 0);
        World.Restart();
        // With two actions left, the next two spends reach the last one.
        env.currentActions = 2;
        teacher.Interact(301);
        World.Confirm(2f);
        World.Confirm(2f);
        // The two spends come a second apart; after the last, the hall monitor's line is up within
        // 4 s.
        env.DecreaseActions();
        World.Run(1f);
        env.DecreaseActions();
        World.Run(4f);
        Assert.Equal("The lights are back on.", World.Line);
        // Confirming the hall monitor's line rings the bell and shows the bell line.
        World.Confirm(3f);
        Assert.Contains("Bell", AudioSource.playLog);
        Assert.Equal("The bell rang.", World.Line);
    }
}
