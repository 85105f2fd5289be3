/*
 * Car-selection menu. Awake loads every CarInfo asset under the Resources data folder, builds a
 * hidden preview model for each, sizes the stat sliders and shows the current car. Start unlocks
 * cars 2–4 in PlayerPrefs once the saved best score reaches 1000, 5000 or 10000. ShowCar toggles
 * the lock images and Play button for the selected index. Play stores the car's Resources path for
 * CarController, then loads the drift scene after three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public GameObject hintImage;
    AudioScript myaudio;
    [Header("UI Stuff")]
    public GameObject fwdIcon;
    public GameObject rwdIcon;
    public Slider topSpeedSlider;
    public Slider accelSlider;
    public Slider gripSlider;
    public Text highscoreText;

    /// <summary>
    /// Index into both cars and carModels, which LoadAllCars fills in the same order, one model per
    /// car.
    /// </summary>
    private int currentCar;
    private int lastCar;

    public GameObject lockecar2img;
    public GameObject lockecar3img;
    public GameObject lockecar4img;
    public GameObject lockecar5img;
    public GameObject playbtn;
    //these folders are inside Resources folder - creating Assets/Resources/CarsData folder is necessary
    // and in CarsData folder there must be CarInfo objects
    public string sceneName = "DriftStage";
    /// <summary>
    /// Also the prefix of the path stored in "SelectedCar", so the trailing slash is needed.
    /// </summary>
    public string carsDataFolder = "CarsData/";

    private List<CarInfo> cars = new List<CarInfo>();
    private List<GameObject> carModels = new List<GameObject>();

    /// <summary>
    /// Skips slider setup and ShowCar when no cars loaded, since both index into the lists.
    /// </summary>
    private void Awake()
    {
        ShowBestScore();
        LoadAllCars();
        if (cars.Count <= 0)
            return;
        SetSliderMinMaxValues();
        ShowCar();
    }
    // Use this for initialization
    void Start()
    {
        hintImage.SetActive(false);
        myaudio = GameObject.Find("HUDcamera").GetComponent<AudioScript>();

        // Playing sound
        myaudio.playMusic(-1);

        // Resets the game-over counter that GameManager increments.
        PlayerPrefs.SetInt("add", 0);

            // These flags are only ever set to 1 here, never cleared.
            if (PlayerPrefs.GetFloat("DriftScore") >= 1000)
            {
            PlayerPrefs.SetInt("locked2", 1);
            }
            if (PlayerPrefs.GetFloat("DriftScore") >= 5000)
            {
            PlayerPrefs.SetInt("locked3", 1);
            }
            if (PlayerPrefs.GetFloat("DriftScore") >= 10000)
            {
            PlayerPrefs.SetInt("locked4", 1);
            }
        }

    /// <summary>
    /// Wraps by one lap: with 5 cars, 4 + 1 gives 0 and 0 - 1 gives 4.
    /// </summary>
    public void ScrollCar(int direction)
    {
        lastCar = currentCar;
        currentCar += direction;
        if (currentCar >= cars.Count)
            currentCar -= cars.Count;
        else if (currentCar < 0)
            currentCar += cars.Count;

        ShowCar();
    }

    /// <summary>
    /// Blocks run in order and later ones override earlier ones. Locking checks come first, then
    /// the fifth car, then unlocked flags. Comparing model references is the same as comparing
    /// indices, as each model is a separate instance. Car 0 is always playable.
    /// </summary>
    private void ShowCar()
    {
        carModels[lastCar].SetActive(false);
        carModels[currentCar].SetActive(true);

        if (carModels[currentCar] == carModels[0])
        {
            lockecar2img.SetActive(false);
            lockecar3img.SetActive(false);
            lockecar4img.SetActive(false);
            lockecar5img.SetActive(false);
            playbtn.SetActive(true);
        }
        if (carModels[currentCar] == carModels[1] && PlayerPrefs.GetInt("locked2") == 0 && PlayerPrefs.GetFloat("DriftScore") <= 1000)
        {
            lockecar2img.SetActive(true);
            lockecar3img.SetActive(false);
            lockecar4img.SetActive(false);
            lockecar5img.SetActive(false);
            playbtn.SetActive(false);
        }
        if (carModels[currentCar] == carModels[2] && PlayerPrefs.GetInt("locked3") == 0 && PlayerPrefs.GetFloat("DriftScore") <= 5000)
        {
            if(PlayerPrefs.GetFloat("DriftScore") <= 1000)
            {
                lockecar3img.SetActive(true);
                lockecar2img.SetActive(false);
                lockecar4img.SetActive(false);
                lockecar5img.SetActive(false);
                playbtn.SetActive(false);
            } else
            {
                lockecar3img.SetActive(true);
                lockecar2img.SetActive(false);
                lockecar4img.SetActive(false);
                lockecar5img.SetActive(false);
                playbtn.SetActive(false);
            }
        }
        if (carModels[currentCar] == carModels[3] && PlayerPrefs.GetInt("locked4") == 0 && PlayerPrefs.GetFloat("DriftScore") <= 10000)
        {
            if(PlayerPrefs.GetFloat("DriftScore") <= 5000)
            {
                lockecar4img.SetActive(true);
                lockecar2img.SetActive(false);
                lockecar3img.SetActive(false);
                lockecar5img.SetActive(false);
                playbtn.SetActive(false);
            } else
            {
                lockecar4img.SetActive(true);
                lockecar2img.SetActive(false);
                lockecar3img.SetActive(false);
                lockecar5img.SetActive(false);
                playbtn.SetActive(false);
            }
        }
        // No best score unlocks a fifth car: it stays locked until locked5 is 1.
        if (currentCar == 4)
        {
            lockecar2img.SetActive(false);
            lockecar3img.SetActive(false);
            lockecar4img.SetActive(false);
            lockecar5img.SetActive(PlayerPrefs.GetInt("locked5") == 0);
            playbtn.SetActive(PlayerPrefs.GetInt("locked5") == 1);
        }
        // Once a car's flag is 1 its lock image is hidden and Play is shown, whatever the earlier
        // blocks set.
        if (carModels[currentCar] == carModels[1] && PlayerPrefs.GetInt("locked2") == 1)
        {
            lockecar2img.SetActive(false);
            playbtn.SetActive(true);
        }
        if (carModels[currentCar] == carModels[2] && PlayerPrefs.GetInt("locked3") == 1)
        {
            lockecar3img.SetActive(false);
            playbtn.SetActive(true);
        }
        if (carModels[currentCar] == carModels[3] && PlayerPrefs.GetInt("locked4") == 1)
        {
            lockecar4img.SetActive(false);
            playbtn.SetActive(true);
        }
        

        ShowCarStats();
    }

    /// <summary>
    /// Maximum is the largest stat among the cars; minimum is 80% of the smallest. Example:
    /// smallest acceleration 10 gives a slider minimum of 8. With one car it returns before
    /// changing any slider.
    /// </summary>
    private void SetSliderMinMaxValues()
    {
        float accel;
        float topSpeed;
        float grip;

        accel = cars[0].acceleration;
        topSpeed = cars[0].topSpeed;
        grip = cars[0].grip;

        float accelMin;
        float topSpeedMin;
        float gripMin;

        accelMin = cars[0].acceleration;
        topSpeedMin = cars[0].topSpeed;
        gripMin = cars[0].grip;

        if (cars.Count <= 1)
            return;

        for (int i = 1; i < cars.Count; i++)
        {
            if (cars[i].acceleration > accel)
                accel = cars[i].acceleration;
            if (cars[i].topSpeed > topSpeed)
                topSpeed = cars[i].topSpeed;
            if (cars[i].grip > grip)
                grip = cars[i].grip;

            if (cars[i].acceleration < accelMin)
                accelMin = cars[i].acceleration;
            if (cars[i].topSpeed < topSpeedMin)
                topSpeedMin = cars[i].topSpeed;
            if (cars[i].grip < gripMin)
                gripMin = cars[i].grip;
        }

        accelSlider.maxValue = accel;
        topSpeedSlider.maxValue = topSpeed;
        gripSlider.maxValue = grip;

        accelSlider.minValue = accelMin - (0.2f * accelMin);
        topSpeedSlider.minValue = topSpeedMin - (0.2f * topSpeedMin);
        gripSlider.minValue = gripMin - (0.2f * gripMin);

    }

    private void ShowCarStats()
    {
        fwdIcon.SetActive(false);
        rwdIcon.SetActive(false);
        // All-wheel drive lights both icons.
        switch (cars[currentCar].drivetrain)
        {
            case Drivetrain.FrontWheel:
                fwdIcon.SetActive(true);
                break;
            case Drivetrain.RearWheel:
                rwdIcon.SetActive(true);
                break;
            case Drivetrain.AllWheel:
                rwdIcon.SetActive(true);
                fwdIcon.SetActive(true);
                break;
        }

        accelSlider.value = cars[currentCar].acceleration;
        topSpeedSlider.value = cars[currentCar].topSpeed;
        gripSlider.value = cars[currentCar].grip;
    }

    private void ShowBestScore()
    {
        float bestScore = PlayerPrefs.GetFloat("DriftScore");
        highscoreText.text = bestScore.ToString("F0");
    }

    private void LoadAllCars()
    {
        Object[] loaded = Resources.LoadAll(carsDataFolder, typeof(CarInfo));
        if (loaded == null)
        {
            Debug.Log("Could not load any cars");
            return;
        }
        // The cars list starts empty, so cars[i] is the asset just added from loaded[i].
        for (int i = 0; i < loaded.Length; i++)
        {
            cars.Add(loaded[i] as CarInfo);
            LoadCarModel(cars[i]);
        }
    }

    /// <summary>
    /// Builds a preview like CarController's setup. A wheel prefab is placed at each of the four
    /// mounts named FLWheel, FRWheel, RLWheel and RRWheel, and the model starts hidden until
    /// ShowCar activates it.
    /// </summary>
    private void LoadCarModel(CarInfo info)
    {

        GameObject go = Instantiate(info.carBody);

        Transform wheelMounter;
        wheelMounter = go.transform.FindChild("FLWheel");
        (Instantiate(info.wheelPrefab, wheelMounter.position, wheelMounter.rotation) as GameObject).transform.SetParent(wheelMounter);

        wheelMounter = go.transform.FindChild("FRWheel");
        (Instantiate(info.wheelPrefab, wheelMounter.position, wheelMounter.rotation) as GameObject).transform.SetParent(wheelMounter);

        wheelMounter = go.transform.FindChild("RLWheel");
        (Instantiate(info.wheelPrefab, wheelMounter.position, wheelMounter.rotation) as GameObject).transform.SetParent(wheelMounter);

        wheelMounter = go.transform.FindChild("RRWheel");
        (Instantiate(info.wheelPrefab, wheelMounter.position, wheelMounter.rotation) as GameObject).transform.SetParent(wheelMounter);

        carModels.Add(go);
        carModels[carModels.Count - 1].SetActive(false);
    }

    public void demoimg()
    {
    }
    public void Play()
    {
        hintImage.SetActive(true);
        StartCoroutine(waitforloading());
    }
    /// <summary>
    /// After the hint has shown for three seconds, stores folder plus asset name, the path
    /// CarController passes to Resources.Load.
    /// </summary>
    IEnumerator waitforloading()
    {
        yield return new WaitForSeconds(3);
        PlayerPrefs.SetString("SelectedCar", carsDataFolder + cars[currentCar].name);
        SceneManager.LoadScene(sceneName);
    }

    public void Quit()
    {
        // Loads the scene at build index 0.
        SceneManager.LoadScene(0);
    }
    
}
