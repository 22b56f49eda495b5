/*
 * Runs one NPC scene per test inside a built World. Each test builds the time of day and the rooms
 * it needs, adds the NPC, and restarts so the NPC's start-of-scene checks run. It then spends an
 * action or confirms lines, and checks the NPC's room, position, node, the line on screen and the
 * player's state. SpendActionFor and From are the shared helpers here. mPlayer and Env come from
 * the other part of the class, and every test sets mPlayer from World.Build before any helper
 * reads it.
 */
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Each NPC's CheckStatus for one time of day, run by NPCManager.RefreshNPCs as a scene start
/// runs it: where the NPC stands, the node it opens at, and its queued room or start action
/// playing its scene.
/// </summary>
public partial class NpcTests
{
    /// <summary>
    /// Spends the action whose room slot is slot; the slot runs once the player is idle.
    /// </summary>
    void SpendActionFor(int slot, float seconds)
    {
        // Counting down from five actions, slot 4 is reached with 1 action left before the spend
        // and slot 2 with 3. The single DecreaseActions call then spends that action.
        Env.currentActions = 5 - slot;
        Env.DecreaseActions();
        mPlayer.SetPlayerState(PlayerState.NullState);
        // The wait is sized per scene so that the queued action has time to finish before the
        // asserts run.
        World.Run(seconds);
    }

    /// <summary>
    /// The path is built from the enum names, so From(SideYard, SchoolYard) finds
    /// "SideYard/PlayerPos/FromSchoolYard". Its local position is the spot an NPC arriving from
    /// that room should stand on.
    /// </summary>
    static Vector3 From(Room room, Room from) => GameObject.Find(room + "/PlayerPos/From" + from).transform.localPosition;

    [Fact]
    public void LunchLadyRingsForRecessAtLunchsLastAction()
    {
        mPlayer = World.Build(TimeOfDay.LunchTime, Room.Cafeteria);
        LunchLady lady = World.AddNpc<LunchLady>("LunchLady", Room.Cafeteria);
        World.Restart();
        // The restart has already queued one action in the cafeteria's slot 4, and
        // SpendActionFor(4) then plays it.
        Assert.Equal(1, Env.GetRoomEventManager(Room.Cafeteria).GetRoomActionNumber(4));
        SpendActionFor(4, 1.2f);
        Assert.Contains("Bell", AudioSource.playLog);
        // Node 100 is the bell talk the lunch lady opens once the last action is spent.
        Assert.Equal(100, lady.GetCurrentConversation().NodeID);
        Assert.Equal("There's the bell. Off to recess.", World.Line);
    }

    [Fact]
    public void LunchLadyDownstairsWithNoActionLeftRingsAndSendsThePlayerToClass()
    {
        // The player starts downstairs at yard time. After four seconds she is on her
        // before-the-bell line.
        mPlayer = World.Build(TimeOfDay.SchoolYardTime, Room.Downstairs, Room.SchoolYard);
        World.AddNpc<LunchLady>("LunchLady", Room.Downstairs);
        World.Restart();
        World.Run(4f);
        Assert.Equal("No students in here before the bell.", World.Line);
        // Zeroing the actions before the confirm sends the talk down the no-actions path: the
        // bell, AnimState, then the send-to-class line.
        Env.currentActions = 0;
        World.Confirm(0.5f);
        Assert.Contains("Bell", AudioSource.playLog);
        Assert.Equal(PlayerState.AnimState, mPlayer.GetPlayerState());
        World.Run(1.5f);
        Assert.Equal("There's the bell. Go to class.", World.Line);
        World.Confirm(1f);
        World.Confirm(0.5f);
        // After the last two confirms, Env.changing shows that the move to the next time of day
        // has begun.
        Assert.True(Env.changing);
    }

