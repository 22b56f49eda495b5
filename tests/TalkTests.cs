/*
 * Drives a talk with Lily and one with Felix: a line typing out, options showing their cost, lock
 * and item, confirming an option to pay and move the talk on, and Pause skipping ahead. StartTalk
 * builds the cafeteria with 5 money, the gum and the CindyDead flag, then walks the player into
 * Lily. The option locks asserted below follow from that state. Each test then presses Confirm or
 * picks an option through World and reads the dialogue text, the node ID, the player state and the
 * EnvironmentController's money, actions and flags.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TalkTests : EngineTest
{
    PlayerController mPlayer;
    NPCBehavior mLily;

    static OptionBehavior Option(int i) => GameObject.Find("Option" + i).GetComponent<OptionBehavior>();

    void StartTalk()
    {
        mPlayer = World.Build(TimeOfDay.MorningTime, Room.Cafeteria);
        EnvironmentController.Instance.GetMoney(5);
        EnvironmentController.Instance.GetItem(Item.Gum);
        EnvironmentController.Instance.AddFlag(Flag.CindyDead);
        mLily = World.AddNpc<NPCBehavior>("Lily", Room.Cafeteria);
        World.Run(0.1f);
        mPlayer.SendMessage("OnTriggerEnter2D", mLily.GetComponent<BoxCollider2D>());
    }

    [Fact]
    public void LineTypesOutAndOptionsShowTheirLocks()
    {
        StartTalk();
        // Half a second into the first line only the first few characters show.
        World.Confirm(0.5f);
        TextMeshProUGUI text = GameObject.Find("DialoguePanel/Text").GetComponent<TextMeshProUGUI>();
        Assert.Equal("Hi, <color=yellow>Lily</color> here.", text.text);
        Assert.Equal(PlayerState.DialogueState, mPlayer.GetPlayerState());
        Assert.InRange(text.maxVisibleCharacters, 1, 3);
        World.Run(0.4f);
        Assert.Equal(3, text.maxVisibleCharacters);   // held at the '~' pause
        World.Run(2f);
        // Once every character shows, the options open.
        Assert.Equal(text.textInfo.characterCount, text.maxVisibleCharacters);
        Assert.Equal(PlayerState.OptionState, mPlayer.GetPlayerState());

        // The pay option shows its cost in the current culture's currency format, plus the action
        // icon.
        Assert.Equal("Pay (-" + 2f.ToString("c2") + ")", Option(1).optionText.text);
        Assert.True(Option(1).actionIcon.enabled);
        // Option 2 is locked with empty text; option 4 is open and shows its item icon.
        Assert.False(Option(2).selectable.interactable);
        Assert.Equal("", Option(2).optionText.text);
        Assert.False(Option(3).selectable.interactable);
        Assert.True(Option(4).selectable.interactable);
        Assert.True(Option(4).itemIcon.enabled);
        Assert.False(Option(5).selectable.interactable);
    }

    [Fact]
    public void ConfirmingOptionsPaysMovesAndRunsJumpFunction()
    {
        StartTalk();
        World.Confirm(3f);
        // Choosing locked option 2 leaves the talk at node 0 with the options still open.
        World.Choose(2, 1f);
        Assert.Equal(0, mLily.GetCurrentConversation().NodeID);
        Assert.Equal(PlayerState.OptionState, mPlayer.GetPlayerState());

        // Option 1 pays 2 (5 down to 3), spends one action (5 down to 4), sets PaidLabFee and
        // moves to node 1.
        World.Choose(1, 2f);
        Assert.Equal(1, mLily.GetCurrentConversation().NodeID);
        Assert.Equal(3f, EnvironmentController.Instance.money);
        Assert.Equal(4, EnvironmentController.Instance.currentActions);
        Assert.True(EnvironmentController.Instance.ContainsFlag(Flag.PaidLabFee));

        Assert.Equal("null", EnvironmentController.Instance.GetFollowerName());
        // Confirming node 1 reaches the jump at node 2, which makes Lily follow and ends the talk.
        World.Confirm(1f);
        Assert.Equal("Lily", EnvironmentController.Instance.GetFollowerName());
        Assert.Equal(2, mLily.GetCurrentConversation().NodeID);
        Assert.Equal(PlayerState.WalkState, mPlayer.GetPlayerState());
    }

    [Fact]
    public void PauseInATalkSkipsToTheLineThatRunsAScene()
    {
        mPlayer = World.Build(TimeOfDay.RecessTime, Room.Recess);
        Felix felix = World.AddNpc<Felix>("Felix", Room.Recess);
        World.Run(0.1f);
        // Starting at node 110, Pause jumps to node 115, the line that runs a scene, and opens its
        // options.
        felix.SetCurrentConversation(110);
        mPlayer.SendMessage("OnTriggerEnter2D", felix.GetComponent<BoxCollider2D>());
        World.Confirm(0.1f);
        World.Input.PressButton("Pause");
        World.Run(0.5f);
        Assert.Equal("Everyone inside.", World.Line);
        Assert.Equal(115, felix.GetCurrentConversation().NodeID);
        Assert.Equal(PlayerState.OptionState, mPlayer.GetPlayerState());
    }
}
