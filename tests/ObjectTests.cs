using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Room objects talking from the shipped Resources/XML/Objects files, used through the player.
/// </summary>
public class ObjectTests : EngineTest
{
    PlayerController mPlayer;
    EnvironmentController Env => EnvironmentController.Instance;
    static string Option(int i) => GameObject.Find("Option" + i).GetComponent<OptionBehavior>().optionText.text;

    /// <summary>
    /// An object under the room that opens at node start, as the scene would hold it.
    /// </summary>
    static ObjectInteractable Add(string name, Room room, int start)
    {
        GameObject g = World.Make(name, GameObject.Find(room.ToString()).transform);
        g.AddComponent<BoxCollider2D>();
        g.AddComponent<SpriteRenderer>();
        ObjectInteractable o = g.AddComponent<ObjectInteractable>();
        o.startIndex = start;
        return o;
    }

    void Reach(ObjectInteractable o) => mPlayer.SendMessage("OnTriggerEnter2D", o.GetComponent<Collider2D>());

    void Confirm(float seconds = 2f)
    {
        World.Input.PressButton("Confirm");
        World.Run(seconds);
    }

    void Choose(int option, float seconds = 2f)
    {
        EventSystem.current.SetSelectedGameObject(GameObject.Find("Option" + option));
        Confirm(seconds);
    }

