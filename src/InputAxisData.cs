using UnityEngine;

/// <summary>
/// Axis names in order, from the X axis up to the 28th joystick axis.
/// </summary>
public enum Axis {
    xAxis,
    yAxis,
    _3rdAxis, _4thAxis, _5thAxis, _6thAxis, _7thAxis, _8thAxis, _9thAxis, _10thAxis,
    _11thAxis, _12thAxis, _13thAxis, _14thAxis, _15thAxis, _16thAxis, _17thAxis, _18thAxis, _19thAxis, _20thAxis,
    _21thAxis, _22thAxis, _23thAxis, _24thAxis, _25thAxis, _26thAxis, _27thAxis, _28thAxis
}

public enum AxisType {
    KeyOrMouseButton,
    MouseMovement,
    JoystickAxis
}

/// <summary>
/// The values act as a sign, so a direction can multiply a horizontal speed or scale.
/// </summary>
public enum Direction
{
    Right = 1,
    Left = -1,
    None = 0
}

[System.Serializable]
public struct InputObject
{
    public GameObject[] objects;
}


/// <summary>
/// Input data. Just a copy of Unity built-in variables (axis settings) but only the ones you actually need.
/// </summary>
public class InputAxisDataList : ScriptableObject {
    /// <summary>
    /// Holds only the axis settings that are actually needed.
    /// </summary>
    public InputAxisData[] list;
}
