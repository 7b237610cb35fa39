using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Just place this on the first level of the scene, together with the switchscheme and multiplayer event system so no device switching is
/// possible while on mobile
/// </summary>
public class MobileDisableAutoSwitchControls : MonoBehaviour
{
    private void Start()
    {
        if (Application.isMobilePlatform)
        {
            GetComponent<PlayerInput>().neverAutoSwitchControlSchemes = true;
        }
    }
}