    [Fact]
    public void MadisonOpensTheLairAndHandsOverTheController()
    {
        mPlayer = World.Build(TimeOfDay.LairTime, Room.Lair);
        Madison madison = World.AddNpc<Madison>("Madison", Room.Lair);
        World.Restart();
        // Restart alone gives exactly one PennyController and makes Madison the player's
        // interactable, with her first line showing.
        Assert.Single(Env.inventory, i => i == Item.PennyController);
        Assert.Same(madison, mPlayer.GetInteractable());
        Assert.Equal("You made it down here.", World.Line);
    }

    [Fact]
    public void OzzyWithoutInhalerComesIntoRecessToThePlayer()
    {
        mPlayer = World.Build(TimeOfDay.RecessTime, Room.Recess, Room.Cafeteria);
        Ozzy ozzy = World.AddNpc<Ozzy>("Ozzy", Room.Cafeteria);
        // With TookInhaler set, Ozzy is moved from the cafeteria into recess looking worried, and
        // the player is held in AnimState while he walks over.
        World.Restart(Flag.TookInhaler);
        Assert.Equal(Room.Recess, ozzy.GetCurrentRoom());
        Assert.Equal((int)FacialExpression.Worried, ozzy.GetAnimator().GetInteger("Expression"));
        Assert.Equal(PlayerState.AnimState, mPlayer.GetPlayerState());
        World.Run(2f);
        Assert.Equal(20, ozzy.GetCurrentConversation().NodeID);
        Assert.Equal("Where's my inhaler?", World.Line);
        // He stops about 0.2 units from the player, checked with a small margin either side.
        Assert.InRange(Vector3.Distance(ozzy.transform.position, mPlayer.transform.position), 0.19f, 0.21f);
    }

