/*
 * Checks NPC scenes end to end in a built World. Each test builds its rooms, adds NPCs through the
 * helpers, and restarts with the flags the scene needs. It then drives the scene by invoking a
 * method by name as the dialogue would, by spending actions, or by confirming lines. AssertAt
 * compares local positions to three decimals. AssertTalking ties together the NPC's node, the
 * player's interactable and the line on screen. The janitor helper reshapes his rig and gives him
 * named sprites before the mop kill is driven hit by hit.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each NPC's CheckStatus for one time of day, run as a scene start runs it (placement, node,
/// queued action), one of its scenes called by name as its dialogue would, the janitor's mop kill
/// played through AnimationEvents up to the death panel, and the lunch lady's "More burgers".
/// </summary>
public partial class NpcTests : EngineTest
{
    /// <summary>
    /// Set by each test from World.Build. AssertTalking and the other part's SpendActionFor both
    /// read it.
    /// </summary>
    PlayerController mPlayer;

    static EnvironmentController Env => EnvironmentController.Instance;

    /// <summary>
    /// Overrides the spawn position so placement checks can tell whether CheckStatus moved the NPC
    /// or left it where it was put.
    /// </summary>
    static T Npc<T>(string name, Room room, float x, float y) where T : NPCBehavior
    {
        T npc = World.AddNpc<T>(name, room);
        npc.transform.localPosition = new Vector3(x, y);
        return npc;
    }

    static Room RoomOf(NPCBehavior n) => n.GetCurrentRoom();

    static void AssertAt(Component c, float x, float y)
    {
        // Both values are rounded to three decimals, so 0.2551 passes for 0.255.
        Assert.Equal(x, c.transform.localPosition.x, 3);
        Assert.Equal(y, c.transform.localPosition.y, 3);
    }

    void AssertTalking(NPCBehavior n, int node)
    {
        Assert.Equal(node, n.GetCurrentConversation().NodeID);
        // The player's interactable must be this very NPC, not just some NPC on the same node.
        Assert.Same(n, mPlayer.GetInteractable());
        // The line shown must be the text of the NPC's current node.
        Assert.Equal(n.GetCurrentConversation().DialogueText, World.Line);
    }

    /// <summary>
    /// The janitor's rig has its arm bones right under the root (JanitorRoot/armLeftBone/armLeft).
    /// </summary>
    static Janitor AddJanitor(Room room, float x, float y)
    {
        Janitor j = Npc<Janitor>("Janitor", room, x, y);
        Transform root = j.transform.Find("JanitorRoot");
        // The built rig nests both arm bones under bodyBone, so they are lifted up to sit directly
        // under JanitorRoot.
        root.Find("bodyBone/armLeftBone").SetParent(root);
        root.Find("bodyBone/armRightBone").SetParent(root);
        // The four body sprites are named JanitorBloody0 to JanitorBloody3, so the mop test can
        // tell by name which one the body shows.
        j.mBloodySprites = new Sprite[4];
        for (int i = 0; i < 4; i++)
            j.mBloodySprites[i] = new Sprite { name = "JanitorBloody" + i };
        j.moppingSprite = new Sprite { name = "Mopping" };
        return j;
    }

    [Fact]
    public void AgnesKeepsHerPlaceAndAnswersBillysDumpsterCall()
    {
        mPlayer = World.Build(TimeOfDay.SupportTime, Room.Cafeteria, Room.Dumpster);
        // Agnes starts in the Dumpster room, and her position is checked unchanged after the
        // restart.
        Agnes agnes = Npc<Agnes>("Agnes", Room.Dumpster, 0.5f, -0.18f);
        Billy billy = Npc<Billy>("Billy", Room.Cafeteria, 1f, -0.5f);
        World.Add<SpriteRenderer>("DumpsterOpenRight").enabled = false;
        World.Restart();
        Assert.Equal(Room.Dumpster, RoomOf(agnes));
        AssertAt(agnes, 0.5f, -0.18f);
        Assert.Equal(0, agnes.GetCurrentConversation().NodeID);

        // A delay of 0 runs Billy's method at once, as his dialogue call would. The player ends in
        // the Dumpster room talking to Agnes at node 50.
        billy.Invoke("FadeToDumpster", 0);
        World.Run(2f);
        Assert.Equal(Room.Dumpster, EnvironmentController.currentRoom);
        AssertTalking(agnes, 50);

        // Rising lifts her y from -0.18 to 0.2 over about two seconds and turns on the
        // open-dumpster sprite.
        agnes.RiseFromDumpster();
        World.Run(2.1f);
        AssertAt(agnes, 0.5f, 0.2f);
        Assert.True(GameObject.Find("DumpsterOpenRight").GetComponent<SpriteRenderer>().enabled);
    }

    [Theory]
    [InlineData(TimeOfDay.LairTime, false)]
    [InlineData(TimeOfDay.Lair2Time, true)]
    public void AliceIsSlimedOutsideTheFirstLair(TimeOfDay time, bool slimed)
    {
        mPlayer = World.Build(time, Room.Lair);
        Alice alice = Npc<Alice>("Alice", Room.Lair, 0.4f, -0.6f);
        World.Restart();
        Assert.Equal(Room.Lair, RoomOf(alice));
        AssertAt(alice, 0.4f, -0.6f);
        // A slimed Alice shows as a stopped animator (speed 0) and a head tinted away from white.
        // At LairTime she keeps speed 1 and a white head.
        Assert.Equal(slimed ? 0f : 1f, alice.GetAnimator().speed);
        Assert.Equal(slimed, alice.ReturnHeadSprite().color != Color.white);
    }

    [Fact]
    public void BillyWaitsAtTheCondimentsAndCallsThePlayerOver()
    {
        mPlayer = World.Build(TimeOfDay.LunchTime, Room.Cafeteria, Room.Underground);
        World.Add<SpriteMask>("CondimentsMask").enabled = false;
        Billy billy = Npc<Billy>("Billy", Room.Cafeteria, 0f, 0f);
        // BillyStartedMorningTime moves him from the origin to (2.35, 0.118), mirrors him with a
        // negative x scale, turns on the condiments mask and queues underground slot 4.
        World.Restart(Flag.BillyStartedMorningTime);
        Assert.Equal(Room.Cafeteria, RoomOf(billy));
        AssertAt(billy, 2.35f, 0.118f);
        Assert.True(billy.GetAnimator().transform.localScale.x < 0);
        Assert.True(GameObject.Find("CondimentsMask").GetComponent<SpriteMask>().enabled);
        Assert.Equal(1, Env.GetRoomEventManager(Room.Underground).GetRoomActionNumber(4));
        AssertTalking(billy, 0);

        // The player is held in AnimState just after the call. Three seconds later the player
        // stands at (2.25, -0.211) and Billy is talking at node 16.
        billy.Invoke("WalkToBillyLunch", 0);
        World.Run(0.1f);
        Assert.Equal(PlayerState.AnimState, mPlayer.GetPlayerState());
        World.Run(3f);
        AssertAt(mPlayer, 2.25f, -0.211f);
        AssertTalking(billy, 16);
    }

    /// <summary>
    /// Billy's way back from the lounge (nodes 16 and 18): the next action, spent in the cafeteria,
    /// brings him up out of its hole to the player; spent in the lounge, where the device is left,
    /// it puts him in the cafeteria to speak when the player comes back.
    /// </summary>
    [Theory]
    [InlineData(Room.Cafeteria, 41)]
    [InlineData(Room.Lounge, 25)]
    public void BillyComesBackFromTheLoungeAtTheNextAction(Room spentIn, int node)
    {
        mPlayer = World.Build(TimeOfDay.LunchTime, Room.Cafeteria, Room.Lounge, Room.Underground);
        World.Add<SpriteMask>("NuggetHoleMaskCafeteria").enabled = false;
        World.AddObject("NuggetHoleCafeteria", Room.Cafeteria, 0);
        Billy billy = Npc<Billy>("Billy", Room.Cafeteria, 0f, 0f);
        World.Restart();
        // Interact(16) opens his lounge talk. The three confirms walk through its lines until
        // Billy is in the lounge.
        billy.Interact(16);
        World.Confirm(2f);
        World.Confirm(2f);
        Assert.Equal("Leave the device in the lounge. I'll meet you back here.", World.Line);
        World.Confirm(3f);
        Assert.Equal(Room.Lounge, RoomOf(billy));

        // In the lounge case the player goes to the lounge and the device flag is set there, all
        // before the spend.
        if (spentIn == Room.Lounge)
        {
            Env.FadeOutRoom(Room.Lounge);
            World.Run(2f);
            Env.AddFlag(Flag.BillyLeftDevice);
        }
        // The spend happens with the player in the cafeteria or the lounge. The lounge case then
        // walks back to the cafeteria, and in both cases Billy ends there talking at node 41 or
        // 25.
        Env.DecreaseActions();
        World.Run(1f);
        if (spentIn == Room.Lounge)
            Env.FadeOutRoom(Room.Cafeteria);
        World.Run(4f);
        Assert.Equal(Room.Cafeteria, RoomOf(billy));
        AssertTalking(billy, node);
    }

    [Fact]
    public void BuggsReportsOnPennyAndWalksBack()
    {
        mPlayer = World.Build(TimeOfDay.LunchTime, Room.Cafeteria, Room.BathroomGirl);
        Buggs buggs = Npc<Buggs>("Buggs", Room.Cafeteria, 1f, -0.5f);
        // BuggsReconPenny walks him from (1, -0.5) to (0.2, 0) while the player is held, then
        // opens node 1.
        World.Restart(Flag.BuggsReconPenny);
        Assert.Equal(Room.Cafeteria, RoomOf(buggs));
        Assert.Equal(PlayerState.AnimState, mPlayer.GetPlayerState());
        World.Run(1.5f);
        AssertAt(buggs, 0.2f, 0f);
        AssertTalking(buggs, 1);

        // He walks back to exactly where Npc placed him, and the player gets WalkState again.
        buggs.Invoke("WalkBackToStart", 0);
        World.Run(0.1f);
        Assert.Equal(PlayerState.AnimState, mPlayer.GetPlayerState());
        World.Run(1.5f);
        AssertAt(buggs, 1f, -0.5f);
        Assert.Equal(PlayerState.WalkState, mPlayer.GetPlayerState());
    }

    [Theory]
    [InlineData(Flag.DeliveredLoveLetter, -1.65f, 10)]
    [InlineData(Flag.CindyGaveLoveLetter, 0.5f, 1)]
    public void CindyAtLunchFollowsTheLoveLetter(Flag flag, float x, int node)
    {
        mPlayer = World.Build(TimeOfDay.LunchTime, Room.Cafeteria, Room.BathroomGirl);
        Cindy cindy = Npc<Cindy>("Cindy", Room.Cafeteria, 0.5f, -0.3f);
        // BillyRecruitedCindy is set in both cases, and the letter flag picks her spot.
        // DeliveredLoveLetter puts her at x -1.65 on node 10, while CindyGaveLoveLetter leaves her
        // at 0.5 on node 1.
        World.Restart(flag, Flag.BillyRecruitedCindy);
        Assert.Equal(Room.Cafeteria, RoomOf(cindy));
        Assert.Equal(x, cindy.transform.localPosition.x, 3);
        Assert.Equal(node, cindy.GetCurrentConversation().NodeID);

        // Run by name, GetLoveLetter gives the player the letter in either case.
        cindy.Invoke("GetLoveLetter", 0);
        World.Run(0.1f);
        Assert.True(Env.HasItem(Item.LoveLetter));
    }

    [Fact]
    public void CreatureKillsThePlayerEnteringTheUnderground()
    {
        mPlayer = World.Build(TimeOfDay.RecessTime, Room.Underground);
        // Creature1 is built as a CreatureBehavior.
        CreatureBehavior creature = Npc<CreatureBehavior>("Creature1", Room.Underground, 1f, 0f);
        World.Restart();
        Assert.Equal(Room.Underground, RoomOf(creature));
        // The restart fires Roar as its only trigger and holds the player. Three seconds later the
        // creature stands at (0.25, 0.05) and its last trigger is Lift.
        Assert.Equal(new[] { "Roar" }, creature.GetAnimator().triggers.ToArray());
        Assert.Equal(PlayerState.AnimState, mPlayer.GetPlayerState());
        World.Run(3f);
        AssertAt(creature, 0.25f, 0.05f);
        Assert.Equal("Lift", creature.GetAnimator().triggers[^1]);
    }

    [Fact]
    public void FelixComesOverAboutTheVeganMealAndWalksBack()
    {
        mPlayer = World.Build(TimeOfDay.LunchTime, Room.Cafeteria);
        Felix felix = Npc<Felix>("Felix", Room.Cafeteria, 1f, -0.3f);
        // Ted is added only as a plain NPCBehavior at (-1, -0.3).
        Npc<NPCBehavior>("Ted", Room.Cafeteria, -1f, -0.3f);
        World.Restart(Flag.DeliveredLoveLetter, Flag.FelixStartedMorningTime);
        Assert.Equal(Room.Cafeteria, RoomOf(felix));
        // He opens at node 30 and only reaches node 10 after walking to (0.2, 0) by the player.
        Assert.Equal(30, felix.GetCurrentConversation().NodeID);
        Assert.Equal(PlayerState.AnimState, mPlayer.GetPlayerState());
        World.Run(3f);
        AssertAt(felix, 0.2f, 0f);
        AssertTalking(felix, 10);

        // Walking back returns him to his spawn spot and gives the player WalkState again.
        felix.Invoke("WalkBackToCindyLunch", 0);
        World.Run(2.1f);
        AssertAt(felix, 1f, -0.3f);
        Assert.Equal(PlayerState.WalkState, mPlayer.GetPlayerState());
    }

    [Fact]
    public void JanitorRingsTheBoysBathroomBellAtTheLastAction()
    {
        mPlayer = World.Build(TimeOfDay.MorningTime, Room.BathroomBoy);
        Janitor janitor = AddJanitor(Room.BathroomBoy, 0.8f, -0.4f);
        World.Restart(Flag.JanitorToldGaveContract);
        Assert.Equal(Room.BathroomBoy, RoomOf(janitor));
        AssertAt(janitor, 0.8f, -0.4f);
        Assert.Equal(20, janitor.GetCurrentConversation().NodeID);
        RoomEventManager bathroom = Env.GetRoomEventManager(Room.BathroomBoy);
        Assert.Equal(1, bathroom.GetRoomActionNumber(4));
        // Slot 4 of the bathroom uses the janitor's face as its icon.
        Assert.Same(janitor.face, bathroom.RoomAction[4].icon);

        // One action left and then the spend makes this the last action, which rings the bell and
        // opens node 100.
        Env.currentActions = 1;
        Env.DecreaseActions();
        mPlayer.SetPlayerState(PlayerState.NullState);
        World.Run(1.3f);
        Assert.Contains("Bell", AudioSource.playLog);
        AssertTalking(janitor, 100);
    }

    [Fact]
    public void MoreBurgersWithTheCafeteriaSlotEmptySendsTheLunchLadyForThemAndBack()
    {
        mPlayer = World.Build(TimeOfDay.LunchTime, Room.Cafeteria, Room.Downstairs);
        LunchLady lady = World.AddNpc<LunchLady>("LunchLady", Room.Cafeteria);
        // The array holds four empty entries.
        lady.decoloredSprites = new Sprite[4];
        Transform cafeteria = GameObject.Find("Cafeteria").transform;
        BoxCollider2D counter = World.Add<BoxCollider2D>("LunchCounterTrigger", cafeteria);
        World.Add<BoxCollider2D>("CafeteriaCounterDoor", cafeteria).gameObject.AddComponent<SpriteRenderer>();
        for (int i = 1; i <= 3; i++)
            World.Add<SpriteRenderer>("Burger" + i, cafeteria);
        // Burger3Taken is set and the cafeteria's slot 0 holds nothing, which is the case named in
        // the test.
        World.Restart(Flag.Burger3Taken);
        Assert.Equal(0, Env.GetRoomEventManager(Room.Cafeteria).GetRoomActionNumber(0));

        mPlayer.SendMessage("OnTriggerEnter2D", lady.GetComponent<BoxCollider2D>());
        World.Confirm(3f);
        // Option 2 spends an action, leaving 4, and she talks at node 30.
        World.Choose(2, 1.5f);
        Assert.Equal(4, Env.currentActions);
        AssertTalking(lady, 30);

        // She comes back while the player is downstairs: the counter opens again.
        World.Confirm(8f);
        // While she is away the counter trigger is off. It comes back on only after the player has
        // gone downstairs and an action has been spent, with her at (-0.95, -0.05).
        Assert.False(counter.enabled);
        Env.FadeOutRoom(Room.Downstairs);
        World.Run(2f);
        Env.DecreaseActions();
        World.Run(1f);
        AssertAt(lady, -0.95f, -0.05f);
        Assert.True(counter.enabled);
    }

    [Fact]
    public void JanitorMopKillThroughAnimationEventsShowsTheDeathMessage()
    {
        mPlayer = World.Build(TimeOfDay.MorningTime, Room.BathroomBoy);
        Janitor janitor = AddJanitor(Room.BathroomBoy, 1f, 0f);
        // The head renderer, the hidden blood sprite under it and both particle systems are set up
        // for the kill scene.
        mPlayer.headSpriteRenderer = World.Add<SpriteRenderer>("head", mPlayer.transform);
        World.Add<SpriteRenderer>("JanitorBlood", mPlayer.headSpriteRenderer.transform).enabled = false;
        World.Add<ParticleSystem>("PlayerHeadBloodStream");
        World.Add<ParticleSystem>("PlayerHeadBloodSplatter");
        DeathPanel panel = World.AddDeathPanel();
        World.Restart();

        // The call walks him to x 0.255 and sets IsAttacking.
        janitor.Invoke("KillPlayerClog", 0);
        World.Run(1f);
        AssertAt(janitor, 0.255f, 0f);
        Animator mop = janitor.GetAnimator();
        Assert.True(mop.GetBool("IsAttacking"));
        Animator player = mPlayer.GetComponent<Animator>();
        AnimationEvents events = janitor.GetAnimationEvents();
        // Of the first four hits, three fire IsGettingHit and the fourth fires FallDown and clears
        // IsAttacking. After 0.6 s the attack is set again.
        for (int i = 0; i < 4; i++)
            events.HitWithMop();
        Assert.Equal(new[] { "IsGettingHit", "IsGettingHit", "IsGettingHit", "FallDown" }, player.triggers.ToArray());
        Assert.False(mop.GetBool("IsAttacking"));
        World.Run(0.6f);
        Assert.True(mop.GetBool("IsAttacking"));
        // Five more hits, nine in all, show the player's blood and the JanitorBloody1 body sprite,
        // but the death panel is still hidden.
        for (int i = 0; i < 5; i++)
            events.HitWithMop();
        Assert.True(GameObject.Find("JanitorBlood").GetComponent<SpriteRenderer>().enabled);
        Assert.Equal("JanitorBloody1", janitor.transform.Find("JanitorRoot/bodyBone/body").GetComponent<SpriteRenderer>().sprite.name);
        Assert.False(panel.gameObject.activeSelf);

        // The tenth hit ends the attack and kills the player. The death panel appears 1.5 s later
        // with the janitor's message.
        events.HitWithMop();
        Assert.False(mop.GetBool("IsAttacking"));
        Assert.Equal(PlayerState.DeadState, mPlayer.GetPlayerState());
        World.Run(1.5f);
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal("You Died", panel.youDiedText.text);
        Assert.Equal("The janitor caught you.", panel.deathMessage.text);
    }
}
