/*
 * Builds a fresh player for each test, drives it through Engine.RunFrame, and checks its position,
 * collider height, sound loops, animator flags and gun sets. The expected numbers come from the
 * engine's fixed step of 0.02 seconds. Horizontal speed is checked per frame, so 0.1 per frame
 * means 5 units a second. Private fields are read through Program.Get.
 */
using System.Linq;
using UnityEngine;
using Xunit;


/// <summary>
/// Each test builds the player as the start does and plays keys and frames through the engine's loop.
/// </summary>
public class PlayerTests
{
    private readonly MovementControllerFpsFactory player;

    public PlayerTests()
    {
        // Engine holds static state, so without this reset objects and coroutines from an earlier
        // test would keep running; xUnit makes a new instance of this class for each test.
        Engine.Reset();
        player = Program.BuildPlayer(true);
    }

    /// <summary>
    /// The same keys stay held in every frame, so GetKeyDown is true for a key only in the first
    /// frame after it was not held.
    /// </summary>
    private static void Run(int frames, params KeyCode[] keys)
    {
        for (int frame = 0; frame < frames; frame++)
            Engine.RunFrame(keys, 0);
    }

    // How far the player moves over the floor in one frame
    private float Step(params KeyCode[] keys)
    {
        Vector3 before = player.transform.position;
        Run(1, keys);
        Vector3 moved = player.transform.position - before;
        // y is dropped so that gravity and the floor clamp do not count as movement.
        return new Vector3(moved.x, 0, moved.z).magnitude;
    }

    /// <summary>
    /// Reads each gun's private animator through its AnimationControllerFactory, with the rifle
    /// first and the SMG second.
    /// </summary>
    private Animator[] GunAnimators() => new[] { "animatorFactoryScriptRifle", "animatorFactoryScriptSmg" }
        .Select(field => Program.Get<Animator>(Program.Get<AnimationControllerFactory>(player, field), "animator")).ToArray();

    /// <summary>
    /// Reads the AudioSource from SoundFactory's private field, which BuildPlayer also stored on
    /// the player.
    /// </summary>
    private bool Playing(string sound) => Program.Get<AudioSource>(player.GetComponent<SoundFactory>(), sound).isPlaying;

    [Fact]
    public void WalksFiveUnitsASecondNoFasterDiagonallyAndOnlyAsItsOwner()
    {
        // Ten frames of W come first, so the step measured below is not the first frame of
        // movement.
        Run(10, KeyCode.W);
        Assert.Equal(0.1f, Step(KeyCode.W), 4);
        Assert.True(player.IsWalking());
        // W and D together are expected to cover the same 0.1 as W alone.
        Assert.Equal(0.1f, Step(KeyCode.W, KeyCode.D), 4);

        // The reset removes the first player from the scene, so only the copy built with isMine
        // false runs here.
        Engine.Reset();
        MovementControllerFpsFactory other = Program.BuildPlayer(false);
        Run(20, KeyCode.W);
        // Exact equality holds because the floor clamp puts y back at exactly 1 in every step, and
        // the copy is expected not to move.
        Assert.Equal(new Vector3(0, 1, 0), other.transform.position);
    }

    [Fact]
    public void SprintDoublesAimingHalvesAndCrouchingEasesDown()
    {
        Run(10, KeyCode.W);
        // 0.2 per frame is 10 units a second, expected on the very first frame of sprinting.
        Assert.Equal(0.2f, Step(KeyCode.W, KeyCode.LeftShift), 4);
        Run(5, KeyCode.W, KeyCode.LeftShift);
        Assert.True(player.IsRunning());
        // Mouse1 is the aim key; 0.05 per frame is 2.5 units a second.
        Assert.Equal(0.05f, Step(KeyCode.W, KeyCode.Mouse1), 4);
        Assert.Equal(0.05f, Step(KeyCode.W, KeyCode.Mouse1, KeyCode.LeftShift), 4);
        Run(5, KeyCode.W);
        // The first crouched frame is expected to be only slightly slower than walking, so the
        // speed eases down rather than dropping at once.
        Assert.InRange(Step(KeyCode.W, KeyCode.LeftControl), 0.09f, 0.1f);
        // 300 frames are 6 seconds, which gives the eased speed time to settle before it is
        // measured.
        Run(300, KeyCode.W, KeyCode.LeftControl);
        // 0.03 per frame is 1.5 units a second.
        Assert.Equal(0.03f, Step(KeyCode.W, KeyCode.LeftControl, KeyCode.LeftShift), 3);  // Crouch wins over sprint
    }

    [Fact]
    public void JumpsOnlyAfterTheFirstSecondsAndNotTwiceWithinTheWait()
    {
        // 60 frames are 1.2 seconds with Space held, and the player is expected still on the
        // floor.
        Run(60, KeyCode.W, KeyCode.Space);
        Assert.Equal(1f, player.transform.position.y);
        Assert.True(Playing("walkSound"));
        // Space stays held from the last run, so GetKeyDown never fires for it in these frames.
        Run(30, KeyCode.Space);
        Assert.True(player.transform.position.y > 2);
        Assert.True(player.IsJumping());
        Assert.All(GunAnimators(), animator => Assert.True(animator.GetBool("IsJumping")));
        Assert.True(Playing("jumpSound"));
        Assert.False(Playing("walkSound") || Playing("runSound"));
        // Space is still held, yet after these 30 frames the player is expected back on the floor
        // at exactly y = 1.
        Run(30, KeyCode.Space);
        Assert.Equal(1f, player.transform.position.y);                              // Landed, with no second jump
        Assert.False(player.IsJumping());
    }

