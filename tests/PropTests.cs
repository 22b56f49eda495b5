/*
 * Checks props and the camera inside rooms: the woods maze, Monty's laser cannon, the camera
 * clamped to room bounds, and the dodgeball. Each test builds the scene with World.Build and adds
 * the prop's objects by hand. It runs one second for the scene to start, then calls the prop's
 * methods directly. It reads the current room, the player state, animator triggers or
 * AudioSource.playLog.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PropTests : EngineTest
{
    [Fact]
    public void WoodsMazeSendsAWrongMoveBackAndTheRightEightToThePedestal()
    {
        // The player starts in Woods; SideYard is where a wrong move leads and Pedestal is where
        // the full path ends.
        World.Build(TimeOfDay.RecessTime, Room.Woods, Room.SideYard, Room.Pedestal);
        WoodsBehavior woods = World.Add<WoodsBehavior>("WoodsPaths", GameObject.Find("Woods").transform);
        World.Run(1f);   // the scene fades in and starts

        // A wrong first move fades the player out to SideYard and plays the Failed sound.
        woods.PlayerGoLeft();
        World.Run(2f);
        Assert.Equal(Room.SideYard, EnvironmentController.currentRoom);
        Assert.Contains("Failed", AudioSource.playLog);

        // After returning to the woods, the full path below starts again from its first move.
        EnvironmentController.Instance.FadeOutRoom(Room.Woods);
        World.Run(2f);
        Assert.Equal(Room.Woods, EnvironmentController.currentRoom);
        // The eight right moves in order; each gets 2.1 s for any fade to finish, and the loop
        // checks the player is still in the woods before each move.
        System.Action[] moves = { woods.PlayerGoUp, woods.PlayerGoLeft, woods.PlayerGoUp, woods.PlayerGoRight,
            woods.PlayerGoUp, woods.PlayerGoRight, woods.PlayerGoLeft, woods.PlayerGoUp };
        foreach (System.Action move in moves)
        {
            Assert.Equal(Room.Woods, EnvironmentController.currentRoom);
            move();
            World.Run(2.1f);
        }
        Assert.Equal(Room.Pedestal, EnvironmentController.currentRoom);
    }

    [Fact]
    public void LaserCannonKillsThePlayerWithItsDeathMessage()
    {
        PlayerController player = World.Build(TimeOfDay.LunchTime, Room.Cafeteria);
        Text message = World.AddDeathPanel().deathMessage;
        Monty monty = World.AddNpc<Monty>("Monty", Room.Cafeteria);
        GameObject cannon = World.Make("LaserCannon", monty.transform);
        cannon.AddComponent<Animator>();
        MontyLaserCannon laser = cannon.AddComponent<MontyLaserCannon>();
        laser.spawnPoint = World.Make("SpawnPoint", cannon.transform).transform;
        laser.laserBlastPrefab = World.Add<SpriteRenderer>("LaserBlast").gameObject;
        World.Run(1f);   // the scene fades in and starts

        // Sets the index the cannon's kill hands to the death panel; the message asserted at the
        // end is the text for it.
        monty.SetCannonDeathIndex(62);
        monty.OpenCannon();
        monty.FireCannon();
        Assert.Contains("Fire_Cannon", cannon.GetComponent<Animator>().triggers);
        laser.FireLaser();   // the fire animation's event
        // Within 0.2 s the blast has killed the player and set the head-explode trigger; the death
        // panel shows after a further 4.5 s.
        World.Run(0.2f);
        Assert.Equal(PlayerState.DeadState, player.GetPlayerState());
        Assert.Contains("HeadExplode", player.GetComponent<Animator>().triggers);
        World.Run(4.5f);
        Assert.True(message.transform.parent.gameObject.activeSelf);
        Assert.Equal("Monty's laser hit you.", message.text);
    }

    [Fact]
    public void CameraFollowsThePlayerInsideTheRoomBounds()
    {
        PlayerController player = World.Build(TimeOfDay.MorningTime, Room.Cafeteria);
        CameraController cam = Object.FindObjectOfType<CameraController>();
        Vector3 b = GameObject.Find("Cafeteria/CameraBounds").transform.position;
        float roomX = b.x;
        // Edges at x -2/2, y 1/-1 from the bounds; a view of half-size 1 and aspect 1 leaves the
        // centre x -1..1 and y -1/9..0 (the bottom is raised by the inventory strip).
        Assert.Equal(roomX - 1, cam.GetMinX(), 3);
        Assert.Equal(roomX + 1, cam.GetMaxX(), 3);

        // Inside the clamp, the camera centres on the player within a second.
        player.transform.position = b + new Vector3(0.5f, -0.05f);
        World.Run(1f);
        Assert.Equal(roomX + 0.5f, cam.transform.position.x, 2);
        Assert.Equal(b.y - 0.05f, cam.transform.position.y, 2);

        // Far outside the clamp the camera stops at the limits: maxX and the top b.y here, then
        // minX and the raised bottom b.y - 1/9.
        player.transform.position = b + new Vector3(10, 10);
        World.Run(1f);
        Assert.Equal(roomX + 1, cam.transform.position.x, 2);
        Assert.Equal(b.y, cam.transform.position.y, 2);
        player.transform.position = b + new Vector3(-10, -10);
        World.Run(1f);
        Assert.Equal(roomX - 1, cam.transform.position.x, 2);
        Assert.Equal(b.y - 1f / 9, cam.transform.position.y, 2);
    }

    [Fact]
    public void DodgeballThrownAtTedHitsHim()
    {
        World.Build(TimeOfDay.MorningTime, Room.Gym);
        Ted ted = World.AddNpc<Ted>("Ted", Room.Gym);
        GameObject ball = World.Make("Dodgeball", GameObject.Find("Gym").transform);
        ball.AddComponent<Rigidbody2D>();
        ball.AddComponent<CircleCollider2D>();
        ball.AddComponent<Dodgeball>();
        BoxCollider2D trigger = World.Add<BoxCollider2D>("TedTrigger", ted.transform);
        World.Run(1f);   // the scene fades in and starts

        // The ball meeting Ted's trigger child sets Ted's hit trigger and switches that trigger
        // object off.
        ball.SendMessage("OnTriggerEnter2D", trigger);
        Assert.Contains("IsGettingHit", ted.GetAnimator().triggers);
        Assert.False(trigger.gameObject.activeSelf);
    }
}