    [Fact]
    public void StallTalkWalksOptionsSetsFlagsAndRunsItsFunction()
    {
        mPlayer = World.Build(TimeOfDay.MorningTime, Room.BathroomBoy);
        ObjectInteractable stall = Add("BoysStall1", Room.BathroomBoy, 40);
        Sprite[] sprites = { new Sprite { name = "Open" }, new Sprite { name = "Clogged" }, new Sprite { name = "Closed" } };
        stall.alternateSprites = sprites;
        World.Run(1f);
        Reach(stall);

        Confirm();
        Assert.Equal("A stall.", World.Line);
        Assert.Equal(new[] { "Go in", "", "Leave" }, new[] { Option(1), Option(2), Option(3) });
        int flags = Env.flags.Count;
        Choose(3);
        Assert.Equal(flags, Env.flags.Count);
        Assert.Equal(40, stall.GetCurrentConversation().NodeID);
        Assert.Equal(PlayerState.WalkState, mPlayer.GetPlayerState());

        Confirm();
        Choose(1);
        Assert.Equal("...", World.Line);
        Assert.True(Env.ContainsFlag(Flag.UsingStall1));
        Confirm(0.1f);
        Assert.Equal(PlayerState.AnimState, mPlayer.GetPlayerState());
        Assert.Same(sprites[0], stall.GetComponent<SpriteRenderer>().sprite);
        World.Run(3f);
        Assert.False(Env.ContainsFlag(Flag.UsingStall1));
        Assert.Same(sprites[2], stall.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(PlayerState.WalkState, mPlayer.GetPlayerState());
        Assert.Equal(40, stall.GetCurrentConversation().NodeID);
    }

    [Fact]
    public void CubbyPickupsGiveMoneyAndTheLighter()
    {
        mPlayer = World.Build(TimeOfDay.MorningTime, Room.DumbClassroom);
        ObjectInteractable money = Add("MoneyCubby", Room.DumbClassroom, 45);
        ObjectInteractable lighter = Add("LighterCubby", Room.DumbClassroom, 46);
        SpriteRenderer moneySprite = World.Add<SpriteRenderer>("MoneyInCubby", money.transform);
        SpriteRenderer lighterSprite = World.Add<SpriteRenderer>("LighterInCubby", lighter.transform);
        World.AddNpc<Teacher>("Teacher", Room.DumbClassroom);
        money.AddTriggerEvent(money.CheckCubbies);
        World.Run(1f);

        // The teacher in the room refuses the cubby until she is distracted.
        Reach(money);
        Confirm();
        Assert.Equal("The teacher is watching.", World.Line);
        Confirm(1f);
        Env.AddFlag(Flag.DistractedTeacher);
        Confirm();
        Confirm(1f);
        Assert.Equal(3f, Env.money);
        Assert.False(moneySprite.enabled);
        Assert.Equal(1, money.GetCurrentConversation().NodeID);

        Reach(lighter);
        Confirm();
        Choose(1);
        Assert.Equal("Got it.", World.Line);
        Confirm(1f);
        Assert.True(Env.HasItem(Item.Lighter));
        Assert.False(Env.HasItem(Item.BagOfWeed));
        Assert.False(lighterSprite.enabled);
        Assert.Equal(1, lighter.GetCurrentConversation().NodeID);
    }

    [Fact]
    public void ScienceDoorLetsThroughOnlyWithItsKeyOrFlag()
    {
        mPlayer = World.Build(TimeOfDay.MorningTime, Room.Upstairs, Room.ScienceClassroom);
        ObjectInteractable door = Add("ScienceDoor", Room.Upstairs, 41);
        World.Run(1f);
        Reach(door);

        Confirm();
        Confirm(3f);
        Assert.Equal("The science room is locked.", World.Line);
        Assert.Equal("", Option(1));
        Choose(2);
        Assert.Equal(Room.Upstairs, EnvironmentController.currentRoom);

        Env.GetItem(Item.ScienceKey);
        Confirm();
        Assert.Equal("Use the key", Option(1));
        Choose(1);
        Confirm(2f);
        Assert.Equal(Room.ScienceClassroom, EnvironmentController.currentRoom);
        Assert.True(Env.ContainsFlag(Flag.UnlockedScienceClass));
        Assert.True(Env.HasItem(Item.ScienceKey));

        Env.FadeOutRoom(Room.Upstairs);
        World.Run(2f);
        door.SetCurrentConversation(41);
        Confirm();
        Confirm(2f);
        Assert.Equal(Room.ScienceClassroom, EnvironmentController.currentRoom);
    }

    [Theory]
    [InlineData(new[] { 1, 2, 3, 4, 5 }, true)]
    [InlineData(new[] { 1, 3 }, false)]
    public void PlantTakesFlowersOnlyInOrder(int[] order, bool inOrder)
    {
        mPlayer = World.Build(TimeOfDay.MorningTime, Room.ScienceClassroom);
        ObjectInteractable plant = Add("PiranhaPlantTrigger", Room.ScienceClassroom, 32);
        Animator root = World.Add<Animator>("PlantRoot", World.Add<PiranhaPlantBehavior>("PiranhaPlant").transform);
        root.gameObject.AddComponent<PiranhaPlantAnimationEvents>();
        DeathPanel death = World.AddDeathPanel();
        foreach (Item flower in new[] { Item.BlueFlower, Item.YellowFlower, Item.PurpleFlower, Item.RedFlower, Item.GreenFlower })
            Env.GetItem(flower);
        World.Run(1f);
        Reach(plant);
        Confirm(3f);
        Assert.Equal("A hungry plant.", World.Line);

        foreach (int flower in order)
        {
            Choose(flower, 1f);
            Confirm(3f);
        }
        Assert.Equal(inOrder, Env.ContainsFlag(Flag.FedGreenFlower));
        Assert.Equal(!inOrder, Env.ContainsFlag(Flag.FailedFlower));
        Assert.Equal(inOrder, Object.FindObjectOfType<PiranhaPlantBehavior>().GetComponentInChildren<Animator>().GetBool("Dance"));
        // Five flowers spend the morning's five actions: the bell holds the player after the last.
        Assert.Equal(inOrder, AudioSource.playLog.Contains("Bell"));
        Assert.Equal(PlayerState.AnimState, mPlayer.GetPlayerState());
        Assert.False(Env.HasItem(Item.PurpleFlower));

        // The bite, as the plant's animation calls it: only a failed feeding eats the face.
        root.SendMessage("TakeBiteOutOfPlayer");
        World.Run(1.5f);
        Assert.Equal(!inOrder, death.gameObject.activeSelf);
        if (!inOrder)
            Assert.Equal("The plant ate your face.", death.deathMessage.text);
    }
}
