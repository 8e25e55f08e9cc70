/// <summary>
/// Joystick choices: 0 means all joysticks, and Joystick1 to Joystick11 take the values 1 to 11.
/// </summary>
public enum JoyNum {
    GetMotionFromAllJoysticks = 0,
    Joystick1,
    Joystick2,
    Joystick3,
    Joystick4,
    Joystick5,
    Joystick6,
    Joystick7,
    Joystick8,
    Joystick9,
    Joystick10,
    Joystick11,
}
