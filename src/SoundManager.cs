/*
 * A singleton that plays each clip on a fresh child object carrying an AudioSource and a
 * SoundFinished component. It records the real time each clip last started. The checkPlaying
 * option uses those times: a clip counts as playing only within isPlayingThreshold seconds of its
 * last start, not for its full length. The "Pitchy" variants vary pitch by up to ±10%.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {

	public float isPlayingThreshold = 0.1f;
	private static SoundManager myself;
	private Dictionary<AudioClip,float> playing = new Dictionary<AudioClip,float>();
	
	public static SoundManager get(){
		return myself;
	}
	
	// Use this for initialization
	void Start () {
		myself = this;
	}
	
	public void PlayHit() {
	}
	
	
	
	/// <summary>
	/// A new object per call lets the same clip overlap itself.
	/// </summary>
	private AudioSource CreateSoundObject() {
		GameObject go = new GameObject("sound");
			
		AudioSource soundSource = go.AddComponent<AudioSource>();
		go.AddComponent<SoundFinished>();
		go.transform.parent = transform;
		return soundSource;
	}
	
	public void PlayPitchyRandom(List<AudioClip> clips, bool checkPlaying = false){
		// An empty list plays nothing, and the index drawn below is always within the list because
		// the integer Random.Range excludes its upper bound.
		if(clips.Count == 0){
			return;
		}
		
		if(checkPlaying && isPlaying(clips)){
			return;
		}
		
		PlayPitchy(clips[Random.Range(0, clips.Count)]);
	}
	
	public void PlayPitchy(AudioClip clip, bool checkPlaying = false){
		if(checkPlaying && isPlaying(clip)){
			return;
		}
		AudioSource source = CreateSoundObject();
		
		source.pitch = Random.Range(0.9f, 1.1f);
		source.clip = clip;
		source.Play();
		setPlaying(clip);
	}
	
	public void PlayRandom(List<AudioClip> clips, bool checkPlaying = false){
		if(clips.Count == 0){
			return;
		}
		
		if(checkPlaying && isPlaying(clips)){
			return;
		}
		
		Play(clips[Random.Range(0, clips.Count)]);
	}
	
	public void Play(AudioClip clip, bool checkPlaying = false){
		if(checkPlaying && isPlaying(clip)){
			return;
		}
		AudioSource source = CreateSoundObject();
		source.clip = clip;
		source.Play();
		
		
		setPlaying(clip);
	}
	
	private void setPlaying(AudioClip clip){
		// realtimeSinceStartup ignores timeScale, so slow motion does not stretch the "playing"
		// window.
		playing[clip] = Time.realtimeSinceStartup;
	}
	
	public bool isPlaying(List<AudioClip> clips){
		foreach(AudioClip clip in clips){
			if(isPlaying(clip)){
				return true;
			}
		}
		return false;
	}
	
	public bool isPlaying(AudioClip clip){
		if(playing.ContainsKey(clip)){
			// With threshold 0.1, a clip started at 5.00 s counts as playing until just before
			// 5.10 s of real time.
			return playing[clip] > Time.realtimeSinceStartup - isPlayingThreshold;
		}
		return false;
	}
}
