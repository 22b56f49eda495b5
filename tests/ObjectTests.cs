/*
 * Drives room objects through the player as play would. A test adds an object with its opening
 * node, lets the World run, and reaches the object with a trigger enter. It then confirms lines
 * and picks options by number, reading their texts back from the OptionN objects. Results are
 * checked on EnvironmentController (flags, items, money, actions, current room) and on the
 * object's node and sprite. The two plant tests end in a death panel or the teacher's verdict,
 * depending on the order and number of feeds.
 */
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Room objects talking from the shipped Resources/XML/Objects files, used through the player.
/// </summary>
public class ObjectTests : EngineTest
{
    PlayerController mPlayer;
    EnvironmentController Env => EnvironmentController.Instance;
    /// <summary>
    /// A blank option reads as "", as option 2 of the stall and option 1 of the locked door do.
    /// </summary>
    static string Option(int i) => GameObject.Find("Option" + i).GetComponent<OptionBehavior>().optionText.text;

    /// <summary>
    /// Hands the object's own collider to the player's trigger handler, as walking into it would.
    /// </summary>
    void Reach(ObjectInteractable o) => mPlayer.SendMessage("OnTriggerEnter2D", o.GetComponent<Collider2D>());

    [Fact]
    public void StallTalkWalksOptionsSetsFlagsAndRunsItsFunction()
    {
        mPlayer = World.Build(TimeOfDay.MorningTime, Room.BathroomBoy);
        ObjectInteractable stall = World.AddObject("BoysStall1", Room.BathroomBoy, 40);
        // Sprite 0 shows while the stall is in use and sprite 2 once it is left.
        Sprite[] sprites = { new Sprite { name = "Open" }, new Sprite { name = "Clogged" }, new Sprite { name = "Closed" } };
        stall.alternateSprites = sprites;
        World.Run(1f);
        Reach(stall);

        World.Confirm();
        Assert.Equal("A stall.", World.Line);
        Assert.Equal(new[] { "Go in", "", "Leave" }, new[] { Option(1), Option(2), Option(3) });
        int flags = Env.flags.Count;
        World.Choose(3);
        // Leave sets no flag, so the flag count is unchanged and the talk is back at node 40.
        Assert.Equal(flags, Env.flags.Count);
        Assert.Equal(40, stall.GetCurrentConversation().NodeID);
        Assert.Equal(PlayerState.WalkState, mPlayer.GetPlayerState());

        World.Confirm();
        // Go in sets UsingStall1 and runs the stall's function. Sprite 0 shows and the player is
        // in AnimState, then after three seconds the flag is cleared, sprite 2 shows and the
        // player walks again.
        World.Choose(1);
        Assert.Equal("...", World.Line);
        Assert.True(Env.ContainsFlag(Flag.UsingStall1));
        World.Confirm(0.1f);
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
        ObjectInteractable money = World.AddObject("MoneyCubby", Room.DumbClassroom, 45);
        ObjectInteractable lighter = World.AddObject("LighterCubby", Room.DumbClassroom, 46);
        SpriteRenderer moneySprite = World.Add<SpriteRenderer>("MoneyInCubby", money.transform);
        SpriteRenderer lighterSprite = World.Add<SpriteRenderer>("LighterInCubby", lighter.transform);
        World.AddNpc<Teacher>("Teacher", Room.DumbClassroom);
        // Registers CheckCubbies as the money cubby's trigger event.
        money.AddTriggerEvent(money.CheckCubbies);
        World.Run(1f);

        // The teacher in the room refuses the cubby until she is distracted.
        Reach(money);
        World.Confirm();
        Assert.Equal("The teacher is watching.", World.Line);
        World.Confirm(1f);
        // Once the teacher is distracted, the second try gives 3 money and hides the money sprite,
        // and the cubby sits at node 1 from then on.
        Env.AddFlag(Flag.DistractedTeacher);
        World.Confirm();
        World.Confirm(1f);
        Assert.Equal(3f, Env.money);
        Assert.False(moneySprite.enabled);
        Assert.Equal(1, money.GetCurrentConversation().NodeID);

        Reach(lighter);
        World.Confirm();
        // Option 1 gives only the lighter. BagOfWeed stays out of the inventory and the cubby
        // moves to node 1.
        World.Choose(1);
        Assert.Equal("Got it.", World.Line);
        World.Confirm(1f);
        Assert.True(Env.HasItem(Item.Lighter));
        Assert.False(Env.HasItem(Item.BagOfWeed));
        Assert.False(lighterSprite.enabled);
        Assert.Equal(1, lighter.GetCurrentConversation().NodeID);
    }

    [Fact]
    public void ScienceDoorLetsThroughOnlyWithItsKeyOrFlag()
    {
        mPlayer = World.Build(TimeOfDay.MorningTime, Room.Upstairs, Room.ScienceClassroom);
        ObjectInteractable door = World.AddObject("ScienceDoor", Room.Upstairs, 41);
        World.Run(1f);
        Reach(door);

        World.Confirm();
        World.Confirm(3f);
        Assert.Equal("The science room is locked.", World.Line);
        Assert.Equal("", Option(1));
        // Without ScienceKey option 1 is blank, and option 2 keeps the player upstairs.
        World.Choose(2);
        Assert.Equal(Room.Upstairs, EnvironmentController.currentRoom);

        // With the key, option 1 reads "Use the key". Using it unlocks the door, keeps the key and
        // moves the player into science.
        Env.GetItem(Item.ScienceKey);
        World.Confirm();
        Assert.Equal("Use the key", Option(1));
        World.Choose(1);
        World.Confirm(2f);
        Assert.Equal(Room.ScienceClassroom, EnvironmentController.currentRoom);
        Assert.True(Env.ContainsFlag(Flag.UnlockedScienceClass));
        Assert.True(Env.HasItem(Item.ScienceKey));

        Env.FadeOutRoom(Room.Upstairs);
        World.Run(2f);
        // Back upstairs and reset to node 41, the door now lets the player in through the first
        // option.
        door.SetCurrentConversation(41);
        World.Confirm();
        World.Confirm();   // "Go in"
        World.Confirm(2f);
        Assert.Equal(Room.ScienceClassroom, EnvironmentController.currentRoom);
    }

