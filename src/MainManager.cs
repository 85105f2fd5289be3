/*
 * Runs a menu scene that hides its elements on Awake and then reveals them in timed stages. It
 * loads one of two game scenes asynchronously behind a loading panel, and the app quits when
 * Escape is held.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class MainManager : MonoBehaviour {

	public GameObject tapDrift;
	public GameObject trafficRacer;
	public GameObject lightningAnim;
	public GameObject tapDriftBtn;
	public GameObject driftRacingBtn;
	public GameObject aboutUsPanel;
	public GameObject soundObject;
	public GameObject LoadingPanel;

	/// <summary>
	/// Everything starts hidden so that ActivateMainMenu can reveal the elements in order.
	/// </summary>
	void Awake(){
		tapDrift.SetActive (false);
		trafficRacer.SetActive (false);
		lightningAnim.SetActive (false);
		tapDriftBtn.SetActive (false);
		driftRacingBtn.SetActive (false);
		soundObject.SetActive (false);
		LoadingPanel.SetActive (false);
		StartCoroutine ("ActivateMainMenu");
	}

	void Start () {
		StartCoroutine ("ActivateMainMenu");
	}

	void Update () {
		if(Input.GetKey(KeyCode.Escape)){
			Application.Quit();
		}
	}

	public void StartTrafficRacer(){
		// The panel is shown first so it stays visible while the scene loads in the background.
		LoadingPanel.SetActive (true);
		SceneManager.LoadSceneAsync ("MainMenuTR");
	}

	public void StartTapDrift(){
		LoadingPanel.SetActive (true);
		SceneManager.LoadSceneAsync ("MainMenuTD");
	}

	public void OnAboutUs ()
	{
		aboutUsPanel.SetActive (true);
		// An interstitial is requested each time the panel opens.
		AdsManager.instance.ShowInterstitial ();
    }

	public void OnAboutUsClose ()
	{
		aboutUsPanel.SetActive (false);
	}

	/// <summary>
	/// Reveals the menu in three stages: the two game visuals appear almost at once, the lightning
	/// after about 0.3 s, and the buttons and sound object after about 1.8 s in total (0.001 + 0.3
	/// + 1.5).
	/// </summary>
	IEnumerator ActivateMainMenu(){
		yield return new WaitForSeconds (0.001f);
		trafficRacer.SetActive (true);
		tapDrift.SetActive (true);
		yield return new WaitForSeconds (0.3f);
		lightningAnim.SetActive (true);
		yield return new WaitForSeconds(1.5f);
		tapDriftBtn.SetActive (true);
		driftRacingBtn.SetActive (true);
		soundObject.SetActive (true);
	}
}
