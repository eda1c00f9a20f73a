using UnityEngine;
using System.Collections;


/// <summary>
/// This script keeps a gun's ammo and reloads it.
/// </summary>
public class ShootingFactory : MonoBehaviour
{
    public bool             isReloading = false;                                    // Set while a reload runs

    [SerializeField]
    private int             magazineSize = 30;                                      // Rounds in a full magazine
    [SerializeField]
    private int             ammo = 30;                                              // Rounds left; the gun starts full whichever Start runs first
    [SerializeField]
    private float           reloadTime = 2.0f;                                      // Seconds a reload takes

    //Reload once the magazine is empty, unless a reload already runs
    public void ReloadWhenEmpty()
    {
        if (ammo == 0 && !isReloading)
            StartCoroutine(Reload());
    }

    IEnumerator Reload()
    {
        isReloading = true;
        yield return new WaitForSeconds(reloadTime);
        ammo = magazineSize;                                                        // Refill the magazine
        isReloading = false;
    }
}