    [Fact]
    public void CrouchHalvesTheColliderAtOnceAndEasesBackUp()
    {
        CapsuleCollider capsule = player.GetComponent<CapsuleCollider>();
        Run(1, KeyCode.LeftControl);
        // The height is expected to drop from 2 to 1 in the first crouched frame.
        Assert.Equal(1f, capsule.height);
        Assert.True(player.IsCrouching());
        Assert.All(GunAnimators(), animator => Assert.True(animator.GetBool("IsCrouching")));
        Run(1);
        // One frame after release the height is expected to be above 1 but no higher than 1.5.
        Assert.InRange(capsule.height, 1.001f, 1.5f);
        Assert.False(player.IsCrouching());
        Assert.All(GunAnimators(), animator => Assert.False(animator.GetBool("IsCrouching")));
        // 100 frames are 2 seconds, after which the height is expected to be within 0.01 of 2.
        Run(100);
        Assert.Equal(2f, capsule.height, 2);
    }

    [Fact]
    public void KeysSwitchTheGunSetAndAnEmptyGunReloadsUntilSwitchedAway()
    {
        GameObject rifle = Program.Get<GameObject>(player, "gun1");
        GameObject smg = Program.Get<GameObject>(player, "gun2");
        ShootingFactory smgShooting = smg.GetComponent<ShootingFactory>();
        // The first frame runs before the SMG's ammo is emptied.
        Run(1);
        Assert.False(rifle.GetComponent<ShootingFactory>().isReloading);            // It starts full
        Program.Set(smgShooting, "ammo", 0);

        Run(1, KeyCode.Alpha2);
        string[] sets = { "gun", "ammoCount", "bulletSpawner" };
        Assert.All(sets, set => Assert.False(Program.Get<GameObject>(player, set + "1").activeInHierarchy));
        Assert.All(sets, set => Assert.True(Program.Get<GameObject>(player, set + "2").activeInHierarchy));
        Assert.True(smgShooting.isReloading);
        // Switching away deactivates the SMG, and SetActive(false) stops its coroutines, so the
        // pending reload is dropped.
        Run(1, KeyCode.Alpha1);
        Assert.True(rifle.activeInHierarchy);
        Assert.False(smgShooting.isReloading);
        // 150 frames are 3 seconds, longer than the 2-second reload time.
        Run(150);
        Assert.Equal(0, Program.Get<int>(smgShooting, "ammo"));                     // The dropped reload never finishes

        Run(1, KeyCode.Alpha2);
        // The new reload waits until its start time plus 2 seconds; 96 frames after the switch are
        // only 1.92 seconds, so it is still running.
        Run(95);
        Assert.True(smgShooting.isReloading);
        // Ten more frames pass the 2-second mark, so the coroutine resumes and refills the
        // magazine to magazineSize.
        Run(10);
        Assert.False(smgShooting.isReloading);
        Assert.Equal(30, Program.Get<int>(smgShooting, "ammo"));
    }

    [Fact]
    public void OneNotchOfTheWheelSwitchesOnlyTheOwnersGunsOnce()
    {
        GameObject smg = Program.Get<GameObject>(player, "gun2");
        // This copy shares the scene with the owner's player, so both receive the same scroll.
        MovementControllerFpsFactory other = Program.BuildPlayer(false);
        Run(1);
        // One frame turns the wheel up one notch, and the ten frames after it have no scroll, so
        // the test checks for a single switch.
        Engine.RunFrame(new KeyCode[0], 1);
        Run(10);
        Assert.True(smg.activeInHierarchy);
        Assert.False(Program.Get<GameObject>(other, "gun2").activeInHierarchy);     // Another player's copy keeps its gun
        // A notch in the other direction is expected to bring the first gun back.
        Engine.RunFrame(new KeyCode[0], -1);
        Run(10);
        Assert.False(smg.activeInHierarchy);
    }

    [Fact]
    public void FootstepLoopsFollowTheSpeed()
    {
        Run(10, KeyCode.W);
        Assert.True(Playing("walkSound"));
        Assert.False(Playing("runSound"));
        Run(10, KeyCode.W, KeyCode.LeftShift);
        Assert.True(Playing("runSound"));
        Assert.False(Playing("walkSound"));
        // Five frames with no keys are expected to stop both footstep loops.
        Run(5);
        Assert.False(Playing("walkSound") || Playing("runSound"));
    }

    [Fact]
    public void AnimatorsFollowWalkingSprintingAndSliding()
    {
        Animator third = Program.Get<Animator>(player, "thirdPersonAnimator");
        Run(10, KeyCode.W);
        Assert.All(GunAnimators(), animator => Assert.True(animator.GetBool("IsWalking") && !animator.GetBool("IsRunning")));
        // With only W held, Input.GetAxis gives 1 for Vertical.
        Assert.Equal(1f, third.GetFloat("Vertical"));
        Run(10, KeyCode.D, KeyCode.LeftShift);
        Assert.All(GunAnimators(), animator => Assert.True(animator.GetBool("IsRunning") && !animator.GetBool("IsWalking")));
        Assert.Equal(1f, third.GetFloat("Horizontal"));
        Assert.True(third.GetBool("IsRunning"));
        // Crouching right after sprinting is expected to set both IsCrouching and IsSliding.
        Run(3, KeyCode.D, KeyCode.LeftControl);
        Assert.True(third.GetBool("IsCrouching"));
        Assert.True(third.GetBool("IsSliding"));
        Run(5);
        Assert.All(GunAnimators(), animator => Assert.False(animator.GetBool("IsWalking") || animator.GetBool("IsRunning")));
        Assert.False(third.GetBool("IsSliding"));
    }
}
