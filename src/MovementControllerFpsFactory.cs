using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;
using System.Collections;


/// <summary>
/// This script sets up all the movements of our to be player.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(MouseLookScriptFactory))]
public class MovementControllerFpsFactory : MonoBehaviourPunCallbacks     
{
    
    private Rigidbody       rb;                                                     // This is defenition of our rigidbody...
    
    private KeyCode         sprintKeyCode;                                          // Define the sprint key
    
    private bool            isRunning = false;                                      // Define the condition of running          
    private bool            isWalking = false;                                      // Define the condition of walking
    
    private Vector3         previousFramePosition;                                  // Previous frame on the player's movement for setting the footsteps playback

    private float           currentSpeed;                                           // Current speed of the player

    [SerializeField]
    private MouseLookScriptFactory mouseLookScript;                                 // Mouse script connection

    private float           currentRunSpeed;                                        // Set the speed of running
    private float           runVelocity;                                            // Set the velocity
    private float           changeSpeedSmoothTime = 0;                              // How smooth the transition will be

    private CapsuleCollider capCollider;                                            // Get our collider for the jump
    [SerializeField]
    private LayerMask       jumpableLayer;                                          // Get the map layer myabe?

    private KeyCode         jumpKeyCode;                                            // Set the space to jump

    private float           colliderRadius;                                         // Redius from the character model collider
    private float           waitToJump;                                             // Wait time till the player is able to jump
    private float           jumpTime;                                               // Check the last time the player have jumped
    private float           distToGround;

    private bool            isJumping = false;                                      // Pretect double jump

    [Header("Sounds related")]
    [Tooltip("Jump sound when player jumps.")]
    public AudioSource      jumpSound;                                              // Get our jump sound.
    [Tooltip("Sound Bullet makes when hits target.")]
    public AudioSource      bulletHitSound;
    [Tooltip("Walk sound player makes.")]
    public AudioSource      walkSound;
    [Tooltip("Run Sound player makes.")]
    public AudioSource      runSound;
    [Tooltip("Changing weapon sound")]
    public AudioSource      weaponChangeSound;

    [SerializeField]
    private SoundFactory    soundFactoryScript;

    [Header("Crouching")]
    private KeyCode crouchKeyCode;
    private Vector3 standingLocalScale;
    private Vector3 crouchingLocalScale;
    private bool isCrouching;

    private float minChargeValue;
    private float maxChargeValue;
    private float chargingSlideValue;

    private float crouchVelocity;

    private float capColliderHeight;

    [Header("Animation related")]
    [SerializeField]
    private AnimationControllerFactory animatorFactoryScriptRifle;

    [SerializeField]
    private AnimationControllerFactory animatorFactoryScriptSmg;
    [SerializeField]
    private Animator thirdPersonAnimator;
    private bool isSliding = false;

    [Header("RelatedGuns")]
    [SerializeField]
    private GameObject gun1;
    [Header("RelatedGuns")]
    [SerializeField]
    private GameObject gun2;

    [SerializeField]
    private KeyCode chooseGun1;
    [SerializeField]
    private KeyCode chooseGun2;

    [SerializeField]
    private GameObject ammoCount1;
    [SerializeField]
    private GameObject ammoCount2;

    [SerializeField]
    private GameObject bulletSpawner1;
    [SerializeField]
    private GameObject bulletSpawner2;

    private float mouseWheel;

