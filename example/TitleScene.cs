/*
 * Builds, in a fixed order, the object hierarchy the title screen's scripts expect: an event
 * system, five rooms with NPC rigs, the music and sound sources, and a canvas with fader images,
 * intro text, a logo and six panels. It then fills each panel's and the camera's reference fields.
 * Make, Add, Panel, Label and Button are the small factories behind every object, and the returned
 * TitleScene keeps the references the console driver reads.
 */
using TextFx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The engine's part of the title screen scene: the objects its scripts look up, with their
/// inspector fields set as the scene would set them. Build() makes them; the loop does the rest.
/// </summary>
public class TitleScene
{
    public TitleScreenCamera titleCamera;
    public TitleScreenPanel titlePanel;
    public FileSelectPanel fileSelectPanel;
    public AreYouSurePanel areYouSurePanel;
    public PanelBehavior optionsPanel;
    public AudioPanel audioPanel;
    public ControlsPanel controlsPanel;
    /// <summary>
    /// The six panels in Build's order; Program resolves panel-name arguments against this list by
    /// object name.
    /// </summary>
    public PanelBehavior[] panels;
    public Image faderPanelFG;
    public AudioSource music;
    public Animator logo;
    public TextFxUGUI kgText;

    /// <summary>The five rooms the camera pans across, 100 units apart, with their NPCs' rigs.</summary>
    static readonly string[] Rooms = { "SchoolYard", "Downstairs", "Cafeteria", "Gym", "ScienceClassroom" };
    /// <summary>
    /// Parallel to Rooms by index; each "Object/Rig" entry makes an object under the room's NPCs,
    /// with an Animator on a child named after the slash.
    /// </summary>
    static readonly string[][] Npcs = {
        new[] { "Cindy/CindyRoot", "Billy/BillyRoot" }, new[] { "Ozzy/OzzyRoot" },
        new[] { "JanitorCafeteria/JanitorRoot", "LunchLady/LunchLadyRoot" }, new[] { "Monty/MontyRoot" },
        new[] { "ScienceTeacher/ScienceTeacherRoot", "Ted/TedRoot" } };
    public static readonly string[] Sounds = { "Confirm", "DialoguePop", "Yay" };

    public static TitleScene Build()
    {
        TitleScene s = new TitleScene();
        Add<EventSystem>("Rewired Event System", null);
        Transform rooms = Make("Rooms", null).transform;
        for (int i = 0; i < Rooms.Length; i++)
        {
            Transform room = Make(Rooms[i], rooms).transform;
            // Rooms sit at x = 0, 100, 200, 300 and 400, from SchoolYard to ScienceClassroom.
            room.position = new Vector3(i * 100, 0, 0);
            Transform npcs = Make("NPCs", room).transform;
            foreach (string rig in Npcs[i])
                Add<Animator>(rig.Split('/')[1], Make(rig.Split('/')[0], npcs).transform);
        }

        s.music = Add<AudioSource>("MusicManager", null);
        s.music.clip = new AudioClip { name = "TitleMusic" };
        s.music.loop = true;
        // The music starts playing at volume 0, which matches the "0 %" written on the music
        // slider's label below.
        s.music.volume = 0f;
        s.music.Play();
        Transform audio = Make("AudioController", null).transform;
        foreach (string clip in Sounds)
            Add<AudioSource>(clip, audio).clip = new AudioClip { name = clip };
        // Added after its child sources exist; Unity runs an active object's Awake inside
        // AddComponent.
        audio.gameObject.AddComponent<AudioController>();

        Transform canvas = Make("Canvas", null).transform;
        Image fader = Add<Image>("FaderPanel", canvas);
        fader.color = Color.black;
        s.kgText = Add<TextFxUGUI>("KGText", canvas);
        s.logo = Add<Animator>("Logo", canvas);
        // Layer 5 is Unity's built-in UI layer.
        s.logo.gameObject.layer = 5;

        TitleScreenPanel title = s.titlePanel = Panel<TitleScreenPanel>("TitleScreenPanel", canvas);
        FileSelectPanel files = s.fileSelectPanel = Panel<FileSelectPanel>("FileSelectPanel", canvas);
        AreYouSurePanel sure = s.areYouSurePanel = Panel<AreYouSurePanel>("AreYouSurePanel", canvas);
        PanelBehavior options = s.optionsPanel = Panel<PanelBehavior>("OptionsPanel", canvas);
        AudioPanel sound = s.audioPanel = Panel<AudioPanel>("AudioPanel", canvas);
        ControlsPanel controls = s.controlsPanel = Panel<ControlsPanel>("ControlsPanel", canvas);
        s.panels = new PanelBehavior[] { title, files, sure, options, sound, controls };
        // Created after the panels so it is the canvas's last child, which uGUI draws above them;
        // Show reports its alpha as the black overlay.
        s.faderPanelFG = Add<Image>("FaderPanelFG", canvas);

        title.titleScreenXml = Resources.Load<TextAsset>("XML/TitleScreenPanelData");
        title.playText = Button("Play", title, "");
        title.optionsText = Button("Options", title, "");
        title.quitText = Button("Quit", title, "");
        title.fileSelectPanel = files;
        title.optionsPanel = options;
        title.faderPanelFG = s.faderPanelFG;

        files.fileTexts = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            // Text i shows save slot i, so "SelectFile 1" chooses the slot whose object is named
            // "File 2".
            files.fileTexts[i] = Button("File " + (i + 1), files, "");
            Button("Erase " + (i + 1), files, "Erase");
        }
        Button("Back", files, "Back");
        files.titleScreenPanel = title;
        files.areYouSurePanel = sure;

