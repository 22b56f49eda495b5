/*
 * Runs the screen UI: typed-out dialogue with an animated speaker face, six dialogue option
 * buttons, modal panels over a half-black dim layer, death screens, item and money readouts,
 * action apples, and black fades between rooms and scenes. StartDialogue starts a RunDialogue
 * coroutine that reveals text and then calls ShowOptions, which fills the buttons from the array
 * stored by UpdateOptionsPanel. HideOptions closes the buttons again. A skip walks the node chain
 * with GetFinalNode and jumps straight to the full text of the node where it stops. mPlayer is
 * only assigned in RefreshUI, so that must run before dialogue, panels or deaths.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using DG.Tweening;
using Rewired;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class UIController : MonoBehaviour {
	/// <summary>
	/// Public flag that no method here reads or writes; it is left for other components to use.
	/// </summary>
	public bool transitioning;
	RectTransform mDialoguePanel;
	TextMeshProUGUI mDialogueText;
	Image mDialogueFace;
	/// <summary>
	/// Index into mOptions of the highlighted button, set by SetCurrentOption and used by
	/// ShakeOption to pick the button to shake.
	/// </summary>
	public int currentOption;
    OptionBehavior[] mOptions = new OptionBehavior[6];
    PlayerController mPlayer;
	/// <summary>
	/// The running dialogue coroutine is kept so that CancelDialogue and SetFinalSkipNode can stop
	/// it; both need StartDialogue to have run first.
	/// </summary>
	IEnumerator mDialogueCoroutine;
    public Transform applePanel;
    public Image fadeBackgroundPanel;
    public Image faderPanel;
    Transform mItemPanel;

	/// <summary>
	/// True when the current node has no options. Finished text then puts the player straight into
	/// OptionState instead of showing buttons.
	/// </summary>
	bool mInJumpNode;
	DialogueTree.DialogueOption[] mDialogueOptions;
    Text mMoneyText;
    /// <summary>
    /// True from the end of ShowOptions until HideOptions(false) finishes; it gates Update
    /// reselection, ResetOptionSelectable and SetCurrentOption.
    /// </summary>
    bool mOptionsOut;

    /// <summary>
    /// Raw length of the last dialogue string, markers included. It is at least the visible
    /// character count, so CancelDialogue can use it to reveal everything.
    /// </summary>
    int mDialogueChars;
	Sprite mBaseFace;
    public bool dialogueRunning;

    public Sprite moneyIcon;

    public PausePanel pausePanel;
    public UnlockableItemsPanel unlockableItemsPanel;
    public WardrobePanel wardrobePanel;
    public MonstermonPanel monstermonPanel;
    public DeathPanel deathPanel;
    public RestartFromOtherPanel restartPanel;
    public AssignmentsPanel assignmentsPanel;
    public MissionMapPanel missionMapPanel;
    public GameObject tuesdayPanel;
    public GameObject endDayPanel;

    /// <summary>
    /// Set by StartDialogue so the first option highlight after new dialogue makes no pop sound.
    /// </summary>
    bool mFirstPop;

    private Player mInput;

    void Start(){
        mInput = ReInput.players.GetPlayer(0);
		// The dialogue panel starts at zero scale; RunDialogue takes a zero scale to mean the
		// panel is closed and must pop open.
		mDialoguePanel = transform.Find("DialoguePanel").GetComponent<RectTransform>();
		mDialogueText = mDialoguePanel.GetComponentInChildren<TextMeshProUGUI>();
		mDialogueFace = mDialoguePanel.Find("Face").GetComponent<Image>();
		mDialoguePanel.localScale = Vector3.zero;
        mItemPanel = transform.Find("Inventory/ItemsPanel");
        mMoneyText = GameObject.Find("MoneyText").GetComponent<Text>();

        Transform options = transform.Find("DialogueOptionsPanel");
        // Buttons are looked up by the names Option1 to Option6, so the panel needs exactly those
        // six children.
        for(int i = 0; i < 6; i++){
            Transform opt = options.Find("Option" + (i+1).ToString());
            mOptions[i] = opt.GetComponent<OptionBehavior>();
        }

        faderPanel.gameObject.SetActive(true);
        // tuesdayPanel is only shown when the world clock is at TimeOfDay.Start.
        if(FindObjectOfType<WorldEventManager>().time == TimeOfDay.Start){
            tuesdayPanel.SetActive(true);
        }
    }

    void Update(){
        // When options are shown but nothing is selected, any vertical input puts the selection
        // back on the first usable button, so keyboard or pad navigation can continue.
        if(mOptionsOut){
            if(!EventSystem.current.currentSelectedGameObject){
                if(mInput.GetAxisRaw("Vertical") != 0){
                    ResetOptionSelectable();
                }
            }
        }
    }

    /// <summary>
    /// Every ending calls this. The day is stored in the save first: the day's unlocked item goes
    /// into its Unlocked field, a day that beat the game marks the save, and the day count goes up.
    /// </summary>
    public void OpenEndDay(){
        EnvironmentController env = EnvironmentController.Instance;
        SaveData save = env.saveFile;
        switch(env.unlockedItem){
            case Item.ToolBelt: save.UnlockedToolBelt = true; break;
            case Item.ApplesoftPin: save.UnlockedPin = true; break;
            case Item.APlus: save.UnlockedAPlus = true; break;
            case Item.Chemical: save.UnlockedChemical = true; break;
            case Item.LaserCutter: save.UnlockedLaser = true; break;
            case Item.PennyController: save.UnlockedRemote = true; break;
        }
        if(env.ContainsFlag(Flag.BeatTheGame)){
            save.BeatTheGame = true;
        }
        save.Day++;
        save.SaveGame();
        endDayPanel.SetActive(true);
    }

    public void OpenUnlockables(){
        // Each Open method below follows the same order. The fader blocks raycasts, the dim layer
        // goes black and fades to half alpha over 0.1s, and the player state is stored before
        // PauseState is set. Then the panel is activated and opened.
        faderPanel.GetComponent<Image>().raycastTarget = true;
        fadeBackgroundPanel.color = Color.black;
        fadeBackgroundPanel.gameObject.SetActive(true);
        fadeBackgroundPanel.DOFade(0.5f, 0.1f);
        mPlayer.StorePlayerState();
        mPlayer.SetPlayerState(PlayerState.PauseState);
        unlockableItemsPanel.gameObject.SetActive(true);
        unlockableItemsPanel.CallOpen();
    }

    public void OpenWardrobe(){
        faderPanel.GetComponent<Image>().raycastTarget = true;
        fadeBackgroundPanel.color = Color.black;
        fadeBackgroundPanel.gameObject.SetActive(true);
        fadeBackgroundPanel.DOFade(0.5f, 0.1f);
        mPlayer.StorePlayerState();
        mPlayer.SetPlayerState(PlayerState.PauseState);
        wardrobePanel.gameObject.SetActive(true);
        wardrobePanel.CallOpen();
    }

    public void OpenMissionMap(){
        faderPanel.GetComponent<Image>().raycastTarget = true;
        fadeBackgroundPanel.color = Color.black;
        fadeBackgroundPanel.gameObject.SetActive(true);
        fadeBackgroundPanel.DOFade(0.5f, 0.1f);
        mPlayer.StorePlayerState();
        mPlayer.SetPlayerState(PlayerState.PauseState);
        missionMapPanel.gameObject.SetActive(true);
        missionMapPanel.CallOpen();
    }

    public void OpenMonstermon(){
        faderPanel.GetComponent<Image>().raycastTarget = true;
        fadeBackgroundPanel.color = Color.black;
        fadeBackgroundPanel.gameObject.SetActive(true);
        fadeBackgroundPanel.DOFade(0.5f, 0.1f);
        mPlayer.StorePlayerState();
        mPlayer.SetPlayerState(PlayerState.PauseState);
        monstermonPanel.gameObject.SetActive(true);
        monstermonPanel.CallOpen(true);
    }

    /// <summary>
    /// Unlike the other Open methods, this one leaves the player state as it is.
    /// </summary>
    public void OpenPausePanel(){
        faderPanel.GetComponent<Image>().raycastTarget = true;
		fadeBackgroundPanel.color = Color.black;
		fadeBackgroundPanel.gameObject.SetActive(true);
		fadeBackgroundPanel.DOFade(0.5f, 0.1f);
        pausePanel.gameObject.SetActive(true);
        pausePanel.CallOpen();
    }
    /// <summary>
    /// This one neither blocks raycasts on the fader nor changes the player state.
    /// </summary>
    public void OpenAssignmentsPanel(){
        fadeBackgroundPanel.color = Color.black;
        fadeBackgroundPanel.gameObject.SetActive(true);
        fadeBackgroundPanel.DOFade(0.5f, 0.1f);
        assignmentsPanel.gameObject.SetActive(true);
        assignmentsPanel.CallOpen();
    }
    public void CloseAssignmentsPanel(){
        HideBackgroundPanel();
        assignmentsPanel.CallClose();
    }
    /// <summary>
    /// Fades the dim layer out but leaves it active; the next Open sets its color again before
    /// fading it in.
    /// </summary>
    public void HideBackgroundPanel(){
		fadeBackgroundPanel.DOFade(0, 0.1f);
        faderPanel.GetComponent<Image>().raycastTarget = false;
    }

	/// <summary>
	/// The state is set to DeadState at once. The dim layer starts as fully transparent red and
	/// fades linearly to half alpha over one second; only then is the death panel shown with
	/// message x and the achievement unlocked.
	/// </summary>
	public void CallDeath(int x){
        AudioController.instance.FadeOutMusic();
        mPlayer.SetPlayerState(PlayerState.DeadState);
		fadeBackgroundPanel.color = new Color (1,0,0,0);
        fadeBackgroundPanel.DOFade(0.5f, 1f).OnComplete(()=>{
            deathPanel.gameObject.SetActive(true);
            deathPanel.SetDeathMessage(x);
            deathPanel.CallOpen();
            SteamScript.UnlockAchievement("FirstDeath");
        }).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Same red fade as CallDeath, but the panel gets SetLilyDeath(x) and no achievement is
    /// unlocked.
    /// </summary>
    public void CallLilyDeath(int x){
        AudioController.instance.FadeOutMusic();
        mPlayer.SetPlayerState(PlayerState.DeadState);
        fadeBackgroundPanel.color = new Color (1,0,0,0);
        fadeBackgroundPanel.DOFade(0.5f, 1f).OnComplete(()=>{
            deathPanel.gameObject.SetActive(true);
            deathPanel.SetLilyDeath(x);
            deathPanel.CallOpen();
        }).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Waits s seconds before the Billy death runs. The player state is not changed during the
    /// wait.
    /// </summary>
    public void CallBillyDeath(int x, float s){
        StartCoroutine(WaitCallBillyDeath(x, s));
    }

    IEnumerator WaitCallBillyDeath(int x, float s){
        yield return new WaitForSeconds(s);
        CallBillyDeath(x);
    }

    public void CallBillyDeath(int x){
        AudioController.instance.FadeOutMusic();
        mPlayer.SetPlayerState(PlayerState.DeadState);
        fadeBackgroundPanel.color = new Color (1,0,0,0);
        fadeBackgroundPanel.DOFade(0.5f, 1f).OnComplete(()=>{
            deathPanel.gameObject.SetActive(true);
            deathPanel.SetBillyDeath(x);
            deathPanel.CallOpen();
        }).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Unlike the Billy variant, WaitCallDeath sets DeadState before the delay, so the player is
    /// frozen for the whole wait.
    /// </summary>
    public void CallDeath(int x, float s){
        StartCoroutine(WaitCallDeath(x, s));
    }

    IEnumerator WaitCallDeath(int x, float s){
        mPlayer.SetPlayerState(PlayerState.DeadState);
        yield return new WaitForSeconds(s);
        CallDeath(x);
    }

	public void PlaySoundEffect(string s){
        AudioController.instance.PlaySound(s);
    }

    public void PlaySoundEffectInterrupt(string s){
        AudioController.instance.PlaySoundInterrupt(s);
    }

    public void ShakeOption(){
		// Shakes the highlighted button for 0.5s. Only after the shake ends does the Failed sound
		// play and OptionState return, so input stays locked during the shake.
		mOptions[currentOption].rectTransform.DOShakePosition(0.5f, 12, 20, 10, false, true).OnComplete(()=>{
            AudioController.instance.PlaySound("Failed");
            mPlayer.SetPlayerState(PlayerState.OptionState);
        });
	}

	/// <summary>
	/// f1 is the resting face and f2 the open-mouth face used by RunDialogue. The panel tint fades
	/// to c over 0.25s alongside the text.
	/// </summary>
	public void StartDialogue(string s, Sprite f1, Sprite f2, Color c){
        mFirstPop = true;
		mDialoguePanel.GetComponent<Image>().DOColor(c, 0.25f);
		mDialogueChars = s.Length;
		mBaseFace = f1;
        mPlayer.SetPlayerState(PlayerState.DialogueState);
		mDialogueCoroutine = RunDialogue(s, f1, f2);
        StartCoroutine(mDialogueCoroutine);
    }

	/// <summary>
	/// Same as the sprite overload, but the face and tint come from the NPC.
	/// </summary>
	public void StartDialogue(string s, NPCBehavior n){
        mFirstPop = true;
		mDialoguePanel.GetComponent<Image>().DOColor(n.dialogueColor, 0.25f);
        mDialogueChars = s.Length;
		mBaseFace = n.face;
        mPlayer.SetPlayerState(PlayerState.DialogueState);
        mDialogueCoroutine = RunDialogue(s, n);
        StartCoroutine(mDialogueCoroutine);
    }

	IEnumerator RunDialogue(string dialogue, NPCBehavior n){
        List<int> pauses = new List<int>();

        // Turns the writers' markup into TextMeshPro tags: *hl*...*hle* gives yellow text and
        // *b*...*be* gives size 100.
        dialogue = dialogue.Replace("*hl*", "<color=yellow>");
        dialogue = dialogue.Replace("*hle*", "</color>");
        dialogue = dialogue.Replace("*b*", "<size=100>");
        dialogue = dialogue.Replace("*be*", "</size>");

        // Each '~' is removed and its index recorded. The recorded index counts the visible
        // characters before the tilde, tags left out. For "Hi~there" the stored pause is 2 and the
        // text becomes "Hithere", so the half-second pause happens when two characters are
        // visible.
        for(int i = 0; i < dialogue.Length; i++){
            if(dialogue[i] == '~'){
                pauses.Add(Regex.Replace(dialogue.Substring(0, i), "<[^>]*>", "").Length);
                dialogue = dialogue.Remove(i, 1);
            }
        }

        // Starts with no characters visible; the loop below reveals them one at a time by raising
        // maxVisibleCharacters.
        mDialogueText.SetText(dialogue);
        mDialogueText.maxVisibleCharacters = 0;
        bool mouthOpen = false;
        // A closed panel pops open over 0.3s with the face already set. An open panel only swaps
        // the face, by shrinking it to zero and bouncing it back in 0.1s each, when the sprite
        // differs.
        if(mDialoguePanel.localScale == Vector3.zero){
            mDialogueFace.sprite = n.face;
            mDialoguePanel.DOScale(1, 0.3f).SetEase(Ease.OutExpo);
            yield return new WaitForSeconds(0.3f);
        }
        else{
            if(mDialogueFace.sprite != n.face){
                mDialogueFace.transform.DOScale(new Vector3(0,0,0), 0.1f);
                yield return new WaitForSeconds(0.1f);
                mDialogueFace.sprite = n.face;
                mDialogueFace.transform.DOScale(new Vector3(1,1,1), 0.1f).SetEase(Ease.OutBounce);
                yield return new WaitForSeconds(0.1f);
            }
            yield return null;
        }
		mBaseFace = n.face;
		// Read after at least one yielded frame since SetText, so it counts the visible characters
		// of the new text.
		int x = mDialogueText.textInfo.characterCount;
        yield return null;
        dialogueRunning = true;
        // Runs from 0 to x inclusive, so the last step shows all x characters. Each step waits two
        // frames, plus as long as the player is in PauseState.
        for(int i = 0; i <= x; i++){
            while(mPlayer.GetPlayerState() == PlayerState.PauseState){
                yield return null;
            }
            for(int j = 0; j < 2; j++){
                yield return null;
            }
			mDialogueText.maxVisibleCharacters = i;
            // At a recorded pause the mouth closes and the reveal holds for 0.5s. No pop sound
            // plays at that step.
            if(pauses.Contains(i)){
                mouthOpen = false;
                mDialogueFace.transform.DORotate(new Vector3(0,0,0), 0.1f);
                mDialogueFace.sprite = n.face;
                yield return new WaitForSeconds(0.5f);
            }
            else{
                AudioController.instance.PlaySoundNoInterrupt("DialoguePop");
                // The mouth toggles every third character. i=0 tilts the face 3 degrees with the
                // closed sprite, i=3 straightens it with the open one, i=6 closes it again, and so
                // on. A pause resets the cycle to closed.
                if(i % 3 == 0){
                    if(mouthOpen){
                        mDialogueFace.transform.DORotate(new Vector3(0,0,0), 0.1f);
                        mDialogueFace.sprite = n.faceMO;
                    }
                    else{
                        mDialogueFace.transform.DORotate(new Vector3(0,0,3), 0.1f);
                        mDialogueFace.sprite = n.face;
                    }
                    mouthOpen = !mouthOpen;
                }
            }
		}
        dialogueRunning = false;
        // DOKill stops any face rotation still running before the face is straightened and set to
        // the closed sprite.
        mDialogueFace.transform.DOKill();
        mDialogueFace.transform.DORotate(new Vector3(0,0,0), 0.1f);
        mDialogueFace.sprite = n.face;
		// With options, the player gets 0.5s to read before the buttons appear. Otherwise
		// OptionState is set only if nothing else has already changed the state away from
		// DialogueState.
		if(!mInJumpNode){
			yield return new WaitForSeconds(0.5f);
			StartCoroutine(ShowOptions());
		}
        else{
            if(mPlayer.GetPlayerState() == PlayerState.DialogueState){
                mPlayer.SetPlayerState(PlayerState.OptionState);
            }
        }
    }

	/// <summary>
	/// Same reveal as the NPC overload, but the face sprites come from the arguments, and mBaseFace
	/// keeps the value StartDialogue gave it.
	/// </summary>
	IEnumerator RunDialogue(string dialogue, Sprite f1, Sprite f2){

        List<int> pauses = new List<int>();

        dialogue = dialogue.Replace("*hl*", "<color=yellow>");
        dialogue = dialogue.Replace("*hle*", "</color>");
        dialogue = dialogue.Replace("*b*", "<size=100>");
        dialogue = dialogue.Replace("*be*", "</size>");

        // Records each tilde position as a count of visible characters before it, as in the NPC
        // overload, and removes the tilde.
        for(int i = 0; i < dialogue.Length; i++){
            if(dialogue[i] == '~'){
                pauses.Add(Regex.Replace(dialogue.Substring(0, i), "<[^>]*>", "").Length);
                dialogue = dialogue.Remove(i, 1);
            }
        }
        
        mDialogueText.SetText(dialogue);
        mDialogueText.maxVisibleCharacters = 0;
        bool mouthOpen = false;
        if(mDialoguePanel.localScale == Vector3.zero){
            mDialogueFace.sprite = f1;
            mDialoguePanel.DOScale(1, 0.3f).SetEase(Ease.OutExpo);
            yield return new WaitForSeconds(0.3f);
        }
        else{
            if(mDialogueFace.sprite != f1){
                mDialogueFace.transform.DOScale(new Vector3(0,0,0), 0.1f);
                yield return new WaitForSeconds(0.1f);
                mDialogueFace.sprite = f1;
                mDialogueFace.transform.DOScale(new Vector3(1,1,1), 0.1f).SetEase(Ease.OutBounce);
                yield return new WaitForSeconds(0.1f);
            }
            yield return null;
        }
        int x = mDialogueText.textInfo.characterCount;
        yield return null;
        dialogueRunning = true;
        for(int i = 0; i <= x; i++){
            while(mPlayer.GetPlayerState() == PlayerState.PauseState){
                yield return null;
            }
            for(int j = 0; j < 2; j++){
                yield return null;
            }
			mDialogueText.maxVisibleCharacters = i;
            if(pauses.Contains(i)){
                mouthOpen = false;
                mDialogueFace.transform.DORotate(new Vector3(0,0,0), 0.1f);
                mDialogueFace.sprite = f1;
                yield return new WaitForSeconds(0.5f);
            }
            else{
                AudioController.instance.PlaySoundNoInterrupt("DialoguePop");
                if(i % 3 == 0){
                    if(mouthOpen){
                        mDialogueFace.transform.DORotate(new Vector3(0,0,0), 0.1f);
                        mDialogueFace.sprite = f2;
                    }
                    else{
                        mDialogueFace.transform.DORotate(new Vector3(0,0,3), 0.1f);
                        mDialogueFace.sprite = f1;
                    }
                    mouthOpen = !mouthOpen;
                }
            }
		}
        dialogueRunning = false;
        mDialogueFace.transform.DOKill();
        mDialogueFace.transform.DORotate(new Vector3(0,0,0), 0.1f);
        mDialogueFace.sprite = f1;
        if(!mInJumpNode){
			yield return new WaitForSeconds(0.5f);
			StartCoroutine(ShowOptions());
		}
        else{
            if(mPlayer.GetPlayerState() == PlayerState.DialogueState){
                mPlayer.SetPlayerState(PlayerState.OptionState);
            }
        }
    }

	/// <summary>
	/// Skipping the typing: the coroutine stops, all text shows at once and the face returns to
	/// full scale, no tilt and its resting sprite. NullState is set before ShowOptions so input is
	/// held while the buttons come out.
	/// </summary>
	public void CancelDialogue(){
        StopCoroutine(mDialogueCoroutine);
        dialogueRunning = false;
        mDialogueText.maxVisibleCharacters = mDialogueChars;
        mDialogueFace.transform.DOKill();
        mDialogueFace.transform.localScale = Vector3.one;
        mDialogueFace.transform.DORotate(new Vector3(0,0,0), 0.1f);
        mDialogueFace.sprite = mBaseFace;
        if(!mInJumpNode){
            mPlayer.SetPlayerState(PlayerState.NullState);
            StartCoroutine(ShowOptions());
        }
        else{
            mPlayer.SetPlayerState(PlayerState.OptionState);
        }
    }

    /// <summary>
    /// Skipping with the NPC's tree: starts from the current conversation node and stops at the
    /// first node that needs a choice or runs a function.
    /// </summary>
    public void RunSkipFunction(NPCBehavior i){
        DialogueTree.DialogueNode curr = i.GetCurrentConversation();
		GetFinalNode(curr, i);
    }

    /// <summary>
    /// Walks the node chain until it reaches a node that needs player input or runs a function. A
    /// JumpNode above -2, or no options (the data leaves JumpNode at -2 on a line that just ends),
    /// marks a jump node. Of those, a JumpNode below 0 ends the chain and any other value is
    /// followed. A node with exactly one option and no function is auto-taken, and its SetFlag is
    /// still applied. A node that calls a function stops the walk so that the function is not
    /// skipped.
    /// </summary>
    void GetFinalNode(DialogueTree.DialogueNode n, NPCBehavior i){
        // Example: a node with JumpNode -2 and one option with no function but a DestinationID of
        // 5 sets that option's flag and continues at node 5.
        if(n.JumpNode > -2 || n.Options.Count == 0){
            if(string.IsNullOrEmpty(n.FunctionCall)){
                if(n.JumpNode < 0){
                    SetFinalSkipNode(n, i);
                }
                else{
                    GetFinalNode(i.GetNodeAtIndex(n.JumpNode), i);
                }
            }
            else{
                SetFinalSkipNode(n, i);
            }
        }
        else{
            if(n.Options.Count > 1){
                SetFinalSkipNode(n, i);
            }
            else{
                if(string.IsNullOrEmpty(n.Options[0].FunctionCall)){
                    if(n.Options[0].SetFlag != Flag.Null) {
                        EnvironmentController.Instance.AddFlag(n.Options[0].SetFlag);
                    }

                    if(n.Options[0].DestinationID != -1){
                        GetFinalNode(i.GetNodeAtIndex(n.Options[0].DestinationID), i);
                    }
                    else{
                        SetFinalSkipNode(n, i);
                    }
                }
                else{
                    SetFinalSkipNode(n, i);
                }
            }
        }
    }

    /// <summary>
    /// Makes node n the NPC's current conversation and shows it at once, as if its text had
    /// finished typing. An empty NPC field uses the NPC's own face and color, "Player" uses the
    /// player's face on white, and any other name is looked up in NPCManager.
    /// </summary>
    void SetFinalSkipNode(DialogueTree.DialogueNode n, NPCBehavior i){
        i.SetCurrentConversation(n.NodeID);
        StopCoroutine(mDialogueCoroutine);
        dialogueRunning = false;
        mDialogueFace.transform.DOKill();
        mDialogueFace.transform.localScale = Vector3.one;
        mDialogueFace.transform.DORotate(new Vector3(0,0,0), 0.1f);
        if(string.IsNullOrEmpty(n.NPC)){
            mDialogueFace.sprite = i.face;
            mDialoguePanel.GetComponent<Image>().color = i.dialogueColor;
        }
        else{
            if(n.NPC != "Player"){
                mDialogueFace.sprite = NPCManager.instance.GetNPC(n.NPC).face;
                mDialoguePanel.GetComponent<Image>().color = NPCManager.instance.GetNPC(n.NPC).dialogueColor;
            }
            else{
                mDialogueFace.sprite = FindObjectOfType<PlayerController>().face;
                mDialoguePanel.GetComponent<Image>().color = Color.white;
            }
        }
        // Options are stored before RefreshOptions so the buttons and mInJumpNode match this node.
        UpdateOptionsPanel(n.Options.ToArray());
        RefreshOptions();
        string dialogue = n.DialogueText;
        dialogue = dialogue.Replace("*hl*", "<color=yellow>");
        dialogue = dialogue.Replace("*hle*", "</color>");
        dialogue = dialogue.Replace("*b*", "<size=100>");
        dialogue = dialogue.Replace("*be*", "</size>");
        for(int j = 0; j < dialogue.Length; j++){
            if(dialogue[j] == '~'){
                dialogue = dialogue.Remove(j, 1);
            }
        }
        mDialogueText.SetText(dialogue);
        // The string length counts tag characters as well, so it is at least the visible count and
        // reveals all the text.
        mDialogueText.maxVisibleCharacters = dialogue.Length;
        // mDialogueChars and mBaseFace are only updated when the node has no named speaker; for
        // other speakers they keep earlier values.
        if(string.IsNullOrEmpty(n.NPC)){
            mDialoguePanel.GetComponent<Image>().DOColor(i.dialogueColor, 0.25f);
            mDialogueChars = n.DialogueText.Length;
            mBaseFace = i.face;
        }
        if(!mInJumpNode){
            mPlayer.SetPlayerState(PlayerState.NullState);
            StartCoroutine(ShowOptions());
        }
        else{
            mPlayer.SetPlayerState(PlayerState.OptionState);
        }
    }

	/// <summary>
	/// An empty array marks a jump node, whose text leads straight to OptionState without any
	/// buttons.
	/// </summary>
	public void UpdateOptionsPanel(DialogueTree.DialogueOption[] o){
		mDialogueOptions = o;
		if(o.Length > 0){
			mInJumpNode = false;
		}
		else{
			mInJumpNode = true;
		}
	}

	public void RefreshOptions(){
		for(int i = 0; i < 6; i++){
			if(i < mDialogueOptions.Length){
				// A button is usable only if its Flag is Null or set, its BlockFlag is Null or
				// unset, and its ItemToUse is None or held. CheckOptionItem also sets the item
				// icon as it checks.
				mOptions[i].SetSelectable(CheckOptionFlag(mDialogueOptions[i].Flag) && CheckOptionBlockFlag(mDialogueOptions[i].BlockFlag) && CheckOptionItem(i, mDialogueOptions[i].ItemToUse));
				// interactable is read back after SetSelectable, so the text and icons below only
				// fill in buttons that can be chosen.
				if(mOptions[i].selectable.interactable){
                    mOptions[i].SetColor(mDialoguePanel.GetComponent<Image>().color);
					CheckOptionMoney(i);
					mOptions[i].actionIcon.enabled = mDialogueOptions[i].UsesAction;
                    mOptions[i].optionText.text = mDialogueOptions[i].OptionText;
                    // A money cost is shown in the label with the current culture's currency
                    // format. For example, a MoneyLock of 5 adds " (-$5.00)" under a US culture.
                    if(mDialogueOptions[i].MoneyLock > 0){
                        mOptions[i].optionText.text += " (-" + mDialogueOptions[i].MoneyLock.ToString("c2") + ")";
                    }
				}
				else{
					// Unusable buttons and buttons past the end of the array are blanked, not
					// hidden.
					mOptions[i].optionText.text = string.Empty;
                    
				}
			}
			else{
				mOptions[i].selectable.interactable = false;
				mOptions[i].optionText.text = string.Empty;
			}
		}
	}

	void CheckOptionMoney(int x){
		// Runs after CheckOptionItem, so a money cost replaces any item icon on the same button
		// with moneyIcon.
		if(mDialogueOptions[x].MoneyLock > 0){
			mOptions[x].itemIcon.enabled = true;
			mOptions[x].itemIcon.sprite = moneyIcon;
		}
	}

	/// <summary>
	/// Null means no required flag, so the check passes.
	/// </summary>
	bool CheckOptionFlag(Flag flag){
		if(flag != Flag.Null){
            if(!EnvironmentController.Instance.ContainsFlag(flag)){
                return false;
            }
		}
		return true;
	}

	/// <summary>
	/// The reverse of CheckOptionFlag: the option is blocked while the flag is set, and Null never
	/// blocks.
	/// </summary>
	bool CheckOptionBlockFlag(Flag flag){
		if(flag != Flag.Null){
            if(EnvironmentController.Instance.ContainsFlag(flag)){
                return false;
            }
		}
		return true;
	}

	bool CheckOptionItem(int x, Item i){
        if(i == Item.None) {
            mOptions[x].itemIcon.enabled = false;
            return true;
        }


        bool canUse = EnvironmentController.Instance.HasItem(i);
        if(canUse){
            mOptions[x].itemIcon.enabled = true;
            mOptions[x].itemIcon.sprite = EnvironmentController.Instance.GetItemSprite(i);
        }
        else {
            mOptions[x].itemIcon.enabled = false;
        }
        return canUse;
    }

    /// <summary>
    /// Hides the buttons and shrinks the dialogue panel, then returns the player to walking.
    /// </summary>
    public void CollapseDialogue(){
		StartCoroutine(HideOptions(true));
	}

    public IEnumerator ShowOptions(){
        // Waits only while the panel has not reached full scale and buttons are still marked as
        // out. After that, the buttons are refreshed and NullState holds input for 0.15s.
        while(mDialoguePanel.localScale != Vector3.one && mOptionsOut){
            yield return null;
        }
        RefreshOptions();
        mPlayer.SetPlayerState(PlayerState.NullState);
		yield return new WaitForSeconds(0.15f);
        mOptionsOut = true;
        ResetOptionSelectable();
        // All buttons share one CanvasGroup parent; the mouse can reach the buttons only while it
        // blocks raycasts.
        mOptions[0].transform.parent.GetComponent<CanvasGroup>().blocksRaycasts = true;
        mPlayer.SetPlayerState(PlayerState.OptionState);
    }

    /// <summary>
    /// Selects the first interactable button. Setting i to 7 ends the loop after the first match.
    /// </summary>
    public void ResetOptionSelectable(){
        if(mOptionsOut){
            for(int i = 0; i < 6; i++){
                if(mOptions[i].selectable.interactable){
                    EventSystem.current.SetSelectedGameObject(mOptions[i].gameObject);
                    i = 7;
                }
            }
        }
    }

    public IEnumerator HideOptions(bool closeDialogue){
        // Raycasts are blocked and all six buttons disabled at once, so nothing can be chosen
        // twice while the panel closes.
        mOptions[0].transform.parent.GetComponent<CanvasGroup>().blocksRaycasts = false;
		PlaySoundEffect("Confirm");
        for(int i = 5; i >= 0; i--){
			mOptions[i].selectable.interactable = false;
		}

		// When the dialogue closes, the panel shrinks for 0.2s and after 0.25s the player walks
		// again, unless the player is in AnimState or DeadState or the environment is changing.
		// Otherwise only mOptionsOut is cleared after 0.2s.
		if(closeDialogue){
			mDialoguePanel.DOScale(0, 0.2f).SetEase(Ease.InExpo);
			yield return new WaitForSeconds(0.25f);
            if(mPlayer.GetPlayerState() != PlayerState.AnimState && mPlayer.GetPlayerState() != PlayerState.DeadState && !EnvironmentController.Instance.changing){
			    mPlayer.SetPlayerState(PlayerState.WalkState);
            }
		}
		else{
			yield return new WaitForSeconds(0.2f);
            mOptionsOut = false;
		}
    }

    /// <summary>
    /// Stops every coroutine here, including a dialogue still typing and pending delayed deaths.
    /// The buttons and panel are then shrunk with any running button tweens killed.
    /// </summary>
    public void CloseAllForReset(){
        StopAllCoroutines();
		for(int i = 5; i >= 0; i--){
			mOptions[i].selectable.interactable = false;
            mOptions[i].rectTransform.DOKill();
            mOptions[i].rectTransform.DOScale(0, 0.2f).SetEase(Ease.InExpo);
		}
        mDialoguePanel.DOScale(0, 0.2f).SetEase(Ease.InExpo);
	}

	public void SetCurrentOption(int x){
        // Ignored while the buttons are not out, so highlight events during other times do not
        // move currentOption.
        if(mOptionsOut){
		    currentOption = x;
            if(mFirstPop){
                mFirstPop = false;
            }
            else{
                PlaySoundEffect("DialoguePop");
            }
            
        }
	}

	public void FadeOutToRoom(Room r){
        faderPanel.DOFade(1, 0.75f).SetEase(Ease.Linear).OnComplete(()=>{
			EnvironmentController.Instance.ChangeRoom(r);
		});
	}


    /// <summary>
    /// OnComplete sets the room change as the callback and += appends x, so x runs after
    /// ChangeRoom.
    /// </summary>
    public void FadeOutToRoom(Room r, TweenCallback x){
        faderPanel.DOFade(1, 0.75f).SetEase(Ease.Linear).OnComplete(()=>{
			EnvironmentController.Instance.ChangeRoom(r);
		}).onComplete += x;
	}

    public void FadeOutToScene(string s){
        // The dim layer fades out first, so it does not stay over the new scene.
        HideBackgroundPanel();
        faderPanel.DOFade(1, 0.75f).SetEase(Ease.Linear).OnComplete(()=>{
			EnvironmentController.Instance.ChangeScene(s);
		});
    }

    public void FadeIn(){
        // The fader is reactivated before fading to transparent over 0.75s. StartScene runs only
        // when the screen is clear.
        faderPanel.gameObject.SetActive(true);
        faderPanel.DOFade(0, 0.75f).SetEase(Ease.Linear).OnComplete(()=>{
			EnvironmentController.Instance.StartScene();
		});
    }

    /// <summary>
    /// Hides the first 5-x apples and shows the rest. With x=3, children 0 and 1 shrink away while
    /// 2 to 4 appear at full size.
    /// </summary>
    public void SetActionsLeft(int x){
        for(int i = 0; i < 5; i++){
            if(i < 5-x){
                applePanel.GetChild(i).DOScale(Vector3.zero, .5f);
            }
            else{
                applePanel.GetChild(i).localScale = Vector3.one;
            }
        }
    }

    public void RefreshUI(List<Item> i, float f){
		// MoneyText is found again if the cached reference has been destroyed, for example by a
		// scene change.
		if(!mMoneyText){
			mMoneyText = GameObject.Find("MoneyText").GetComponent<Text>();
		}
        mMoneyText.text = f.ToString("c2");
        int count = 0;

        // All slots are cleared first, then the first list.Count slots are filled in order. The
        // list must not be longer than the slot count, or GetChild throws.
        foreach(Transform child in mItemPanel){
            child.gameObject.SetActive(false);
        }

        foreach(Item item in i){
            mItemPanel.GetChild(count).gameObject.SetActive(true);
            mItemPanel.GetChild(count).GetComponent<RectTransform>().sizeDelta = new Vector2(77, 77);
            // Child 1 of each slot is the item icon image; AddItem and UseItem use the same index.
            mItemPanel.GetChild(count).GetChild(1).GetComponent<Image>().sprite = EnvironmentController.Instance.GetItemSprite(item);
            count++;
        }

        TimeOfDay t = FindObjectOfType<WorldEventManager>().time;
        // Apples are shown only during the day; at Start and EndTime all are hidden.
        if(t != TimeOfDay.EndTime && t != TimeOfDay.Start){
            RefreshApplePanel();
        }
        else{
            HideAllApples();
        }
        // This is the only place mPlayer is assigned, so dialogue, panels and deaths depend on
        // RefreshUI having run.
        mPlayer = FindObjectOfType<PlayerController>();
        FadeIn();
    }

    public void RefreshApplePanel(){
        RoomEventManager t = EnvironmentController.Instance.GetCurrentRoomEventManager();
        // Apples fill from the right. With currentActions 3, children 4, 3 and 2 show with the
        // icons of RoomAction 4, 3 and 2, while children 1 and 0 are hidden. The room needs at
        // least five RoomAction entries.
        for(int i = 0; i < 5; i++){
            if(i < EnvironmentController.Instance.currentActions){
                applePanel.GetChild(4-i).localScale = Vector3.one;
                if(t.RoomAction[4-i].icon != null){
                    applePanel.GetChild(4-i).GetChild(0).GetComponent<Image>().enabled = true;
                    applePanel.GetChild(4-i).GetChild(0).GetComponent<Image>().sprite = t.RoomAction[4-i].icon;
                }
                else{
                    applePanel.GetChild(4-i).GetChild(0).GetComponent<Image>().enabled = false;
                }
            }
            else
            {
                applePanel.GetChild(4-i).localScale = Vector3.zero;
            }
        }
    }

    public void HideAllApples(){
        for(int i = 0; i < 5; i++){
            applePanel.GetChild(i).localScale = Vector3.zero;
        }
    }

    public void AddItem(Sprite i){
        PlaySoundEffect("GetItem");
        // Fills the first inactive slot and grows it to 77x77. If every slot is active, only the
        // sound plays.
        foreach(Transform child in mItemPanel){
            RectTransform t = child.GetComponent<RectTransform>();
            if(!t.gameObject.activeSelf){
                t.gameObject.SetActive(true);
                t.GetChild(1).GetComponent<Image>().sprite = i;
                t.DOSizeDelta(new Vector2(77, 77), 0.2f).SetEase(Ease.InOutBounce);
                return;
            }
        }
    }

    public void UseItem(string i){
        foreach(Transform child in mItemPanel){
            RectTransform t = child.GetComponent<RectTransform>();
            if(t.gameObject.activeSelf){
                // Items are matched by sprite name. Only the first active match is removed.
                if(t.GetChild(1).GetComponent<Image>().sprite != null && t.GetChild(1).GetComponent<Image>().sprite.name == i){
                    PlaySoundEffect("UseItem");
                    // After shrinking, the slot is moved to the end and deactivated. Active slots
                    // then stay grouped at the front, and AddItem reuses the freed slot.
                    t.DOSizeDelta(new Vector2(0, 0), 0.2f).OnComplete(()=>{
                        t.transform.SetAsLastSibling();
                        t.gameObject.SetActive(false);
                    });
                    return;
                }
            }
        }
    }

    public void UpdateMoney(float x, bool useEffects){
        if(useEffects){
            PlaySoundEffect("ChaChing");
        }
        mMoneyText.text = x.ToString("c2");
    }

    public void FadeOutWorld(){
        // The music fades out at the same time as the fade to black. After the fade, Deck as the
        // unlocked item loads the credits; any other item reloads MasterScene and then loads
        // BedroomTime on top of it.
        faderPanel.DOFade(1, 1f).OnComplete(()=>{
            if(EnvironmentController.Instance.unlockedItem != Item.Deck) {
                SceneManager.LoadScene("MasterScene");
                SceneManager.LoadSceneAsync("BedroomTime", LoadSceneMode.Additive);
            }
            else {
                SceneManager.LoadScene("CreditsScene");
            }
        });
        AudioController.instance.FadeOutMusic();
    }

    public void FadeOutWorld(int x){
        // Same as FadeOutWorld but with a three-second fade; x is not read.
        faderPanel.DOFade(1, 3f).OnComplete(()=>{
            if(EnvironmentController.Instance.unlockedItem != Item.Deck) {
                SceneManager.LoadScene("MasterScene");
                SceneManager.LoadSceneAsync("BedroomTime", LoadSceneMode.Additive);
            }
            else {
                SceneManager.LoadScene("CreditsScene");
            }
        });
        AudioController.instance.FadeOutMusic();
    }


    public void FadeOutWorldQuit(){
        // Goes back to TitleScreen after a one-second fade, whatever item is unlocked.
        faderPanel.DOFade(1, 1f).OnComplete(()=>{
            SceneManager.LoadScene("TitleScreen");
        });
        AudioController.instance.FadeOutMusic();
    }

    public void FadeOutWorldFinal(){
        // Same scene choice and timing as the no-argument FadeOutWorld.
        faderPanel.DOFade(1, 1f).OnComplete(()=>{
            if(EnvironmentController.Instance.unlockedItem != Item.Deck) {
                SceneManager.LoadScene("MasterScene");
                SceneManager.LoadSceneAsync("BedroomTime", LoadSceneMode.Additive);
            }
            else {
                SceneManager.LoadScene("CreditsScene");
            }
        });
        AudioController.instance.FadeOutMusic();
    }
	/// <summary>
	/// The three mission methods have empty bodies, so calling them has no effect.
	/// </summary>
	public void AddMission(Mission m, NPCBehavior n, Room r){
    }

    public void CompleteMission(Mission m){
    }

    public void FailMission(Mission m){
    }
}
