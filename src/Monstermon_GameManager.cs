/*
 * Runs a card duel between the player and a computer opponent in its own scene. Each side holds a
 * three-card hand drawn from a ten-card deck, with Health Points capped at 10 and Mana capped at
 * 5. Control passes along a chain of coroutines, each starting the next: a turn, the played
 * Action, the other side's optional Reaction, resolution, then the other side's turn. UI buttons
 * call the public methods, which are gated by the shared flags isPlayerTurn, playerReacting,
 * playingCard and passingTurn. The card in play, its answering reaction, the block amount and the
 * last emptied hand slots are fields that each stage expects the previous one to have set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;

/// <summary>
/// Expects an AudioSource on the same GameObject and the UI references below to be assigned. The
/// hand-slot and mana-orb arrays must hold at least three and five entries, because loops index
/// them up to those counts.
/// </summary>
public class Monstermon_GameManager : MonoBehaviour
{
    public GameObject bTutorialConfirm;
    public GameObject menuQuit;
    public GameObject bResume;
    /// <summary>
    /// Debounce flag for stick or arrow input. It is set when Update asks SelectCardInHand to pick
    /// a card and cleared 0.1 seconds later by EnableSelectCardInHand, so held input does not
    /// reselect every frame.
    /// </summary>
    private bool selectingCardInHand;
    public Image previewCard;
    public GameObject menuTutorial;
    /// <summary>
    /// Scene card objects for the three hand slots, indexed like playerHand. An inactive slot
    /// object is how the code recognises an emptied slot on screen, and MovePlayerCardToHand places
    /// slots 0, 1 and 2 at x -230, 0 and 230.
    /// </summary>
    public GameObject[] playerHandObj = new GameObject[3];
    public GameObject[] opponentHandObj = new GameObject[3];
    /// <summary>
    /// Mana orbs. RefreshPlayerMana shows orb i exactly when playerMana is greater than i, so 3
    /// Mana lights orbs 0 to 2 and hides orbs 3 and 4.
    /// </summary>
    public GameObject[] playerManaObj = new GameObject[5];
    public GameObject[] opponentManaObj = new GameObject[5];
    public GameObject tutorialArrow;
    public TMP_Text txtTutorial;
    public TMP_Text txtTutorialConfirm;
    public AudioClip audioBlock;
    public TMP_Text txtBlock;
    public GameObject blockObj;
    public GameObject passManaObj;
    public TMP_Text txtPass;
    public Image panelResult;
    public GameObject bDone;
    /// <summary>
    /// Static so that code outside this scene can still read the result after the scene unloads. It
    /// is reset to false whenever a board is set up, and only Victory sets it to true.
    /// </summary>
    public static bool monstermonVictory;
    public TMP_Text txtResultDesc;
    public TMP_Text txtResult;
    public GameObject menuResult;
    public GameObject damagePop;
    public TMP_Text txtDamagePop;
    public AudioClip audioHeal;
    public AudioClip audioPlayCard;
    public AudioClip audioAttack;
    public AudioClip audioMana;
    public AudioClip audioDrawCard;
    public TMP_Text txtAnnounceTurn;
    public GameObject announceTurnObj;
    public GameObject buttonPass;
    public GameObject opponentDiscardObj;
    public GameObject playerDiscardObj;
    public EventSystem eventSystem;
    public GameObject playerHeart;
    public GameObject opponentHeart;
    public Animation opponentHeartAnim;
    public Animation playerHeartAnim;
    public TMP_Text txtOpponentThinking;
    public GameObject opponentThinkingObj;
    public GameObject playerDeckObj;
    public GameObject opponentDeckObj;
    public GameObject actionCardObj;
    public GameObject reactionCardObj;
    public TMP_Text txtPlayerDeckCount;
    public TMP_Text txtOpponentDeckCount;
    public TMP_Text txtPlayerHP;
    public TMP_Text txtOpponentHP;
    public Sprite cardBack;
    private bool opponentReacting;
    /// <summary>
    /// Top card of each side's discard pile, null until that side first discards. Discard, Heal and
    /// Mana_Discard conditions, and the opponent's choice of what to play, compare its color.
    /// </summary>
    private Monstermon playerDiscardCard;
    private Monstermon opponentDiscardCard;
    /// <summary>
    /// Card currently being resolved, whichever side played it. It is set when an Action is played,
    /// read by the reaction checks and the resolve coroutines, and set back to null once it reaches
    /// the discard pile.
    /// </summary>
    private Monstermon actionCard;
    /// <summary>
    /// Card played as a Reaction to actionCard. The resolve-reaction coroutines read its blockValue
    /// and then move it into the reacting side's discard pile.
    /// </summary>
    private Monstermon reactionCard;
    /// <summary>
    /// Result panel tints: red for Defeat, yellow for Victory.
    /// </summary>
    private Color colorRed = new Color(0.43529412f, 0.14509805f, 0.20392157f, 1f);
    private Color colorYellow = new Color(0.78431374f, 0.56078434f, 0.23137255f, 1f);
    /// <summary>
    /// Draw piles. The last list element is the top card, which DrawPlayerCard and DrawOpponentCard
    /// take and remove.
    /// </summary>
    private List<Monstermon> playerDeck = new List<Monstermon>();
    private List<Monstermon> opponentDeck = new List<Monstermon>();
    /// <summary>
    /// Cards held in the three hand slots, where a null entry is an empty slot. A turn that starts
    /// with all three slots null ends the game against that side.
    /// </summary>
    private Monstermon[] playerHand = new Monstermon[3];
    private Monstermon[] opponentHand = new Monstermon[3];
    /// <summary>
    /// GainPlayerMana and GainOpponentMana clamp Mana at 5. SubtractPlayerMana and
    /// SubtractOpponentMana do not clamp, so callers compare the cost against the current Mana
    /// first.
    /// </summary>
    private int playerMana;
    private int opponentMana;
    /// <summary>
    /// Health Points start at 10. Heals clamp at 10 and damage clamps at 0, and a side at 0 loses
    /// when the resolving coroutine checks after the discard.
    /// </summary>
    private int playerHP;
    private int opponentHP;
    /// <summary>
    /// Card art indexed by card id minus one, so card id 1 uses element 0. It is loaded from a
    /// sprite sheet in Resources during Awake, before any card is drawn.
    /// </summary>
    private Sprite[] cardSprite;
    private string opponentName;
    /// <summary>
    /// True from PlayerTurn2 until OpponentTurn starts. SelectCard and PassTurn only treat input as
    /// an Action or a turn pass while it is set.
    /// </summary>
    private bool isPlayerTurn;
    /// <summary>
    /// Set once a card is committed and reset at the start of each turn. It blocks a second
    /// SelectCard while the first card is still animating.
    /// </summary>
    private bool playingCard;
    /// <summary>
    /// Hand slot emptied by that side's most recent card. After resolution this slot is refilled
    /// from the deck.
    /// </summary>
    private int lastPlayerSlotPlayed;
    private int lastOpponentSlotPlayed;
    private AudioSource audioSource;
    /// <summary>
    /// True while the game waits for the player to answer the opponent's Action. It switches
    /// SelectCard to reaction mode and PassTurn to declining a reaction.
    /// </summary>
    private bool playerReacting;
    /// <summary>
    /// Block from the current reaction. A value of -1 reflects the Action's damage back at whoever
    /// played it, and 99 cancels the damage along with any swap, heal or mana-from-discard effect.
    /// Any other value is subtracted from the damage, with a floor of 0. It is reset to 0 when no
    /// reaction is played and after the opponent's Action resolves.
    /// </summary>
    private int totalBlock;
    /// <summary>
    /// Stops a second press of the pass button, or a card click, after the player has passed or
    /// declined. PlayerTurn2 and PlayerReaction clear it again.
    /// </summary>
    private bool passingTurn;
    private int tempCounter;
    /// <summary>
    /// Current tutorial page, from 1 to 8. ConfirmTutorial advances it and starts the game once it
    /// passes 8.
    /// </summary>
    private int tutorialStep;
    /// <summary>
    /// Read from the save when the save controller exists. While it is false, Awake shows the
    /// tutorial instead of dealing at once.
    /// </summary>
    private bool playedTutorial;

    /// <summary>
    /// Sets up the scene: resets the time scale, finds the input event system by name, applies the
    /// saved music volume and loads the card art. It then either starts the tutorial or loads the
    /// decks and deals. The card art has to be loaded before any card is drawn, because every draw
    /// looks up a sprite.
    /// </summary>
    private void Awake()
    {
        // Time scale is forced to 1 so that the WaitForSeconds delays that pace every coroutine
        // actually elapse.
        Time.timeScale = 1f;
        audioSource = GetComponent<AudioSource>();
        // EventSystem.current and the eventSystem field both point at the same object found by
        // name, and every selection call here goes through it. The lookup needs an object with
        // exactly that name to exist.
        EventSystem.current = GameObject.Find("Rewired Event System").GetComponent<EventSystem>();
        eventSystem = GameObject.Find("Rewired Event System").GetComponent<EventSystem>();

        // Both controllers are checked for presence so the scene can run on its own. Without the
        // save controller, playedTutorial stays false and the tutorial is shown.
        if (AudioController.instance)
        {
            GameObject.Find("MonstermonMusic").GetComponent<AudioSource>().volume = AudioController.instance.GetMusicVolume();
        }
        if (EnvironmentController.Instance)
        {
            playedTutorial = EnvironmentController.Instance.saveFile.playedMonstermonTutorial;
        }
        cardSprite = Resources.LoadAll<Sprite>("Art/Monstermon_Full_Art/MonstermonFinalSheet");

        if (!playedTutorial)
        {
            //Play tutorial
            if (EnvironmentController.Instance)
            {
                // The save is marked before the tutorial is finished, so leaving partway through
                // still counts as having seen it.
                EnvironmentController.Instance.saveFile.SetPlayedMonstermonTutorial();
            }
            tutorialStep = 1;
            menuTutorial.SetActive(true);
            Tutorial();
        }
        else
        {
            LoadSampleGame();
            InitializeGameBoard();
        }
    }

    /// <summary>
    /// Shows the page for tutorialStep. It sets the body text and button label, moves the pointer
    /// arrow or changes the preview card for that page, and gives controller focus to the confirm
    /// button. Any step outside 1 to 8 gets empty text and no layout change.
    /// </summary>
    private void Tutorial()
    {
        txtTutorial.text = GetTutorialText(tutorialStep);
        txtTutorialConfirm.text = GetTutorialConfirmText(tutorialStep);

        switch (tutorialStep)
        {
            case 1:
                previewCard.sprite = cardBack;
                break;
            case 2:
                // Arrow positions are local UI coordinates, chosen separately for steps 2 to 5.
                tutorialArrow.GetComponent<RectTransform>().localPosition = new Vector3(-645f, 213f, 0);
                tutorialArrow.SetActive(true);
                // Sprite 0 is the art for card id 1, which is the card the later tutorial text
                // talks about by name.
                previewCard.sprite = cardSprite[0];
                break;
            case 3:
                tutorialArrow.GetComponent<RectTransform>().localPosition = new Vector3(-623f, 173f, 0);
                break;
            case 4:
                tutorialArrow.GetComponent<RectTransform>().localPosition = new Vector3(-706f, -120f, 0);
                break;
            case 5:
                tutorialArrow.GetComponent<RectTransform>().localPosition = new Vector3(-706f, -201f, 0);
                break;
            case 6:
                tutorialArrow.SetActive(false);
                previewCard.gameObject.SetActive(false);
                break;
            case 7:
                previewCard.gameObject.SetActive(false);
                break;
            case 8:
                previewCard.gameObject.SetActive(false);
                break;
        }

        eventSystem.SetSelectedGameObject(bTutorialConfirm);
    }

    /// <summary>
    /// Handler for the confirm button. It hides the button, advances the page, and after page 8
    /// loads the decks and deals. EnableTutorialButton shows the button again after 0.4 seconds,
    /// which keeps a fast double press from skipping a page.
    /// </summary>
    public void ConfirmTutorial()
    {
        bTutorialConfirm.SetActive(false);
        audioSource.PlayOneShot(audioPlayCard);
        tutorialStep++;
        if (tutorialStep > 8)
        {
            playedTutorial = true;
            menuTutorial.SetActive(false);
            LoadSampleGame();
            InitializeGameBoard();
        }
        else
        {
            Tutorial();
        }

        // Runs after every press, including the last one.
        StartCoroutine(EnableTutorialButton());
    }
    IEnumerator EnableTutorialButton()
    {
        yield return new WaitForSeconds(0.4f);
        bTutorialConfirm.SetActive(true);
        eventSystem.SetSelectedGameObject(bTutorialConfirm);
    }

    /// <summary>
    /// Returns the body text for a tutorial page. Any page number outside 1 to 8 gives an empty
    /// string.
    /// </summary>
    private string GetTutorialText(int a)
    {
        string s = string.Empty;
        switch (a)
        {
            case 1:
                s = "Monstermon is a simple and fast paced card game! Try to defeat your opponent by reducing their Health Points to 0.";
                break;
            case 2:
                s = "This is the Monstermon's name.";
                break;
            case 3:
                s = "This is the Monstermon's type. This doesn't have any effect in the game, it's just for flavor!";
                break;
            case 4:
                s = "This is the Monstermon's Action. For 1 Mana, Celestial Slug will deal 2 damage to your opponent!";
                break;
            case 5:
                s = "This is the Monstermon's Reaction. You may play Reactions when your opponent plays a Monstermon on their turn. Reactions also cost mana, so be careful!";
                break;
            case 6:
                s = "These blue orbs are your Mana, which you use to play Actions and Reactions. At the start of your turn, you will gain 1, but you can only have a max of 5.";
                break;
            case 7:
                s = "During your turn you may Pass instead of playing a card to gain 1 additional Mana for a future turn!";
                break;
            case 8:
                s = "Now it's time to play! There are many Monstermon with interesting Actions and Reactions to discover. Good luck!";
                break;
        }

        return s;
    }

    /// <summary>
    /// Returns the label for the confirm button on each tutorial page. Pages outside 1 to 8 get an
    /// empty label.
    /// </summary>
    private string GetTutorialConfirmText(int a)
    {
        string s = string.Empty;
        switch (a)
        {
            case 1:
                s = "Okay.";
                break;
            case 2:
                s = "Got it.";
                break;
            case 3:
                s = "Neat!";
                break;
            case 4:
                s = "Okay.";
                break;
            case 5:
                s = "OKAY.";
                break;
            case 6:
                s = "YES.";
                break;
            case 7:
                s = "I UNDERSTAND!";
                break;
            case 8:
                s = "PLAY!";
                break;
        }
        return s;
    }

    /// <summary>
    /// Polls input every frame. Any nonzero horizontal or vertical axis while nothing is selected
    /// restores focus. While the quit menu is open focus goes to the resume button; otherwise
    /// SelectCardInHand picks a card in hand, rate-limited by selectingCardInHand.
    /// </summary>
    private void Update()
    {
        if (Input.GetAxisRaw("Horizontal") > 0 || Input.GetAxisRaw("Horizontal") < 0)
        {
            if (menuQuit.activeSelf)
            {
                if (eventSystem.currentSelectedGameObject == null)
                {
                    eventSystem.SetSelectedGameObject(bResume);
                }
            }
            else
            {
                // The flag is set before the call so that further input in the next frames does
                // nothing until EnableSelectCardInHand clears it.
                if (eventSystem.currentSelectedGameObject == null && selectingCardInHand == false)
                {
                    selectingCardInHand = true;
                    SelectCardInHand();
                }
            }
        }
        if (Input.GetAxisRaw("Vertical") > 0 || Input.GetAxisRaw("Vertical") < 0)
        {
            if (menuQuit.activeSelf)
            {
                if (eventSystem.currentSelectedGameObject == null)
                {
                    eventSystem.SetSelectedGameObject(bResume);
                }
            }
            else
            {
                if (eventSystem.currentSelectedGameObject == null && selectingCardInHand == false)
                {
                    selectingCardInHand = true;
                    SelectCardInHand();
                }
            }
        }

        // Escape toggles the quit menu whatever phase the match is in. The coroutines keep running
        // underneath, because the time scale is not changed.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (menuQuit.activeSelf == true)
            {
                menuQuit.SetActive(false);
            }
            else
            {
                menuQuit.SetActive(true);
            }
        }
    }

    private void LoadGameData()
    {
    }

    /// <summary>
    /// Resets both sides to 10 HP and 5 Mana, hides every card, orb and overlay, shuffles both
    /// decks and starts the dealing coroutine. LoadSampleGame has to fill both decks first, because
    /// the shuffle takes ten cards from each deck.
    /// </summary>
    public void InitializeGameBoard()
    {
        // Cleared for each game so that a win from an earlier match is not read as this match's
        // result.
        monstermonVictory = false;
        opponentThinkingObj.SetActive(false);
        playerHP = 10;
        opponentHP = 10;
        playerMana = 5;
        opponentMana = 5;
        txtPlayerDeckCount.text = playerDeck.Count.ToString() + string.Empty;
        txtOpponentDeckCount.text = opponentDeck.Count.ToString() + string.Empty;
        damagePop.SetActive(false);
        actionCardObj.SetActive(false);
        reactionCardObj.SetActive(false);
        playerDiscardObj.SetActive(false);
        opponentDiscardObj.SetActive(false);
        buttonPass.SetActive(false);

        ShufflePlayerDeck();
        ShuffleOpponentDeck();

        // Disable all
        for (int i = 0; i < 5; i++)
        {
            playerManaObj[i].SetActive(false);
            opponentManaObj[i].SetActive(false);
            if (i < 3)
            {
                playerHandObj[i].SetActive(false);
                opponentHandObj[i].SetActive(false);
            }
        }
        txtPlayerHP.text = playerHP.ToString();
        txtOpponentHP.text = opponentHP.ToString();

        StartCoroutine(ShowStartingHands());
    }

    /// <summary>
    /// Deal animation. It lights five orbs per side in step, draws three cards for the player and
    /// then three for the opponent, 0.15 seconds apart, and only then calls PlayerTurn, so the
    /// player always takes the first turn.
    /// </summary>
    IEnumerator ShowStartingHands()
    {
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < 5; i++)
        {
            audioSource.PlayOneShot(audioMana);
            playerManaObj[i].SetActive(true);
            opponentManaObj[i].SetActive(true);
            yield return new WaitForSeconds(0.15f);
        }
        for (int i = 0; i < 3; i++)
        {
            DrawPlayerCard(i);
            yield return new WaitForSeconds(0.15f);
        }
        for (int i = 0; i < 3; i++)
        {
            DrawOpponentCard(i);
            yield return new WaitForSeconds(0.15f);
        }
        PlayerTurn();
    }

    /// <summary>
    /// Slides a drawn card to its hand slot, at most 50 units per 0.01-second step. MoveTowards
    /// lands exactly on the target once it is within one step, so the equality test ends the loop.
    /// For example, a card 270 units away arrives on the sixth step, and that last step covers the
    /// remaining 20 units.
    /// </summary>
    IEnumerator MovePlayerCardToHand(GameObject obj, int i)
    {
        Vector3[] handPos = new Vector3[] { new Vector3(-230, 0, 0), new Vector3(0, 0, 0), new Vector3(230, 0, 0) };
        while (obj.transform.localPosition != handPos[i])
        {
            obj.transform.localPosition = Vector3.MoveTowards(obj.transform.localPosition, handPos[i], 50f);
            yield return new WaitForSeconds(0.01f);
        }
    }
    /// <summary>
    /// Same slide for the opponent's hand, whose slots sit at x -215, 0 and 215 and 20 units lower.
    /// </summary>
    IEnumerator MoveOpponentCardToHand(GameObject obj, int i)
    {
        Vector3[] handPos = new Vector3[] { new Vector3(-215, -20, 0), new Vector3(0, -20, 0), new Vector3(215f, -20, 0) };
        while (obj.transform.localPosition != handPos[i])
        {
            obj.transform.localPosition = Vector3.MoveTowards(obj.transform.localPosition, handPos[i], 50f);
            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Starts the player's turn unless all three hand slots are empty, in which case the player has
    /// nothing to play and loses. Slots only stay empty when a draw finds the deck exhausted, so a
    /// side loses once both its deck and its hand have run out.
    /// </summary>
    private void PlayerTurn()
    {
        int nullCounter = 0;
        for(int i = 0; i < 3; i++)
        {
            if (playerHand[i] == null)
            {
                nullCounter++;
            }
        }
        if (nullCounter == 3)
        {
            StartCoroutine(Defeat());
        }
        else
        {
            print("PlayerTurn");
            announceTurnObj.SetActive(true);
            announceTurnObj.GetComponent<Animation>().Play();
            txtAnnounceTurn.text = "Your Turn";
            StartCoroutine(PlayerTurn2());
        }
    }

    /// <summary>
    /// Adds HP with a ceiling of 10, so at 8 HP a heal of 4 gives 10, not 12. Heal actions call it
    /// with 4.
    /// </summary>
    private void HealPlayerHP(int a)
    {
        audioSource.PlayOneShot(audioHeal);
        playerHP += a;
        if (playerHP > 10)
        {
            playerHP = 10;
        }
        RefreshPlayerHP();
    }
    /// <summary>
    /// Opponent's version of HealPlayerHP, with the same ceiling of 10.
    /// </summary>
    private void HealOpponentHP(int a)
    {
        audioSource.PlayOneShot(audioHeal);
        opponentHP += a;
        if (opponentHP > 10)
        {
            opponentHP = 10;
        }
        RefreshOpponentHP();
    }

    private void RefreshPlayerHP()
    {
        txtPlayerHP.text = playerHP.ToString();
    }
    private void RefreshOpponentHP()
    {
        txtOpponentHP.text = opponentHP.ToString();
    }

    /// <summary>
    /// Adds Mana with a ceiling of 5 and redraws the orbs. For example, gaining 3 at 4 Mana gives
    /// 5.
    /// </summary>
    private void GainPlayerMana(int a)
    {
        audioSource.PlayOneShot(audioMana);
        playerMana += a;
        if (playerMana > 5)
        {
            playerMana = 5;
        }
        RefreshPlayerMana();
    }
    private void GainOpponentMana(int a)
    {
        audioSource.PlayOneShot(audioMana);
        opponentMana += a;
        if (opponentMana > 5)
        {
            opponentMana = 5;
        }
        RefreshOpponentMana();
    }

    /// <summary>
    /// Gives controller focus to the first active hand card, scanning left to right. This only
    /// happens when nothing is selected and the player can act, either on their own turn or while
    /// reacting.
    /// </summary>
    private void SelectCardInHand()
    {
        print("SelectCardInHand");
        if (eventSystem.currentSelectedGameObject == null)
        {
            if (isPlayerTurn == true || playerReacting == true)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (playerHandObj[i].activeSelf == true)
                    {
                        eventSystem.SetSelectedGameObject(playerHandObj[i]);
                        break;
                    }
                }

            }
        }
        // The debounce reset is scheduled even when no card was selected, so input is accepted
        // again after 0.1 seconds.
        StartCoroutine(EnableSelectCardInHand());
    }

    IEnumerator EnableSelectCardInHand()
    {
        yield return new WaitForSeconds(0.1f);
        selectingCardInHand = false;
    }

    /// <summary>
    /// Waits briefly so the turn banner can play, then opens the player's turn and resets the turn
    /// flags.
    /// </summary>
    IEnumerator PlayerTurn2()
    {
        yield return new WaitForSeconds(0.4f);
        isPlayerTurn = true;
        playingCard = false;
        passingTurn = false;
        // Below the cap the player gains the turn's 1 Mana and is shown the Pass +1 button. At 5
        // Mana nothing is gained and the pass button is not shown here, so the player has to play
        // a card.
        if (playerMana < 5)
        {
            GainPlayerMana(1);
            buttonPass.SetActive(true);
            txtPass.text = "Pass +1";
            passManaObj.SetActive(true);
        }
    }

    /// <summary>
    /// Opponent's turn and decision logic. If its hand is empty the player wins at once. Otherwise
    /// it gains 1 Mana below the cap and scans the three slots once, starting at a random slot and
    /// wrapping round, for an affordable card whose play conditions hold. A card that passes is
    /// paid for, moved to the board and handed to PlayerReaction. If no card passes, the opponent
    /// passes below 5 Mana, and at 5 Mana it is forced to play a card.
    /// </summary>
    IEnumerator OpponentTurn()
    {
        int nullCounter = 0;
        for (int i = 0; i < 3; i++)
        {
            if (opponentHand[i] == null)
            {
                nullCounter++;
            }
        }
        if (nullCounter == 3)
        {
            StartCoroutine(Victory());
        }
        else
        {
            print("OpponentTurn");
            opponentThinkingObj.SetActive(false);
            announceTurnObj.SetActive(true);
            announceTurnObj.GetComponent<Animation>().Play();
            txtAnnounceTurn.text = opponentName + "'s Turn";
            yield return new WaitForSeconds(0.4f);
            if (opponentMana < 5) { GainOpponentMana(1); }
            isPlayerTurn = false;
            playingCard = false;
            yield return new WaitForSeconds(1f);
            opponentThinkingObj.SetActive(false);
            // Local scan counter that counts the slots examined, so three checks cover every slot
            // once.
            int tempCounter = 0;
            // Random.Range with integers excludes the upper bound, so the start slot is 0, 1 or 2.
            // A start at slot 2 examines slots 2, 0 and 1 in that order.
            int randomCard = Random.Range(0, 3);
            bool willUseCard = false;
            while (tempCounter < 3)
            {
                tempCounter++;
                if (opponentHand[randomCard] != null && opponentHand[randomCard].action.cost <= opponentMana)
                {
                    willUseCard = true;
                    // The opponent holds back a swap card that would not help it. It only swaps HP
                    // when it has less HP than the player, and only swaps Mana when it has less
                    // Mana.
                    if (opponentHand[randomCard].action.condition != null && opponentHand[randomCard].action.condition[0] == "SwapHP" && opponentHP >= playerHP)
                    {
                        willUseCard = false;
                    }
                    if (opponentHand[randomCard].action.condition != null && opponentHand[randomCard].action.condition[0] == "SwapMana" && opponentMana >= playerMana)
                    {
                        willUseCard = false;
                    }
                    // A mana-from-discard card is held back at 4 or more Mana, when there is no
                    // discard, or when the discard's color is not the one that card's action id
                    // rewards.
                    if (opponentHand[randomCard].action.condition != null && opponentHand[randomCard].action.condition[0] == "Mana_Discard")
                    {
                        if (opponentMana >= 4)
                        {
                            willUseCard = false;
                        }
                        if (opponentDiscardCard == null)
                        {
                            willUseCard = false;
                        }
                        else if (opponentHand[randomCard].action.id == 24)
                        {
                            if (opponentDiscardCard.color != "Red") { willUseCard = false; }
                        }
                        else if (opponentHand[randomCard].action.id == 25)
                        {
                            if (opponentDiscardCard.color != "Blue") { willUseCard = false; }
                        }
                        else if (opponentHand[randomCard].action.id == 26)
                        {
                            if (opponentDiscardCard.color != "Green") { willUseCard = false; }
                        }
                    }
                    // A heal card is held back at 8 HP or more, when there is no discard, or when
                    // the discard's color is not the one that card's action id needs.
                    if (opponentHand[randomCard].action.condition != null && opponentHand[randomCard].action.condition[0] == "Heal")
                    {
                        if (opponentHP >= 8)
                        {
                            willUseCard = false;
                        }
                        if (opponentDiscardCard == null)
                        {
                            willUseCard = false;
                        }
                        else if (opponentHand[randomCard].action.id == 18)
                        {
                            if (opponentDiscardCard.color != "Red") { willUseCard = false; }
                        }
                        else if (opponentHand[randomCard].action.id == 19)
                        {
                            if (opponentDiscardCard.color != "Blue") { willUseCard = false; }
                        }
                        else if (opponentHand[randomCard].action.id == 20)
                        {
                            if (opponentDiscardCard.color != "Green") { willUseCard = false; }
                        }
                    }
                    print("willUseCard: " + willUseCard.ToString());
                    print("opponentHand[randomCard]: " + opponentHand[randomCard].name);
                    if (willUseCard == true && opponentHand[randomCard] == null) { willUseCard = false; }
                    if (willUseCard == true)
                    {
                        SubtractOpponentMana(opponentHand[randomCard].action.cost);
                        lastOpponentSlotPlayed = randomCard;
                        actionCard = opponentHand[randomCard];
                        // The card object is parked far off-screen before it is activated, and it
                        // is refreshed before being placed over the hand slot, so it never appears
                        // at an old position or with old art.
                        actionCardObj.transform.position = new Vector3(9999, 9999, 9999);
                        actionCardObj.SetActive(true);
                        actionCardObj.SendMessage("RefreshCardInfo", new MonstermonInfo(actionCard, cardSprite[actionCard.id - 1]));
                        actionCardObj.transform.position = opponentHandObj[randomCard].transform.position;
                        opponentHandObj[randomCard].SetActive(false);
                        opponentHand[randomCard] = null;
                        audioSource.PlayOneShot(audioPlayCard);
                        // Slides the card to the board centre at 30 units per step. The exact
                        // equality test ends the loop because MoveTowards snaps onto the target.
                        while (actionCardObj.transform.localPosition != new Vector3(0, 78, 0))
                        {
                            actionCardObj.transform.localPosition = Vector3.MoveTowards(actionCardObj.transform.localPosition, new Vector3(0, 78, 0), 30f);
                            yield return new WaitForSeconds(0.01f);
                        }
                        // Control passes to the player's reaction window. The break leaves the
                        // scan with willUseCard still true, so the pass logic below is skipped.
                        StartCoroutine(PlayerReaction());
                        break;
                    }
                    else
                    {
                        print("Will Not Use Card.");
                    }
                }
                randomCard++;
                if (randomCard > 2)
                {
                    randomCard = 0;
                }
            }
            // Reached when no slot passed. Below 5 Mana the opponent passes for the extra Mana. At
            // the cap it cannot pass, so it plays the first non-empty slot from slot 0 without
            // checking any conditions.
            if (tempCounter == 3 && willUseCard == false)
            {
                print("Opponent Preferred to not play a card.");
                if (opponentMana < 5)
                {
                    OpponentPassTurn();
                }
                else
                {
                    // OPPONENT FORCED TO PLAY A CARD
                    print("OPPONENT FORCED to play a card.");
                    randomCard = 0;
                    while (true)
                    {
                        if (opponentDeck.Count == 0 && opponentHand[0] == null && opponentHand[1] == null && opponentHand[2] == null) { Victory(); break; }
                        // Card id 0 is the placeholder that GetMonstermon builds for unknown ids,
                        // so such entries are skipped here.
                        if (opponentHand[randomCard] != null && opponentHand[randomCard].id != 0)
                        {
                            print("Will Use Card! tempCounter: " + tempCounter);
                            SubtractOpponentMana(opponentHand[randomCard].action.cost);
                            lastOpponentSlotPlayed = randomCard;
                            actionCard = opponentHand[randomCard];
                            actionCardObj.transform.position = new Vector3(9999, 9999, 9999);
                            actionCardObj.SetActive(true);
                            actionCardObj.SendMessage("RefreshCardInfo", new MonstermonInfo(actionCard, cardSprite[actionCard.id - 1]));
                            actionCardObj.transform.position = opponentHandObj[randomCard].transform.position;
                            opponentHandObj[randomCard].SetActive(false);
                            opponentHand[randomCard] = null;
                            audioSource.PlayOneShot(audioPlayCard);
                            while (actionCardObj.transform.localPosition != new Vector3(0, 54, 0))
                            {
                                actionCardObj.transform.localPosition = Vector3.MoveTowards(actionCardObj.transform.localPosition, new Vector3(0, 54, 0), 30f);
                                yield return new WaitForSeconds(0.01f);
                            }
                            StartCoroutine(PlayerReaction());
                            break;
                        }
                        else
                        {
                            randomCard++;
                            if (randomCard > 2)
                            {
                                randomCard = 0;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The opponent passes. It gains 1 Mana on top of the 1 from the start of its turn, clears the
    /// reaction state and hands the turn back to the player.
    /// </summary>
    private void OpponentPassTurn()
    {
        print("OpponentPassTurn");
        GainOpponentMana(1);
        playerReacting = false;
        totalBlock = 0;
        PlayerTurn();
    }

    private void ShufflePlayerDeck()
    {
        playerDeck = ShuffleDeck(playerDeck);
    }

    private void ShuffleOpponentDeck()
    {
        opponentDeck = ShuffleDeck(opponentDeck);
    }

    /// <summary>
    /// Shuffles an monstermon deck.
    /// </summary>
    /// <returns>The deck.</returns>
    /// <param name="deck">Deck.</param>
    public List<Monstermon> ShuffleDeck(List<Monstermon> deck)
    {
        // Moves ten cards, picked at random without replacement, into a new list and removes each
        // one from the list passed in, so the deck must hold at least ten cards. A ten-card deck
        // ends up empty, and the result is a full random ordering of it.
        List<Monstermon> retList = new List<Monstermon>();

        for (int i = 0; i < 10; i++)
        {
            int randomCard = Random.Range(0, deck.Count);
            retList.Add(deck[randomCard]);
            deck.RemoveAt(randomCard);
        }

        return retList;
    }

    /// <summary>
    /// Handler for the pass button, which has two meanings. On the player's own turn, below 5 Mana,
    /// it grants 1 Mana and starts the opponent's turn. While the player is being asked for a
    /// Reaction it declines instead: the block is 0 and the opponent's Action resolves in full.
    /// passingTurn stops a second press from running either path twice.
    /// </summary>
    public void PassTurn()
    {
        if (isPlayerTurn)
        {
            if (playerMana < 5 && passingTurn == false)
            {
                print("PlayerPassTurn");
                passingTurn = true;
                GainPlayerMana(1);
                buttonPass.SetActive(false);
                StartCoroutine(OpponentTurn());
            }
        }
        else if (playerReacting)
        {
            if (passingTurn == false)
            {
                print("No Player Reaction");
                passingTurn = true;
                playerReacting = false;
                totalBlock = 0;
                buttonPass.SetActive(false);
                StartCoroutine(ResolveOpponentAction());
            }
        }
    }

    /// <summary>
    /// Moves the top card of the deck, the last list element, into the given slot and animates it
    /// from the deck pile. When the deck is empty nothing happens, so the slot stays null and
    /// hidden, and PlayerTurn counts it toward defeat.
    /// </summary>
    private void DrawPlayerCard(int slot)
    {
        if (playerDeck.Count > 0)
        {
            print("Drawing Player Card. Deck Count: " + playerDeck.Count);
            audioSource.PlayOneShot(audioDrawCard);
            // The object is parked off-screen and scaled before activation, then given the card's
            // info and placed on the deck pile, so the slide starts at the deck showing the right
            // face. The scale is applied again after activation.
            playerHandObj[slot].transform.position = new Vector3(999, 999, 999);
            playerHandObj[slot].transform.localScale = new Vector3(2.5f, 2.5f, 1f);
            playerHandObj[slot].SetActive(true);
            playerHandObj[slot].transform.localScale = new Vector3(2.5f, 2.5f, 1f);
            playerHand[slot] = playerDeck[playerDeck.Count - 1];
            playerHandObj[slot].SendMessage("RefreshCardInfo", new MonstermonInfo(playerHand[slot], cardSprite[playerHand[slot].id - 1]));
            playerHandObj[slot].transform.position = playerDeckObj.transform.position;
            playerDeck.RemoveAt(playerDeck.Count - 1);
            StartCoroutine(MovePlayerCardToHand(playerHandObj[slot], slot));
            txtPlayerDeckCount.text = string.Empty + playerDeck.Count;
        }
    }

    private void DrawOpponentCard(int slot)
    {
        if (opponentDeck.Count > 0)
        {
            print("Drawing Opponent Card.");
            audioSource.PlayOneShot(audioDrawCard);
            opponentHandObj[slot].transform.position = new Vector3(999, 999, 999);
            opponentHandObj[slot].transform.localScale = new Vector3(2.5f, 2.5f, 1f);
            opponentHandObj[slot].SetActive(true);
            opponentHandObj[slot].transform.localScale = new Vector3(2.5f, 2.5f, 1f);
            opponentHand[slot] = opponentDeck[opponentDeck.Count - 1];
            opponentHandObj[slot].SendMessage("RefreshCardInfo", new MonstermonInfo(opponentHand[slot], cardSprite[opponentHand[slot].id - 1]));
            opponentHandObj[slot].transform.position = opponentDeckObj.transform.position;
            opponentDeck.RemoveAt(opponentDeck.Count - 1);
            StartCoroutine(MoveOpponentCardToHand(opponentHandObj[slot], slot));
            txtOpponentDeckCount.text = string.Empty + opponentDeck.Count;
        }
    }

    private void DealDamageToPlayer(int dmg)
    {
    }
    private void DealDamageToOpponent(int dmg)
    {
    }

    /// <summary>
    /// Pointer-exit handler. It clears the selection only if the card being left is the selected
    /// one, so leaving a card never takes focus away from a different card.
    /// </summary>
    public void LeaveCard(GameObject g)
    {
        if (eventSystem.currentSelectedGameObject == g)
        {
            eventSystem.SetSelectedGameObject(null);
        }
    }
    /// <summary>
    /// Pointer-enter handler. Selecting the hovered card keeps mouse focus and controller focus on
    /// the same card.
    /// </summary>
    public void HoverCard(GameObject g)
    {
        eventSystem.SetSelectedGameObject(g);
    }

    /// <summary>
    /// Click handler for hand slot a. While the player is reacting, the card's Reaction is played
    /// if it is affordable, can answer actionCard and no card is already being played. Otherwise
    /// the card's Action is played, but only on the player's own turn, before passing and when
    /// affordable. Mana is paid here, before the animation starts.
    /// </summary>
    public void SelectCard(int a)
    {
        print("SelectCard " + playerHand[a].name + " playingCard: " + playingCard + " isPlayerTurn: " + isPlayerTurn + " playerReacting: " + playerReacting);
        if (playerReacting)
        {
            if (playerMana >= playerHand[a].reaction.cost && IsValidReaction(actionCard, playerHand[a].reaction) && playingCard == false)
            {
                playingCard = true;
                audioSource.PlayOneShot(audioPlayCard);
                SubtractPlayerMana(playerHand[a].reaction.cost);
                playerReacting = true;
                buttonPass.SetActive(false);
                StartCoroutine(AnimatePlayerCardReaction(a));
            }
        }
        else
        {
            if (playerMana >= playerHand[a].action.cost && playingCard == false && isPlayerTurn == true && passingTurn == false)
            {
                buttonPass.SetActive(false);
                playingCard = true;
                audioSource.PlayOneShot(audioPlayCard);
                SubtractPlayerMana(playerHand[a].action.cost);
                StartCoroutine(AnimatePlayerCard(a));
            }
        }
    }

    /// <summary>
    /// Checks whether a reaction can answer the given card. An All entry matches any Action with
    /// base damage above 0, and a color entry matches the card's color. For example, a reaction
    /// listing Red and Blue answers any Blue card, even one whose Action deals no damage, while an
    /// All reaction cannot answer a 0-damage swap card. Bonus damage is not taken into account.
    /// </summary>
    private bool IsValidReaction(Monstermon monstermon, CardReaction reaction)
    {
        bool v = false;
        print("isValidReaction()");

        for (int i = 0; i < reaction.blockColor.Length; i++)
        {
            if (reaction.blockColor[i] == "All")
            {
                if (monstermon.action.damage > 0) { v = true; break; }
            }
            else
            {
                if (reaction.blockColor[i] == monstermon.color)
                {
                    v = true;
                    break;
                }
            }
        }
        return v;
    }

    /// <summary>
    /// Takes the opponent's reaction card out of slot a and slides it next to the Action card, then
    /// runs ResolveOpponentReaction.
    /// </summary>
    IEnumerator AnimateOpponentCardReaction(int a)
    {
        // Records the slot so that ResolvePlayerAction can refill it from the opponent's deck once
        // the Action is done.
        lastOpponentSlotPlayed = a;

        reactionCard = opponentHand[a];
        reactionCardObj.transform.position = new Vector3(9999, 9999, 9999);
        reactionCardObj.SetActive(true);
        reactionCardObj.SendMessage("RefreshCardInfo", new MonstermonInfo(reactionCard, cardSprite[reactionCard.id - 1]));
        reactionCardObj.transform.position = opponentHandObj[a].transform.position;
        opponentHandObj[a].SetActive(false);
        opponentHand[a] = null;

        while (reactionCardObj.transform.localPosition != new Vector3(-24f, 76f, 0))
        {
            reactionCardObj.transform.localPosition = Vector3.MoveTowards(reactionCardObj.transform.localPosition, new Vector3(-24f, 76f, 0), 30f);
            yield return new WaitForSeconds(0.01f);
        }

        StartCoroutine(ResolveOpponentReaction());
    }

    /// <summary>
    /// Turns the opponent's reaction into totalBlock and its banner text and plays the block
    /// effect. It then tweens the card into the opponent's discard pile, shrinking it to pile size,
    /// and hands over to ResolvePlayerAction, which applies the damage.
    /// </summary>
    IEnumerator ResolveOpponentReaction()
    {
        print("ResolveOpponentReaction");
        //Calc block amount and play block sound
        if (reactionCard.reaction.blockValue == -1) { totalBlock = -1; txtBlock.text = "Reflected!"; }
        else if (reactionCard.reaction.blockValue == 99) { totalBlock = 99; txtBlock.text = "Blocked!"; }
        else
        {
            // A plain block value is shown as a reduction; for example, a block of 3 shows -3
            // Damage!.
            totalBlock = reactionCard.reaction.blockValue;
            txtBlock.text = "-" + totalBlock + " Damage!";
        }
        yield return new WaitForSeconds(0.5f);
        audioSource.PlayOneShot(audioBlock);
        blockObj.SetActive(true);
        yield return new WaitForSeconds(1.25f);


        //Move card to discard and add fake discard for opponent
        reactionCardObj.transform.DOLocalMove(opponentDiscardObj.transform.localPosition, 0.5f);
        // The DOTween move and size tweens both last 0.5 seconds, and the wait that follows
        // matches them.
        reactionCardObj.GetComponent<RectTransform>().DOSizeDelta(new Vector2(76, 106), 0.5f);
        yield return new WaitForSeconds(0.5f);
        opponentDiscardCard = reactionCard;
        opponentDiscardObj.SetActive(true);
        opponentDiscardObj.SendMessage("RefreshCardInfo", new MonstermonInfo(opponentDiscardCard, cardSprite[opponentDiscardCard.id - 1]));
        // Full size is restored while the object is hidden, so the next reaction appears at normal
        // size.
        reactionCardObj.GetComponent<RectTransform>().sizeDelta = new Vector2(105f, 146.5f);
        reactionCardObj.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        blockObj.SetActive(false);
        StartCoroutine(ResolvePlayerAction());
    }

    /// <summary>
    /// Takes the player's reaction card out of slot a, records the slot for the later refill and
    /// slides the card next to the opponent's Action before ResolvePlayerReaction runs.
    /// </summary>
    IEnumerator AnimatePlayerCardReaction(int a)
    {
        print("AnimatePlayerCardReaction");
        lastPlayerSlotPlayed = a;

        reactionCard = playerHand[a];
        reactionCardObj.transform.position = new Vector3(9999, 9999, 9999);
        reactionCardObj.SetActive(true);
        reactionCardObj.SendMessage("RefreshCardInfo", new MonstermonInfo(reactionCard, cardSprite[reactionCard.id - 1]));
        reactionCardObj.transform.position = playerHandObj[a].transform.position;
        playerHandObj[a].SetActive(false);
        playerHand[a] = null;

        while (reactionCardObj.transform.localPosition != new Vector3(-24f, 76f, 0))
        {
            reactionCardObj.transform.localPosition = Vector3.MoveTowards(reactionCardObj.transform.localPosition, new Vector3(-24f, 76f, 0), 30f);
            yield return new WaitForSeconds(0.01f);
        }

        StartCoroutine(ResolvePlayerReaction());
    }

    /// <summary>
    /// Player's version of ResolveOpponentReaction. It sets totalBlock and the banner, plays the
    /// block effect, moves the card into the player's discard pile and then lets the opponent's
    /// Action resolve.
    /// </summary>
    IEnumerator ResolvePlayerReaction()
    {
        print("ResolvePlayerReaction");

        //Calc block amount and play block sound
        if (reactionCard.reaction.blockValue == -1) { totalBlock = -1; txtBlock.text = "Reflected!"; }
        else if (reactionCard.reaction.blockValue == 99) { totalBlock = 99; txtBlock.text = "Blocked!"; }
        else
        {
            totalBlock = reactionCard.reaction.blockValue;
            txtBlock.text = "-" + totalBlock + " Damage!";
        }
        yield return new WaitForSeconds(0.5f);
        audioSource.PlayOneShot(audioBlock);
        blockObj.SetActive(true);
        yield return new WaitForSeconds(1.25f);


        //Move card to discard
        reactionCardObj.transform.DOLocalMove(playerDiscardObj.transform.localPosition, 0.5f);
        reactionCardObj.GetComponent<RectTransform>().DOSizeDelta(new Vector2(76, 106), 0.5f);
        yield return new WaitForSeconds(0.5f);
        playerDiscardCard = reactionCard;
        playerDiscardObj.SetActive(true);
        playerDiscardObj.SendMessage("RefreshCardInfo", new MonstermonInfo(playerDiscardCard, cardSprite[playerDiscardCard.id - 1]));
        reactionCardObj.GetComponent<RectTransform>().sizeDelta = new Vector2(105f, 146.5f);
        reactionCardObj.SetActive(false);
        blockObj.SetActive(false);
        StartCoroutine(ResolveOpponentAction());
    }

    /// <summary>
    /// Commits the player's Action. It empties the slot, shows the card moving to the board centre
    /// and then lets the opponent consider a Reaction.
    /// </summary>
    IEnumerator AnimatePlayerCard(int a)
    {
        lastPlayerSlotPlayed = a;

        actionCard = playerHand[a];
        print("AnimatePlayerCard() actioncard: " + actionCard.name + "  color: " + actionCard.color + " actionDesc: " + actionCard.action.description + "  dmg: " + actionCard.action.damage);
        actionCardObj.transform.position = new Vector3(9999, 9999, 9999);
        actionCardObj.SetActive(true);
        actionCardObj.SendMessage("RefreshCardInfo", new MonstermonInfo(actionCard, cardSprite[actionCard.id - 1]));
        actionCardObj.transform.position = playerHandObj[a].transform.position;
        playerHandObj[a].SetActive(false);
        // The slot is emptied before resolution, so a Hand condition only looks at the cards left
        // in hand.
        playerHand[a] = null;
        print("ANIMATEPLAEYRCARD 0");
        while (actionCardObj.transform.localPosition != new Vector3(0, 78, 0))
        {
            actionCardObj.transform.localPosition = Vector3.MoveTowards(actionCardObj.transform.localPosition, new Vector3(0, 78, 0), 30f);
            yield return new WaitForSeconds(0.01f);
        }
        print("ANIMATEPLAEYRCARD 1");
        StartCoroutine(OpponentReaction());
    }

    /// <summary>
    /// Shows the opponent thinking for about 1.5 seconds, then either plays a reaction or announces
    /// none and resolves the player's Action with totalBlock at 0. OpponentCanPlayReaction does not
    /// check Mana, so OpponentPlayReaction can still end in the same no-reaction path when no valid
    /// card is affordable.
    /// </summary>
    IEnumerator OpponentReaction()
    {
        print("OpponentReaction");
        yield return new WaitForSeconds(0.5f);
        opponentThinkingObj.SetActive(true);
        txtOpponentThinking.text = opponentName + " is thinking...";
        yield return new WaitForSeconds(1f);
        if (OpponentCanPlayReaction() == true)
        {
            StartCoroutine(OpponentPlayReaction());
        }
        else
        {
            opponentReacting = false;
            totalBlock = 0;
            // The shake signals the refusal before the text changes.
            opponentThinkingObj.GetComponent<Animation>().Play("Thinking_Shake");
            yield return new WaitForSeconds(0.1f);
            txtOpponentThinking.text = opponentName + " chooses not to play a Reaction!";
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(ResolvePlayerAction());
        }
    }

    /// <summary>
    /// Opens the player's reaction window after the opponent's Action has landed. It sets
    /// playerReacting, relabels the pass button as No Reaction and shows it, then ends without
    /// resolving anything; the match waits for SelectCard or PassTurn.
    /// </summary>
    IEnumerator PlayerReaction()
    {
        print("PlayerReaction");
        opponentThinkingObj.SetActive(true);
        txtOpponentThinking.text = "Will you play a Reaction?";
        yield return new WaitForSeconds(0.2f);
        playerReacting = true;
        passingTurn = false;
        txtPass.text = "No Reaction";
        passManaObj.SetActive(false);
        buttonPass.SetActive(true);
    }

    /// <summary>
    /// Applies the player's Action. It computes base damage plus any conditional bonus or side
    /// effect, then uses totalBlock to decide where the damage goes: reflected onto the player,
    /// cancelled, or reduced and dealt to the opponent. Afterwards the card goes to the player's
    /// discard pile, the emptied slots are refilled, and the game either ends or moves on to
    /// OpponentTurn.
    /// </summary>
    IEnumerator ResolvePlayerAction()
    {
        print("ResolvePlayerAction");
        actionCardObj.GetComponent<Animation>().Play();
        audioSource.PlayOneShot(audioAttack);
        yield return new WaitForSeconds(0.3f);
        print("Resolving Action Card. actionCard: " + actionCard.name);
        int dmg = actionCard.action.damage;
        // Conditions are only read when bonusDamage is above 0, so the swap, heal and mana cards
        // carry a bonus of 1 just to reach their branch. Only Discard, Hand and LessHP add the
        // bonus to the damage.
        if (actionCard.action.bonusDamage > 0)
        {
            if (actionCard.action.condition[0] == "Discard")
            {
                // playerDiscardCard still holds the previous discard here, because this card is
                // only discarded after damage. For example, a Red-bonus card on top of a Red
                // discard deals 2 + 2 = 4.
                if (playerDiscardCard != null && playerDiscardCard.color == actionCard.action.condition[1])
                {
                    dmg += actionCard.action.bonusDamage;
                }
            }
            else if (actionCard.action.condition[0] == "Hand")
            {
                print("HANDDDDDDDDDDD");
                bool canDmg = true;
                for (int i = 0; i < 3; i++)
                {
                    // Empty slots do not break the all-one-color test, so an empty hand also
                    // qualifies. For example, a hand of Red, empty, Red with condition Red gives 3
                    // + 3 = 6.
                    if (playerHand[i] != null && playerHand[i].color != actionCard.action.condition[1])
                    {
                        canDmg = false;
                        break;
                    }
                }
                print("can: " + canDmg);
                if (canDmg == true)
                {
                    dmg += actionCard.action.bonusDamage;
                    print("dmg: " + dmg + " bonusdamage: " + actionCard.action.bonusDamage);
                }
            }
            else if (actionCard.action.condition[0] == "Mana")
            {
                // The Mana condition grants 1 Mana and adds no damage, and it applies even when
                // the Action is blocked.
                GainPlayerMana(1);
            }
            else if (actionCard.action.condition[0] == "LessHP")
            {
                if (playerHP < opponentHP)
                {
                    dmg += actionCard.action.bonusDamage;
                }
            }
            else if (actionCard.action.condition[0] == "SwapHP")
            {
                // Only a full block (99) cancels the swap; a partial reduction or a reflect does
                // not.
                if (totalBlock != 99)
                {
                    SwapHP();
                }
            }
            else if (actionCard.action.condition[0] == "SwapMana")
            {
                if (totalBlock != 99)
                {
                    SwapMana();
                }
            }
            else if (actionCard.action.condition[0] == "Heal")
            {
                if (totalBlock != 99)
                {
                    if (playerDiscardCard != null && playerDiscardCard.color == actionCard.action.condition[1])
                    {
                        HealPlayerHP(4);
                    }
                }
            }
            else if (actionCard.action.condition[0] == "Mana_Discard")
            {
                if (playerDiscardCard != null && totalBlock != 99)
                {
                    if (actionCard.action.id == 24)
                    {
                        if (playerDiscardCard.color == "Red") { GainPlayerMana(3); }
                    }
                    else if (actionCard.action.id == 25)
                    {
                        if (playerDiscardCard.color == "Blue") { GainPlayerMana(3); }
                    }
                    else if (actionCard.action.id == 26)
                    {
                        if (playerDiscardCard.color == "Green") { GainPlayerMana(3); }
                    }
                }
            }
        }
        // On a reflect, the full computed damage, bonus included, hits the player, and the
        // opponent takes nothing.
        if (totalBlock == -1)
        {
            damagePop.SetActive(true);
            txtDamagePop.text = "-" + dmg;
            damagePop.GetComponent<Animation>().Play("DamagePlayer");
            playerHeartAnim.Play();
            playerHP -= dmg;
            if (playerHP < 0)
            {
                playerHP = 0;
            }
            txtPlayerHP.text = playerHP.ToString();
        }
        else
        {
            if (totalBlock == 99)
            {
                dmg = 0;
            }
            else
            {
                // For example, 4 damage against a block of 3 deals 1, and against a block of 5 it
                // deals 0 rather than healing.
                dmg -= totalBlock;
                if (dmg < 0)
                {
                    dmg = 0;
                }
            }
            opponentHeartAnim.Play();
            opponentHP -= dmg;
            if (opponentHP < 0) { opponentHP = 0; }
            txtOpponentHP.text = opponentHP.ToString();
            damagePop.SetActive(true);
            if (dmg == 0)
            {
                txtDamagePop.text = string.Empty + dmg;
            }
            else
            {
                txtDamagePop.text = "-" + dmg;
            }
            damagePop.GetComponent<Animation>().Play("DamageOpponent");
        }
        yield return new WaitForSeconds(0.5f);
        actionCardObj.transform.DOLocalMove(playerDiscardObj.transform.localPosition, 0.5f);
        actionCardObj.GetComponent<RectTransform>().DOSizeDelta(new Vector2(76, 106), 0.5f);
        // Waits for the 0.5-second tweens plus a short pause before swapping the moving card for
        // the discard pile image.
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(0.2f);
        playerDiscardCard = actionCard;
        playerDiscardObj.SetActive(true);
        playerDiscardObj.SendMessage("RefreshCardInfo", new MonstermonInfo(playerDiscardCard, cardSprite[playerDiscardCard.id - 1]));
        // Full size is restored while the object is hidden, so the next Action card appears at
        // normal size.
        actionCardObj.GetComponent<RectTransform>().sizeDelta = new Vector2(105f, 145.5f);
        actionCardObj.SetActive(false);
        actionCard = null;
        eventSystem.SetSelectedGameObject(null);
        // Refills the slot the Action came from. The opponent's slot is refilled only if its card
        // there is gone, which is the case when it played a reaction from that slot.
        DrawPlayerCard(lastPlayerSlotPlayed);
        if (opponentDeck.Count > 0 && opponentHandObj[lastOpponentSlotPlayed].activeSelf == false)
        {
            DrawOpponentCard(lastOpponentSlotPlayed);
        }
        yield return new WaitForSeconds(0.4f);
        // Victory is checked before defeat, so if both sides are at 0 HP the player wins.
        if (opponentHP <= 0)
        {
            StartCoroutine(Victory());
        }
        else if (playerHP <= 0)
        {
            StartCoroutine(Defeat());
        }
        else
        {
            StartCoroutine(OpponentTurn());
        }
    }

    /// <summary>
    /// Exchanges the two HP values directly; for example, player 3 and opponent 9 become 9 and 3.
    /// No clamping is needed, since both values already lie within 0 to 10.
    /// </summary>
    private void SwapHP()
    {
        print("SwapHP");
        int temp = playerHP;
        playerHP = opponentHP;
        opponentHP = temp;
        txtPlayerHP.text = string.Empty + playerHP;
        txtOpponentHP.text = string.Empty + opponentHP;
    }
    /// <summary>
    /// Exchanges the two Mana values and redraws both rows of orbs; for example, player 1 and
    /// opponent 4 become 4 and 1.
    /// </summary>
    private void SwapMana()
    {
        print("SwapMana");
        int temp = playerMana;
        playerMana = opponentMana;
        opponentMana = temp;
        RefreshPlayerMana();
        RefreshOpponentMana();
    }

    /// <summary>
    /// Opponent's version of ResolvePlayerAction. It checks the opponent's discard and hand, and on
    /// a reflect it sends the damage back to the opponent. It ends by clearing the reaction state
    /// and, unless a side is at 0 HP, starting PlayerTurn.
    /// </summary>
    IEnumerator ResolveOpponentAction()
    {
        print("ResolveOpponentAction");
        opponentThinkingObj.SetActive(false);
        actionCardObj.GetComponent<Animation>().Play("Opponent_Attack");
        audioSource.PlayOneShot(audioAttack);
        // Cleared straight away so that hand clicks during the attack animation are no longer
        // treated as reactions.
        playerReacting = false;
        yield return new WaitForSeconds(0.3f);
        int dmg = actionCard.action.damage;
        print("dmg: " + dmg);
        if (actionCard.action.bonusDamage > 0)
        {
            if (actionCard.action.condition[0] == "Discard")
            {
                if (opponentDiscardCard != null && opponentDiscardCard.color == actionCard.action.condition[1])
                {
                    dmg += actionCard.action.bonusDamage;
                }
            }
            else if (actionCard.action.condition[0] == "Hand")
            {
                bool canDmg = true;
                for (int i = 0; i < 3; i++)
                {
                    if (opponentHand[i] != null && opponentHand[i].color != actionCard.action.condition[1])
                    {
                        canDmg = false;
                        break;
                    }
                }
                if (canDmg == true)
                {
                    dmg += actionCard.action.bonusDamage;
                }
            }
            else if (actionCard.action.condition[0] == "Mana")
            {
                GainOpponentMana(1);
            }
            else if (actionCard.action.condition[0] == "LessHP")
            {
                if (opponentHP < playerHP)
                {
                    dmg += actionCard.action.bonusDamage;
                }
            }
            else if (actionCard.action.condition[0] == "SwapHP")
            {
                if (totalBlock != 99)
                {
                    SwapHP();
                }
            }
            else if (actionCard.action.condition[0] == "SwapMana")
            {
                if (totalBlock != 99)
                {
                    SwapMana();
                }
            }
            else if (actionCard.action.condition[0] == "Heal")
            {
                if (totalBlock != 99)
                {
                    if (opponentDiscardCard != null && opponentDiscardCard.color == actionCard.action.condition[1])
                    {
                        HealOpponentHP(4);
                    }
                }
            }
            else if (actionCard.action.condition[0] == "Mana_Discard")
            {
                if (opponentDiscardCard != null && totalBlock != 99)
                {
                    if (actionCard.action.id == 24)
                    {
                        if (opponentDiscardCard.color == "Red") { GainOpponentMana(3); }
                    }
                    else if (actionCard.action.id == 25)
                    {
                        if (opponentDiscardCard.color == "Blue") { GainOpponentMana(3); }
                    }
                    else if (actionCard.action.id == 26)
                    {
                        if (opponentDiscardCard.color == "Green") { GainOpponentMana(3); }
                    }
                }
            }
        }

        // On a reflect, the opponent's own computed damage, bonus included, hits the opponent, and
        // the player takes nothing.
        if (totalBlock == -1)
        {
            opponentHeartAnim.Play();
            opponentHP -= dmg;
            if (opponentHP < 0)
            {
                opponentHP = 0;
            }
            txtOpponentHP.text = opponentHP.ToString();
            damagePop.SetActive(true);
            if (dmg == 0)
            {
                txtDamagePop.text = string.Empty + dmg;
            }
            else
            {
                txtDamagePop.text = "-" + dmg;
            }
            damagePop.GetComponent<Animation>().Play("DamageOpponent");
        }
        else
        {
            if (totalBlock == 99)
            {
                dmg = 0;
            }
            else
            {
                dmg -= totalBlock;
                if (dmg < 0)
                {
                    dmg = 0;
                }
            }
            damagePop.SetActive(true);
            if (dmg == 0)
            {
                txtDamagePop.text = string.Empty + dmg;
            }
            else
            {
                txtDamagePop.text = "-" + dmg;
            }
            damagePop.GetComponent<Animation>().Play("DamagePlayer");
            playerHeartAnim.Play();
            playerHP -= dmg;
            if (playerHP < 0) { playerHP = 0; }
            txtPlayerHP.text = playerHP.ToString();
        }
        yield return new WaitForSeconds(0.5f);
        actionCardObj.transform.DOLocalMove(opponentDiscardObj.transform.localPosition, 0.5f);
        actionCardObj.GetComponent<RectTransform>().DOSizeDelta(new Vector2(76, 106), 0.5f);
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(0.2f);
        opponentDiscardCard = actionCard;
        opponentDiscardObj.SetActive(true);
        opponentDiscardObj.SendMessage("RefreshCardInfo", new MonstermonInfo(opponentDiscardCard, cardSprite[opponentDiscardCard.id - 1]));
        actionCardObj.GetComponent<RectTransform>().sizeDelta = new Vector2(105f, 145.5f);
        actionCardObj.SetActive(false);
        actionCard = null;
        eventSystem.SetSelectedGameObject(null);
        // The opponent's own slot is always refilled. The player's slot is refilled only if the
        // player spent a reaction card from it.
        DrawOpponentCard(lastOpponentSlotPlayed);
        if (playerDeck.Count > 0 && playerHandObj[lastPlayerSlotPlayed].activeSelf == false)
        {
            DrawPlayerCard(lastPlayerSlotPlayed);
        }
        yield return new WaitForSeconds(0.4f);
        // Cleared after resolution so the next player turn starts with no block carried over.
        playerReacting = false;
        totalBlock = 0;
        if (opponentHP <= 0)
        {
            StartCoroutine(Victory());
        }
        else if (playerHP <= 0)
        {
            StartCoroutine(Defeat());
        }
        else
        {
            PlayerTurn();
        }
    }

    /// <summary>
    /// Returns true if any card in the opponent's hand has a Reaction that can answer actionCard,
    /// whatever the opponent's Mana.
    /// </summary>
    private bool OpponentCanPlayReaction()
    {
        bool v = false;
        for (int i = 0; i < 3; i++)
        {
            if (opponentHand[i] != null && IsValidReaction(actionCard, opponentHand[i].reaction))
            {
                v = true;
                break;
            }
        }
        return v;
    }

    /// <summary>
    /// Plays the first card, scanning slots 0 to 2, whose Reaction is both affordable and valid; a
    /// stronger block in a later slot is never preferred. Without such a card it announces that
    /// there is no reaction and resolves the player's Action unblocked.
    /// </summary>
    IEnumerator OpponentPlayReaction()
    {
        print("OpponentPlayReaction");
        bool played = false;
        for (int i = 0; i < 3; i++)
        {
            if (opponentHand[i] != null && opponentMana >= opponentHand[i].reaction.cost && IsValidReaction(actionCard, opponentHand[i].reaction) == true)
            {
                audioSource.PlayOneShot(audioPlayCard);
                SubtractOpponentMana(opponentHand[i].reaction.cost);
                opponentReacting = true;
                played = true;
                StartCoroutine(AnimateOpponentCardReaction(i));
                break;
            }
        }
        if (played == false)
        {
            opponentReacting = false;
            totalBlock = 0;
            opponentThinkingObj.GetComponent<Animation>().Play("Thinking_Shake");
            yield return new WaitForSeconds(0.1f);
            txtOpponentThinking.text = opponentName + " chooses not to play a Reaction!";
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(ResolvePlayerAction());
        }
    }

    /// <summary>
    /// Has no lower bound, so the caller must check the cost first, as SelectCard does.
    /// </summary>
    private void SubtractPlayerMana(int a)
    {
        playerMana -= a;
        RefreshPlayerMana();
    }

    private void SubtractOpponentMana(int a)
    {
        opponentMana -= a;
        RefreshOpponentMana();
    }

    /// <summary>
    /// Redraws all five orbs from playerMana. It is called after every change, so the display keeps
    /// up with the value.
    /// </summary>
    private void RefreshPlayerMana()
    {
        for (int i = 0; i < 5; i++)
        {
            if (playerMana > i)
            {
                playerManaObj[i].SetActive(true);
            }
            else
            {
                playerManaObj[i].SetActive(false);
            }
        }
    }

    private void RefreshOpponentMana()
    {
        for (int i = 0; i < 5; i++)
        {
            if (opponentMana > i)
            {
                opponentManaObj[i].SetActive(true);
            }
            else
            {
                opponentManaObj[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds both decks. When an NPCManager exists, the player's ten cards come from the saved
    /// deck list and the opponent's deck and name come from the NPC being faced; otherwise both
    /// decks are ten random cards. It must run before InitializeGameBoard.
    /// </summary>
    private void LoadSampleGame()
    {
        MonstermonGame gameData;

        //Load player deck...
        if (NPCManager.instance)
        {
            List<Monstermon> playerCards = new List<Monstermon>();
            for (int i = 0; i < 10; i++)
            {
                // The save stores each card as its id minus one, so adding 1 turns entry 0 into
                // card id 1.
                playerCards.Add(GetMonstermon(EnvironmentController.Instance.saveFile.deck[i] + 1));
            }

            gameData = new MonstermonGame(playerCards, GetOpponentDeck(NPCManager.instance.monstermonOpponent), NPCManager.instance.monstermonOpponent);
        }
        else
        {
            //Just load something random
            gameData = new MonstermonGame(new List<Monstermon> { GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard() }, new List<Monstermon> { GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard() }, "Agnes");
        }

        //Load NPC Name, deck
        playerDeck = gameData.playerDeck;
        opponentDeck = gameData.opponentDeck;
        opponentName = gameData.opponentName;
    }

    /// <summary>
    /// Maps an opponent name to a fixed list of ten card ids. Any other name gets ten random cards,
    /// which may include repeats.
    /// </summary>
    private List<Monstermon> GetOpponentDeck(string x)
    {
        List<Monstermon> a = new List<Monstermon>();

        switch (x)
        {
            case "Jerome":
                a = GenerateMonstermonList(new int[] { 4, 6, 13, 14, 18, 20, 31, 32, 33, 39 });
                break;
            case "Monty":
                a = GenerateMonstermonList(new int[] { 21, 22, 23, 25, 26, 29, 30, 35, 39, 45 });
                break;
            case "Agnes":
                a = GenerateMonstermonList(new int[] { 1, 9, 27, 28, 41, 43, 46, 47, 48, 50 });
                break;
            case "Cindy":
                a = GenerateMonstermonList(new int[] { 3, 7, 16, 18, 23, 24, 34, 38, 41, 43 });
                break;
            case "Ozzy":
                a = GenerateMonstermonList(new int[] { 3, 4, 6, 9, 11, 13, 16, 19, 36, 49 });
                break;
            case "Buggs":
                a = GenerateMonstermonList(new int[] { 2, 11, 16, 17, 27, 28, 35, 39, 42, 44 });
                break;
            case "Nugget":
                a = GenerateMonstermonList(new int[] { 11, 12, 14, 15, 17, 18, 20, 36, 38, 42 });
                break;
            case "Felix":
                a = GenerateMonstermonList(new int[] { 1, 5, 8, 10, 21, 26, 30, 37, 40, 46 });
                break;
            case "Carla":
                a = GenerateMonstermonList(new int[] { 1, 9, 13, 16, 23, 28, 32, 38, 41, 48 });
                break;
            default:
                a = new List<Monstermon> { GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard(), GetRandomCard() };
                break;
        }
        return a;
    }

    /// <summary>
    /// Builds cards for the first ten ids in the array, so the array needs at least ten entries.
    /// </summary>
    private List<Monstermon> GenerateMonstermonList(int[] x)
    {
        List<Monstermon> a = new List<Monstermon>();

        for (int i = 0; i < 10; i++)
        {
            a.Add(GetSpecificCard(x[i]));
        }

        return a;
    }

    static Dictionary<string, int> aff;

    /// <summary>
    /// Random.Range with integers excludes the upper bound, so ids run from 1 to 50, matching the
    /// catalog in GetMonstermon.
    /// </summary>
    private Monstermon GetRandomCard()
    {
        //Randomly select from 50 with line below
        return GetMonstermon(Random.Range(1, 51));
    }

    private Monstermon GetSpecificCard(int id)
    {
        return GetMonstermon(id);
    }

    /// <summary>
    /// Shows the yellow VICTORY panel and sets monstermonVictory straight away. After 0.5 seconds
    /// it moves the opponent NPC's conversation to a fixed entry, unlocks an achievement and shows
    /// the Done button with focus. It needs an NPCManager that knows an NPC named opponentName.
    /// </summary>
    IEnumerator Victory()
    {
        txtResult.text = "VICTORY";
        txtResultDesc.text = "You defeated " + opponentName + " in a Monstermon battle!";
        panelResult.color = colorYellow;
        menuResult.SetActive(true);
        monstermonVictory = true;
        yield return new WaitForSeconds(0.5f);
        NPCManager.instance.GetNPC(opponentName).SetCurrentConversation(450);
        SteamScript.UnlockAchievement("FirstBattle");
        bDone.SetActive(true);
        eventSystem.SetSelectedGameObject(bDone);
    }

    /// <summary>
    /// Shows the red DEFEAT panel. Unlike Victory, it sets the NPC conversation before the delay,
    /// and it uses a different entry.
    /// </summary>
    IEnumerator Defeat()
    {
        txtResult.text = "DEFEAT";
        txtResultDesc.text = "You lost to " + opponentName + ".";
        panelResult.color = colorRed;
        menuResult.SetActive(true);
        monstermonVictory = false;
        NPCManager.instance.GetNPC(opponentName).SetCurrentConversation(445);
        yield return new WaitForSeconds(0.5f);
        bDone.SetActive(true);
        eventSystem.SetSelectedGameObject(bDone);
    }

    /// <summary>
    /// Opens the quit menu and clears the selection, so the next directional input in Update
    /// focuses the resume button.
    /// </summary>
    public void PausePlaying()
    {
        menuQuit.SetActive(true);
        eventSystem.SetSelectedGameObject(null);
    }

    public void ResumePlaying()
    {
        menuQuit.SetActive(false);
    }

    /// <summary>
    /// Sets the NPC conversation to the same entry Defeat uses, so a forfeit counts as a loss, then
    /// leaves the game.
    /// </summary>
    public void Forfeit()
    {
        NPCManager.instance.GetNPC(opponentName).SetCurrentConversation(445);
        StopPlayingMonstermon();
    }

    /// <summary>
    /// Leaves the card game. It makes the NPC wait one second before it can be talked to again,
    /// unloads the Monstermon scene, re-enables the EventSystem that FindObjectOfType returns and
    /// fades the background music back in.
    /// </summary>
    public void StopPlayingMonstermon()
    {
        NPCManager.instance.GetNPC(opponentName).StartWaitToInteract(1f);

        SceneManager.UnloadSceneAsync("Monstermon");
        FindObjectOfType<EventSystem>().enabled = true;

        AudioController.instance.FadeInMusic();
    }

    /// <summary>
    /// Card catalog. Ids 1 to 10 are Blue, 11 to 20 Red, 21 to 30 Green, 31 to 40 Yellow and 41 to
    /// 50 Purple, and each is paired with one Action and one Reaction from the tables below. Any
    /// other id gives a placeholder with id 0. A new object is built on every call, so two copies
    /// of the same card in a deck are separate instances.
    /// </summary>
    private Monstermon GetMonstermon(int id)
    {
        Monstermon a;

        switch (id)
        {
            case 1:
                a = new Monstermon(id, "Celestial Slug", "Blue", "Magical", GetAction(1), GetReaction(2));
                break;
            case 2:
                a = new Monstermon(id, "Hard Boogar", "Blue", "Beast", GetAction(13), GetReaction(1));
                break;
            case 3:
                a = new Monstermon(id, "Bucket O Water", "Blue", "Magical", GetAction(3), GetReaction(1));
                break;
            case 4:
                a = new Monstermon(id, "Pale Tuna", "Blue", "Fish", GetAction(1), GetReaction(2));
                break;
            case 5:
                a = new Monstermon(id, "Ultralodon", "Blue", "Fish", GetAction(14), GetReaction(0));
                break;
            case 6:
                a = new Monstermon(id, "Carnivorous Nimbus", "Blue", "Beast", GetAction(13), GetReaction(1));
                break;
            case 7:
                a = new Monstermon(id, "Tiny Squid", "Blue", "Fish", GetAction(1), GetReaction(2));
                break;
            case 8:
                a = new Monstermon(id, "Coral That Looks Like Hand", "Blue", "Odd Shape", GetAction(9), GetReaction(7));
                break;
            case 9:
                a = new Monstermon(id, "Hermit Frog", "Blue", "Beast", GetAction(7), GetReaction(16));
                break;
            case 10:
                a = new Monstermon(id, "Castle of Sand", "Blue", "Artifact", GetAction(15), GetReaction(16));
                break;
            case 11:
                a = new Monstermon(id, "Man on Fire", "Red", "Unfortunate", GetAction(2), GetReaction(1));
                break;
            case 12:
                a = new Monstermon(id, "Chair of Spikes", "Red", "Artifact", GetAction(13), GetReaction(1));
                break;
            case 13:
                a = new Monstermon(id, "Cigaretmon", "Red", "Magical", GetAction(1), GetReaction(4));
                break;
            case 14:
                a = new Monstermon(id, "Dune Worm", "Red", "Beast", GetAction(14), GetReaction(0));
                break;
            case 15:
                a = new Monstermon(id, "Stressed Llama", "Red", "Beast", GetAction(1), GetReaction(4));
                break;
            case 16:
                a = new Monstermon(id, "Cyclops Duckling", "Red", "Beast", GetAction(7), GetReaction(18));
                break;
            case 17:
                a = new Monstermon(id, "Teenage Mutant Zombie", "Red", "Humanoid", GetAction(1), GetReaction(4));
                break;
            case 18:
                a = new Monstermon(id, "Lonely Dragon", "Red", "Beast", GetAction(13), GetReaction(1));
                break;
            case 19:
                a = new Monstermon(id, "Million-Head Hydra", "Red", "Beast", GetAction(8), GetReaction(9));
                break;
            case 20:
                a = new Monstermon(id, "Dab Hero", "Red", "Humanoid", GetAction(15), GetReaction(18));
                break;
            case 21:
                a = new Monstermon(id, "Monstrous Flytrap", "Green", "Plant", GetAction(1), GetReaction(3));
                break;
            case 22:
                a = new Monstermon(id, "The Tallest Tree", "Green", "Plant", GetAction(10), GetReaction(8));
                break;
            case 23:
                a = new Monstermon(id, "Chill Stump", "Green", "Plant", GetAction(1), GetReaction(3));
                break;
            case 24:
                a = new Monstermon(id, "Gnome of Garden", "Green", "Magical", GetAction(13), GetReaction(1));
                break;
            case 25:
                a = new Monstermon(id, "Ofaka Tornado", "Green", "Magical", GetAction(4), GetReaction(1));
                break;
            case 26:
                a = new Monstermon(id, "Literally Grass", "Green", "Nothing Special", GetAction(1), GetReaction(3));
                break;
            case 27:
                a = new Monstermon(id, "Doodoo Bug", "Green", "Insect", GetAction(15), GetReaction(17));
                break;
            case 28:
                a = new Monstermon(id, "Mystical Tomato", "Green", "Vegetable", GetAction(7), GetReaction(17));
                break;
            case 29:
                a = new Monstermon(id, "Hissing Fauna", "Green", "Beast", GetAction(13), GetReaction(1));
                break;
            case 30:
                a = new Monstermon(id, "Legendary Sword", "Green", "Artifact", GetAction(14), GetReaction(0));
                break;
            case 31:
                a = new Monstermon(id, "Golden Dewdrop", "Yellow", "Magical", GetAction(19), GetReaction(11));
                break;
            case 32:
                a = new Monstermon(id, "Zen Octopus", "Yellow", "Humanoid", GetAction(1), GetReaction(11));
                break;
            case 33:
                a = new Monstermon(id, "Forbidden Book", "Yellow", "Artifact", GetAction(17), GetReaction(11));
                break;
            case 34:
                a = new Monstermon(id, "Marshmallow", "Yellow", "Magical", GetAction(16), GetReaction(11));
                break;
            case 35:
                a = new Monstermon(id, "Pot of Grease", "Yellow", "Artifact", GetAction(20), GetReaction(11));
                break;
            case 36:
                a = new Monstermon(id, "Lamb With Cleaver", "Yellow", "Beast", GetAction(24), GetReaction(11));
                break;
            case 37:
                a = new Monstermon(id, "Treasure Chest", "Yellow", "Artifact", GetAction(25), GetReaction(11));
                break;
            case 38:
                a = new Monstermon(id, "Mr. Nice Guy", "Yellow", "Humanoid", GetAction(18), GetReaction(11));
                break;
            case 39:
                a = new Monstermon(id, "The Slurper", "Yellow", "Disgusting", GetAction(27), GetReaction(11));
                break;
            case 40:
                a = new Monstermon(id, "Rare Jewel", "Yellow", "Artifact", GetAction(26), GetReaction(11));
                break;
            case 41:
                a = new Monstermon(id, "Onion", "Purple", "Vegetable", GetAction(1), GetReaction(10));
                break;
            case 42:
                a = new Monstermon(id, "Killer Eye", "Purple", "Organ", GetAction(8), GetReaction(10));
                break;
            case 43:
                a = new Monstermon(id, "Purple Plush", "Purple", "Magical", GetAction(16), GetReaction(10));
                break;
            case 44:
                a = new Monstermon(id, "Spiky Flim Flam", "Purple", "Beast", GetAction(24), GetReaction(10));
                break;
            case 45:
                a = new Monstermon(id, "Monster Ghost", "Purple", "Beast", GetAction(10), GetReaction(10));
                break;
            case 46:
                a = new Monstermon(id, "Knight Who Turned Evil", "Purple", "Humanoid", GetAction(25), GetReaction(10));
                break;
            case 47:
                a = new Monstermon(id, "Evil Thwarter", "Purple", "Beast", GetAction(26), GetReaction(10));
                break;
            case 48:
                a = new Monstermon(id, "Mysterious Package", "Purple", "Artifact", GetAction(17), GetReaction(10));
                break;
            case 49:
                a = new Monstermon(id, "Oglebop Ogre", "Purple", "Beast", GetAction(9), GetReaction(10));
                break;
            case 50:
                a = new Monstermon(id, "Dank Magician", "Purple", "Magical", GetAction(27), GetReaction(10));
                break;
            default:
                a = new Monstermon(0, "<NULL>", "Blue", "Beast", GetAction(1), GetReaction(2));
                break;
        }

        return a;
    }

    /// <summary>
    /// Action table. Resolution reads cost, damage, bonusDamage and condition. condition[0] is the
    /// key that the resolve and opponent code branch on, and condition[1] is the color or amount it
    /// compares. Only Discard, Hand and LessHP add bonus damage; for the swap, heal and mana keys
    /// the bonus of 1 only unlocks the branch. Keys that the resolve methods do not handle add no
    /// effect, and unknown ids give an empty action.
    /// </summary>
    private CardAction GetAction(int id)
    {
        CardAction a;

        switch (id)
        {
            case 1:
                a = new CardAction(id, 1, "Deal 2 damage.", 2);
                break;
            case 2:
                a = new CardAction(id, 1, "Deal 2 damage, +2 if your top discard is Red.", 2, 2, new string[] { "Discard", "Red" });
                break;
            case 3:
                a = new CardAction(id, 1, "Deal 2 damage, +2 if your top discard is Blue.", 2, 2, new string[] { "Discard", "Blue" });
                break;
            case 4:
                a = new CardAction(id, 1, "Deal 2 damage, +2 if your top discard is Green.", 2, 2, new string[] { "Discard", "Green" });
                break;
            case 5:
                a = new CardAction(id, 1, "Deal 2 damage, +2 if your top discard is Yellow.", 2, 2, new string[] { "Discard", "Red" });
                break;
            case 6:
                a = new CardAction(id, 1, "Deal 2 damage, +2 if your top discard is Purple.", 2, 2, new string[] { "Discard", "Red" });
                break;
            case 7:
                a = new CardAction(id, 0, "Deal 1 damage. Gain 1 Mana.", 1, 1, new string[] { "Mana", "1" });
                break;
            case 8:
                a = new CardAction(id, 2, "Deal 3 damage, +3 if your hand is all Red.", 3, 3, new string[] { "Hand", "Red" });
                break;
            case 9:
                a = new CardAction(id, 2, "Deal 3 damage, +3 if your hand is all Blue.", 3, 3, new string[] { "Hand", "Blue" });
                break;
            case 10:
                a = new CardAction(id, 2, "Deal 3 damage, +3 if your hand is all Green.", 3, 3, new string[] { "Hand", "Green" });
                break;
            case 11:
                a = new CardAction(id, 2, "Deal 3 damage, +3 if your hand is Yellow.", 3, 3, new string[] { "Hand", "Yellow" });
                break;
            case 12:
                a = new CardAction(id, 2, "Deal 3 damage, +3 if yo ur hand is Purple.", 3, 3, new string[] { "Hand", "Purple" });
                break;
            case 13:
                a = new CardAction(id, 2, "Deal 4 damage.", 4);
                break;
            case 14:
                a = new CardAction(id, 3, "Deal 6 damage.", 6);
                break;
            case 15:
                a = new CardAction(id, 2, "Deal 3 damage. +2 if you have less HP.", 3, 2, new string[] { "LessHP" });
                break;
            case 16:
                a = new CardAction(id, 3, "Swap HP with your opponent.", 0, 1, new string[] { "SwapHP" });
                break;
            case 17:
                a = new CardAction(id, 1, "Swap Mana with your opponent.", 0, 1, new string[] { "SwapMana" });
                break;
            case 18:
                a = new CardAction(id, 2, "Heal 4 HP if your discard is Red", 0, 1, new string[] { "Heal", "Red" });
                break;
            case 19:
                a = new CardAction(id, 2, "Heal 4 HP if your discard is Blue", 0, 1, new string[] { "Heal", "Blue" });
                break;
            case 20:
                a = new CardAction(id, 2, "Heal 4 HP if your discard is Green", 0, 1, new string[] { "Heal", "Green" });
                break;
            case 21:
                a = new CardAction(id, 3, "Deal 1 damage. Reduce Opponent's Mana by 1.", 1, 1, new string[] { "Reduce_Mana", "1" });
                break;
            case 22:
                a = new CardAction(id, 2, "Copy your discard's Action.", 0, 1, new string[] { "Copy", "Me" });
                break;
            case 23:
                a = new CardAction(id, 2, "Copy Opponent's discard's Action.", 0, 1, new string[] { "Copy", "Opponent" });
                break;
            case 24:
                a = new CardAction(id, 1, "Gain 3 Mana if your discard is Red", 0, 1, new string[] { "Mana_Discard", "Red" });
                break;
            case 25:
                a = new CardAction(id, 1, "Gain 3 Mana if your discard is Blue", 0, 1, new string[] { "Mana_Discard", "Blue" });
                break;
            case 26:
                a = new CardAction(id, 1, "Gain 3 Mana if your discard is Green", 0, 1, new string[] { "Mana_Discard", "Green" });
                break;
            case 27:
                a = new CardAction(id, 5, "Deal 8 damage.", 8);
                break;
            default:
                a = new CardAction(id, 0, string.Empty, 0);
                break;
        }

        return a;
    }

    /// <summary>
    /// Reaction table. The third argument becomes blockValue: a plain number is subtracted from
    /// damage, 99 blocks fully and -1 reflects, matching the banner texts in the resolve-reaction
    /// coroutines. blockColor lists the colors a reaction may answer, with All meaning any damaging
    /// Action. Unknown ids give an empty reaction that matches no catalog card.
    /// </summary>
    private CardReaction GetReaction(int id)
    {
        CardReaction a;

        switch (id)
        {
            case 1:
                a = new CardReaction(1, "Reduce a Monstermon's damage by 1.", 1, new string[] { "All" });
                break;
            case 2:
                a = new CardReaction(1, "Reduce a Red Monstermon's damage by 3.", 3, new string[] { "Red" });
                break;
            case 3:
                a = new CardReaction(1, "Reduce a Blue Monstermon's damage by 3.", 3, new string[] { "Blue" });
                break;
            case 4:
                a = new CardReaction(1, "Reduce a Green Monstermon's damage by 3.", 3, new string[] { "Green" });
                break;
            case 5:
                a = new CardReaction(1, "Reduce a Yellow Monstermon's damage by 3.", 3, new string[] { "Yellow" });
                break;
            case 6:
                a = new CardReaction(1, "Reduce a Purple Monstermon's damage by 3.", 3, new string[] { "Purple" });
                break;
            case 7:
                a = new CardReaction(2, "Block a Red Monstermon.", 99, new string[] { "Red" });
                break;
            case 8:
                a = new CardReaction(2, "Block a Blue Monstermon.", 99, new string[] { "Blue" });
                break;
            case 9:
                a = new CardReaction(2, "Block a Green Monstermon.", 99, new string[] { "Green" });
                break;
            case 10:
                a = new CardReaction(1, "Block a Yellow Monstermon.", 99, new string[] { "Yellow" });
                break;
            case 11:
                a = new CardReaction(1, "Block a Purple Monstermon.", 99, new string[] { "Purple" });
                break;
            case 12:
                a = new CardReaction(2, "Reduce a Red or Blue Monstermon's damage by 3.", 3, new string[] { "Red", "Blue" });
                break;
            case 13:
                a = new CardReaction(2, "Reduce a Red or Green Monstermon's damage by 3.", 3, new string[] { "Red", "Green" });
                break;
            case 14:
                a = new CardReaction(2, "Reduce a Blue or Green Monstermon's damage by 3.", 3, new string[] { "Blue", "Green" });
                break;
            case 15:
                a = new CardReaction(2, "Reduce a Yellow or Purple Monstermon's damage by 3.", 3, new string[] { "Yellow", "Purple" });
                break;
            case 16:
                a = new CardReaction(3, "Reflect a Red Monstermon.", -1, new string[] { "Red" });
                break;
            case 17:
                a = new CardReaction(3, "Reflect a Blue Monstermon.", -1, new string[] { "Blue" });
                break;
            case 18:
                a = new CardReaction(3, "Reflect a Green Monstermon.", -1, new string[] { "Green" });
                break;
            case 19:
                a = new CardReaction(3, "Reflect a Yellow Monstermon.", -1, new string[] { "Yellow" });
                break;
            case 20:
                a = new CardReaction(3, "Reflect a Purple Monstermon.", -1, new string[] { "Purple" });
                break;
            default:
                a = new CardReaction(0, string.Empty, 0, new string[] { string.Empty });
                break;
        }

        return a;
    }
}
