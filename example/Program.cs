/*
 * Reads lines from standard input, runs each one as a number of engine frames with a set of held
 * keys, and prints the player's state after every line. BuildPlayer assembles the player object
 * and its two gun sets, then writes their private serialized fields by reflection through Set; the
 * tests build their player the same way. Get reads those fields back for PrintState and the tests.
 * Every object made here joins the static engine scene, so it takes part in the next RunFrame.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Photon.Pun;


/// <summary>
/// The start: does the engine's part for one player, plays the keys typed on standard input and prints the player's state.
/// </summary>
public static class Program
{
    // Each line: a number of frames, then the KeyCode names held during them, and Scroll for one notch of the wheel in each frame
    public static void Main()
    {
        MovementControllerFpsFactory player = BuildPlayer(true);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries stops repeated spaces from making empty words, and a blank line
            // gives zero words and is skipped without printing.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            // Every word after the count except Scroll must name a KeyCode, or Enum.Parse throws;
            // for example "3 W LeftShift Scroll" holds W and LeftShift for 3 frames with the wheel
            // turned.
            KeyCode[] keys = words.Skip(1).Where(word => word != "Scroll").Select(Enum.Parse<KeyCode>).ToArray();
            // A count of zero or less runs no frames but still prints the state, and a count that
            // is not a number throws.
            for (int frame = 0; frame < int.Parse(words[0]); frame++)
                Engine.RunFrame(keys, words.Contains("Scroll") ? 1 : 0);
            PrintState(player);
        }
    }

    /// <summary>
    /// Builds the player as its prefab would, filling the serialized fields as the engine's loader does.
    /// </summary>
    public static MovementControllerFpsFactory BuildPlayer(bool isMine)
    {
        GameObject body = new GameObject("player");
        // A y of 1 is half the collider's default height of 2, which is where Rigidbody.Step's
        // floor clamp holds the body.
        body.transform.position = new Vector3(0, 1, 0);                             // Standing on the floor
        body.AddComponent<Rigidbody>().mass = 10;                                   // A jump of force 50 rises about 1.3
        body.AddComponent<CapsuleCollider>();
        // Passing false builds another player's copy, as the tests do to check what only the owner
        // does.
        body.AddComponent<PhotonView>().IsMine = isMine;
        SoundFactory sounds = body.AddComponent<SoundFactory>();
        MovementControllerFpsFactory player = body.AddComponent<MovementControllerFpsFactory>();
        Set(player, "mouseLookScript", body.AddComponent<MouseLookScriptFactory>());
        Set(player, "soundFactoryScript", sounds);
        Set(player, "thirdPersonAnimator", body.AddComponent<Animator>());
        // The same AudioSource goes into both SoundFactory's private field and the player's public
        // one, so sounds played through the RPCs show up in what PrintState reads from the player.
        Set(sounds, "walkSound", player.walkSound = body.AddComponent<AudioSource>());
        Set(sounds, "runSound", player.runSound = body.AddComponent<AudioSource>());
        Set(sounds, "jumpSound", player.jumpSound = body.AddComponent<AudioSource>());
        Set(player, "chooseGun1", KeyCode.Alpha1);
        Set(player, "chooseGun2", KeyCode.Alpha2);
        string[] guns = { "rifle", "smg" };
        // The index starts at 1 to match the field suffixes gun1 and gun2, and guns[i - 1] gives
        // the object's name.
        for (int i = 1; i <= 2; i++)
        {
            GameObject gun = new GameObject(guns[i - 1]);
            gun.AddComponent<ShootingFactory>();
            AnimationControllerFactory animations = gun.AddComponent<AnimationControllerFactory>();
            Set(animations, "animator", gun.AddComponent<Animator>());
            // The spawner is a separate object, not a child of the gun, because nothing is
            // parented in this engine.
            GameObject spawner = new GameObject("bulletSpawner" + i);
            spawner.AddComponent<BulletFactory>();
            Set(player, "gun" + i, gun);
            Set(player, i == 1 ? "animatorFactoryScriptRifle" : "animatorFactoryScriptSmg", animations);
            // The ammo counter has no components; PrintState reads only its name and its active
            // state.
            Set(player, "ammoCount" + i, new GameObject("ammoCount" + i));
            Set(player, "bulletSpawner" + i, spawner);
        }
        return player;
    }

    /// <summary>
    /// A wrong type makes the cast throw, and an unknown field name makes Field return null, so
    /// GetValue then fails.
    /// </summary>
    public static T Get<T>(object target, string field)
    {
        return (T)Field(target, field).GetValue(target);
    }

    public static void Set(object target, string field, object value)
    {
        Field(target, field).SetValue(target, value);
    }

    /// <summary>
    /// GetField searches the runtime type, and it does not return private fields declared on a base
    /// class.
    /// </summary>
    private static FieldInfo Field(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    private static void PrintState(MovementControllerFpsFactory player)
    {
        GameObject[] guns = { Get<GameObject>(player, "gun1"), Get<GameObject>(player, "gun2") };
        // For each prefix this names the slot-1 object if it is active, and otherwise names slot
        // 2, so the line reads "rifle ammoCount1 bulletSpawner1" while the first set is in use.
        string active = string.Join(" ", new[] { "gun", "ammoCount", "bulletSpawner" }
            .Select(field => Get<GameObject>(player, field + "1").activeInHierarchy ? Get<GameObject>(player, field + "1").name : Get<GameObject>(player, field + "2").name));
        Animator third = Get<Animator>(player, "thirdPersonAnimator");
        // RunFrame advances Time.time after each frame, so t is the time already played; after 5
        // frames it reads 0.10.
        Console.WriteLine($"t={Time.time:0.00} pos={player.transform.position} walking={player.IsWalking()} running={player.IsRunning()} crouching={player.IsCrouching()} jumping={player.IsJumping()} height={player.GetComponent<CapsuleCollider>().height:0.00} active: {active}");
        // ammo is private, so it is read through Get, while isReloading is public.
        Console.WriteLine("  " + string.Join(", ", guns.Select(gun => $"{gun.name} ammo={Get<int>(gun.GetComponent<ShootingFactory>(), "ammo")} reloading={gun.GetComponent<ShootingFactory>().isReloading}"))
            + $"; sounds walk={player.walkSound.isPlaying} run={player.runSound.isPlaying} jump={player.jumpSound.isPlaying}"
            + $"; third person Horizontal={third.GetFloat("Horizontal")} Vertical={third.GetFloat("Vertical")} IsRunning={third.GetBool("IsRunning")} IsCrouching={third.GetBool("IsCrouching")} IsSliding={third.GetBool("IsSliding")}"
            + string.Concat(guns.Select(gun => $"; {gun.name} " + string.Join(" ", new[] { "IsWalking", "IsRunning", "IsCrouching", "IsJumping" }
                .Select(name => name + "=" + Get<Animator>(gun.GetComponent<AnimationControllerFactory>(), "animator").GetBool(name))))));
    }
}
