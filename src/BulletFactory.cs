using UnityEngine;


/// <summary>
/// This script holds the aim of a gun's bullet spawner.
/// </summary>
public class BulletFactory : MonoBehaviour
{
    [SerializeField]
    private bool            isAiming = false;                                       // Aiming down the sights, or hip fire

    //Back to hip fire
    public void SetNormalAim()
    {
        isAiming = false;
    }
}
