using UnityEngine;


/// <summary>
/// This script tells whether the player is aiming down the sights.
/// </summary>
public class MouseLookScriptFactory : MonoBehaviour
{
    [SerializeField]
    private KeyCode         aimKeyCode = KeyCode.Mouse1;                            // Right mouse button aims

    //Get whether the aim button is held
    public bool IsAiming()
    {
        return Input.GetKey(aimKeyCode);
    }
}
