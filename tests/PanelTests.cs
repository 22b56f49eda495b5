/*
 * Drives the bedroom's binder, wardrobe and shelf panels, the restart from another time and the
 * day's end, each on a scene built by World. Each test stores a SaveData first, builds the scene,
 * and wires in panels it makes itself. It then calls the panels' own methods and reads the stored
 * save back through Saved, which loads slot 0 afresh on every access. UseBedroomObject is the
 * shared route into the three bedroom panels. Its wire callback runs after Build has made the
 * UIController but before the object exists, so the panel field is set before the object's
 * function looks for it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The bedroom's binder, wardrobe and shelf menus, the restart from another time, and the day's
/// end storing the day.
/// </summary>
public class PanelTests : EngineTest
{
    /// <summary>
    /// Loads a new SaveData from slot 0 on each read, so every assert sees the slot as last stored,
    /// not what a panel holds in memory.
    /// </summary>
    static SaveData Saved => new SaveData().LoadSave(0);

    /// <summary>
    /// Adds n children named name0 to name(n-1) under the panel, each with a T, so parts[i] is the
    /// child the panel uses as index i.
    /// </summary>
    static T[] Parts<T>(PanelBehavior panel, string name, int n) where T : Component
    {
        T[] parts = new T[n];
        for (int i = 0; i < n; i++)
            parts[i] = World.Add<T>(name + i, panel.transform);
        return parts;
    }

    /// <summary>
    /// Gives the same children as Parts, but as their GameObjects, for panel fields that show or
    /// hide objects.
    /// </summary>
    static GameObject[] Objects(PanelBehavior panel, string name, int n) =>
        Parts<RectTransform>(panel, name, n).Select(r => r.gameObject).ToArray();

    /// <summary>
    /// The bedroom from a stored save, with the bedroom object opening at node; the player walks
    /// up to it and confirms its line, which runs its function.
    /// </summary>
    static void UseBedroomObject(SaveData save, int node, System.Action<UIController> wire)
    {
        // The save is stored before the scene is built, so whatever the panel reads from slot 0 is
        // this save.
        save.SaveGame();
        PlayerController player = World.Build(TimeOfDay.BedroomTime, Room.Bedroom);
        wire(Object.FindObjectOfType<UIController>());
        // node is the object's start node; the tests below pass 43 for the binder, 42 for the
        // wardrobe and 44 for the shelf.
        ObjectInteractable furniture = World.AddObject("Furniture" + node, Room.Bedroom, node);
        // One second lets the scene's fade-in end before the player touches the object.
        World.Run(1f);
        // The trigger message is sent by hand instead of moving the player into the collider.
        player.SendMessage("OnTriggerEnter2D", furniture.GetComponent<Collider2D>());
        World.Confirm(2f);
        World.Confirm(1f);
    }

    [Fact]
    public void DeckChosenInTheBinderIsTheDeckTheBattleDrawsFrom()
    {
        SaveData save = new SaveData(0);
        // Owns cards 0, 4, …, 44: twelve cards, two more than the ten deck slots.
        for (int i = 0; i < 12; i++)
            save.Monstermon[i * 4] = true;
        MonstermonPanel panel = null;
        UseBedroomObject(save, 43, ui =>
        {
            panel = ui.monstermonPanel = World.AddPanel<MonstermonPanel>("MonstermonPanel");
            // Fifty card images and new-marks indexed by card number, and ten deck slot images.
            panel.cards = Parts<Image>(panel, "Card", 50);
            panel.newMarks = Objects(panel, "New", 50);
            panel.deckSlots = Parts<Image>(panel, "Deck", 10);
        });

        Assert.True(panel.gameObject.activeSelf);
        // Owned card 4 is drawn white with a sprite named by its number; card 5 is not owned and
        // is drawn black.
        Assert.Equal("MonstermonFinalSheet_4", panel.cards[4].sprite.name);
        Assert.Equal(Color.white, panel.cards[4].color);
        Assert.Equal(Color.black, panel.cards[5].color);
        Assert.True(panel.newMarks[4].activeSelf);
        Assert.False(panel.newMarks[5].activeSelf);
        Assert.False(Saved.newMonstermon[4]);
        // No deck yet: unset slots of a new save are empty (SaveDataTests reads them as -1).
        Assert.False(Saved.HasFullDeck());

        // Cards 0 to 36 fill the ten slots in order; 40 and 44 then find no free slot and change
        // nothing.
        for (int i = 0; i < 12; i++)
            panel.SelectCard(i * 4);   // the last two find the deck full
        panel.SelectCard(5);           // not owned
        panel.SelectCard(8);           // taken out
        panel.SelectCard(44);          // goes into the freed place
        // Trace: the slots held 0, 4, 8, …, 36; taking 8 out empties slot 2 and 44 fills that same
        // slot, so the order is kept and not compacted.
        int[] deck = { 0, 4, 44, 12, 16, 20, 24, 28, 32, 36 };
        Assert.Equal(deck, Saved.deck);
        Assert.True(Saved.HasFullDeck());
        Assert.Equal("MonstermonFinalSheet_44", panel.deckSlots[2].sprite.name);

        // The battle's deck loader, as the battle scene runs it.
        GameObject battle = World.Make("Battle");
        // Kept inactive so AddComponent runs no Awake or Start; the private loader is called by
        // reflection instead.
        battle.SetActive(false);
        Monstermon_GameManager game = battle.AddComponent<Monstermon_GameManager>();
        BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        typeof(Monstermon_GameManager).GetMethod("LoadSampleGame", hidden).Invoke(game, null);
        var drawn = (List<Monstermon>)typeof(Monstermon_GameManager).GetField("playerDeck", hidden).GetValue(game);
        // Battle ids are card numbers plus one (card 0 is id 1, card 44 is id 45), in deck order.
        Assert.Equal(deck.Select(c => c + 1), drawn.Select(m => m.id));
    }

    [Fact]
    public void OutfitChosenInTheWardrobeIsSavedAndWorn()
    {
        SaveData save = new SaveData(0);
        // Only outfit 3 is set; outfit 0 is shown as well, because a new save already owns it.
        save.Outfits[3] = true;
        WardrobePanel panel = null;
        UseBedroomObject(save, 42, ui =>
        {
            panel = ui.wardrobePanel = World.AddPanel<WardrobePanel>("WardrobePanel");
            panel.outfits = Objects(panel, "Outfit", 30);
        });

        Assert.True(panel.outfits[0].activeSelf);
        Assert.True(panel.outfits[3].activeSelf);
        Assert.False(panel.outfits[2].activeSelf);
        panel.SelectOutfit(3);
        // Choosing outfit 3 sets the player's Animator "Outfit" integer at once and stores both
        // the outfit and the hair style as 3.
        Assert.Equal(3, Object.FindObjectOfType<PlayerController>().GetComponent<Animator>().GetInteger("Outfit"));
        Assert.Equal(3, Saved.CurrentOutfit);
        Assert.Equal(3, Saved.CurrentHairStyle);
    }

    [Fact]
    public void ShelfLightsTheItemsTheSaveHolds()
    {
        SaveData save = new SaveData(0);
        // Pin and remote light items 1 and 7 below; the other six stay black.
        save.UnlockedPin = true;
        save.UnlockedRemote = true;
        UnlockableItemsPanel panel = null;
        UseBedroomObject(save, 44, ui =>
        {
            panel = ui.unlockableItemsPanel = World.AddPanel<UnlockableItemsPanel>("UnlockablesPanel");
            panel.items = Parts<Image>(panel, "Item", 8);
        });

        Assert.True(panel.gameObject.activeSelf);
        Color[] lit = panel.items.Select(i => i.color).ToArray();
        // Lit means white; item 0 is black, so items not held are drawn black rather than hidden.
        Assert.Equal(new[] { false, true, false, false, false, false, false, true }, lit.Select(c => c == Color.white));
        Assert.Equal(Color.black, lit[0]);
    }

    [Fact]
    public void RestartFromAnotherTimeLoadsThatTimesCheckpoint()
    {
        World.Build(TimeOfDay.LunchTime, Room.Cafeteria);
        UIController ui = Object.FindObjectOfType<UIController>();
        DeathPanel death = World.AddDeathPanel();
        RestartFromOtherPanel restart = death.restartPanel;
        restart.timeButtons = Objects(restart, "Time", 11);
        EnvironmentController env = EnvironmentController.Instance;
        // Lets the lunch scene start before a morning checkpoint is written straight into saves.
        World.Run(1f);
        env.saves.Add(TimeOfDay.MorningTime, new EnvironmentController.SaveState(
            new List<Flag> { Flag.CompletedTed }, new List<Item> { Item.Gum }, 1.5f, TimeOfDay.MorningTime));
        // TedDead is added after the checkpoint, so a restored flag list without it shows that the
        // checkpoint replaced the current flags.
        env.AddFlag(Flag.TedDead);

        ui.CallDeath(5);
        World.Run(1.5f);
        death.OpenRestartOtherArea();
        World.Run(0.5f);
        // Buttons are indexed by TimeOfDay value: Morning comes from the added save and Lunch is
        // the current time.
        Assert.Equal(new[] { TimeOfDay.MorningTime, TimeOfDay.LunchTime },
            Enumerable.Range(0, 11).Where(i => restart.timeButtons[i].activeSelf).Select(i => (TimeOfDay)i));

        // Restarting closes the panel, restores the checkpoint's flags, items and money, and drops
        // the lunch checkpoint.
        restart.RestartFrom((int)TimeOfDay.MorningTime);
        World.Run(0.5f);
        Assert.False(restart.gameObject.activeSelf);
        Assert.Equal(new[] { Flag.CompletedTed }, env.flags);
        Assert.Equal(new[] { Item.Gum }, env.inventory);
        Assert.Equal(1.5f, env.money);
        Assert.False(env.saves.ContainsKey(TimeOfDay.LunchTime));
        // The scene named for the chosen time is loaded 1.5 s later.
        World.Run(1.5f);
        Assert.Contains("MorningTime", Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount)
            .Select(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name));
    }

    [Fact]
    public void EndingStoresItsItemAndTheFileSelectShowsTheNextDay()
    {
        new SaveData(0) { newFile = false }.SaveGame();   // day 1, as the bedroom leaves it
        World.Build(TimeOfDay.LunchTime, Room.Cafeteria);
        Ted ted = World.AddNpc<Ted>("Ted", Room.Cafeteria);
        World.Run(1f);
        // BeatTheGame is set in the session only; the asserts below find it stored by the ending.
        EnvironmentController.Instance.AddFlag(Flag.BeatTheGame);

        // Invoke with no delay runs Ted's ending method by name on the next update.
        ted.Invoke("EndDayTedChemical", 0);
        World.Run(4f);
        UIController ui = Object.FindObjectOfType<UIController>();
        Assert.True(ui.endDayPanel.activeSelf);
        Assert.True(Saved.UnlockedChemical);
        // The chemical unlock appears as entry 4 of the unlocked-items array.
        Assert.True(Saved.GetUnlockedItemsArray()[4]);
        Assert.True(Saved.BeatTheGame);

        FileSelectPanel files = World.AddPanel<FileSelectPanel>("FileSelectPanel");
        files.fileTexts = Parts<Text>(files, "File", 1);
        // Opening reads slot 0 and shows Day 2, one more than the stored day 1, so the ending
        // stored the next day.
        files.CallOpen();
        Assert.Equal("Day 2", files.fileTexts[0].text);
    }
}
