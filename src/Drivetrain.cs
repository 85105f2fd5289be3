/// <summary>
/// Which wheels a car drives: the front pair, the rear pair or all of them.
/// </summary>
public enum Drivetrain {
    FrontWheel,
    RearWheel,
    AllWheel
}
