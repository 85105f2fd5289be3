using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is one per process, as the engine is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the example does: its scenes from scene 0 on, the stand-in's frame loop, the
/// touch state, and the behaviours' public methods that the buttons call.
/// </summary>
public class GameTests {

    public GameTests() {
        Input.touch = false;
        SceneManager.scenes = Program.Scenes;
        SceneManager.LoadScene(0);
        Engine.Step();
    }

    /// <summary>
    /// Two steps are taken so that the newly loaded scene has also had one frame to set up its
    /// objects before the test looks at them.
    /// </summary>
    static void Load(string scene) {
        SceneManager.LoadScene(scene);
        Engine.Step();
        Engine.Step();
    }

    /// <summary>
    /// The step count is seconds divided by deltaTime, rounded; if deltaTime were 0.02, Run(0.1f)
    /// would take 5 steps and Run(2.9f) would take 145.
    /// </summary>
    static void Run(float seconds) {
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
            Engine.Step();
    }

    /// <summary>
    /// First throws when no active object has the component, so a missing manager fails the test
    /// right here.
    /// </summary>
    static T Get<T>() { return Object.FindObjectsOfType<T>().First(); }
    /// <summary>
    /// GameObject.Find skips inactive objects, so a hidden panel counts as not shown.
    /// </summary>
    static bool Shown(string name) { return GameObject.Find(name) != null; }
    static string Scene() { return SceneManager.GetActiveScene().name; }
    static string TextOf(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
    static Slider SliderOf(string name) { return GameObject.Find(name).GetComponent<Slider>(); }
    static string[] Playing() { return Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray(); }

    /// <summary>
    /// The corner count and the three lock keys are zeroed so that only the score decides the
    /// menu's high score and which cars are unlocked.
    /// </summary>
    static void SetBest(float score) {
        PlayerPrefs.SetFloat("DriftScore", score);
        PlayerPrefs.SetInt("CornersPassed", 0);
        foreach (string key in new[] { "locked2", "locked3", "locked4" })
            PlayerPrefs.SetInt(key, 0);
    }

    /// <summary>
    /// The car is stored as a path under CarsData, the same form the car select test expects after
    /// Play.
    /// </summary>
    static void StartStage(string car) {
        PlayerPrefs.SetString("SelectedCar", "CarsData/" + car);
        Load("DriftStage");
    }

    // Runs until the car is this far from the corner that ends its row.
    static void DriveTo(float ahead) {
        TrackGenerator track = Get<TrackGenerator>();
        Transform car = GameObject.Find("Player").transform;
        Vector3 d = track.GetDirections(0);
        for (int i = 0; i < 500; i++) {
            Vector3 left = track.GetRowStartPosition(1) - car.position;
            if (left.x * d.x + left.z * d.z <= ahead)
                return;
            Engine.Step();
        }
    }

    /// <summary>
    /// One step is taken so that the behaviours read the new touch state before the test checks
    /// anything.
    /// </summary>
    static void Touch(bool down) {
        Input.touch = down;
        Engine.Step();
    }

    [Fact]
    public void IntroMenuRevealsInStagesOpensAboutUsAndLoadsCarSelect() {
        // The titles appear first, the lightning by 0.4 s, and the buttons and sound toggle by 1.9
        // s.
        Run(0.1f);
        Assert.True(Shown("tapDrift") && Shown("trafficRacer"));
        Assert.False(Shown("lightningAnim") || Shown("tapDriftBtn") || Shown("LoadingPanel"));
        Run(0.3f);
        Assert.True(Shown("lightningAnim"));
        Assert.False(Shown("tapDriftBtn"));
        Run(1.5f);
        Assert.True(Shown("tapDriftBtn") && Shown("driftRacingBtn") && Shown("soundObject"));

        MainManager menu = Get<MainManager>();
        menu.OnAboutUs();
        Assert.True(Shown("aboutUsPanel"));
        menu.OnAboutUsClose();
        Assert.False(Shown("aboutUsPanel"));

        // The traffic racer's scene is not in the build: the panel shows and the scene stays.
        menu.StartTrafficRacer();
        Engine.Step();
        Assert.True(Shown("LoadingPanel"));
        Assert.Equal("Main", Scene());
        menu.StartTapDrift();
        Engine.Step();
        Assert.Equal("MainMenuTD", Scene());
    }

    [Fact]
    public void BackKeyQuits() {
        // The flag is cleared after one frame, and quitRequested is reset at the end so later
        // tests start with it false.
        Input.back = true;
        Engine.Step();
        Input.back = false;
        Assert.True(Application.quitRequested);
        Application.quitRequested = false;
    }

    [Fact]
    public void CarSelectShowsEachCarAndPlaysTheChosenOneAfterTheHint() {
        SetBest(0);
        Load("MainMenuTD");
        Assert.Equal("0", TextOf("highscoreText"));
        Assert.Contains("bgMusic", Playing());
        // Exactly one preview car body is cloned into the menu.
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "CarBody(Clone)");
        Assert.True(Shown("fwdIcon") && Shown("playbtn"));
        Assert.False(Shown("rwdIcon"));
        Assert.Equal(24, SliderOf("topSpeedSlider").value);

        MainMenu menu = Get<MainMenu>();
        menu.ScrollCar(2);
        Assert.True(Shown("fwdIcon") && Shown("rwdIcon"));
        Assert.Equal(14, SliderOf("accelSlider").value);
        // This scrolls back to the first car, so Play picks Car1.
        menu.ScrollCar(-2);

        menu.Play();
        Assert.True(Shown("hintImage"));
        // The hint holds the scene for about 3 s: the menu remains at 2.9 s and the stage has
        // loaded by 3.1 s.
        Run(2.9f);
        Assert.Equal("MainMenuTD", Scene());
        Run(0.2f);
        Assert.Equal("DriftStage", Scene());
        Assert.Equal("CarsData/Car1", PlayerPrefs.GetString("SelectedCar"));
    }