    // Start Set up our variables for the first time
    void Start()    
    {
        jumpKeyCode = KeyCode.Space;                                                // Set the space to jump
        sprintKeyCode = KeyCode.LeftShift;                                          // Set sprint
        crouchKeyCode = KeyCode.LeftControl;                                        // Set crouch

        waitToJump = 1.2f;                                                          // Set the wait time to jump
        // Time.time minus this value must exceed waitToJump before the first jump is allowed.
        jumpTime = 0;                                                               // Set the first jump for the long time not to be worried about
        standingLocalScale = new Vector3(1.0f, 1.0f, 1.0f);                         // Define how tall population should be while standing
        crouchingLocalScale = new Vector3(1.0f, 0.6f, 1.0f);                        // Define the size of the collider while crouch
        rb = GetComponent<Rigidbody>();                                             // Get our rigidbody attached to the object (Player)
        capCollider = GetComponent<CapsuleCollider>();                              // Get our capCollider
        distToGround = capCollider.bounds.extents.y;                                // Get the length of the ground on the charater axis by setting bind box
        capColliderHeight = capCollider.height;                                     // Get the height of the cap collider
        // Starting value of the previous scroll that ToggleGuns prints.
        mouseWheel = Input.mouseScrollDelta.y;                                      // Get our mouse scroll thing wether it's up or down
        // The first gun starts active and the second inactive.
        SetGun(gun1);                                                               // Set gun for the first time.                                                
        
    }

    // Update is called once per frame
    void Update()    
    {
        CheckMovments();                                                            // Check our movements...
        CheckJump();                                                                // Check if the player is eligbile to jump...
        if (photonView.IsMine)                                                      // Only the owner's player picks guns from this client's input
            CheckGunPick();                                                         // See what gun is user picking
    }

    void FixedUpdate()    
    {
        // Physics movement, jumping and crouching run only for the player owned by this client.
        // Other players' positions come from the network.
        if (photonView.IsMine)                                                      // Only move the player that belongs to this client
        {
            Move();                                                                 // Moving the object
            Jump();                                                                 // make the player jump
            Crouch();
        }
    }

    /// <summary>
    /// This function will keep track of our transform,rotation,position on the time
    /// </summary>
    public void CheckMovments()    
    {

        Vector3 transformRight = transform.right * Input.GetAxis("Horizontal");    // Moving object by direction
        Vector3 transformForward = transform.forward * Input.GetAxis("Vertical");

        // Normalizing keeps diagonal input from being faster than straight input. This value is
        // rebuilt every frame in Update and consumed by Move in FixedUpdate.
        velocity = (transformRight + transformForward).normalized * speed;         // Moving things... 
        
        CheckAnimationThirdPerson();
    }

    /// <summary>
    /// Moving object by rigidbody and applying physics
    /// </summary>
    public void Move()    
    {
        // Distance moved since the last physics step divided by the step time gives the measured
        // speed. Inside FixedUpdate, Time.deltaTime is the fixed step, so moving 0.1 units in a
        // 0.02 s step reads as 5 units per second.
        currentSpeed = ((transform.position - previousFramePosition).magnitude / Time.deltaTime);
        
        CheckMovmentsSounds();

        // With no input, velocity is zero and no movement is applied. previousFramePosition is
        // still updated so the next speed reading stays correct.
        if (velocity != Vector3.zero)                                               // If there is any velocity then let's apply
        {
            float maxSpeed;

            // The crouch key is tested before sprint, so holding both gives crouch speed. It is
            // the only case with a nonzero smooth time, so speed eases down over about 1.3 s
            // instead of changing at once.
            if (Input.GetKey(crouchKeyCode))
            {
                maxSpeed = crouchMovementSpeed;
                changeSpeedSmoothTime = 1.3f;
            }
            else if (Input.GetKey(sprintKeyCode) && !mouseLookScript.IsAiming())
            {
                maxSpeed = multiplySpeedToRun;                                      // Set the speed and multiply since we have no other float for multiplying...
                changeSpeedSmoothTime = 0;                                          // SmoothTime is 0 so the player get max speed at once because otherwise it looks like he is floating.
            }
            else if (isCrouching)
            {
                maxSpeed = crouchMovementSpeed;                                          // Use the crouching speed
                changeSpeedSmoothTime = 0;                                               // SmoothTime is 0 so the player get max speed at once because otherwise it looks like he is floating.
            }
            else if (mouseLookScript.IsAiming())                                        // If the player is aiming, reduce the speed
            {
                maxSpeed = aimingMovementSpeed;
                changeSpeedSmoothTime = 0;
            }
            else
            {
                maxSpeed = 1;
                changeSpeedSmoothTime = 0;                                          // canceling the smooth time otherwise get weird behaiver for walk.
            }

            // When changeSpeedSmoothTime is 0, SmoothDamp lands on maxSpeed in the same step.
            // maxSpeed scales the walk velocity: 1 for normal, 2 for sprint, 0.5 when aiming, 0.3
            // when crouched.
            currentRunSpeed = Mathf.SmoothDamp(currentRunSpeed, maxSpeed, ref runVelocity, changeSpeedSmoothTime); // Getting my currentSpeed calculated by Mathf.SmoothDamp
            
            // Displacement per step is multiplier × velocity × step time. For example, walking
            // gives 1 × 5 × 0.02 = 0.1 units and sprinting gives 0.2 units.
            rb.MovePosition(rb.position + currentRunSpeed * velocity * Time.deltaTime);// Applying....

        }
        previousFramePosition = transform.position;
    }
    /// <summary>
    /// This function will check if the player is able to jump and would activate isGrounded
    /// </summary>
    public void CheckJump()    
    {
        // The ray reaches half the collider height plus one extra unit, so the player counts as
        // grounded slightly above the floor. isJumping simply mirrors this result each frame.
        isGrounded = Physics.Raycast(transform.position, -Vector3.up, distToGround + 1);
        isJumping = !isGrounded;        
    }

