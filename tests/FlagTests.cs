/*
 * Each test sets a story flag through an NPC's dialogue in one time of day. It then sets the
 * WorldEventManager's time to the next time of day and restarts the world to check how that flag
 * changes the NPCs. Restart is what applies the new time, so it must come after the time is
 * changed.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// A story flag set by the shipped option that makes it true, read at the next time of day.
/// </summary>
public class FlagTests : EngineTest
{
    [Fact]
    public void GivingTedGumInTheYardKeepsHimFromTheToysInTheMorning()
    {
        // The yard is where Ted is met, and the classroom with its teacher, kids and toys is where
        // the morning plays out.
        PlayerController player = World.Build(TimeOfDay.SchoolYardTime, Room.DumbClassroom, Room.SchoolYard);
        Ted ted = World.AddNpc<Ted>("Ted", Room.SchoolYard);
        World.AddNpc<NPCBehavior>("Felix", Room.SchoolYard);
        World.AddNpc<Teacher>("Teacher", Room.DumbClassroom);
        NPCBehavior cindy = World.AddNpc<NPCBehavior>("Cindy", Room.DumbClassroom);
        World.AddNpc<NPCBehavior>("Ozzy", Room.DumbClassroom);
        foreach (string toy in new[] { "Doll", "DumbClassroomToyCar", "DumbClassroomDestructotron" })
            World.Add<SpriteRenderer>(toy, GameObject.Find("DumbClassroom").transform);
        World.Restart();
        EnvironmentController env = EnvironmentController.Instance;
        // The gum must be in the inventory before the talk so that the offer of gum can be made.
        env.GetItem(Item.Gum);

        player.SendMessage("OnTriggerEnter2D", ted.GetComponent<BoxCollider2D>());
        World.Confirm(1.5f);
        Assert.Equal("Got any gum?", World.Line);
        // Option 1 hands over the gum: Ted answers "Watch this." and TedStartedMission is set.
        World.Choose(1, 1.5f);
        Assert.Equal("Watch this.", World.Line);
        Assert.True(env.ContainsFlag(Flag.TedStartedMission));

        // The morning: the teacher opens class and sends the kids to the toys; Ted stays put.
        GameObject.Find("World").GetComponent<WorldEventManager>().time = TimeOfDay.MorningTime;
        World.Restart();
        Assert.Equal("Free time. Go play with the toys.", World.Line);
        // The positions are recorded here and compared after the teacher's line is confirmed.
        // Cindy should have moved, while Ted, whose flag is set, should stay where he was.
        Vector3 tedAt = ted.transform.localPosition;
        Vector3 cindyAt = cindy.transform.localPosition;
        World.Run(2f);
        World.Confirm(4f);
        Assert.NotEqual(cindyAt, cindy.transform.localPosition);
        Assert.Equal(tedAt, ted.transform.localPosition);
    }

    [Fact]
    public void CindyToldBillyNeedsHerInTheYardWaitsInTheGirlsRoomAtLunch()
    {
        PlayerController player = World.Build(TimeOfDay.SchoolYardTime, Room.SchoolYard, Room.BathroomGirl);
        Cindy cindy = World.AddNpc<Cindy>("Cindy", Room.SchoolYard);
        // The world restarts with BillyStartedMission already set, so Cindy can be asked for help
        // in the yard.
        World.Restart(Flag.BillyStartedMission);

        player.SendMessage("OnTriggerEnter2D", cindy.GetComponent<BoxCollider2D>());
        World.Confirm(1.5f);
        Assert.Equal("Morning.", World.Line);
        // Option 1 recruits her, which sets BillyRecruitedCindy.
        World.Choose(1, 1.5f);
        Assert.True(EnvironmentController.Instance.ContainsFlag(Flag.BillyRecruitedCindy));

        GameObject.Find("World").GetComponent<WorldEventManager>().time = TimeOfDay.LunchTime;
        World.Restart();
        // After the restart at lunch, Cindy starts in the girls' bathroom.
        Assert.Equal(Room.BathroomGirl, cindy.GetCurrentRoom());
    }
}
