using UnityEngine;

/// <summary>
/// One car's data asset: its model, drivetrain and stats. MainMenu loads every one under the cars
/// data folder, and CarController loads the selected one.
/// </summary>
public class CarInfo : ScriptableObject {

    public GameObject carBody;
    public GameObject wheelPrefab;
    public Drivetrain drivetrain;
    public float steerAngle;
    public float acceleration;
    public float topSpeed;
    public float grip;
}
