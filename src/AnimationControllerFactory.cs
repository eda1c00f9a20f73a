using UnityEngine;


/// <summary>
/// This script sets the first-person animations of a gun.
/// </summary>
public class AnimationControllerFactory : MonoBehaviour
{
    [SerializeField]
    private Animator        animator;                                               // The gun's first-person animator

    public void SetJumpingAnimation(bool isJumping)
    {
        animator.SetBool("IsJumping", isJumping);
    }

    public void SetCrouchAnimation(bool isCrouching)
    {
        animator.SetBool("IsCrouching", isCrouching);
    }

    public void SetRunningAnimation(bool isRunning)
    {
        animator.SetBool("IsRunning", isRunning);
        if (isRunning)
            animator.SetBool("IsWalking", false);                                   // Running and walking exclude each other
    }

    public void SetWalkingAnimation(bool isWalking)
    {
        animator.SetBool("IsWalking", isWalking);
        if (isWalking)
            animator.SetBool("IsRunning", false);
    }

    //Neither running nor walking
    public void SetIdleAnimation()
    {
        animator.SetBool("IsRunning", false);
        animator.SetBool("IsWalking", false);
    }
}
