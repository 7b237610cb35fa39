// Stand-in for the StarterAssets on-screen controls: UICanvasControllerInput (StarterAssets),
// UIVirtualJoystick and UIVirtualTouchZone (global namespace). Only what the game's scripts use.
using UnityEngine;

namespace StarterAssets
{
    /// <summary>
    /// A canvas of on-screen controls that feeds the player's input.
    /// </summary>
    public class UICanvasControllerInput : MonoBehaviour
    {
    }
}

/// <summary>
/// An on-screen joystick.
/// </summary>
public class UIVirtualJoystick : MonoBehaviour
{
}

/// <summary>
/// An on-screen zone read as a touch pad.
/// </summary>
public class UIVirtualTouchZone : MonoBehaviour
{
    /// <summary>The rectangle that takes the touches.</summary>
    public RectTransform containerRect;
}
