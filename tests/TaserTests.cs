/*
 * xUnit facts that each call Spawn from Host, hit the enemy and step host time with Run. They then
 * check the shock through the pose, health, velocity, wire count, sound, shot counts and pain
 * counts. Statics such as TaserEmbeddedMod.tazing and Time.time carry from one Spawn to the next.
 */
using ModThatIsNotMod;
using PuppetMasta;
using StressLevelZero.Pool;
using StressLevelZero.Props.Weapons;
using Taser;
using UnityEngine;
using Xunit;

public class TaserTests : Host
{
    bool Tasing => TaserEmbeddedMod.tazing.Contains(gun.GetInstanceID());
    /// <summary>
    /// The shock counts as over only when the entry, the sound and every wire are all gone.
    /// </summary>
    bool Ended => !Tasing && !taser.audioSource.isPlaying && Wires == 0;

    [Fact]
    public void ShockHoldsTheEnemyAndBlocksOnlyItsGunUntilItEnds()
    {
        Spawn("duration=2");
        Hit(enemy);
        // This run stops 1 s into a 2 s shock.
        Run(1);
        var other = new GameObject("other").AddComponent<Gun>();
        gun.Fire();
        other.Fire();
        // The own gun's shot stays at 1 while the other gun's shot counts.
        Assert.Equal((BehaviourBaseNav.LocoState.SIT, true, 2, 1, 1), (legs.locoState, taser.audioSource.isPlaying, Wires, gun.shots, other.shots));
        Assert.True(brain.health < 1 && brain._rigidbodies[0].velocity.x != 0);
        // The total is now 2.1 s, past the duration, so the next shot counts.
        Run(1.1f);
        gun.Fire();
        Assert.True(Ended && gun.shots == 2);
    }

    [Fact]
    public void SceneLoadFindsTheWireMaterialOrLeavesItNull()
    {
        Spawn();
        Assert.Equal("ZPEFM_lighting", TaserEmbeddedMod.material.name);
        // After the rename, the reload finds no material of that name and leaves null.
        TaserEmbeddedMod.material.name = "other";
        new TaserEmbeddedMod().OnSceneWasLoaded(1, "dark");
        Assert.Null(TaserEmbeddedMod.material);
    }

    [Fact]
    public void AwakeTakesTheItemValuesAndRoutesSoundToTheGunshotMixer()
    {
        // The values parse with the invariant culture, so "3.5" holds in any locale.
        Spawn("duration=2", "strength=3.5", "maxDistance=4", "painSounds=false");
        Assert.Equal((2f, 3.5f, 4f, false), (taser.duration, taser.strength, taser.maxDistance, taser.painSounds));
        Assert.Same(Audio.gunshotMixer, taser.audioSource.outputAudioMixerGroup);
    }

    [Fact]
    public void OnlyThisGunsFirstHitOnALivingEnemyStartsAShock()
    {
        // Raises a hit on the newest projectile without firing.
        void HitWithLastProjectile() => ProjectilePool._instance.lastSpawn.onCollision.Invoke(enemy, Vector3.zero, Vector3.zero);
        Spawn("duration=0.1");
        new GameObject("other").AddComponent<Gun>().Fire();
        HitWithLastProjectile();
        // The first hit comes from another gun's projectile, and this one strikes a wall with no
        // AIBrain; neither starts a shock, and neither does the hit on the dead enemy.
        Hit(new GameObject("wall").AddComponent<Collider>());
        brain.health = 0;
        Hit(enemy);
        Assert.False(Tasing);
        brain.health = 1;
        Hit(enemy);
        Assert.True(Tasing);
        Run(0.2f);
        // This reuses the projectile that started the shock, whose first hit is already spent.
        HitWithLastProjectile();
        Assert.False(Tasing);
    }

    [Fact]
    public void ShockEndsEarlyWhenTheEnemyIsFarBlockedOrDead()
    {
        foreach (var (change, ends) in new (Action, bool)[]
        {
            (() => enemy.transform.position = new Vector3(0, 0, 7), true),
            (() => enemy.gameObject.layer = 0, true),
            (() => brain.DealDamage(1), true),
            (() => (enemy.gameObject.layer, enemy.gameObject.name) = (0, "Big Crab"), false),
        })
        {
            Spawn();
            Hit(enemy);
            change();
            Run(0.1f);
            Assert.Equal(ends, Ended);
        }
        Run(5);
    }

    [Fact]
    public void PainEvery045sThroughFaceAnimElseSfxAndNoneWhenOffOrAfter()
    {
        Spawn("duration=1");
        legs.faceAnim = new SubBehaviourFaceanim { faceAnimEnabled = true };
        Hit(enemy);
        // A 1 s shock gives pains near 0.45 s and 0.9 s, so 2 per run.
        Run(1.5f);
        legs.faceAnim.faceAnimEnabled = false;
        Hit(enemy);
        Run(1.5f);
        Assert.Equal((2, 2), (legs.faceAnim.pains, legs.sfx.pains));
        Spawn("duration=1", "painSounds=false");
        Hit(enemy);
        Run(1.5f);
        Assert.Equal(0, legs.sfx.pains);
    }
}
