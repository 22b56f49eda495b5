/*
 * A card battle against Buggs started from his dialogue: with a deck in the save, his first option
 * at node 70 needs the deck and starts the Monstermon scene. The board is then left unbuilt, and a
 * bare manager runs its private Victory coroutine by reflection. After the stop, Buggs resumes at
 * node 450, and confirming through that node stores card 43 in the save and returns him to node
 * 70.
 */
using System.Collections;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A card battle against Buggs through his shipped dialogue: the option locked by the deck starts
/// it, and after a won battle his node 450 unlocks his card in the save.
/// </summary>
public partial class NpcDataTests
{
    [Fact]
    public void DeckOptionStartsTheBattleAndAWinUnlocksBuggsCard()
    {
        SaveData save = new SaveData(0);
        for (int i = 0; i < 10; i++) save.deck[i] = i;
        save.SaveGame();
        PlayerController player = World.Build(TimeOfDay.RecessTime, Room.DumbClassroom);
        GameObject.Find("Main Camera").AddComponent<SimpleBlit>().TransitionMaterial = new Material();
        // The unlock pop-up gets a notice, an image, a text and one sprite per card id from 0 to
        // 49, so whichever card is unlocked has a sprite to show.
        MonstermonUnlockPanel popUp = World.Add<MonstermonUnlockPanel>("MonstermonUnlockPanel");
        popUp.notice = World.Add<RectTransform>("Notice", popUp.transform);
        popUp.image = World.Add<Image>("Image", popUp.transform);
        popUp.text = World.Add<Text>("Text", popUp.transform);
        popUp.sprites = new Sprite[50];
        for (int i = 0; i < 50; i++) popUp.sprites[i] = new Sprite { name = "Card" + i };
        Buggs buggs = World.AddNpc<Buggs>("Buggs", Room.DumbClassroom);
        World.Restart();

        player.SendMessage("OnTriggerEnter2D", buggs.GetComponent<BoxCollider2D>());
        World.Confirm(3f);
        Assert.Equal(70, buggs.GetCurrentConversation().NodeID);
        DialogueTree.DialogueOption battle = buggs.GetCurrentOptions()[0];
        Assert.Equal(Item.Deck, battle.ItemToUse);
        // The option has to be interactable here, since the deck saved above is in the save.
        Assert.True(GameObject.Find("Option1").GetComponent<OptionBehavior>().selectable.interactable);
        World.Choose(1, 1.5f);
        Assert.Equal("Buggs", NPCManager.instance.monstermonOpponent);
        Assert.Equal("Monstermon", SceneManager.GetSceneAt(SceneManager.sceneCount - 1).name);

        // The battle's end as the game manager plays it on a win; the board itself is not built.
        GameObject board = World.Make("MonstermonBoard");
        board.SetActive(false);
        // The board stays inactive, so the manager's Awake never runs, and only the fields that
        // the result screen uses are set.
        Monstermon_GameManager game = board.AddComponent<Monstermon_GameManager>();
        game.txtResult = World.Add<TextMeshProUGUI>("Result", board.transform);
        game.txtResultDesc = World.Add<TextMeshProUGUI>("ResultDesc", board.transform);
        game.panelResult = World.Add<Image>("PanelResult", board.transform);
        game.menuResult = World.Make("MenuResult", board.transform);
        game.bDone = World.Make("Done", board.transform);
        game.eventSystem = EventSystem.current;
        BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        // The opponent's name is set to Buggs so that the win is counted for him.
        typeof(Monstermon_GameManager).GetField("opponentName", hidden).SetValue(game, "Buggs");
        // A coroutine cannot be started on a component of an inactive object, so Victory runs on
        // Buggs, who is active.
        buggs.StartCoroutine((IEnumerator)typeof(Monstermon_GameManager).GetMethod("Victory", hidden).Invoke(game, null));
        World.Run(0.6f);
        game.StopPlayingMonstermon();
        World.Run(1.5f);
        Assert.Equal(450, buggs.GetCurrentConversation().NodeID);
        Assert.Same(buggs, player.GetInteractable());
        // The battle alone does not store the card: the save only changes once node 450 has been
        // confirmed through.
        Assert.False(new SaveData().LoadSave(0).Monstermon[43]);

        World.Confirm(3f);
        World.Confirm(0.5f);
        Assert.True(new SaveData().LoadSave(0).Monstermon[43]);
        Assert.Equal(70, buggs.GetCurrentConversation().NodeID);
    }
}
