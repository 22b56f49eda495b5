/*
 * Checks that SaveData goes through PlayerPrefs under "SaveFile" plus the slot number, as text
 * starting with "{". It also checks what a slot that was never stored gives: day 1, marked new.
 * Unlock methods write at once, and the checks read the object's fields.
 */
using UnityEngine;
using Xunit;

public class SaveDataTests : EngineTest
{
    [Fact]
    public void SavedSlotLoadsBackThroughPlayerPrefs()
    {
        SaveData save = new SaveData(2);
        save.Day = 3;
        save.deck[4] = 17;
        save.UnlockedPin = true;
        save.unlockedHints.Add("Vent");
        save.SaveGame();

        Assert.StartsWith("{", PlayerPrefs.GetString("SaveFile2", "Empty"));
        // The stored day and slot both come back as saved.
        EngineLoop.Reset();   // the prefs file is read again, as by a new run
        SaveData loaded = new SaveData().LoadSave(2);
        Assert.Equal(3, loaded.Day);
        Assert.Equal(2, loaded.SaveSlot);
        Assert.Equal(17, loaded.deck[4]);
        // A deck slot that was never set loads as -1.
        Assert.Equal(-1, loaded.deck[0]);
        Assert.True(loaded.UnlockedPin);
        // Outfit 0 is owned without being set.
        Assert.True(loaded.Outfits[0]);
        Assert.Equal(new[] { "Vent" }, loaded.unlockedHints);
    }

    [Fact]
    public void UnsavedSlotGivesFreshDayOne()
    {
        SaveData fresh = new SaveData().LoadSave(1);
        Assert.Equal(1, fresh.Day);
        Assert.Equal(1, fresh.SaveSlot);
        Assert.True(fresh.newFile);
        Assert.False(fresh.HasFullDeck());
        Assert.Equal(1, fresh.TotalOutfits());
        Assert.Equal("Empty", PlayerPrefs.GetString("SaveFile1", "Empty"));
    }

    [Fact]
    public void UnlocksAreStoredAtOnceAndReadByChecks()
    {
        SaveData save = new SaveData(0);
        // No SaveGame call follows, yet loading slot 0 sees both unlocks.
        save.UnlockMonstermon(7);
        save.UnlockHint("Stall");
        SaveData loaded = save.LoadSave(0);
        Assert.True(loaded.Monstermon[7]);
        Assert.Equal(1, loaded.TotalMonstermon());
        Assert.True(loaded.IsHintUnlocked("Stall"));

        // Buggs needs both the tool belt and the A+.
        Assert.False(loaded.BuggsUnlocked());
        loaded.UnlockedToolBelt = true;
        loaded.UnlockedAPlus = true;
        Assert.True(loaded.BuggsUnlocked());
        Assert.False(loaded.NuggetUnlocked());

        // The deck counts as full once all ten slots hold a card.
        for (int i = 0; i < 10; i++) loaded.deck[i] = i;
        Assert.True(loaded.HasFullDeck());
    }
}
