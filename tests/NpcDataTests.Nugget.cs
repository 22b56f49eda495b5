/*
 * Nugget's cave played through his dialogue data, as the jump into his hole starts it: his cave
 * events are queued, then the room fades to the cave. The cave gets a circle of 50 card sprites
 * and five torches with unlit lights. The test checks that node 0 is shown and that after
 * confirming it the cards show. About 5.5 s later the torches are lit and Nugget is at node 5.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Nugget's cave played through his shipped dialogue data.
/// </summary>
public partial class NpcDataTests
{
    [Fact]
    public void NuggetsCaveTalkSummonsTheCardsAndNuggetTalksAtFive()
    {
        PlayerController player = World.Build(TimeOfDay.RecessTime, Room.Recess, Room.NuggetCave);
        Nugget nugget = World.AddNpc<Nugget>("Nugget", Room.NuggetCave);
        Transform circle = World.Make("MonstermonCircle", GameObject.Find("NuggetCave").transform).transform;
        for (int i = 0; i < 50; i++)
            World.Add<SpriteRenderer>("Card" + i, circle).transform.localPosition = new Vector3(i * 0.01f, 0.5f);
        circle.gameObject.AddComponent<MonstermonCircle>();
        for (int i = 0; i < 5; i++)
        {
            GameObject torch = World.Make("Torch" + i);
            torch.AddComponent<ParticleSystem>();
            World.Add<Light>("Light", torch.transform).enabled = false;
        }
        World.Run(0.8f);

        // As the jump into his hole does it: his cave talk is queued, then the cave fades in.
        nugget.AddNuggetCaveEvents();
        // The events are queued first and the room fade comes second, and after 3 s node 0's text
        // is on screen.
        EnvironmentController.Instance.FadeOutRoom(Room.NuggetCave);
        World.Run(3f);
        Assert.Equal(Room.NuggetCave, EnvironmentController.currentRoom);
        Assert.Equal(0, nugget.GetCurrentConversation().NodeID);
        Assert.Equal(nugget.GetCurrentConversation().DialogueText, World.Line);

        World.Confirm(1f);
        // Confirming node 0 brings the first card to full alpha, while the talk stays on node 0.
        Assert.Equal(1f, circle.GetChild(0).GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(0, nugget.GetCurrentConversation().NodeID);

        World.Run(5.5f);
        Assert.True(GameObject.Find("Torch4").GetComponentInChildren<Light>().enabled);
        // After 5.5 s the fifth torch's light is lit, Nugget is at node 5 and is the player's
        // interactable again, and that node's text is shown.
        Assert.Equal(5, nugget.GetCurrentConversation().NodeID);
        Assert.Same(nugget, player.GetInteractable());
        Assert.Equal(nugget.GetCurrentConversation().DialogueText, World.Line);
    }
}
