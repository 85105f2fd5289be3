/*
 * Builds one AudioSource per clip on this GameObject during Awake, each with its own loop flag and
 * volume. Other code then starts or stops the sounds by passing an integer code to playMusic, or
 * by calling the two direct helpers for the button click and for movement sounds. The sources
 * exist only after Awake has run, so calls made before then would reach null fields.
 */
using UnityEngine;

public class AudioScript : MonoBehaviour {
	public AudioClip PlayerHurtClip;
	public AudioClip molotoveClip;
	public AudioClip bgMusic;
	public AudioClip missClip;
	public AudioClip axeClip;
	public AudioClip kickGroundClip;
	public AudioClip lookAroundClip;
	public AudioClip eatingClip;
	public AudioClip buttonClick;
	public AudioClip trotClip;
	public AudioClip walkClip;
	public AudioClip runClip;
	public AudioClip singleWheenClip;
	public AudioClip afteraxeClip;

	private AudioSource PlayerHurtSource;
	private AudioSource molotoveSource;
	private AudioSource bgMusicAudioSource;
	private AudioSource missSource;
	private AudioSource axeSource;
	private AudioSource kickGroundSource;
	private AudioSource lookAroundSource;
	private AudioSource eatingSource;
	private AudioSource buttonClickSource;
	private AudioSource trotClipSource;
	private AudioSource walkSource;
	private AudioSource runSource;
	private AudioSource afteraxeSource;
	private AudioSource singleWheenSource;

	void Start () {

	}

	/// <summary>
	/// Each call adds another AudioSource component to the same GameObject, so Awake leaves
	/// fourteen sources stacked on it, one per clip field.
	/// </summary>
	private AudioSource getAudioSource(AudioClip clip, bool loop, bool playAwake, float vol){

		AudioSource source1 = gameObject.AddComponent<AudioSource> ();
		source1.clip = clip;
		source1.loop = loop;
		source1.playOnAwake = playAwake;
		source1.volume = vol;

		return source1;

	}

	void Awake(){

		// Only the background music plays on awake and loops. The trailing numbers are the
		// playMusic codes that play each source.
		bgMusicAudioSource = getAudioSource (bgMusic, true, true, 0.4f); // -1
		missSource = getAudioSource (missClip, false, false, 1f); // 2
		axeSource = getAudioSource (axeClip, false, false, 1f); // 5
		kickGroundSource = getAudioSource (kickGroundClip, false, false, 0.3f); // 3
		lookAroundSource = getAudioSource (lookAroundClip, false, false, 1f); // 4
		eatingSource = getAudioSource (eatingClip, false, false, 0.1f);
		trotClipSource = getAudioSource (trotClip, false, false, 0.1f);
		// This loops until code 555 or stopWalkingSound stops it.
		walkSource = getAudioSource (walkClip, true, false, 2f); // 6
		afteraxeSource = getAudioSource (afteraxeClip, false, false, 1f); // 9
		runSource = getAudioSource (runClip, false, false, 1f); // 7
		singleWheenSource = getAudioSource (singleWheenClip, false, false, 0.5f); // 8
		PlayerHurtSource = getAudioSource(PlayerHurtClip, false, false, 1f); // 11
		molotoveSource = getAudioSource (molotoveClip, false, false, 1f);
		buttonClickSource = getAudioSource (buttonClick, false, false, 1f); // 0

	}

	/// <summary>
	/// Each code triggers at most one source action. Most codes call Play, while 687 stops the
	/// molotov sound, 555 stops walking and -2 stops the music. Codes 1 and 12, and any value not
	/// listed, do nothing. For example, playMusic(3) replays the kick-ground clip at volume 0.3
	/// from its start.
	/// </summary>
	public void playMusic(int animation){
		
		if (animation == 786) {
			molotoveSource.Play();
		} else if (animation == 687) {
			molotoveSource.Stop();
		} else if (animation == 0) {
			buttonClickSource.Play ();
		} else if (animation == 1) {
		} else if (animation == 3) {
			kickGroundSource.Play ();
		} else if (animation == 4) {
			lookAroundSource.Play ();
		} else if (animation == 2) {
			missSource.Play ();
		} else if (animation == -1) {
			bgMusicAudioSource.Play ();
		} else if (animation == 5) {
			axeSource.Play ();
		} else if (animation == 6) {
			walkSource.Play ();
		} else if (animation == 7) {
			runSource.Play ();
		} else if (animation == 555) {
			walkSource.Stop ();
		} else if (animation == 8) {
			singleWheenSource.Play ();
		} else if (animation == 9) {
			afteraxeSource.Play ();
		} else if (animation == 11) {
			PlayerHurtSource.Play ();
		} else if (animation == 12) {
		} else if (animation == -2) {
			bgMusicAudioSource.Stop ();
		}

	}

	/// <summary>
	/// This has the same effect as playMusic(0).
	/// </summary>
	public void playButtonClickSound(){
	
		buttonClickSource.Play ();

	}

	/// <summary>
	/// Stops the trot, walk and run sources together, whichever of them is playing.
	/// </summary>
	public void stopWalkingSound(){

		trotClipSource.Stop ();
		walkSource.Stop ();
		runSource.Stop ();

	}

}