    [Fact]
    public void SlidersSpanFromEightyPercentOfTheSmallestStatToTheLargest() {
        Load("MainMenuTD");
        // Each minimum is 0.8 times the smallest car's stat: 0.8 × 24 = 19.2, 0.8 × 10 = 8 and 0.8
        // × 5 = 4, while each maximum is the largest stat.
        Assert.Equal((19.2f, 36f), (SliderOf("topSpeedSlider").minValue, SliderOf("topSpeedSlider").maxValue));
        Assert.Equal((8f, 16f), (SliderOf("accelSlider").minValue, SliderOf("accelSlider").maxValue));
        Assert.Equal((4f, 10f), (SliderOf("gripSlider").minValue, SliderOf("gripSlider").maxValue));
    }

    [Fact]
    public void ScrollCarWrapsBothWaysAndQuitGoesToSceneZero() {
        Load("MainMenuTD");
        MainMenu menu = Get<MainMenu>();
        // Scrolling back from the first car wraps to the last one, whose top speed is 36, and one
        // step forward returns to 24.
        menu.ScrollCar(-1);
        Assert.Equal(36, SliderOf("topSpeedSlider").value);
        menu.ScrollCar(1);
        Assert.Equal(24, SliderOf("topSpeedSlider").value);
        menu.Quit();
        Engine.Step();
        Assert.Equal("Main", Scene());
    }

    [Fact]
    public void LockedCarsHidePlayUntilTheBestScoreUnlocksThem() {
        // A best score of 999 keeps car 2 locked, and 1000 unlocks it while car 3 stays locked.
        SetBest(999);
        Load("MainMenuTD");
        MainMenu menu = Get<MainMenu>();
        menu.ScrollCar(1);
        Assert.True(Shown("lockecar2img"));
        Assert.False(Shown("playbtn"));

        SetBest(1000);
        Load("MainMenuTD");
        menu = Get<MainMenu>();
        menu.ScrollCar(1);
        Assert.False(Shown("lockecar2img"));
        Assert.True(Shown("playbtn"));
        menu.ScrollCar(1);
        Assert.True(Shown("lockecar3img"));
        Assert.False(Shown("playbtn"));

        // A fifth car shows its own lock, whichever car came before it.
        string fifth = Path.Combine(AppContext.BaseDirectory, "Resources", "CarsData", "Car5.json");
        // The fifth car's file is copied from Car4, and scrolling back from the first car wraps to
        // it; finally deletes the copy so other tests see four cars.
        File.Copy(fifth.Replace("Car5", "Car4"), fifth);
        try {
            Load("MainMenuTD");
            Get<MainMenu>().ScrollCar(-1);
            Assert.True(Shown("lockecar5img"));
            Assert.False(Shown("playbtn"));
        } finally {
            File.Delete(fifth);
        }
    }