        sure.areYouSureXML = Resources.Load<TextAsset>("XML/AreYouSureData");
        sure.warningText = Add<Text>("Warning", sure.transform);
        sure.noText = Button("No", sure, "");
        sure.yesText = Button("Yes", sure, "");
        sure.fileSelectPanel = files;

        Button("Audio", options, "Audio");
        Button("Controls", options, "Controls");
        Button("Back", options, "Back");

        sound.audioPanelXML = Resources.Load<TextAsset>("XML/AudioPanelData");
        sound.audioTitleText = Label("Audio", sound.transform, "");
        sound.musicPanel = Add<RectTransform>("MusicPanel", sound.transform);
        sound.musicBorder = Add<Image>("MusicBorder", sound.musicPanel);
        sound.musicText = Label("Music", sound.musicPanel, "");
        sound.musicSlider = Add<Slider>("MusicSlider", sound.musicPanel);
        // With the default minimum of 0, the music slider's whole range is 0 to 0.2.
        sound.musicSlider.maxValue = 0.2f;
        sound.musicValue = Label("Music volume", sound.musicPanel, "0 %");
        sound.sfxPanel = Add<RectTransform>("SFXPanel", sound.transform);
        sound.sfxBorder = Add<Image>("SFXBorder", sound.sfxPanel);
        sound.sfxText = Label("SFX", sound.sfxPanel, "");
        sound.sfxSlider = Add<Slider>("SFXSlider", sound.sfxPanel);
        // Set before the listeners below are attached, so it does not call UpdateSFXValue; the
        // "100 %" label is written by hand to match.
        sound.sfxSlider.value = 1f;
        sound.sfxValue = Label("SFX volume", sound.sfxPanel, "100 %");
        sound.backText = Button("Back", sound, "");
        sound.optionsPanel = options;
        // Every value change, including one set from the console, refreshes the matching label
        // through the panel.
        sound.musicSlider.onValueChanged.AddListener(_ => sound.UpdateMusicValue());
        sound.sfxSlider.onValueChanged.AddListener(_ => sound.UpdateSFXValue());

        string[] pages = { "Move with the arrow keys or the left stick.", "Press Confirm to talk, use and choose.",
            "Press Pause to open the pause menu." };
        controls.tutorials = new GameObject[pages.Length];
        for (int i = 0; i < pages.Length; i++)
        {
            controls.tutorials[i] = Label("Page " + (i + 1), controls.transform, pages[i]).gameObject;
            // Pages start hidden, so Show lists none of them until one is activated.
            controls.tutorials[i].SetActive(false);
        }
        Button("Prev", controls, "Prev");
        Button("Next", controls, "Next");
        controls.helpPanel = options;

        GameObject cam = Make("TitleScreenCamera", null);
        cam.AddComponent<Camera>();
        // The camera is created last, after every object it is given; Program treats its
        // destruction as the end of the title screen.
        s.titleCamera = cam.AddComponent<TitleScreenCamera>();
        s.titleCamera.roomRoot = rooms;
        s.titleCamera.faderPanel = fader;
        s.titleCamera.faderPanelFG = s.faderPanelFG;
        s.titleCamera.kgText = s.kgText;
        s.titleCamera.logo = s.logo;
        s.titleCamera.titleButtons = title;
        return s;
    }

    static GameObject Make(string name, Transform parent)
    {
        GameObject g = new GameObject(name);
        // A null parent leaves the object at the scene root, as with Rooms, MusicManager and
        // Canvas.
        if (parent) g.transform.SetParent(parent);
        return g;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>A closed panel: inactive until something opens it, faded through its CanvasGroup.</summary>
    static T Panel<T>(string name, Transform parent) where T : PanelBehavior
    {
        GameObject g = Make(name, parent);
        // Deactivated before any component is added, so the panel's Awake waits until it is
        // opened, after Build has filled its fields; Open() also skips it until then.
        g.SetActive(false);
        // The CanvasGroup goes on before the panel component, so it already exists when that
        // component wakes.
        g.AddComponent<CanvasGroup>();
        return g.AddComponent<T>();
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>A button with its label on the same object; the console calls the panel's methods for it.</summary>
    static Text Button(string name, PanelBehavior panel, string text)
    {
        Text t = Label(name, panel.transform, text);
        // Text and Button share one object, so Show prints the button by its object name and
        // label.
        t.gameObject.AddComponent<Button>();
        return t;
    }
}
