/*
 * Tests the environment controller in a cafeteria morning world: flag deduplication, lookups by
 * enum or name, the money display and the action count against the apple panel, and whether
 * resetting to a checkpoint restores its state and drops later checkpoints.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldStateTests : EngineTest
{
    [Fact]
    public void FlagsItemsMoneyAndActions()
    {
        World.Build(TimeOfDay.MorningTime, Room.Cafeteria);
        EnvironmentController env = EnvironmentController.Instance;

        env.AddFlag(Flag.CindyDead);
        env.AddFlag(Flag.CindyDead);
        // Adding the same flag twice must leave exactly one entry.
        Assert.Single(env.flags.FindAll(f => f == Flag.CindyDead));
        Assert.True(env.ContainsFlag("CindyDead"));
        Assert.False(env.ContainsFlag(""));

        env.GetItem(Item.Gum);
        Assert.True(env.HasItem("Gum"));
        Assert.False(env.HasItem(Item.Deck));
        // Filling the first ten deck slots makes the deck count as held, with no GetItem call.
        for (int i = 0; i < 10; i++) env.saveFile.deck[i] = i;
        Assert.True(env.HasItem(Item.Deck));

        env.GetMoney(3.5f);
        Assert.Equal(3.5f.ToString("c2"), GameObject.Find("MoneyText").GetComponent<Text>().text);

        Transform apples = GameObject.Find("ApplePanel").transform;
        env.DecreaseActions();
        env.DecreaseActions();
        World.Run(1f);
        Assert.Equal(3, env.currentActions);
        // After two decreases and one second of running, apple one should be scaled to zero while
        // apple two stays at full scale.
        Assert.Equal(Vector3.zero, apples.GetChild(1).localScale);
        Assert.Equal(Vector3.one, apples.GetChild(2).localScale);
    }

    [Fact]
    public void ResetRoomRestoresCheckpointAndDropsLaterOnes()
    {
        World.Build(TimeOfDay.MorningTime, Room.Cafeteria);
        EnvironmentController env = EnvironmentController.Instance;
        Assert.True(env.saves.ContainsKey(TimeOfDay.MorningTime));

        env.AddFlag(Flag.TedDead);
        env.GetItem(Item.Gum);
        env.GetMoney(2);
        // A lunch checkpoint is added by hand so the reset can be seen to drop it.
        env.saves.Add(TimeOfDay.LunchTime, new EnvironmentController.SaveState(env.flags, env.inventory, env.money, TimeOfDay.LunchTime));
        env.ResetRoom(TimeOfDay.MorningTime);

        Assert.False(env.ContainsFlag(Flag.TedDead));
        Assert.Empty(env.inventory);
        Assert.Equal(0f, env.money);
        Assert.False(env.saves.ContainsKey(TimeOfDay.LunchTime));
        Assert.True(env.saves.ContainsKey(TimeOfDay.MorningTime));
        Assert.True(env.changing);
    }
}
