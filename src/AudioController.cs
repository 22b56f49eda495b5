/*
 * Plays sounds by clip name. Awake registers this as the static instance and indexes every child
 * AudioSource under its clip's name. Effects use a saved SFX multiplier as their volume. A single
 * current music source is faded, silenced or swapped, with volumes derived from the music
 * multiplier. When nothing is stored in PlayerPrefs, effects default to 1 and music to 0.1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AudioController : MonoBehaviour {

	public static AudioController instance;

	private Dictionary<string, AudioSource> mAudio = new Dictionary<string, AudioSource>();
	private AudioSource mMusic;
	private float mMusicMultiplier;
	private float mSFXMultiplier;

	private void Awake(){
		instance = this;
		foreach(AudioSource source in GetComponentsInChildren<AudioSource>()){
			// Dictionary.Add throws on a duplicate key, so every child clip name must be distinct.
			mAudio.Add(source.clip.name, source);
		}
		mSFXMultiplier 		= PlayerPrefs.GetFloat("SFXVolume", 1f);
		mMusicMultiplier 	= PlayerPrefs.GetFloat("MusicVolume", .1f);
		mMusic = GameObject.Find("MusicManager").GetComponent<AudioSource>();
	}

	public void PlaySoundLoop(string s){
		if(mAudio.ContainsKey(s)){
			mAudio[s].volume = mSFXMultiplier;
			mAudio[s].Play();
		}
		else{
			Debug.Log("Failed to find audio " + s);
		}
	}

	public void PlaySound(string s){
		if(mAudio.ContainsKey(s)){
			// PlayOneShot lets repeated calls overlap on one source, scaled by the SFX multiplier.
			mAudio[s].PlayOneShot(mAudio[s].clip, mSFXMultiplier);
		}
		else{
			Debug.Log("Failed to find audio " + s);
		}
	}

	public void PlaySoundAtTime(string s, float x){
		if(mAudio.ContainsKey(s)){
			// Starts x seconds into the clip; an unknown name is ignored without a log.
			mAudio[s].time = x;
			mAudio[s].volume = mSFXMultiplier;
			mAudio[s].Play();
		}
	}

	public void PlaySoundOnDelay(string s, float x){
		StartCoroutine(WaitPlaySound(s, x));
	}
		
	private IEnumerator WaitPlaySound(string s, float x){
		yield return new WaitForSeconds(x);
		PlaySound(s);
	}

	public void PlaySoundInterrupt(string s){
		if(mAudio.ContainsKey(s)){
			if(mAudio[s].isPlaying){
				mAudio[s].Stop();
			}
			mAudio[s].PlayOneShot(mAudio[s].clip, mSFXMultiplier);
		}
	}

	public void PlaySoundNoInterrupt(string s){
		if(mAudio.ContainsKey(s) && !mAudio[s].isPlaying){
			mAudio[s].PlayOneShot(mAudio[s].clip, mSFXMultiplier);
		}
	}

	public void PlaySound(string s, float f){
		if(mAudio.ContainsKey(s)){
			// The pitch stays on the source, so later plain PlaySound calls for this name reuse
			// it.
			mAudio[s].pitch = f;
			mAudio[s].PlayOneShot(mAudio[s].clip, mSFXMultiplier);
		}
		else{
			Debug.Log("Failed to find audio " + s);
		}
	}

	public void StopSound(string s){
		// Indexes directly, so an unknown name throws KeyNotFoundException rather than logging.
		mAudio[s].Stop();
	}

	public bool SoundIsPlaying(string s){
		return mAudio[s].isPlaying;
	}

	public void FadeOutMusic(){
		StartCoroutine(FadeOutMusicCoroutine());
	}

	public void StopMusic(){
		mMusic.volume = 0;
	}

	private IEnumerator FadeOutMusicCoroutine(){
		// Lowers the volume 0.005 per frame for 100 frames; from 0.1 it reaches 0 after 20 frames
		// and then stays clamped there.
		for(int i = 0; i < 100; i++){
			yield return null;
			mMusic.volume -= 0.005f;
		}
	}

	public void FadeInMusic(){
		// Skipped in the Lair or at end-of-world time, and it fades only when the music is silent.
		if((EnvironmentController.currentRoom != Room.Lair) && FindObjectOfType<WorldEventManager>().time != TimeOfDay.EndOfWorldTime){
			if(!mMusic){
				mMusic = GameObject.Find("MusicManager").GetComponent<AudioSource>();
			}
			if(mMusic.volume <= 0){
				StartCoroutine(FadeInMusicCoroutine());
			}
		}
	}


	public void FadeInMusicTitleScreen(){
		if(!mMusic){
			mMusic = GameObject.Find("MusicManager").GetComponent<AudioSource>();
		}
		if(mMusic.volume <= 0){
			StartCoroutine(FadeInMusicCoroutine());
		}
	}

	public void StartLairTheme(){
		
		// Replaces the current music source, so later fades and volume changes act on this one.
		mMusic = GameObject.Find("Lair").GetComponent<AudioSource>();
		mMusic.volume = mMusicMultiplier;
		mMusic.Play();
	}

	public void StartEndWorld(){
		mMusic = GameObject.Find("EndWorldTheme").GetComponent<AudioSource>();
		mMusic.volume = mMusicMultiplier * 2;
		mMusic.Play();
	}

	private IEnumerator FadeInMusicCoroutine(){
		for(int i = 0; i < 100; i++){
			yield return null;
			// Adds a hundredth of the multiplier per frame, so after 100 frames a source at 0
			// reaches the multiplier, e.g. 0.001 per frame for 0.1.
			mMusic.volume += (mMusicMultiplier/100f);
		}
	}

	/// <summary>
	/// Takes effect at once on the current source and also on later fades and theme starts.
	/// </summary>
	public void SetMusicVolume(float x){
		mMusic.volume = x;
		mMusicMultiplier = x;
	}

	public void SetSFXVolume(float x){
		mSFXMultiplier = x;
	}

	public float GetMusicVolume(){
		return mMusicMultiplier;
	}

}
