/*
 * Tests for the Monstermon card battle against Jerome and for the collection shelves, which read
 * the save. StartBattle writes a save with a ten-card deck, builds the cafeteria with Jerome and
 * starts the battle. Each time the "Monstermon" scene loads, BuildBattleScene fills it by
 * reflection: Wire gives every public field of a behaviour a new child, and Part turns card-like
 * names into wired cards. The tests then read and change the manager's private state through Get,
 * Set and Card, and end battles by hand or with PlayToResult. mGame and mJerome are shared by the
 * helpers and must be set again after each battle starts.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The card battle and the collection. The battle scene's objects are the host's part: when "Monstermon" loads,
/// BuildBattleScene makes one object per inspector field of the game manager, named after the field.
/// </summary>
public class MonstermonTests : EngineTest
{
    /// <summary>
    /// Set afresh by StartAgain on every new battle, because the previous manager is destroyed when
    /// a battle stops.
    /// </summary>
    Monstermon_GameManager mGame;
    NPCBehavior mJerome;

    /// <summary>
    /// A save with a full deck (cards 1-10), the world with Jerome in the cafeteria (nodes 0, 445, 450), and the
    /// battle against him started as his dialogue would start it.
    /// </summary>
    void StartBattle(bool playedTutorial)
    {
        SaveData save = new SaveData(0);
        // Deck slots 0 to 9 get card ids 0 to 9.
        for (int i = 0; i < 10; i++) save.deck[i] = i;
        save.playedMonstermonTutorial = playedTutorial;
        save.SaveGame();
        World.Build(TimeOfDay.MorningTime, Room.Cafeteria);
        GameObject.Find("Main Camera").AddComponent<SimpleBlit>().TransitionMaterial = new Material();
        mJerome = World.AddNpc<NPCBehavior>("Jerome", Room.Cafeteria);
        DialogueTree.Dialogue talk = new DialogueTree.Dialogue();
        // Node 445 is where Jerome's talk goes after a defeat or forfeit, and node 450 after a
        // win. Each node's text is "Node <id>", so the line shown afterwards can be checked.
        foreach (int n in new[] { 0, 445, 450 })
            talk.Nodes.Add(n, new DialogueTree.DialogueNode("Node " + n) { NodeID = n });
        mJerome.conversations[Room.Cafeteria] = talk;
        // This handler rebuilds the board on every load of the Monstermon scene, which is what
        // lets StartAgain start a second battle.
        SceneManager.sceneLoaded += (s, mode) => { if (s.name == "Monstermon") BuildBattleScene(); };
        StartAgain();
    }

    void StartAgain()
    {
        // The battle is started through Jerome's own method, called by name. After 1.2 s he must
        // be the recorded opponent.
        mJerome.Invoke("StartMonstermonBattle", 0);
        World.Run(1.2f);
        Assert.Equal("Jerome", NPCManager.instance.monstermonOpponent);
        mGame = Object.FindObjectOfType<Monstermon_GameManager>();
    }

    int JeromeNode => mJerome.conversations[Room.Cafeteria].currentConversation;

    /// <summary>
    /// Built under an inactive root that is switched on last, so the manager's Awake sees the whole scene.
    /// </summary>
    static void BuildBattleScene()
    {
        GameObject root = World.Make("MonstermonCanvas");
        root.SetActive(false);
        World.Add<AudioSource>("MonstermonMusic", root.transform);
        // The root gets its own AudioSource besides the music child, and only then is the manager
        // added to it and wired.
        root.AddComponent<AudioSource>();
        Wire(root.AddComponent<Monstermon_GameManager>());
        root.SetActive(true);
    }

    /// <summary>
    /// Fills a behaviour's inspector fields with new child objects named after them.
    /// </summary>
    static void Wire(Component c)
    {
        Transform t = c.transform;
        // Only public instance fields are filled. Types other than those listed stay unset.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.FieldType == typeof(GameObject)) f.SetValue(c, Part(f.Name, t));
            else if (f.FieldType == typeof(GameObject[]))
            {
                // The array is filled in place, so the manager must have already allocated it. Its
                // length decides how many children are made, named by field plus index, for
                // example playerHandObj0 to playerHandObj2.
                GameObject[] a = (GameObject[])f.GetValue(c);
                for (int i = 0; i < a.Length; i++) a[i] = Part(f.Name + i, t);
            }
            else if (f.FieldType == typeof(TMP_Text)) f.SetValue(c, World.Add<TextMeshProUGUI>(f.Name, t));
            else if (f.FieldType == typeof(Image)) f.SetValue(c, World.Add<Image>(f.Name, t));
            else if (f.FieldType == typeof(Animation)) f.SetValue(c, World.Add<Animation>(f.Name, t));
            else if (f.FieldType == typeof(AudioClip)) f.SetValue(c, new AudioClip { name = f.Name });
            else if (f.FieldType == typeof(Sprite)) f.SetValue(c, new Sprite { name = f.Name });
        }
    }

    /// <summary>
    /// These names are matched exactly, so array elements, whose names end in an index, are never
    /// hidden by this list.
    /// </summary>
    static readonly string[] Hidden = { "menuTutorial", "menuQuit", "menuResult", "bDone", "blockObj", "tutorialArrow", "announceTurnObj", "passManaObj" };

    /// <summary>
    /// A UI object; the menus and pop-ups start hidden, the hand, play and discard slots are cards, the opponent's
    /// hand face down.
    /// </summary>
    static GameObject Part(string name, Transform parent)
    {
        GameObject g = World.Make(name, parent);
        // Every part is active unless its name is in Hidden.
        g.SetActive(System.Array.IndexOf(Hidden, name) < 0);
        g.AddComponent<RectTransform>();
        g.AddComponent<Animation>();
        // Names containing Hand, Card or Discard become cards. Those starting with "opponentHand"
        // are face down: "opponentHandObj1" is covered and "playerHandObj1" is not. The card's own
        // fields are wired in turn, so each card gets its own child objects.
        if (name.Contains("Hand") || name.Contains("Card") || name.Contains("Discard"))
        {
            Monstermon_Card card = g.AddComponent<Monstermon_Card>();
            Wire(card);
            card.isCovered = name.StartsWith("opponentHand");
        }
        return g;
    }

    static readonly BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>
    /// Get and Set reach the manager's private instance fields by name. Since an array comes back
    /// as the same reference, changing its elements changes the battle.
    /// </summary>
    object Get(string field) => typeof(Monstermon_GameManager).GetField(field, Private).GetValue(mGame);

    void Set(string field, object value) => typeof(Monstermon_GameManager).GetField(field, Private).SetValue(mGame, value);

    /// <summary>
    /// Card builds card data by id through the manager's private GetMonstermon method.
    /// </summary>
    Monstermon Card(int id) => (Monstermon)typeof(Monstermon_GameManager).GetMethod("GetMonstermon", Private).Invoke(mGame, new object[] { id });

    /// <summary>
    /// Plays as a player would, by the buttons' methods: no reactions, the first card it can afford, else a pass.
    /// </summary>
    void PlayToResult()
    {
        // The loop is capped at 20000 steps of 0.1 s, or 2000 simulated seconds, in case the
        // result menu never appears.
        for (int step = 0; step < 20000 && !mGame.menuResult.activeSelf; step++)
        {
            if (mGame.buttonPass.activeSelf && mGame.txtPass.text == "No Reaction")
                mGame.PassTurn();
            else if (mGame.txtAnnounceTurn.text == "Your Turn")
            {
                // Each active hand slot from 0 to 2 is tried in order. If the pass button is still
                // showing after the tries, the turn is passed.
                for (int i = 0; i < 3; i++)
                    if (mGame.playerHandObj[i].activeSelf) mGame.SelectCard(i);
                if (mGame.buttonPass.activeSelf) mGame.PassTurn();
            }
            World.Run(0.1f);
        }
    }

    [Fact]
    public void BattlePlayedToResultHandsBackToTheOpponent()
    {
        StartBattle(true);
        World.Run(3f);
        // After 3 s both players hold three cards, and the player's deck count is 7, that is 10
        // minus the 3 drawn.
        Assert.All(mGame.playerHandObj, g => Assert.True(g.activeSelf));
        Assert.All(mGame.opponentHandObj, g => Assert.True(g.activeSelf));
        Assert.Equal("7", mGame.txtPlayerDeckCount.text);
        Assert.Equal("Your Turn", mGame.txtAnnounceTurn.text);

        PlayToResult();
        World.Run(1f);
        // The result is not fixed, so the expected text and node are chosen from the static
        // victory flag: a win gives "VICTORY" and node 450, a defeat "DEFEAT" and node 445.
        bool won = Monstermon_GameManager.monstermonVictory;
        Assert.Equal(won ? "VICTORY" : "DEFEAT", mGame.txtResult.text);
        Assert.True(mGame.bDone.activeSelf);
        Assert.Equal(won ? 450 : 445, JeromeNode);

        // The manager is gone at once. After 1.5 s Jerome's chosen node is on screen, so the line
        // reads "Node 450" or "Node 445".
        mGame.StopPlayingMonstermon();
        Assert.Null(Object.FindObjectOfType<Monstermon_GameManager>());
        World.Run(1.5f);
        Assert.Equal("Node " + JeromeNode, World.Line);
    }

    [Fact]
    public void TutorialIsShownOnceAndMarkedInTheSave()
    {
        StartBattle(false);
        Assert.True(mGame.menuTutorial.activeSelf);
        // The save already marks the tutorial as played while the tutorial is still on screen.
        Assert.True(new SaveData().LoadSave(0).playedMonstermonTutorial);
        for (int i = 0; i < 8; i++)
        {
            // Eight confirms at 0.5 s each step through the tutorial and close it.
            mGame.ConfirmTutorial();
            World.Run(0.5f);
        }
        Assert.False(mGame.menuTutorial.activeSelf);
        World.Run(3f);
        Assert.Equal("Your Turn", mGame.txtAnnounceTurn.text);

        // A forfeit sends Jerome to node 445, the same as a defeat. The second battle then skips
        // the tutorial.
        mGame.Forfeit();
        Assert.Equal(445, JeromeNode);
        World.Run(2f);
        StartAgain();
        Assert.False(mGame.menuTutorial.activeSelf);
        World.Run(3f);
        Assert.Equal("Your Turn", mGame.txtAnnounceTurn.text);
    }

    [Fact]
    public void EscapeOpensAndClosesTheQuitMenu()
    {
        StartBattle(true);
        World.Run(3f);
        Input.PressKey(KeyCode.Escape);
        World.Run(0.5f);
        Assert.True(mGame.menuQuit.activeSelf);
        Input.PressKey(KeyCode.Escape);
        World.Run(0.5f);
        Assert.False(mGame.menuQuit.activeSelf);
    }

    [Fact]
    public void ReactionsBlockByColourAndAllOnlyAgainstDamage()
    {
        // The manager sits on an object that is never activated, so its Awake never runs. Only
        // IsValidReaction and GetMonstermon are used here.
        GameObject g = World.Make("Bare");
        g.SetActive(false);
        mGame = g.AddComponent<Monstermon_GameManager>();
        MethodInfo valid = typeof(Monstermon_GameManager).GetMethod("IsValidReaction", Private);
        // Blocks passes the attacker's card together with the defender's reaction, so the first
        // argument names the card that reacts.
        bool Blocks(int defender, int attacker) => (bool)valid.Invoke(mGame, new object[] { Card(attacker), Card(defender).reaction });

        Assert.True(Blocks(1, 11));    // "Red" against the red Man on Fire
        Assert.False(Blocks(1, 2));    // not against the blue Hard Boogar
        Assert.True(Blocks(2, 13));    // "All" against a card that deals damage
        Assert.False(Blocks(2, 34));   // not against Marshmallow's HP swap
    }

    [Fact]
    public void OpponentSwapsHPOnlyWhenBehind()
    {
        StartBattle(true);
        World.Run(3f);
        Monstermon swap = Card(34);
        // The opponent's hand holds three copies of card 34, the HP swap. Whether it plays one
        // shows when it chooses to swap.
        Set("opponentHand", new[] { swap, swap, swap });
        Set("opponentMana", 2);
        Set("playerMana", 4);
        // With the opponent not behind in HP it plays nothing, and its mana goes from 2 to 4 over
        // that turn.
        mGame.PassTurn();
        World.Run(4f);
        Assert.Equal("Your Turn", mGame.txtAnnounceTurn.text);
        Assert.False(mGame.actionCardObj.activeSelf);
        Assert.Equal(4, (int)Get("opponentMana"));

        // Lowering the opponent's HP to 3 puts it behind, so it now plays the swap. The player
        // passes with "No Reaction", and the HPs trade places: the player goes to 3 and the
        // opponent to 10.
        Set("opponentHP", 3);
        Set("playerMana", 4);
        mGame.PassTurn();
        World.Run(4f);
        Assert.True(mGame.actionCardObj.activeSelf);
        Assert.Equal("No Reaction", mGame.txtPass.text);
        mGame.PassTurn();
        World.Run(3f);
        Assert.Equal("3", mGame.txtPlayerHP.text);
        Assert.Equal("10", mGame.txtOpponentHP.text);
    }

    [Fact]
    public void OpponentWithNoCardLeftAfterAReactionLosesAtItsTurn()
    {
        StartBattle(true);
        World.Run(3f);
        // The opponent has no deck and only card 2 in hand, whose reaction is "All". Card 13,
        // placed in the player's first slot, deals damage.
        Set("opponentDeck", new System.Collections.Generic.List<Monstermon>());
        Set("opponentHand", new[] { Card(2), null, null });
        Set("opponentMana", 5);
        Monstermon[] hand = (Monstermon[])Get("playerHand");
        hand[0] = Card(13);
        Set("playerMana", 5);
        // The player attacks with card 13. The opponent blocks it with its only card and then has
        // nothing to play, so it loses at its own turn and the result is "VICTORY".
        mGame.SelectCard(0);
        World.Run(8f);
        Assert.True(mGame.menuResult.activeSelf);
        Assert.Equal("VICTORY", mGame.txtResult.text);
    }

    [Fact]
    public void ShelvesShowTheSave()
    {
        SaveData save = new SaveData(0);
        // Only card 37 and the pin are unlocked in this save.
        save.Monstermon[37] = true;
        save.UnlockedPin = true;
        save.SaveGame();
        World.Build(TimeOfDay.MorningTime, Room.Cafeteria);
        GameObject shelf = World.Make("MonstermonShelf");
        // Five rows of ten cards: the card in row r at position i is card r*10+i. Row 3, position
        // 7 is card 37 and should be white. Card 38 next to it and card 0 should be grey.
        for (int row = 0; row < 5; row++)
        {
            Transform r = World.Make("Row" + row, shelf.transform).transform;
            for (int i = 0; i < 10; i++) World.Add<SpriteRenderer>("Card" + i, r);
        }
        shelf.AddComponent<MonstermonShelf>();
        UnlockablesShelf items = World.Add<UnlockablesShelf>("UnlockablesShelf");
        foreach (FieldInfo f in typeof(UnlockablesShelf).GetFields())
        {
            SpriteRenderer s = World.Add<SpriteRenderer>(f.Name, items.transform);
            s.color = Color.black;
            // Every public field of the unlockables shelf gets a black sprite. Only the pin, which
            // is unlocked, should turn white, while the toolbelt stays black.
            f.SetValue(items, s);
        }
        World.Run(0.1f);

        Color grey = new Color(0.25f, 0.25f, 0.25f);
        Assert.Equal(Color.white, shelf.transform.GetChild(3).GetChild(7).GetComponent<SpriteRenderer>().color);
        Assert.Equal(grey, shelf.transform.GetChild(3).GetChild(8).GetComponent<SpriteRenderer>().color);
        Assert.Equal(grey, shelf.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().color);
        Assert.Equal(Color.white, items.pin.color);
        Assert.Equal(Color.black, items.toolbelt.color);
    }
}