    /// <summary>
    /// Using Animator called on third person to animate the character.
    /// </summary>
    public void CheckAnimationThirdPerson()
    {
        // Only the owner writes animator parameters from local input. Other clients' copies do not
        // read this machine's keys.
        if (photonView.IsMine)
        {
            thirdPersonAnimator.SetFloat("Horizontal", Input.GetAxis("Horizontal"));
            thirdPersonAnimator.SetFloat("Vertical", Input.GetAxis("Vertical"));
            thirdPersonAnimator.SetBool("IsRunning", isRunning);
            thirdPersonAnimator.SetBool("IsCrouching", isCrouching);
            thirdPersonAnimator.SetBool("IsSliding", isSliding);
        }
    }

    //Jump function
    public void Jump()    
    {
        // A jump needs the key held, ground contact and 1.2 s since the last jump. Because
        // jumpTime starts at 0, no jump is possible in the first 1.2 s after the scene starts.
        if (Time.time - jumpTime > waitToJump && Input.GetKey(jumpKeyCode) && isGrounded)      // Check if the jump is eligble according to our ground, hitting space and the timewait
        {
            isJumping = true;                                                                   // Set our bool isjumping
            jumpTime = Time.time;                                                               // Update  our jump time since we are still jumping

            // An impulse applies jumpForce as an instant change of momentum, so the jump height
            // depends on the Rigidbody mass.
            rb.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);                             // We are applying force to make the player jump!
            animatorFactoryScriptRifle.SetJumpingAnimation(true);                                     // Get our animator to play the jumping animation once we are jumping
            animatorFactoryScriptSmg.SetJumpingAnimation(true);                                     // Get our animator to play the jumping animation once we are jumping
            jumpSounds();                                                                       // Play the jump sound once this object jumps

            // Footstep sounds are stopped on every client as soon as the jump starts.
            movementsSounds(null);                                                              // Turn the sounds off

        }
    }
    
    public void Crouch()
    {
        if (Input.GetKey(crouchKeyCode))
        {
            // Crouching halves the collider at once. Standing back up eases the height toward the
            // stored full height using crouchSmoothTime.
            capCollider.height = capColliderHeight / 2.0f;
            isCrouching = true;
            animatorFactoryScriptRifle.SetCrouchAnimation(true);
            animatorFactoryScriptSmg.SetCrouchAnimation(true);
        }
        else
        {
            capCollider.height = Mathf.SmoothDamp(capCollider.height, capColliderHeight,
            ref crouchVelocity, crouchSmoothTime);
            isCrouching = false;
            animatorFactoryScriptRifle.SetCrouchAnimation(false);
            animatorFactoryScriptSmg.SetCrouchAnimation(false);
        }
    }

    //Get whether the player is running or not
    public bool IsRunning()     
    {
        return isRunning;
    }

    public bool IsWalking()     
    {
        return isWalking;
    }

    public bool IsCrouching()     
    {
        return isCrouching;
    }
    
    public bool IsJumping()     
    {
        return isJumping;
    }



    public void CheckGunPick()
    {
        if (Input.GetKeyDown(chooseGun1))
        {
            SetGun(gun1);
        }
        else if (Input.GetKeyDown(chooseGun2))
        {
            SetGun(gun2);
        }
        // mouseScrollDelta is the wheel's turn in this frame, so a frame in which the wheel turns
        // triggers one toggle. StopAllCoroutines ends every coroutine on this component, so only
        // one toggle is ever pending.
        if(Input.mouseScrollDelta.y != 0)
        {
            StopAllCoroutines();
            StartCoroutine(ToggleGuns());
        }
    }

    public void SetGun(GameObject gunToBeSet)
    {
        // Each gun, its ammo display and its bullet spawner are switched together, so exactly the
        // chosen set is active.
        gun1.SetActive(gunToBeSet.Equals(gun1));
        ammoCount1.SetActive(gunToBeSet.Equals(gun1));
        bulletSpawner1.SetActive(gunToBeSet.Equals(gun1));

        // Both guns drop any reload in progress, stop spawner coroutines and return to normal aim,
        // whichever one is chosen.
        gun1.GetComponent<ShootingFactory>().isReloading = false;
        bulletSpawner1.GetComponent<BulletFactory>().StopAllCoroutines();
        bulletSpawner1.GetComponent<BulletFactory>().SetNormalAim();

        // The reload check runs only on the gun that just became active.
        if (gun1.activeInHierarchy)
            gun1.GetComponent<ShootingFactory>().ReloadWhenEmpty();

        gun2.SetActive(gunToBeSet.Equals(gun2));
        ammoCount2.SetActive(gunToBeSet.Equals(gun2));
        bulletSpawner2.SetActive(gunToBeSet.Equals(gun2));

        gun2.GetComponent<ShootingFactory>().isReloading = false;
        bulletSpawner2.GetComponent<BulletFactory>().StopAllCoroutines();
        bulletSpawner2.GetComponent<BulletFactory>().SetNormalAim();

        if (gun2.activeInHierarchy)
            gun2.GetComponent<ShootingFactory>().ReloadWhenEmpty();
    }



    /// <summary>
    /// This function toggle between two guns only on mouse wheel up and down
    /// </summary>
    /// <returns></returns>
    IEnumerator ToggleGuns()
    {
        // Waiting to the end of the frame lets the new scroll value be stored before the guns are
        // swapped.
        yield return new WaitForEndOfFrame();
        print("previous is " + mouseWheel);
        print("now is " + Input.mouseScrollDelta.y);
        print("now is  x" + Input.mouseScrollDelta.x);
        mouseWheel = Input.mouseScrollDelta.y;

        if (gun1.activeInHierarchy)
        {
            SetGun(gun2);
        }
        else
            SetGun(gun1);
    }

    /// <summary>
    /// Get our script to start desired sound for either walking and running.
    /// </summary>
    private void movementsSounds(AudioSource soundTobePlayed)       
    {
        // Passing null matches neither sound, so both are stopped. Each call is sent to all
        // clients, including this one.
        if (isGrounded)
        {
            if (walkSound != null)
            {
                // Equals with a null argument returns false, which selects the stop call.
                if (walkSound.Equals(soundTobePlayed))
                    soundFactoryScript.gameObject.GetComponent<PhotonView>().RPC("PlayWalkSound", RpcTarget.All);  
                else
                    soundFactoryScript.gameObject.GetComponent<PhotonView>().RPC("StopWalkSound", RpcTarget.All);
            }
            if (runSound != null)
            {
                if (runSound.Equals(soundTobePlayed))
                    soundFactoryScript.gameObject.GetComponent<PhotonView>().RPC("PlayRunSound", RpcTarget.All);
                else
                    
                    soundFactoryScript.gameObject.GetComponent<PhotonView>().RPC("StopRunSound", RpcTarget.All);
            }
        }
        else
        {
            // When airborne, both loops are stopped regardless of which sound was requested.
            soundFactoryScript.gameObject.GetComponent<PhotonView>().RPC("StopWalkSound", RpcTarget.All);
            soundFactoryScript.gameObject.GetComponent<PhotonView>().RPC("StopRunSound", RpcTarget.All);
        }
    }
    
    /// <summary>
    /// This script will play the sound for jumping and call the movements sounds to turn the running and walking sound off.
    /// </summary>
    private void jumpSounds()        
    {
        // The jump sound is broadcast to every client, and walking and running sounds are stopped
        // with it.
        if (jumpSound != null)
        {
            soundFactoryScript.gameObject.GetComponent<PhotonView>().RPC("PlayJumpSound", RpcTarget.All);
            movementsSounds(null);
        }
    }

    private void CheckMovmentsSounds()
    {
        if (isGrounded)
        {
            // Thresholds sit one unit around the walk speed. With speed 5, anything above 6 counts
            // as running, above 4 as walking, and anything lower as idle. Sprinting at multiplier
            // 2 gives about 10 units per second, and plain walking gives about 5.
            if (currentSpeed > speed + 1.0f) //isRunning
            {
                movementsSounds(runSound);
                isRunning = true;
                isWalking = false;
                animatorFactoryScriptRifle.SetRunningAnimation(true);
                animatorFactoryScriptSmg.SetRunningAnimation(true);
                // Moving while crouched marks a slide. Only the idle branch clears isSliding, so a
                // slide lasts until the player slows below the walk threshold.
                if (isCrouching)
                    isSliding = true;
                else
                    return;
            }
            else if (currentSpeed > speed - 1.0f)
            {
                movementsSounds(walkSound);
                isWalking = true;
                isRunning = false;
                animatorFactoryScriptRifle.SetWalkingAnimation(true);
                animatorFactoryScriptSmg.SetWalkingAnimation(true);
                if (isCrouching)
                    isSliding = true;
                else
                    return;
            }
            else
            {
                movementsSounds(null);
                isWalking = false;
                isRunning = false;
                animatorFactoryScriptRifle.SetIdleAnimation();
                animatorFactoryScriptSmg.SetIdleAnimation();
                isSliding = false;
                return;
            }
        }
        else
        {
            // In the air, footsteps stop and the first-person animators return to idle. The
            // running and walking flags keep their last values.
            movementsSounds(null);
            animatorFactoryScriptRifle.SetIdleAnimation();
            animatorFactoryScriptSmg.SetIdleAnimation();
        }
    }

    [Header("Movements")]
    [SerializeField]
    private float speed = 5f;

    
    /// <summary>
    /// Used directly as the sprint speed multiplier in Move.
    /// </summary>
    private int multiplySpeedToRun = 2;

    private Vector3 velocity = Vector3.zero;

    [Header("jumpValues")]
    private bool isGrounded = true;

    [SerializeField]
    private float jumpForce = 50.0f;

    private float timeTakesToCrouch = 15.0f;

    /// <summary>
    /// Fraction of walk speed used while crouched.
    /// </summary>
    private float crouchMovementSpeed = 0.3f;

    [SerializeField]
    private float crouchSmoothTime = 0.3f;

    [Header("Aiming")]
    private float aimingMovementSpeed = 0.5f;
} 