    [Fact]
    public void PlantBitesAFlowerFedOutOfOrder()
    {
        mPlayer = World.Build(TimeOfDay.MorningTime, Room.ScienceClassroom);
        ObjectInteractable plant = World.AddObject("PiranhaPlantTrigger", Room.ScienceClassroom, 32);
        Animator root = World.Add<Animator>("PlantRoot", World.Add<PiranhaPlantBehavior>("PiranhaPlant").transform);
        root.gameObject.AddComponent<PiranhaPlantAnimationEvents>();
        DeathPanel death = World.AddDeathPanel();
        // Only the blue and purple flowers are held.
        foreach (Item flower in new[] { Item.BlueFlower, Item.PurpleFlower })
            Env.GetItem(flower);
        World.Run(1f);
        Reach(plant);
        World.Confirm(3f);
        Assert.Equal("A hungry plant.", World.Line);

        // The second feeding is out of order. It sets FailedFlower, takes the purple flower
        // without setting FedPurpleFlower, leaves 3 actions and holds the player.
        World.Choose(1, 1f);
        World.Confirm(3f);
        World.Choose(3, 1f);
        World.Confirm(3f);
        Assert.True(Env.ContainsFlag(Flag.FailedFlower));
        Assert.False(Env.ContainsFlag(Flag.FedPurpleFlower));
        Assert.Equal(3, Env.currentActions);
        Assert.Equal(PlayerState.AnimState, mPlayer.GetPlayerState());
        Assert.False(Env.HasItem(Item.PurpleFlower));

        // The bite, as the plant's animation calls it: a failed feeding eats the face.
        root.SendMessage("TakeBiteOutOfPlayer");
        World.Run(1.5f);
        Assert.True(death.gameObject.activeSelf);
        Assert.Equal("The plant ate your face.", death.deathMessage.text);
    }

    /// <summary>
    /// Science support: the teacher fetches the plant, leaves for his notes and comes back at the
    /// room's last slot. Each feed spends; with one action short the green flower is refused
    /// (nothing spent) and the player leaves the plant unfed.
    /// </summary>
    [Theory]
    [InlineData(5, "It ate the green flower.", "You pass. Take this A plus.")]
    [InlineData(4, "You did not feed it.", "You fail.")]
    public void EachFeedSpendsAndTheTeacherJudgesThePlantAtTheLastSlot(int actions, string seen, string verdict)
    {
        mPlayer = World.Build(TimeOfDay.SupportTime, Room.ScienceClassroom, Room.Upstairs);
        World.AddNpc<ScienceTeacher>("ScienceTeacher", Room.ScienceClassroom);
        World.AddNpc<NPCBehavior>("Cindy", Room.ScienceClassroom);
        World.AddNpc<NPCBehavior>("Ozzy", Room.ScienceClassroom);
        World.AddObject("MicroscopeTable", Room.ScienceClassroom, 0);
        ObjectInteractable plant = World.AddObject("PiranhaPlantTrigger", Room.ScienceClassroom, 32);
        World.Add<PiranhaPlantBehavior>("PiranhaPlant").gameObject.AddComponent<DepthPositioner>();
        World.Add<Animator>("PlantRoot", GameObject.Find("PiranhaPlant").transform);
        World.Add<SpriteRenderer>("LoungeFlower");
        foreach (Item flower in new[] { Item.BlueFlower, Item.YellowFlower, Item.PurpleFlower, Item.RedFlower, Item.GreenFlower })
            Env.GetItem(flower);
        World.Restart(Flag.DannerStartedMission);
        // Actions are set after the restart. With 5 all five feeds fit, and with 4 they run out
        // before the green flower.
        Env.currentActions = actions;
        World.Confirm(2f);
        World.Choose(1, 8f);
        Assert.Equal("Feed it the flowers.", World.Line);
        World.Confirm(4f);

        Reach(plant);
        World.Confirm(3f);
        // The flowers are fed by option number, 1 to 5, with a confirm after each.
        for (int flower = 1; flower <= 5; flower++)
        {
            World.Choose(flower, 1f);
            World.Confirm(3f);
        }
        Assert.Equal(actions == 5, Env.ContainsFlag(Flag.FedGreenFlower));
        // With 4 actions the fifth pick is refused with the Failed sound and the green flower is
        // kept, so option 6 leaves the plant. In both cases 0 actions remain.
        if (actions == 4)
        {
            Assert.Contains("Failed", AudioSource.playLog);
            Assert.True(Env.HasItem(Item.GreenFlower));
            World.Choose(6, 1f);
        }
        Assert.Equal(0, Env.currentActions);
        // The teacher then comes back at the last slot: what he sees, his verdict, and the end of
        // class.
        World.Run(3f);
        Assert.Equal(seen, World.Line);
        World.Confirm(3f);
        Assert.Equal(verdict, World.Line);
        World.Confirm(2f);
        Assert.Equal("Class is over.", World.Line);
    }
}