    [Fact]
    public void OzzyTakesStallOneWhileThePlayerStandsAtAnotherThing()
    {
        mPlayer = World.Build(TimeOfDay.LunchTime, Room.BathroomBoy, Room.Downstairs, Room.Cafeteria);
        Ozzy ozzy = World.AddNpc<Ozzy>("Ozzy", Room.Downstairs);
        // Stall 1 opens at node 40 and carries one alternate sprite named Closed. That sprite is
        // expected to show once Ozzy has taken the stall.
        ObjectInteractable stall1 = World.AddObject("BoysStall1", Room.BathroomBoy, 40);
        stall1.alternateSprites = new[] { new Sprite { name = "Closed" } };
        ObjectInteractable stall2 = World.AddObject("BoysStall2", Room.BathroomBoy, 0);
        World.Add<BoxCollider2D>("OnionMonstermonCard");
        World.Restart();
        // The player is standing at stall 2 when slot 3 runs, so Ozzy's scene plays while the
        // player is busy elsewhere and still leaves the player in WalkState.
        mPlayer.SendMessage("OnTriggerEnter2D", stall2.GetComponent<BoxCollider2D>());
        SpendActionFor(3, 4f);
        Assert.Equal(Room.BathroomBoy, ozzy.GetCurrentRoom());
        Assert.Equal(PlayerState.WalkState, mPlayer.GetPlayerState());
        Assert.Equal("Closed", stall1.GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(Env.ContainsFlag(Flag.OzzyUsedBathroom));
    }

    [Fact]
    public void PennyEndsTheSchoolYardInTheSideYard()
    {
        mPlayer = World.Build(TimeOfDay.SchoolYardTime, Room.SideYard, Room.SchoolYard, Room.Downstairs);
        Penny penny = World.AddNpc<Penny>("Penny", Room.SchoolYard);
        World.Restart();
        // The slot is queued on the downstairs event manager even though Penny starts in the
        // school yard.
        Assert.Equal(1, Env.GetRoomEventManager(Room.Downstairs).GetRoomActionNumber(4));
        SpendActionFor(4, 1.2f);
        Assert.Equal(Room.SideYard, penny.GetCurrentRoom());
        // She is placed exactly on the side yard's entry marker from the school yard.
        Assert.Equal(From(Room.SideYard, Room.SchoolYard), penny.transform.localPosition);
        Assert.Equal("Hey, you!", World.Line);

        World.Run(1f);
        // After her first line, a wait and a confirm move her on to node 1.
        World.Confirm(2f);
        Assert.Equal(1, penny.GetCurrentConversation().NodeID);
        Assert.Equal("Class is starting. Go inside.", World.Line);
    }

    [Fact]
    public void ScienceTeacherWalksThroughTheCafeteriaToScience()
    {
        mPlayer = World.Build(TimeOfDay.LunchTime, Room.Cafeteria, Room.Lounge, Room.ScienceClassroom, Room.Upstairs);
        ScienceTeacher teacher = World.AddNpc<ScienceTeacher>("ScienceTeacher", Room.Lounge);
        // DannerStartedMission starts him at node 10 and queues cafeteria slot 2.
        World.Restart(Flag.DannerStartedMission);
        Assert.Equal(10, teacher.GetCurrentConversation().NodeID);
        Assert.Equal(1, Env.GetRoomEventManager(Room.Cafeteria).GetRoomActionNumber(2));
        SpendActionFor(2, 0.5f);
        Assert.Equal(Room.Cafeteria, teacher.GetCurrentRoom());
        Assert.Equal(PlayerState.AnimState, mPlayer.GetPlayerState());
        // The player is held in AnimState while he crosses, and gets WalkState back once he stands
        // at the science room's entry from upstairs.
        World.Run(3f);
        Assert.Equal(Room.ScienceClassroom, teacher.GetCurrentRoom());
        Assert.Equal(From(Room.ScienceClassroom, Room.Upstairs), teacher.transform.localPosition);
        Assert.Equal(PlayerState.WalkState, mPlayer.GetPlayerState());
    }

    [Fact]
    public void TeacherComesToTheGymToEndSupport()
    {
        mPlayer = World.Build(TimeOfDay.SupportTime, Room.Gym, Room.DumbClassroom, Room.Downstairs);
        Teacher teacher = World.AddNpc<Teacher>("Teacher", Room.DumbClassroom);
        World.Restart(Flag.TeacherSnap1);
        // TeacherSnap1 makes the restart fire Snap1 and then GymFace on his animator, in that
        // order.
        Assert.Equal(new[] { "Snap1", "GymFace" }, teacher.GetAnimator().triggers);
        SpendActionFor(4, 1.2f);
        Assert.Equal(Room.Gym, teacher.GetCurrentRoom());
        Assert.Equal(From(Room.Gym, Room.Downstairs), teacher.transform.localPosition);
        Assert.Equal(101, teacher.GetCurrentConversation().NodeID);
        Assert.Equal("Support is over.", World.Line);
    }

    [Theory]
    [InlineData(Flag.TedCompletedMorningTime, 10)]
    [InlineData(Flag.FelixCompletedSchoolYard, 26)]
    public void TedAtLunchCallsFelixOverOnceHisMorningIsDone(Flag flag, int node)
    {
        mPlayer = World.Build(TimeOfDay.LunchTime, Room.Cafeteria);
        Ted ted = World.AddNpc<Ted>("Ted", Room.Cafeteria);
        // Felix is a plain NPCBehavior, and only his position is checked.
        NPCBehavior felix = World.AddNpc<NPCBehavior>("Felix", Room.Cafeteria);
        World.Restart(flag);
        Assert.Equal(node, ted.GetCurrentConversation().NodeID);
        // Only the node 10 case calls Felix over. In the FelixCompletedSchoolYard case Ted stays
        // at the origin at node 26 and the player has no interactable.
        if (node != 10)
        {
            Assert.Equal(Vector3.zero, ted.transform.localPosition);
            Assert.Null(mPlayer.GetInteractable());
            return;
        }
        Assert.Equal(new Vector3(-0.228f, -1.068f), ted.transform.localPosition);
        Assert.Equal("Felix, over here!", World.Line);
        World.Run(1f);
        World.Confirm(2f);
        // Felix ends at x 1.266 on Ted's y of -1.068, and Ted moves on to node 11.
        Assert.Equal(new Vector3(1.266f, -1.068f), felix.transform.localPosition);
        Assert.Equal(11, ted.GetCurrentConversation().NodeID);
        Assert.Equal("Felix is here.", World.Line);
    }
}
