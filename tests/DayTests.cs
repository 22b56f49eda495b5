using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// A whole day played by input: walking, touching, Confirm and options, through each time's
/// scene as the game loads it, to the end-of-day panel.
/// </summary>
public class DayTests : EngineTest
{
    PlayerController mPlayer;

    /// <summary>
    /// Walks right a little with the axis, then steps into the object's trigger.
    /// </summary>
    void Touch(string name)
    {
        World.Input.SetAxisRaw("Horizontal", 1);
        World.Run(0.2f);
        World.Input.SetAxisRaw("Horizontal", 0);
        mPlayer.SendMessage("OnTriggerEnter2D", GameObject.Find(name).GetComponent<Collider2D>());
    }

    static readonly string[] DodgeballMarks = { "DodgeballBottom", "DodgeballMiddle", "DodgeballTop", "OpposingSquareLowFront",
        "OpposingSquareMidFront", "OpposingSquareTopFront", "OpposingSquareTopBack", "OpposingSquareLowBack",
        "DodgeballSquareMidBack", "DodgeballSquareMidFront" };

    /// <summary>
    /// The time's scene as it loads: its rooms, the player in the first, what the day's path
    /// needs there, and the scene's start events. Until support the path ends each time at the
    /// dumpster, whose room has no bell of its own, so the RoomEnder rings it; support ends at the
    /// teacher's gym bell.
    /// </summary>
    void BuildScene(TimeOfDay time)
    {
        Room[] starts = { Room.SchoolYard, Room.DumbClassroom, Room.Cafeteria, Room.Recess };
        if (time < TimeOfDay.SupportTime)
        {
            Room start = starts[time - TimeOfDay.SchoolYardTime];
            mPlayer = World.BuildWorld(time, start, Room.Dumpster, Room.ScienceClassroom);
            ObjectInteractable door = World.AddObject("DumpsterDoor", start, 0);
            door.activateOnTouch = true;
            door.AddTriggerEvent(() => GameObject.Find("World/" + start).GetComponent<RoomEventManager>().ChangeRoom("Dumpster"));
            World.AddObject("DumpsterTrigger", Room.Dumpster, 44);
            World.AddObject("RoomEnder", Room.Dumpster, 0);
            World.Add<SpriteRenderer>("DumpsterOpenLeft", GameObject.Find("World/Dumpster").transform);
            World.AddNpc<Agnes>("Agnes", Room.Dumpster);
            if (time == TimeOfDay.MorningTime)
            {
                // The science teacher's morning arms her kick-out trigger and gives Carla's
                // assessment to the class's first action.
                StartEvent().AddListener(World.AddNpc<ScienceTeacher>("ScienceTeacher", Room.ScienceClassroom).CheckStartInSmartClass);
                foreach (string n in new[] { "Carla", "Jerome", "Felix" })
                    World.AddNpc<NPCBehavior>(n, Room.ScienceClassroom);
                World.Add<BoxCollider2D>("DannerKickOutTrigger", GameObject.Find("World/ScienceClassroom").transform);
            }
        }
        else if (time == TimeOfDay.SupportTime)
        {
            mPlayer = World.BuildWorld(time, Room.Gym);
            StartEvent().AddListener(World.AddNpc<Teacher>("Teacher", Room.Gym).CheckPaidLab);
            World.AddNpc<Felix>("Felix", Room.Gym);
            World.AddNpc<Ted>("Ted", Room.Gym);
            foreach (string n in new[] { "Carla", "Jerome", "Buggs", "Nugget" })
                World.AddNpc<NPCBehavior>(n, Room.Gym);
            World.Add<SpriteRenderer>("Square", World.Make("DodgeballSquares", GameObject.Find("World/Gym").transform).transform);
            foreach (string n in DodgeballMarks)
                World.Make(n, GameObject.Find("World/Gym").transform).transform.localPosition = new Vector3(0.5f, -0.3f);
        }
        else
        {
            mPlayer = World.BuildWorld(time, Room.SchoolYard);
            foreach (string n in new[] { "Cindy", "Jerome", "Felix", "Ted", "Carla", "Buggs", "Ozzy", "Monty", "Nugget" })
                World.AddNpc<NPCBehavior>(n, Room.SchoolYard);
            StartEvent().AddListener(Object.FindObjectOfType<WorldEventManager>().CallEndDay);
            StartEvent().AddListener(World.AddNpc<Principal>("Principal", Room.SchoolYard).StartWaving);
        }
    }

    static UnityEngine.Events.UnityEvent StartEvent() => Object.FindObjectOfType<WorldEventManager>().startWorldEvent;

    /// <summary>
    /// Bangs on the dumpster, which spends an action; Agnes answers and the player leaves her.
    /// </summary>
    static void BangOnDumpster()
    {
        World.Confirm(1.5f);
        World.Choose(1, 1.5f);
        World.Confirm(2.5f);
        World.Confirm(2.5f);
        World.Choose(6, 1f);
    }

    [Fact]
    public void ADayPlayedByInputGoesThroughEachTimeToTheEndOfDayPanel()
    {
        mPlayer = World.Build(TimeOfDay.BedroomTime, Room.Bedroom);
        ObjectInteractable bed = World.AddObject("Bed", Room.Bedroom, 40);
        EnvironmentController.Instance.GetRoomEventManager(Room.Bedroom).AddStartAction(bed.Interact, true);
        World.AddObject("BedroomDoor", Room.Bedroom, 46);
        // The managers stay in the master scene; each time's World is its own scene.
        World.KeepManagers();
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "MasterScene")
                BuildScene((TimeOfDay)System.Enum.Parse(typeof(TimeOfDay), scene.name));
        };
        EnvironmentController env = EnvironmentController.Instance;
        TimeOfDay Now() => Object.FindObjectOfType<WorldEventManager>().time;

        World.Run(1f);
        World.Confirm(3f);
        World.Confirm(3f);   // the new file's tip
        World.Confirm(1f);
        Touch("BedroomDoor");
        World.Confirm(2f);
        World.Confirm(3f);
        for (TimeOfDay t = TimeOfDay.SchoolYardTime; t < TimeOfDay.SupportTime; t++)
        {
            Assert.Equal(t, Now());
            World.Run(1f);
            Touch("DumpsterDoor");
            World.Run(2f);
            Touch("DumpsterTrigger");
            for (int left = 4; left >= 0; left--)
            {
                BangOnDumpster();
                Assert.Equal(left, env.currentActions);
            }
            World.Run(2f);   // the bell, then the RoomEnder's line
            World.Confirm(3f);
        }

        Assert.Equal(TimeOfDay.SupportTime, Now());
        Assert.Equal(5, env.currentActions);
        World.Run(1f);   // she talks at the gym's start
        World.Confirm(3f);
        World.Confirm(8f);   // the class lines up; Nugget calls for the ball
        World.Confirm(1f);
        Touch("Teacher");
        for (int left = 4; left >= 0; left--)
        {
            World.Confirm(2f);
            World.Choose(1, 3f);   // sit on the bleachers
            Assert.Equal(left, env.currentActions);
        }
        World.Run(2f);   // her bell and line
        World.Confirm(3f);
        Assert.Equal(TimeOfDay.EndTime, Now());
        World.Run(20f);
        Assert.True(Object.FindObjectOfType<UIController>().endDayPanel.activeSelf);
    }
}
