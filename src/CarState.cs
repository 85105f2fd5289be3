/// <summary>
/// A car's two states: moving forward or drifting.
/// </summary>
public enum CarState {
    MoveForward,
    Drifting
}
