/*
 * Integration tests that drive the game loop by simulated seconds and check the UI panels, the
 * player's state and the scenes loaded afterwards. They cover death and the restart, the pause and
 * interaction menus, the end of a day, and the credits. Each test builds its own world with
 * World.Build and reads the shared singletons, EnvironmentController.Instance and the scene's
 * UIController. Most checks come after fixed World.Run waits, so they depend on how long each fade
 * or sequence takes. The death test also uses SplitScenes, which rebuilds a world each time a
 * time-of-day scene loads, so the restart has a world to return to.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DeathMenuTests : EngineTest
{
    /// <summary>
    /// The master managers and UI move to the kept scene and a placeholder master scene is loaded,
    /// so the first World stands alone in its scene, as a time-of-day scene does. Each later load
    /// of a time scene gets a fresh World with the given rooms and the player in rooms[0].
    /// </summary>
    static void SplitScenes(Room[] rooms)
    {
        World.KeepManagers();
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // Only scenes whose name parses as a TimeOfDay value, such as "MorningTime", and that
            // are loaded additively get a world; "MasterScene" or a single-mode load is left
            // alone. The handler stays subscribed for the rest of the test, so every such load
            // rebuilds the same rooms.
            if (System.Enum.TryParse(scene.name, out TimeOfDay time) && mode == LoadSceneMode.Additive)
                World.BuildWorld(time, rooms);
        };
        // One 0.02 s step makes the scene changes described above take effect before the caller
        // reads any scene.
        EngineLoop.Step(0.02f);
    }

    [Fact]
    public void DeathShowsItsMessageAndRestartBringsBackTheCheckpoint()
    {
        PlayerController player = World.Build(TimeOfDay.MorningTime, Room.Cafeteria);
        UIController ui = Object.FindObjectOfType<UIController>();
        DeathPanel death = World.AddDeathPanel();
        SplitScenes(new[] { Room.Cafeteria });

        EnvironmentController env = EnvironmentController.Instance;
        env.AddFlag(Flag.CompletedTed);
        env.GetItem(Item.Gum);
        env.GetMoney(1.5f);
        // Clearing the saves makes the save created next the only one in the list.
        env.saves.Clear();
        // The checkpoint holds the completed-Ted flag, the gum and 1.5 money. The flag, item and
        // money added after it are what the restart must throw away.
        env.CreateSave();
        env.AddFlag(Flag.TedDead);
        env.GetItem(Item.Lighter);
        env.GetMoney(2f);
        // Achievements are reset and Steam is marked initialised so this death can record
        // "FirstDeath". Both are checked and switched back off before the restart.
        SteamUserStats.ResetAll();
        SteamManager.Initialized = true;

        ui.CallDeath(5);
        // At 0.5 s the player is already dead but the death panel is not up yet. It appears
        // somewhere before the 1.5 s mark checked next.
        World.Run(0.5f);
        Assert.Equal(PlayerState.DeadState, player.GetPlayerState());
        Assert.False(death.gameObject.activeSelf);
        World.Run(1f);
        // The death fade leaves the background red at half alpha.
        Assert.Equal(new Color(1, 0, 0, 0.5f), ui.fadeBackgroundPanel.color);
        Assert.True(death.gameObject.activeSelf);
        Assert.Equal("You Died", death.youDiedText.text);
        Assert.Equal("You slipped and fell.", death.deathMessage.text);
        Assert.Equal("Restart Current Area", death.restartCurrentText.text);
        SteamUserStats.GetAchievement("FirstDeath", out bool achieved);
        Assert.True(achieved);
        SteamManager.Initialized = false;

        // The restart should bring back the checkpoint taken above: after it, CompletedTed is
        // present, TedDead is gone, the inventory is only the gum and the money is back to 1.5.
        death.RestartCurrentArea();
        World.Run(2f);
        Assert.False(death.gameObject.activeSelf);
        // Unity's overloaded == reports a destroyed object as null, while Assert.Null would only
        // check the C# reference, so this form is what shows that the old player was destroyed.
        Assert.True(player == null);
        // The rebuilt World lives in a MorningTime scene, which shows that the reload went through
        // the sceneLoaded handler in SplitScenes.
        Assert.Equal("MorningTime", GameObject.Find("World").scene.name);
        PlayerController fresh = Object.FindObjectOfType<PlayerController>();
        Assert.Equal(PlayerState.WalkState, fresh.GetPlayerState());
        Assert.True(env.ContainsFlag(Flag.CompletedTed));
        Assert.False(env.ContainsFlag(Flag.TedDead));
        Assert.Equal(new[] { Item.Gum }, env.inventory.ToArray());
        Assert.Equal(1.5f, env.money);
        // The fade is cleared after the restart, so the background alpha is back to 0.
        Assert.Equal(0f, ui.fadeBackgroundPanel.color.a);

        // The fatal jump into the cafeteria's hole, then the other-area choice.
        World.Add<SpriteMask>("NuggetHoleMask");
        ObjectInteractable hole = World.Add<BoxCollider2D>("NuggetHoleCafeteria", GameObject.Find("Cafeteria").transform).gameObject.AddComponent<ObjectInteractable>();
        // Invoke calls the method by name with no delay. The 7 s run that follows covers the fall
        // and the death panel that comes after it.
        hole.Invoke("PlayerJumpInHole", 0);
        World.Run(7f);
        Assert.Equal("You fell down the hole.", death.deathMessage.text);
        // Choosing another area hides the death panel and shows the restart panel.
        death.OpenRestartOtherArea();
        World.Run(0.5f);
        Assert.False(death.gameObject.activeSelf);
        Assert.True(death.restartPanel.gameObject.activeSelf);
    }

    [Fact]
    public void MenusPauseThePlayerAndCloseBackToTheStateBefore()
    {
        // The Bedroom room is needed because the shelf whose dialogue opens the four menus is
        // placed in it.
        PlayerController player = World.Build(TimeOfDay.MorningTime, Room.Cafeteria, Room.Bedroom);
        UIController ui = Object.FindObjectOfType<UIController>();
        ObjectInteractable shelf = World.Add<BoxCollider2D>("Shelf", GameObject.Find("Bedroom").transform).gameObject.AddComponent<ObjectInteractable>();
        ui.pausePanel = World.AddPanel<PausePanel>("PausePanel");
        ui.unlockableItemsPanel = World.AddPanel<UnlockableItemsPanel>("UnlockablesPanel");
        ui.wardrobePanel = World.AddPanel<WardrobePanel>("WardrobePanel");
        ui.missionMapPanel = World.AddPanel<MissionMapPanel>("MissionMapPanel");
        ui.monstermonPanel = World.AddPanel<MonstermonPanel>("MonstermonPanel");
        // The assignments list gets three entry buttons under its content, so the scroll check
        // further down has a third entry to select.
        AssignmentsPanel assignments = World.AddPanel<AssignmentsPanel>("AssignmentsPanel");
        assignments.content = World.Add<RectTransform>("Content", assignments.transform);
        for (int i = 0; i < 3; i++)
            World.Add<Button>("Assignment" + i, assignments.content);
        ui.assignmentsPanel = assignments;
        AudioPanel audio = World.AddPanel<AudioPanel>("AudioPanel");
        audio.musicSlider = World.Add<Slider>("Music", audio.transform);
        audio.sfxSlider = World.Add<Slider>("SFX", audio.transform);
        // Pointing the audio panel's options panel at the pause menu is what makes CallBack return
        // to the pause menu.
        audio.optionsPanel = ui.pausePanel;
        // One second lets the built world and the panels settle before any input.
        World.Run(1f);

        // Pause from walking: the player stands still under the dimmed menu, the audio panel
        // closes back to the pause menu, and Resume walks on.
        World.Input.PressButton("Pause");
        World.Run(0.3f);
        Assert.True(ui.pausePanel.gameObject.activeSelf);
        Assert.Equal(PlayerState.PauseState, player.GetPlayerState());
        Assert.Equal(0.5f, ui.fadeBackgroundPanel.color.a);
        // The test holds right for 0.2 s and then compares the position, which shows that the menu
        // blocks movement while the player is paused.
        Vector3 at = player.transform.localPosition;
        World.Input.SetAxisRaw("Horizontal", 1);
        World.Run(0.2f);
        World.Input.SetAxisRaw("Horizontal", 0);
        Assert.Equal(at, player.transform.localPosition);
        // CallClose(audio) swaps the pause menu for the audio panel. Back then reopens the pause
        // menu with the player still paused.
        ui.pausePanel.CallClose(audio);
        World.Run(0.5f);
        audio.CallBack();
        World.Run(0.5f);
        Assert.True(ui.pausePanel.gameObject.activeSelf);
        Assert.Equal(PlayerState.PauseState, player.GetPlayerState());
        ui.pausePanel.CallResume();
        World.Run(0.3f);
        Assert.False(ui.pausePanel.gameObject.activeSelf);
        Assert.Equal(PlayerState.WalkState, player.GetPlayerState());
        Assert.Equal(0f, ui.fadeBackgroundPanel.color.a);

        // Opened by the bedroom's nodes 42-45 as their talk ends: the player holds still under the
        // menu and walks again once it is closed.
        PanelBehavior[] panels = { ui.wardrobePanel, ui.monstermonPanel, ui.unlockableItemsPanel, ui.missionMapPanel };
        // Entering the shelf's trigger makes it the player's interactable for all four rounds of
        // the loop.
        player.SendMessage("OnTriggerEnter2D", shelf.GetComponent<BoxCollider2D>());
        for (int i = 0; i < panels.Length; i++)
        {
            // Node 42 + i opens panels[i]: 42 the wardrobe, 43 Monstermon, 44 the unlockables and
            // 45 the mission map. The array order must match these nodes.
            shelf.SetCurrentConversation(42 + i);
            // The first confirm starts the talk and the second ends it, and ending the talk opens
            // the panel.
            World.Confirm(1.5f);
            World.Confirm(0.5f);
            Assert.True(panels[i].gameObject.activeSelf);
            Assert.Equal(PlayerState.PauseState, player.GetPlayerState());
            at = player.transform.localPosition;
            World.Input.SetAxisRaw("Horizontal", 1);
            World.Run(0.2f);
            World.Input.SetAxisRaw("Horizontal", 0);
            Assert.Equal(at, player.transform.localPosition);
            // Closing each panel must return the player to walking with the fade cleared, or the
            // next round would start from a paused state.
            panels[i].CallClose();
            World.Run(0.3f);
            Assert.False(panels[i].gameObject.activeSelf);
            Assert.Equal(PlayerState.WalkState, player.GetPlayerState());
            Assert.Equal(0f, ui.fadeBackgroundPanel.color.a);
        }

        // Assignments from the pause menu: the list scrolls to the selected entry.
        player.SetPlayerState(PlayerState.WalkState);
        // The state is forced back to walking first, so the pause starts from the same state as
        // the first pause above.
        World.Input.PressButton("Pause");
        World.Run(0.3f);
        ui.OpenAssignmentsPanel();
        // The assignments panel is opened from inside the pause menu, and the pause menu is then
        // closed, leaving only the assignments on screen.
        ui.pausePanel.CallClose();
        World.Run(0.3f);
        Assert.Equal(EventSystem.current.currentSelectedGameObject, assignments.content.GetChild(0).gameObject);
        EventSystem.current.SetSelectedGameObject(assignments.content.GetChild(2).gameObject);
        // After the third entry is selected, UpdateViewport scrolls the content so that its local
        // y ends at 298.
        assignments.UpdateViewport();
        World.Run(0.3f);
        Assert.Equal(298f, assignments.content.localPosition.y);
        Assert.Equal(PlayerState.PauseState, player.GetPlayerState());
        ui.CloseAssignmentsPanel();
        World.Run(0.3f);
        Assert.False(assignments.gameObject.activeSelf);
        // Closing the assignments returns the player to walking, not to the pause menu it was
        // opened from.
        Assert.Equal(PlayerState.WalkState, player.GetPlayerState());
    }

    [Fact]
    public void DayEndsWithTheClassmatesGatheredAndTheEndPanelLeadsToTheNextDay()
    {
        PlayerController player = World.Build(TimeOfDay.EndTime, Room.SchoolYard);
        // All ten classmates start at (1, 0.5) in the yard, so any later change in position comes
        // from the end-of-day gathering.
        string[] names = { "Cindy", "Jerome", "Felix", "Ted", "Carla", "Buggs", "Ozzy", "Monty", "Nugget", "Principal" };
        foreach (string n in names)
            World.AddNpc<NPCBehavior>(n, Room.SchoolYard).transform.localPosition = new Vector3(1, 0.5f);
        World.Run(0.1f);
        // CindyDead is set before the day ends: Cindy then stays at y 0.5 while the other eight
        // move to y -1.5.
        EnvironmentController.Instance.AddFlag(Flag.CindyDead);
        UIController ui = Object.FindObjectOfType<UIController>();

        Object.FindObjectOfType<WorldEventManager>().CallEndDay();
        // By 1.1 s the player is frozen in NullState and the colliders of the player and Jerome
        // are off.
        World.Run(1.1f);
        Assert.Equal(PlayerState.NullState, player.GetPlayerState());
        Assert.False(player.GetComponent<BoxCollider2D>().enabled);
        Assert.False(NPCManager.instance.GetNPC("Jerome").GetComponent<BoxCollider2D>().enabled);
        // Fourteen seconds cover the gathering. Afterwards the principal stands at (0, 1.6) and
        // the player is at y -1.5 with the classmates.
        World.Run(14f);
        Assert.Equal(0.5f, NPCManager.instance.GetNPC("Cindy").transform.localPosition.y);
        foreach (string n in new[] { "Jerome", "Felix", "Ted", "Carla", "Buggs", "Ozzy", "Monty", "Nugget" })
            Assert.Equal(-1.5f, NPCManager.instance.GetNPC(n).transform.localPosition.y);
        Assert.Equal(new Vector3(0, 1.6f), NPCManager.instance.GetNPC("Principal").transform.localPosition);
        Assert.Equal(-1.5f, player.transform.localPosition.y);
        Assert.True(ui.endDayPanel.activeSelf);

        // The end-of-day panel's button: the master scene and the next day's bedroom load.
        ui.FadeOutWorld();
        // About 1.2 s after the fade starts, MasterScene is the active scene and BedroomTime is
        // loaded as the second scene.
        World.Run(1.2f);
        Assert.Equal("MasterScene", SceneManager.GetActiveScene().name);
        Assert.Equal(2, SceneManager.sceneCount);
        Assert.Equal("BedroomTime", SceneManager.GetSceneAt(1).name);
    }

    [Fact]
    public void CreditsScrollFasterWhileHeldThenThankAndReturnToTheTitle()
    {
        // The stored music volume is set before the credits start, and the credits' music volume
        // is then checked after 0.6 s.
        PlayerPrefs.SetFloat("MusicVolume", 0.2f);
        Transform canvas = World.Make("Canvas").transform;
        CreditsScene credits = canvas.gameObject.AddComponent<CreditsScene>();
        credits.listofNamesGroup = World.Add<CanvasGroup>("Names", canvas);
        credits.listofNames = World.Add<RectTransform>("List", credits.listofNamesGroup.transform);
        credits.thanksForPlaying = World.Add<CanvasGroup>("Thanks", canvas);
        // The thanks group starts invisible and the music silent, so both changes later come from
        // the credits.
        credits.thanksForPlaying.alpha = 0;
        credits.music = World.Add<AudioSource>("Music", canvas);
        credits.music.volume = 0;

        World.Run(0.6f);
        Assert.Equal(0.4f, credits.music.volume, 3);
        int frames = 0;
        // Confirm is held one 60 fps frame at a time until the names list passes y 2684. The
        // 1000-frame cap keeps a stalled scroll from looping forever.
        while (credits.listofNames.anchoredPosition.y < 2684 && frames < 1000)
        {
            World.Input.PressButton("Confirm");
            EngineLoop.Step(1f / 60f);
            frames++;
        }
        // Between 150 and 200 frames is 2.5 to 3.3 s at 60 fps, which is how long the list takes
        // while Confirm is held.
        Assert.InRange(frames, 150, 200);
        // Within 5.5 s more the names fade out and the thanks fades in. Another 5 s later the
        // title screen is active and the credits object is destroyed, so the == null check is
        // true.
        World.Run(5.5f);
        Assert.Equal(0f, credits.listofNamesGroup.alpha);
        Assert.Equal(1f, credits.thanksForPlaying.alpha);
        World.Run(5f);
        Assert.Equal("TitleScreen", SceneManager.GetActiveScene().name);
        Assert.True(credits == null);
    }
}
