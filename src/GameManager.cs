/*
 * Scene-wide singleton that keeps the drift score and corner count, shows them on the HUD, and
 * runs game over, restart and highscore saving. CarController reaches it through instance for
 * score, game over, the camera and the crash effect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so the last GameManager to wake wins.
    /// </summary>
    public static GameManager instance;

    public ChaseCamera cam;
    public GameObject crashEffect;

    [Header("UI")]
    //audio
    AudioScript myaudio;
    public Text driftScoreText;
    public Text cornersPassedText;
    public GameObject gameWindow;
    public GameObject gameOverWindow;
    public Text highscoreText;
    public GameObject newBestText;

    private float driftScore;
    private int corners;

    public float DriftScore {
        get { return driftScore; }
    }

    public void AddDriftScore(float score) {
        driftScore += score;
        // The HUD shows whole numbers only ("F0").
        driftScoreText.text = driftScore.ToString("F0");
    }

    public int GetCorners {
        get { return corners; }
    }

    public void CornerPassed() {
        corners++;
        cornersPassedText.text = corners.ToString();
    }
    void Awake () {
        instance = this;
        if(cam == null) {
            Debug.Log("Please attach ChaseCamera to GameManager");
        }
        if (crashEffect == null) {
            Debug.Log("Crash Effect particle is not assigned to GameManager");
        }
        // Adding zero only writes "0" to the HUD text at scene start.
        AddDriftScore(0);
        corners = 0;
    }
    void Start()
    {
        myaudio = GameObject.Find("HUDcamera").GetComponent<AudioScript>();

        // Playing sound
        myaudio.playMusic(-1);
    }

     public void Restart() {
        driftScore = 0f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Counts game overs in PlayerPrefs "add", which MainMenu resets to 0. Chasing stops before the
    /// camera shakes.
    /// </summary>
    public void GameOver() {
        int addnumber = PlayerPrefs.GetInt("add");
        addnumber++;
        PlayerPrefs.SetInt("add", addnumber);

        cam.chase = false;
        cam.Shake(1f, 0.6f);
        gameWindow.SetActive(false);
        gameOverWindow.SetActive(true);
        SaveHighscore();
        AdsManager.instance.ShowInterstitialDelayed();
    }

    /// <summary>
    /// Saves score and corner count only when the best is beaten. The text always shows this run's
    /// score.
    /// </summary>
    private void SaveHighscore() {
        float bestScore = PlayerPrefs.GetFloat("DriftScore");
        if (driftScore > bestScore) {
            PlayerPrefs.SetFloat("DriftScore", driftScore);
            PlayerPrefs.SetInt("CornersPassed", corners);
            newBestText.SetActive(true);
        }
        highscoreText.text = driftScore.ToString("F0");
    }

    public void ExitToMainMenu() {
        SceneManager.LoadScene("MainMenuTD");
    }


}