    [Fact]
    public void DriftStageDriftsThroughACornerThenCrashesIntoTheWallBeyondTheNext() {
        SetBest(0);
        StartStage("Car1");
        GameObject player = GameObject.Find("Player");
        Skidmark[] skids = player.transform.GetComponentsInChildren<Skidmark>();
        ParticleSystem[] smoke = player.transform.GetComponentsInChildren<ParticleSystem>();
        Assert.Equal(4, player.transform.GetComponentsInChildren<Transform>().Count(t => t.gameObject.name == "Wheel(Clone)"));
        Assert.Equal(2, skids.Length);
        Assert.Equal(2, smoke.Length);

        // Before any touch, the car runs straight down the first row, at x 0 to one decimal and
        // unrotated.
        DriveTo(4f);
        Assert.Equal(0f, player.transform.position.x, 1);
        Assert.Equal(Quaternion.identity, player.transform.rotation);
        Touch(true);
        Run(0.1f);
        // Within 0.1 s of holding, both skidmarks emit and have laid marks, both smoke systems
        // emit, and the drift score has risen.
        Assert.True(skids.All(s => s.emit && s.Marks.Count > 0) && smoke.All(s => s.emission.enabled));
        Assert.NotEqual("0", TextOf("driftScoreText"));
        DriveTo(0f);
        Touch(false);
        Assert.False(skids.Any(s => s.emit) || smoke.Any(s => s.emission.enabled));
        // Up to 50 steps are allowed for the corner trigger to register.
        for (int i = 0; i < 50 && GameManager.instance.GetCorners == 0; i++)
            Engine.Step();
        Assert.Equal("1", TextOf("cornersPassedText"));
        TrackGenerator track = Get<TrackGenerator>();
        // After the turn, row 0 is the new row, and the next corner lies ahead of the car along
        // that row's x direction.
        Assert.Equal(track.GetDirections(0).x, Math.Sign(track.GetRowStartPosition(1).x - player.transform.position.x));

        // Held past the next corner, the car runs into the wall beyond it.
        DriveTo(4f);
        Touch(true);
        // Held for 2 s, the car goes past the next corner into the wall: the player is removed,
        // the crash effect is spawned and the chase camera stops.
        Run(2f);
        Assert.False(Shown("Player"));
        Assert.True(Shown("gameOverWindow") && Shown("newBestText") && Shown("CrashEffect(Clone)"));
        Assert.False(Get<ChaseCamera>().chase);
        // The shown best equals the stored score formatted with no decimals.
        Assert.Equal(TextOf("highscoreText"), PlayerPrefs.GetFloat("DriftScore").ToString("F0"));
        Assert.Equal(1, PlayerPrefs.GetInt("CornersPassed"));

        Touch(false);
        GameManager.instance.Restart();
        Engine.Step();
        Assert.True(Shown("Player") && Shown("gameWindow"));
        GameManager.instance.ExitToMainMenu();
        Engine.Step();
        Assert.Equal("MainMenuTD", Scene());
    }

    [Fact]
    public void ADriftReleasedBeforeTheCornerHitsTheSideWall() {
        StartStage("Car2");
        // Pressing 8 units early and releasing at once turns the car short of the corner, and it
        // crashes within 1 s.
        DriveTo(8f);
        Touch(true);
        Touch(false);
        Run(1f);
        Assert.False(Shown("Player"));
        Assert.True(Shown("gameOverWindow"));
    }

