/*
 * Drives a car along track rows and makes it drift around corners while the left mouse button is
 * held. Start builds the car from the CarInfo asset named in PlayerPrefs "SelectedCar". It spawns
 * the body, finds the four wheel mounts, adds visual wheels and smoke, and reads the first
 * directions from the track. Update is a two-state machine. MoveForward accelerates and pulls the
 * car back to the row's line, while Drifting loses speed by grip and adds score until release
 * turns the car to the next direction. Body and front-wheel rotations ease toward target
 * quaternions every frame. Hitting a Wall ends the game, and leaving a Corner trigger advances the
 * track.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarController : MonoBehaviour {

    // transforms
    private Transform FLWheel;
    private Transform FRWheel;
    private Transform RLWheel;
    private Transform RRWheel;

    // particles
    private List<ParticleSystem> smoke = new List<ParticleSystem>(4);
    /// <summary>
    /// Filled from child components in Start; may be empty, in which case skid toggling does
    /// nothing.
    /// </summary>
    private Skidmark[] skids;

    // track generator reference
    public TrackGenerator track;

    //car
    private CarInfo carInfo;
    /// <summary>
    /// Degrees per second the body turns toward targetBodyRotation.
    /// </summary>
    private float carRotationSpeed = 360f;

    // main player object    
    private GameObject car;
    private Transform trans;

    // visual wheels
    private Transform[] visualWheels = new Transform[4]; 

    // state of car
    private CarState state;
    private Vector3 currDirection;
    private Vector3 nextDirection;
    /// <summary>
    /// Lateral target for GuideCarToTheMiddle: row 0's start at Start, then row 1's start after
    /// each corner trigger is left.
    /// </summary>
    private Vector3 currentRowStartPos;
    private Quaternion targetBodyRotation;
    private Quaternion targetFLRotation;
    private Quaternion targetFRRotation;

    private float currentSpeed;

    /// <summary>
    /// Cleared when a drift begins and set again only in OnTriggerExit for a Corner. While false,
    /// no new drift can start and no re-centring happens.
    /// </summary>
    private bool cornerPassed = true;
    /// <summary>
    /// Once set, Update returns at once, so nothing moves or rotates in the frames before the
    /// destroy takes effect.
    /// </summary>
    private bool crashed;

    private void Start () {
        trans = GetComponent<Transform>();
        if(track == null) {
            Debug.LogError("TrackGenerator script is not assigned to CarController");
        }
        // Order matters: the body needs carInfo, and the smoke and visual wheels need the mounts
        // found on that body.
        LoadCarInfo();
        InstantiateCarModel();
        GetWheelMountPoints();
        GetSkidmarks();
        GetSmoke();
        SetupWheels();
        GetDirections();
        // Update turns toward these targets from the first frame, before any drift sets them.
        targetBodyRotation = trans.rotation;
        targetFLRotation = FLWheel.rotation;
        targetFRRotation = FRWheel.rotation;
        currentRowStartPos = track.GetRowStartPosition(0);
        GameManager.instance.cam.RotateCam(currDirection, nextDirection);
        currentSpeed = 0;

    }

    /// <summary>
    /// The string is the Resources path MainMenu stores as folder plus asset name. Resources.Load
    /// gives null when nothing is there, and the as cast gives null for another type.
    /// </summary>
    private void LoadCarInfo() {
        string path = PlayerPrefs.GetString("SelectedCar");
        carInfo = Resources.Load(path, typeof(CarInfo)) as CarInfo;
    }

    /// <summary>
    /// Index 0 is the row being driven and 1 the row after it; read again after each corner, once
    /// the track has moved on.
    /// </summary>
    private void GetDirections() {
        currDirection = track.GetDirections(0);
        nextDirection = track.GetDirections(1);
    }

    private void InstantiateCarModel() {
        car = Instantiate(carInfo.carBody, trans.position, trans.rotation) as GameObject;
        car.transform.SetParent(trans, false);
    }

    private void GetWheelMountPoints() {
        if(carInfo.carBody == null) {
            Debug.LogError("CarBody prefab is not assigned!");
        }
        FLWheel = car.transform.FindChild("FLWheel");
        FRWheel = car.transform.FindChild("FRWheel");
        RLWheel = car.transform.FindChild("RLWheel");
        RRWheel = car.transform.FindChild("RRWheel");
        if (FLWheel == null || FRWheel == null || RLWheel == null || RRWheel == null) {
            Debug.LogError("Some of wheel holders cannot be found!");
        }
    }

    private void GetSkidmarks() {       
        skids = trans.GetComponentsInChildren<Skidmark>();
    }

    /// <summary>
    /// One smoke emitter per driven wheel: front pair for front-wheel drive, rear pair for
    /// rear-wheel drive, all four for all-wheel drive. Parenting with worldPositionStays true keeps
    /// each at its wheel's spawn position, and emission starts off.
    /// </summary>
    private void GetSmoke() {
        GameObject go = null;
        if(carInfo.drivetrain != Drivetrain.RearWheel ) {// == all wheel or front wheel
            go = Instantiate(Resources.Load("Particles/Smoke"), FLWheel.position, Quaternion.identity) as GameObject;
            smoke.Add(go.GetComponent<ParticleSystem>());
            go.transform.SetParent(FLWheel, true);
            go = Instantiate(Resources.Load("Particles/Smoke"), FRWheel.position, Quaternion.identity) as GameObject;
            smoke.Add(go.GetComponent<ParticleSystem>());
            go.transform.SetParent(FRWheel, true); 
        }
        if(carInfo.drivetrain != Drivetrain.FrontWheel) {// == all wheel or rear wheel
            go = Instantiate(Resources.Load("Particles/Smoke"), RRWheel.position, Quaternion.identity) as GameObject;
            smoke.Add(go.GetComponent<ParticleSystem>());
            go.transform.SetParent(RRWheel, true);
            go = Instantiate(Resources.Load("Particles/Smoke"), RLWheel.position, Quaternion.identity) as GameObject;
            smoke.Add(go.GetComponent<ParticleSystem>());
            go.transform.SetParent(RLWheel, true);
        }
        TurnSmoke(false);
    }

    /// <summary>
    /// Index order is FL, RL, FR, RR. SpinWheels treats 0 and 1 as the left side and 2 and 3 as the
    /// right side, spun the opposite way.
    /// </summary>
    private void SetupWheels() {
        visualWheels[0] = (Instantiate(carInfo.wheelPrefab, FLWheel.position, FLWheel.rotation) as GameObject).transform;
        visualWheels[0].transform.SetParent(FLWheel);
        visualWheels[1] = (Instantiate(carInfo.wheelPrefab, RLWheel.position, RLWheel.rotation) as GameObject).transform;
        visualWheels[1].transform.SetParent(RLWheel);
        visualWheels[2] = (Instantiate(carInfo.wheelPrefab, FRWheel.position, FRWheel.rotation) as GameObject).transform;
        visualWheels[2].transform.SetParent(FRWheel);
        visualWheels[3] = (Instantiate(carInfo.wheelPrefab, RRWheel.position, RRWheel.rotation) as GameObject).transform;
        visualWheels[3].transform.SetParent(RRWheel);
    }

    private void Update() {
        if (crashed)
            return;
        if (state == CarState.MoveForward) {

            if (Input.GetMouseButton(0) && cornerPassed) {
                cornerPassed = false;

                // Offset that angles the body while drifting. Example with next (1,0,0), current
                // (0,0,1) and steerAngle 30: adding is 0.5. Front-wheel drive keeps 0.5, so the
                // body looks along (1,0,0.5), part-way into the turn. Other drivetrains get -0.5,
                // so it looks along (1,0,-0.5), past the new direction.
                float adding = carInfo.steerAngle / 60f;
                if (carInfo.drivetrain == Drivetrain.FrontWheel) {
                    adding = 1f - adding;
                }
                else {
                    adding *= -1f;
                }
                targetBodyRotation = Quaternion.LookRotation(nextDirection + currDirection * adding, Vector3.up);
                targetFLRotation = Quaternion.LookRotation(nextDirection, trans.up);
                targetFRRotation = Quaternion.LookRotation(-nextDirection, trans.up);

                Skidmarks(true);
                TurnSmoke(true);

                state = CarState.Drifting;
            }

            // Still runs on the frame the drift starts; cornerPassed is already false, so no
            // centring happens.
            MoveForward();
            SpinWheels();

        } else if (state == CarState.Drifting) {

            if (Input.GetMouseButtonUp(0)) {

                // On release the next direction becomes current, and the one two rows ahead is
                // read, as the track itself moves on only in OnTriggerExit.
                currDirection = nextDirection;
                nextDirection = track.GetDirections(2);
                GameManager.instance.cam.RotateCam(currDirection, nextDirection);
                targetBodyRotation = Quaternion.LookRotation(currDirection, Vector3.up);

                // Leaving a drift costs 10% of speed, for example 20 becomes 18.
                currentSpeed *= 0.9f;

                Skidmarks(false);
                TurnSmoke(false);

                state = CarState.MoveForward;

            }
            // Also runs on the release frame, already moving along the new direction.
            Drift();
            SpinWheels();
        }

        // Runs in both states: the body eases at 360 degrees per second and the front wheels at
        // 270.
        trans.rotation = Quaternion.RotateTowards(trans.rotation, targetBodyRotation, Time.deltaTime * carRotationSpeed);
        FRWheel.rotation = Quaternion.RotateTowards(FRWheel.rotation, targetFRRotation, Time.deltaTime * 270f);
        FLWheel.rotation = Quaternion.RotateTowards(FLWheel.rotation, targetFLRotation, Time.deltaTime * 270f);
    }

    private void MoveForward() {
        // Speed rises by acceleration per second and is capped at topSpeed.
        currentSpeed += carInfo.acceleration * Time.deltaTime;
        if (currentSpeed >= carInfo.topSpeed)
            currentSpeed = carInfo.topSpeed;

        // Motion follows currDirection in world space, not the body's facing, so the drift angle
        // is only visual.
        trans.Translate(currDirection * currentSpeed * Time.deltaTime, Space.World);
        if (cornerPassed) {
            GuideCarToTheMiddle();
        }
    }

    /// <summary>
    /// Pulls the car sideways onto the row line. The axis is chosen by the larger component of the
    /// direction, for example z when driving along x. Each frame's step is the remaining gap times
    /// deltaTime times a multiplier, so the car closes in gradually. Example: 2 units off at half
    /// top speed gives a multiplier of 1.5; at deltaTime 0.02 the step is 0.06.
    /// </summary>
    private void GuideCarToTheMiddle() {
        if (cornerPassed) {
            float distance;

            // acccelerate move a little if the car is faster - it's easier for the player to adjust
            float multiplier = 1f + currentSpeed / carInfo.topSpeed;

            if (Mathf.Abs(currDirection.x) > Mathf.Abs(currDirection.z)) {
                distance = Mathf.Abs(trans.position.z - currentRowStartPos.z);
                trans.position = Vector3.MoveTowards(trans.position, new Vector3(trans.position.x, trans.position.y, currentRowStartPos.z), distance * Time.deltaTime * multiplier);
            } else {
                distance = Mathf.Abs(trans.position.x - currentRowStartPos.x);
                trans.position = Vector3.MoveTowards(trans.position, new Vector3(currentRowStartPos.x, trans.position.y, trans.position.z), distance * Time.deltaTime * multiplier);
            }
        }
    }

    /// <summary>
    /// Moves at the speed it had at the start of the frame, then loses grip units per second. At
    /// zero speed the car stops and no score is added. Score per frame is speed/10 × grip ×
    /// deltaTime, for example 20/10 × 5 × 0.02 = 0.2.
    /// </summary>
    private void Drift() {

        trans.Translate(currDirection * currentSpeed * Time.deltaTime, Space.World);

        currentSpeed -= carInfo.grip * Time.deltaTime;
        if (currentSpeed <= 0) {
            currentSpeed = 0;
            return;
        } else {
            GameManager.instance.AddDriftScore((currentSpeed / 10f) * carInfo.grip * Time.deltaTime);
            SmokeBasedOnSpeed();
        }
    }

    /// <summary>
    /// Spin per frame is speed × 180 × deltaTime degrees. Going straight all four wheels turn;
    /// while drifting only the driven pairs do. The right-side indices 2 and 3 turn the other way.
    /// </summary>
    private void SpinWheels() {
        if (state == CarState.MoveForward) { // visual wheels always spin
            for (int i = 0; i < 2; i++) {
                visualWheels[i].Rotate(Vector3.right * currentSpeed * 180f * Time.deltaTime, Space.Self);
            }
            for (int i = 2; i < 4; i++) {
                visualWheels[i].Rotate(Vector3.right * currentSpeed * 180f * Time.deltaTime * (-1f), Space.Self);
            }
        } else if (state == CarState.Drifting) {
            if (carInfo.drivetrain != Drivetrain.FrontWheel) {
                visualWheels[1].Rotate(Vector3.right * currentSpeed * 180f * Time.deltaTime, Space.Self);
                visualWheels[3].Rotate(Vector3.right * currentSpeed * 180f * Time.deltaTime * (-1f), Space.Self);
            }
            // and if drivetrain is all or front wheel
            if (carInfo.drivetrain != Drivetrain.RearWheel) {
                visualWheels[0].Rotate(Vector3.right * currentSpeed * 180f * Time.deltaTime, Space.Self);
                visualWheels[2].Rotate(Vector3.right * currentSpeed * 180f * Time.deltaTime * (-1f), Space.Self);
            }
        }
    }


    /// <summary>
    /// The crash point is the midpoint between the contact and the car, flattened to y 0. The
    /// camera aims there and the crash effect spawns there. The destroy comes last, after the
    /// game-over call.
    /// </summary>
    private void CrashCarAt(Vector3 crashPosition) {
        crashed = true;
        crashPosition = (crashPosition + trans.position) / 2f;
        crashPosition.y = 0;
        currentSpeed = 0;
        Skidmarks(false);
        GameManager.instance.GameOver();
        GameManager.instance.cam.LookAtThisPos(crashPosition);
        Instantiate(GameManager.instance.crashEffect, crashPosition, Quaternion.identity);
        Destroy(gameObject);
    }

    /// <summary>
    /// Sets the emit flag on every Skidmark found in the children.
    /// </summary>
    private void Skidmarks(bool on) {
        if (skids.Length <= 0)
            return;
        for (int i = 0; i < skids.Length; i++) {
            skids[i].emit = on;
        }
    }

    private void TurnSmoke(bool on) {
        for (int i = 0; i < smoke.Count; i++) {
            var smokeEmi = smoke[i].emission;
            smokeEmi.enabled = on;
        }
    }

    /// <summary>
    /// Smoke alpha follows speed as a share of top speed, for example 15 of 30 gives 0.5. Only
    /// Drift calls this.
    /// </summary>
    private void SmokeBasedOnSpeed() {
        float t = currentSpeed / carInfo.topSpeed;
        for (int i = 0; i < smoke.Count; i++) {
            smoke[i].startColor = new Color(1, 1, 1, t);
        }
    }

    private void OnCollisionEnter(Collision other) {
        if (other.gameObject.CompareTag("Wall")) {
            // Uses the first contact point of the wall collision.
            CrashCarAt(other.contacts[0].point);
        }
    }

    /// <summary>
    /// The track advances first, so the reread directions and row 1's start belong to the new row.
    /// Setting cornerPassed then allows the next drift and resumes centring.
    /// </summary>
    private void OnTriggerExit(Collider other) {
        if (other.CompareTag("Corner")) {
            track.CornerPassed();
            GetDirections();
            currentRowStartPos = track.GetRowStartPosition(1);
            cornerPassed = true;
        }
    }


}
