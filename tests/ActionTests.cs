using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Actions spent through the science room's class board (shipped data): the room's slot runs once
/// the board's talk is over.
/// </summary>
public class ActionTests : EngineTest
{
    PlayerController mPlayer;
    EnvironmentController Env => EnvironmentController.Instance;

    /// <summary>
    /// Reads the board and picks Chemistry, which spends an action and goes on to "Chemistry.".
    /// </summary>
    void SpendOnTheBoard()
    {
        mPlayer.SendMessage("OnTriggerEnter2D", GameObject.Find("ClassBoard").GetComponent<Collider2D>());
        World.Confirm(2f);
        World.Choose(1, 2f);
        Assert.Equal("Chemistry.", World.Line);
        World.Confirm(0.1f);
    }

    [Fact]
    public void KickOutTalkOpenedByTheSpentActionShowsAndTakesConfirm()
    {
        mPlayer = World.Build(TimeOfDay.MorningTime, Room.ScienceClassroom, Room.Upstairs);
        World.AddNpc<ScienceTeacher>("ScienceTeacher", Room.ScienceClassroom);
        World.AddNpc<NPCBehavior>("Carla", Room.ScienceClassroom);
        World.Add<BoxCollider2D>("DannerKickOutTrigger");
        World.AddObject("ClassBoard", Room.ScienceClassroom, 43);
        // Entering with three actions left arms the kick-out in slot 2, after Carla's slot 0.
        Env.currentActions = 3;
        World.Restart();
        SpendOnTheBoard();
        World.Run(2f);
        Assert.Equal("You are not in this class. Out.", World.Line);
        Assert.Equal(Vector3.one, GameObject.Find("DialoguePanel").transform.localScale);
        Assert.Equal(PlayerState.OptionState, mPlayer.GetPlayerState());

        World.Confirm(3f);
        Assert.Equal(Room.Upstairs, EnvironmentController.currentRoom);
    }

    [Fact]
    public void LastActionInARoomWithAnEmptySlotRingsTheBellAndLoadsTheNextTime()
    {
        mPlayer = World.Build(TimeOfDay.MorningTime, Room.ScienceClassroom);
        World.AddObject("ClassBoard", Room.ScienceClassroom, 43);
        World.AddObject("RoomEnder", Room.ScienceClassroom, 0);
        var loaded = new List<string>();
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        World.Restart();
        Env.currentActions = 1;
        SpendOnTheBoard();
        World.Run(3f);
        Assert.Contains("Bell", AudioSource.playLog);
        Assert.Equal("The bell rang.", World.Line);

        World.Confirm(3f);
        Assert.Equal(new[] { "LunchTime" }, loaded);
    }
}