    [Fact]
    public void GameOverSavesOnlyAHigherScoreWithItsCorners() {
        SetBest(50);
        StartStage("Car1");
        // An equal score of 50 is not saved, so only a strictly higher score counts, and the
        // corner count stays 0.
        GameManager.instance.AddDriftScore(50);
        GameManager.instance.CornerPassed();
        GameManager.instance.GameOver();
        Assert.Equal("50", TextOf("highscoreText"));
        Assert.False(Shown("newBestText"));
        Assert.Equal(0, PlayerPrefs.GetInt("CornersPassed"));

        GameManager.instance.Restart();
        Engine.Step();
        // Restart resets the run's score: the saved value is 60, not 110.
        GameManager.instance.AddDriftScore(60);
        GameManager.instance.CornerPassed();
        GameManager.instance.CornerPassed();
        GameManager.instance.GameOver();
        Assert.True(Shown("newBestText"));
        Assert.Equal(60f, PlayerPrefs.GetFloat("DriftScore"));
        Assert.Equal(2, PlayerPrefs.GetInt("CornersPassed"));
    }

    [Fact]
    public void TrackRowsTurnAlongTheAxesAndShiftByOneWhenACornerIsPassed() {
        StartStage("Car1");
        TrackGenerator track = Get<TrackGenerator>();
        Assert.Equal(Vector3.forward, track.GetDirections(0));
        // Each direction is a unit step along x or z, each next one is perpendicular, each row
        // runs parallel to its direction, and each row is at least minRowLength long.
        for (int i = 0; i < 4; i++) {
            Vector3 d = track.GetDirections(i);
            Vector3 next = track.GetDirections(i + 1);
            Vector3 row = track.GetRowStartPosition(i + 1) - track.GetRowStartPosition(i);
            Assert.Equal(1f, Math.Abs(d.x) + Math.Abs(d.z));
            Assert.Equal(0f, d.x * next.x + d.z * next.z);
            Assert.Equal(0f, row.x * d.z - row.z * d.x, 3);
            Assert.True(row.x * d.x + row.z * d.z >= track.minRowLength);
        }

        Vector3 corner = track.GetRowStartPosition(1);
        Vector3 turn = track.GetDirections(1);
        // Passing a corner shifts the rows by one, so old row 1 becomes row 0, and the number of
        // Corner colliders stays equal to rowCount.
        track.CornerPassed();
        Engine.Step();
        Assert.Equal(corner, track.GetRowStartPosition(0));
        Assert.Equal(turn, track.GetDirections(0));
        Assert.Equal(1, GameManager.instance.GetCorners);
        Assert.Equal(track.rowCount, Object.FindObjectsOfType<BoxCollider>().Count(c => c.CompareTag("Corner")));
    }

    [Fact]
    public void SoundPlaysTheMenuMusicAndTheClipsItsCodesName() {
        Load("MainMenuTD");
        AudioScript sound = Get<AudioScript>();
        Assert.Equal(new[] { "bgMusic" }, Playing());
        sound.playButtonClickSound();
        // Code 6 plays walkClip, which is still playing after 2 s, when the button click has
        // ended.
        sound.playMusic(6);
        Assert.Contains("buttonClick", Playing());
        Run(2f);
        Assert.Equal(new[] { "bgMusic", "walkClip" }, Playing());
    }

    [Fact]
    public void SoundStopCodesAndStopWalkingSoundStopWhatTheyName() {
        Load("MainMenuTD");
        AudioScript sound = Get<AudioScript>();
        foreach (int code in new[] { 786, 6, 7 })
            sound.playMusic(code);
        // Code 687 leaves molotoveClip not playing, and code 555 does the same for walkClip.
        sound.playMusic(687);
        Assert.DoesNotContain("molotoveClip", Playing());
        sound.playMusic(555);
        Assert.DoesNotContain("walkClip", Playing());
        sound.playMusic(6);
        // Once walking is stopped, only the menu music is left.
        sound.stopWalkingSound();
        Assert.Equal(new[] { "bgMusic" }, Playing());
        // Code -2 leaves nothing playing, the menu music included.
        sound.playMusic(-2);
        Assert.Empty(Playing());
    }
}
