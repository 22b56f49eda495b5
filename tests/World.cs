using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part for a school scene, as the scenes would hold it: the master scene's managers
/// and UI, one time of day's world with its rooms, and the player in the first room.
/// </summary>
public static class World
{
    public static readonly string[] Sounds = { "Confirm", "DialoguePop", "GetItem", "UseItem", "ChaChing", "Bell", "Failed" };

    public static GameObject Make(string name, Transform parent = null)
    {
        GameObject g = new GameObject(name);
        if (parent) g.transform.SetParent(parent, false);
        return g;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    public static Rewired.Player Input => Rewired.ReInput.players.GetPlayer(0);

    public static void Run(float seconds) => EngineLoop.Run(seconds);

    /// <summary>
    /// Presses Confirm and runs the given time.
    /// </summary>
    public static void Confirm(float seconds = 2f)
    {
        Input.PressButton("Confirm");
        Run(seconds);
    }

    /// <summary>
    /// The event system selects the option's button (its navigation is not rebuilt), and Confirm
    /// takes it.
    /// </summary>
    public static void Choose(int option, float seconds = 2f)
    {
        EventSystem.current.SetSelectedGameObject(GameObject.Find("Option" + option));
        Confirm(seconds);
    }

    /// <summary>
    /// As the game holds them: the managers and UI move to the kept scene and a master scene loads
    /// beside them, so the built World stands alone in its scene, as a time-of-day scene does.
    /// </summary>
    public static void KeepManagers()
    {
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
            if (t.parent == null && t.name != "World")
                Object.DontDestroyOnLoad(t.gameObject);
        SceneManager.LoadScene("MasterScene", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Lets the added NPCs start and the built scene's fade-in end, sets the flags, then starts
    /// the scene again up to the end of its fade-in, which runs the room's start actions.
    /// </summary>
    public static void Restart(params Flag[] flags)
    {
        Run(0.8f);
        foreach (Flag f in flags)
            EnvironmentController.Instance.AddFlag(f);
        EnvironmentController.Instance.InitializeScene();
        Run(0.76f);
    }

    /// <summary>
    /// The dialogue box's text.
    /// </summary>
    public static string Line => GameObject.Find("DialoguePanel/Text").GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// Builds the scene and runs its first frame; rooms[0] holds the player.
    /// </summary>
    public static PlayerController Build(TimeOfDay time, params Room[] rooms)
    {
        Add<EventSystem>("Rewired Event System");
        Transform audio = Make("AudioController").transform;
        foreach (string s in Sounds)
            Add<AudioSource>(s, audio).clip = new AudioClip { name = s };
        Add<AudioSource>("MusicManager").clip = new AudioClip { name = "Music" };
        audio.gameObject.AddComponent<AudioController>();
        Camera cam = Add<Camera>("Main Camera");
        cam.orthographicSize = 1;
        cam.aspect = 1;
        Add<XMLManager>("XMLManager");
        Add<NPCManager>("NPCManager");
        Add<SpriteRenderer>("Exclamation").gameObject.AddComponent<ExclamationController>();
        BuildUI();
        PlayerController controller = BuildWorld(time, rooms);
        cam.gameObject.AddComponent<CameraController>();
        Add<EnvironmentController>("EnvironmentController").currentActions = 5;
        EnvironmentController.Instance.AddFlag(Flag.JanitorHasCard); // the master scene's starting Flags
        EngineLoop.Step(0.02f);
        return controller;
    }

    /// <summary>
    /// A time of day's scene: the World with its rooms, and the player in rooms[0].
    /// </summary>
    public static PlayerController BuildWorld(TimeOfDay time, params Room[] rooms)
    {
        GameObject world = Make("World");
        world.AddComponent<WorldEventManager>().time = time;
        foreach (Room r in rooms)
            BuildRoom(r, world.transform, rooms);
        GameObject player = Make("Player", world.transform.Find(rooms[0] + "/NPCs"));
        player.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        player.AddComponent<DepthPositioner>();
        player.AddComponent<Animator>();
        player.AddComponent<SpriteRenderer>();
        Add<SpriteRenderer>("Shadow", player.transform);
        PlayerController controller = player.AddComponent<PlayerController>();
        controller.face = new Sprite { name = "PlayerFace" };
        return controller;
    }

    /// <summary>
    /// An object under the room that opens at node start, as the scene would hold it.
    /// </summary>
    public static ObjectInteractable AddObject(string name, Room room, int start)
    {
        GameObject g = Make(name, GameObject.Find(room.ToString()).transform);
        g.AddComponent<BoxCollider2D>();
        g.AddComponent<SpriteRenderer>();
        ObjectInteractable o = g.AddComponent<ObjectInteractable>();
        o.startIndex = start;
        return o;
    }

    /// <summary>
    /// An NPC of type T named name under room/NPCs, with its rig: "&lt;name&gt;Root" (Animator,
    /// AnimationEvents, headBone/head, bodyBone/body and arms), "shadow" and "ScorchMark".
    /// </summary>
    public static T AddNpc<T>(string name, Room room) where T : NPCBehavior
    {
        GameObject npc = Make(name, GameObject.Find(room + "/NPCs").transform);
        npc.AddComponent<BoxCollider2D>();
        Transform rig = Make(name + "Root", npc.transform).transform;
        rig.gameObject.AddComponent<Animator>();
        rig.gameObject.AddComponent<AnimationEvents>();
        Add<SpriteRenderer>("head", Make("headBone", rig).transform);
        Transform body = Make("bodyBone", rig).transform;
        Add<SpriteRenderer>("body", body);
        Add<SpriteRenderer>("armLeft", Make("armLeftBone", body).transform);
        Add<SpriteRenderer>("armRight", Make("armRightBone", body).transform);
        Add<SpriteRenderer>("shadow", npc.transform).gameObject.AddComponent<BoxCollider2D>();
        Add<SpriteRenderer>("ScorchMark", npc.transform);
        T behaviour = npc.AddComponent<T>();
        behaviour.face = new Sprite { name = name + "Face" };
        return behaviour;
    }

    /// <summary>
    /// The UI's death panel, closed, with its texts, the shipped death messages and the
    /// restart-other panel, as the master scene holds it.
    /// </summary>
    public static DeathPanel AddDeathPanel()
    {
        UIController ui = Object.FindObjectOfType<UIController>();
        DeathPanel death = AddPanel<DeathPanel>("DeathPanel");
        death.youDiedText = Add<Text>("Title", death.transform);
        death.deathMessage = Add<Text>("Message", death.transform);
        death.restartCurrentText = Add<Text>("RestartCurrent", death.transform);
        death.restartOtherText = Add<Text>("RestartOther", death.transform);
        death.restartBedroomText = Add<Text>("RestartBedroom", death.transform);
        death.quitToMenuText = Add<Text>("Quit", death.transform);
        death.deathXML = Resources.Load<TextAsset>("XML/DeathMessages");
        death.restartPanel = AddPanel<RestartFromOtherPanel>("RestartPanel");
        ui.deathPanel = death;
        return death;
    }

    /// <summary>
    /// A closed menu panel of type T under the UI, with its CanvasGroup.
    /// </summary>
    public static T AddPanel<T>(string name) where T : PanelBehavior
    {
        GameObject g = Make(name, GameObject.Find("UI").transform);
        g.AddComponent<CanvasGroup>();
        T panel = g.AddComponent<T>();
        g.SetActive(false);
        return panel;
    }

    static void BuildUI()
    {
        Transform ui = Make("UI").transform;
        UIController controller = ui.gameObject.AddComponent<UIController>();
        Image panel = Add<Image>("DialoguePanel", ui);
        Add<TextMeshProUGUI>("Text", panel.transform);
        Add<Image>("Face", panel.transform);
        Transform items = Make("ItemsPanel", Make("Inventory", ui).transform).transform;
        for (int i = 0; i < 8; i++)
        {
            Transform slot = Add<RectTransform>("Slot" + i, items).transform;
            Add<Image>("Frame", slot);
            Add<Image>("Icon", slot);
        }
        Add<Text>("MoneyText", ui);
        Transform options = Add<CanvasGroup>("DialogueOptionsPanel", ui).transform;
        for (int i = 1; i <= 6; i++)
        {
            GameObject o = Add<Image>("Option" + i, options).gameObject;
            o.AddComponent<Button>();
            OptionBehavior option = o.AddComponent<OptionBehavior>();
            option.actionIcon = Add<Image>("ActionIcon", o.transform);
            option.itemIcon = Add<Image>("ItemIcon", o.transform);
            option.optionText = Add<Text>("Text", o.transform);
        }
        controller.faderPanel = Add<Image>("Fader", ui);
        controller.fadeBackgroundPanel = Add<Image>("FadeBackground", ui);
        controller.applePanel = Make("ApplePanel", ui).transform;
        for (int i = 0; i < 5; i++)
            Add<Image>("Icon", Make("Apple" + i, controller.applePanel).transform);
        controller.tuesdayPanel = Make("TuesdayPanel", ui);
        controller.endDayPanel = Make("EndDayPanel", ui);
        controller.endDayPanel.SetActive(false);
        controller.moneyIcon = new Sprite { name = "Money" };
    }

    static void BuildRoom(Room r, Transform world, Room[] rooms)
    {
        GameObject room = Make(r.ToString(), world);
        room.transform.position = new Vector3(100 * (int)r, 0);
        room.AddComponent<RoomEventManager>().room = r;
        Make("NPCs", room.transform);
        Transform pos = Make("PlayerPos", room.transform).transform;
        for (int i = 0; i < rooms.Length; i++)
            Make("From" + rooms[i], pos).transform.localPosition = new Vector3(i * 0.5f, -0.5f);
        Transform bounds = Make("CameraBounds", room.transform).transform;
        float[,] edges = { { -2, 0 }, { 2, 0 }, { 0, 1 }, { 0, -1 } };
        for (int i = 0; i < 4; i++)
            Make("Edge" + i, bounds).transform.localPosition = new Vector3(edges[i, 0], edges[i, 1]);
        Add<Light>("Light", Make("Lights", room.transform).transform);
    }
}
