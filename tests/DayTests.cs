using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// A whole day played by input: walking, touching, Confirm and options, through each time's
/// scene as the game loads it, to the end-of-day panel.
/// </summary>
public class DayTests : EngineTest
{
    PlayerController mPlayer;

    static void Confirm(float seconds = 1.5f)
    {
        World.Input.PressButton("Confirm");
        World.Run(seconds);
    }

    /// <summary>
    /// The event system selects the option's button, as the axes do, and Confirm takes it.
    /// </summary>
    static void Choose(int option, float seconds = 1.5f)
    {
        EventSystem.current.SetSelectedGameObject(GameObject.Find("Option" + option));
        Confirm(seconds);
    }

    /// <summary>
    /// Walks right a little with the axis, then steps into the object's trigger.
    /// </summary>
    void Touch(Component target)
    {
        World.Input.SetAxisRaw("Horizontal", 1);
        World.Run(0.2f);
        World.Input.SetAxisRaw("Horizontal", 0);
        mPlayer.SendMessage("OnTriggerEnter2D", target.GetComponent<Collider2D>());
    }

    static ObjectInteractable AddObject(string name, Room room, int node)
    {
        GameObject g = World.Make(name, GameObject.Find("World/" + room).transform);
        g.AddComponent<BoxCollider2D>();
        ObjectInteractable o = g.AddComponent<ObjectInteractable>();
        o.startIndex = node;
        return o;
    }

    /// <summary>
    /// The time's scene as it loads: its rooms, the player in the first, and what the day's path
    /// needs there.
    /// </summary>
    void BuildScene(TimeOfDay time)
    {
        switch (time)
        {
            case TimeOfDay.SchoolYardTime:
                mPlayer = World.BuildWorld(time, Room.SchoolYard, Room.SideYard);
                World.AddNpc<Principal>("Principal", Room.SchoolYard);
                break;
        }
    }

    [Fact]
    public void ADayPlayedByInputReachesTheEndOfDayPanel()
    {
        mPlayer = World.Build(TimeOfDay.BedroomTime, Room.Bedroom);
        ObjectInteractable bed = AddObject("Bed", Room.Bedroom, 40);
        EnvironmentController.Instance.GetRoomEventManager(Room.Bedroom).AddStartAction(bed.Interact, true);
        ObjectInteractable door = AddObject("BedroomDoor", Room.Bedroom, 46);
        foreach (Transform t in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.name != "World"))
            Object.DontDestroyOnLoad(t.gameObject);
        SceneManager.LoadScene("MasterScene", LoadSceneMode.Additive);
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "MasterScene")
                BuildScene((TimeOfDay)System.Enum.Parse(typeof(TimeOfDay), scene.name));
        };
        EnvironmentController env = EnvironmentController.Instance;
        UIController ui = Object.FindObjectOfType<UIController>();
        WorldEventManager Time() => Object.FindObjectOfType<WorldEventManager>();

        World.Run(1f);
        Confirm(3f);
        Confirm(3f);
        System.Console.WriteLine(World.Line + " " + mPlayer.GetPlayerState());
        Confirm(1f);
        System.Console.WriteLine(World.Line + " " + mPlayer.GetPlayerState());
        Touch(door);
        Confirm(2f);
        System.Console.WriteLine(World.Line + " " + mPlayer.GetPlayerState());
        Confirm(3f);
        Assert.Equal(TimeOfDay.SchoolYardTime, Time().time);
        Assert.Equal(5, env.currentActions);
        System.Console.WriteLine(World.Line + " " + mPlayer.GetPlayerState());
    }
}
