using UnityEngine;
using Photon.Pun;


/// <summary>
/// This script plays the player's walk, run and jump sounds; they are called over RPC so every client hears them.
/// </summary>
public class SoundFactory : MonoBehaviour
{
    [SerializeField]
    private AudioSource     walkSound;                                              // Footstep loop while walking
    [SerializeField]
    private AudioSource     runSound;                                               // Footstep loop while running
    [SerializeField]
    private AudioSource     jumpSound;                                              // Played once for each jump

    [PunRPC]
    public void PlayWalkSound()
    {
        if (!walkSound.isPlaying)                                                   // A loop already playing is not restarted
            walkSound.Play();
    }

    [PunRPC]
    public void StopWalkSound()
    {
        walkSound.Stop();
    }

    [PunRPC]
    public void PlayRunSound()
    {
        if (!runSound.isPlaying)
            runSound.Play();
    }

    [PunRPC]
    public void StopRunSound()
    {
        runSound.Stop();
    }

    [PunRPC]
    public void PlayJumpSound()
    {
        jumpSound.Play();
    }
}
