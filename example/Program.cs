/*
 * Runs one shock through the stub host. Spawn builds a scene that uses the command-line arguments
 * as taser settings, and Hit lands a shot on the enemy. The loop then fires and prints a status
 * line every half second of host time while TaserEmbeddedMod.tazing has any entry, and fires and
 * reports once more after it empties. Hit and Report read the fields that Spawn fills, so Spawn
 * must run first.
 */
using MelonLoader;
using PuppetMasta;
using StressLevelZero.AI;
using StressLevelZero.Pool;
using StressLevelZero.Props.Weapons;
using Taser;
using UnityEngine;

// Plays the host and shows one shock.
Console.WriteLine($"{BuildInfo.Name} {BuildInfo.Version} by {BuildInfo.Author}");
var host = new Host();
host.Spawn(args);
host.Hit(host.enemy);
do
{
    host.gun.Fire();
    host.Report();
    // Each pass steps about 25 frames of 0.02 s.
    Host.Run(0.5f);
} while (TaserEmbeddedMod.tazing.Count > 0);
host.gun.Fire();
host.Report();

public class Host
{
    public Gun gun;
    public Taser.Taser taser;
    public AIBrain brain;
    public BehaviourPowerLegs legs;
    public Collider enemy;
    /// <summary>
    /// Destroy drops a renderer from this count at once.
    /// </summary>
    public int Wires => Resources.FindObjectsOfTypeAll<LineRenderer>().Length;

    // A new scene: the mod, a taser of the given values and an enemy 3 m ahead.
    public void Spawn(params string[] values)
    {
        // Destroying every object leaves only the objects made below for lookups by type; static
        // fields keep their values.
        foreach (var o in Resources.FindObjectsOfTypeAll<UnityEngine.Object>()) UnityEngine.Object.Destroy(o);
        var mod = new TaserEmbeddedMod();
        mod.OnAssemblyLoaded();
        // The tests show the scene-load call finding the wire material by this name, so it must
        // exist first.
        new Material { name = "ZPEFM_lighting" };
        mod.OnSceneWasLoaded(0, "scene");
        var item = new GameObject("taser");
        // Each value such as "duration=2" becomes a child of the item, and the tests show the
        // taser taking it as a field value.
        foreach (var value in values) new GameObject(value).transform.SetParent(item.transform);
        gun = item.AddComponent<Gun>();
        (gun.firePointTransform = new GameObject("fire point").transform).SetParent(item.transform);
        item.AddComponent<AudioSource>();
        // AddComponent runs Awake at once, so the gun and audio source already exist when it does.
        taser = item.AddComponent<Taser.Taser>();
        var body = new GameObject("enemy") { layer = 12 };
        // This places the enemy on the fire point's forward line, so the stub raycast from the
        // origin meets it 3 m out.
        body.transform.position = new Vector3(0, 0, 3);
        enemy = body.AddComponent<Collider>();
        brain = body.AddComponent<AIBrain>();
        brain._rigidbodies = new[] { body.AddComponent<Rigidbody>() };
        brain.behaviour = legs = body.AddComponent<BehaviourPowerLegs>();
        legs.sfx = new SubBehaviourSfx();
    }

    public void Hit(Collider target)
    {
        gun.Fire();
        // The collision is raised on the projectile that the Fire call above just put in
        // lastSpawn.
        ProjectilePool._instance.lastSpawn.onCollision.Invoke(target, target.transform.position, Vector3.zero);
    }

    public static void Run(float seconds)
    {
        for (float end = Time.time + seconds; Time.time < end;) MelonCoroutines.Frame();
    }

    public void Report() => Console.WriteLine($"{Time.time:0.00}s {legs.locoState} health {brain.health:0.000} " +
        $"speed {Vector3.Distance(brain._rigidbodies[0].velocity, Vector3.zero):0.00} wires {Wires} " +
        $"sound {(taser.audioSource.isPlaying ? "on" : "off")} shots {gun.shots} pains {legs.sfx.pains}");
}
