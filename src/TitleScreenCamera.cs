/*
 * Plays the title screen intro: it fades in from black, starts the music and NPC idles, starts an
 * endless camera pan across five scenes, then shows the text, logo and buttons on a timed
 * schedule.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using TextFx;

public class TitleScreenCamera : MonoBehaviour {

	private int mRoomIndex;
	public Transform roomRoot;
	public Image faderPanel;
	public Image faderPanelFG;

	public TextFxUGUI kgText;
	public Animator logo;
	public PanelBehavior titleButtons;

	void Awake (){

		Application.targetFrameRate = 60;
		// Unity ignores targetFrameRate while vSyncCount is nonzero.
		QualitySettings.vSyncCount = 0;

	}

	IEnumerator Start () {

		faderPanelFG.color = new Color (0f, 0f, 0f, 1f);
		faderPanelFG.DOFade (0, 1f);

		var anims = FindObjectsOfType<Animator>();
		AudioController.instance.FadeInMusicTitleScreen();
		foreach (Animator anim in anims)
		{
			// Layer 5 is Unity's built-in UI layer; random start times keep the NPC idles out of
			// step.
			if (anim.gameObject.layer != 5 && anim.transform.parent.parent.name == "NPCs")
			{
				anim.Play("Idle", 0, Random.Range(0f,1f));
			}
		}


		GameObject.Find("JanitorCafeteria/JanitorRoot").GetComponent<Animator>().SetBool("IsMopping", true);

		StartCoroutine(RunCamera());
		yield return new WaitForSeconds (1f);

		kgText.AnimationManager.PlayAnimation(0f, 0);

		yield return new WaitForSeconds (1.5f);
		logo.SetTrigger ("PopIn");
		AudioController.instance.PlaySound ("DialoguePop");		
		AudioController.instance.PlaySound ("Yay");
		yield return new WaitForSeconds (1f);
		titleButtons.gameObject.SetActive (true);
		titleButtons.CallOpen ();
	}

	void OnDestroy()
	{

	}


	IEnumerator RunCamera()
	{
		for (int i = 0; i < 5; ++i) 
		{
			transform.DOKill ();
			// Each pass pans from i*100 - 0.45 to i*100 + 0.45, so for i = 2 from 199.55 to
			// 200.45, and the fader turns opaque before the jump.
			transform.position = new Vector3 ((i*100)-.45f,0, -10);	
			transform.DOMoveX ((i*100)+.45f, 10).SetEase (Ease.Linear);
			faderPanel.DOFade (0.5f, 1f);
			yield return new WaitForSeconds (9);
			faderPanel.DOFade (1f, 1f);
			yield return new WaitForSeconds(1);

		} 
		StartCoroutine(RunCamera());
	}

	void Update()
	{
	}



}
