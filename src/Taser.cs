/*
 * Turns shots from one gun into a taser. After that gun fires, the pool's newest projectile gets a
 * one-time collision listener. If it hits a living AI, a coroutine draws two wires from the
 * muzzle, plays audio, makes the AI sit, deals small damage and jolts its rigidbodies until the
 * duration runs out or the link breaks. While this runs, the gun's instance ID sits in the static
 * tazing list, and a Harmony prefix on Gun.Fire blocks firing for any gun in that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelonLoader;
using System.Linq;
using UnityEngine;
using ModThatIsNotMod;
using ModThatIsNotMod.MonoBehaviours;
using PuppetMasta;
using StressLevelZero.AI;
using StressLevelZero.Combat;
using StressLevelZero.Pool;
using StressLevelZero.Props.Weapons;

namespace Taser
{
    public class Taser : MonoBehaviour
    {
        public AudioSource audioSource;
        public int uuid;
        private Gun gun;

        /// <summary>
        /// Maps a projectile's instance ID to its listener, so the same delegate can be removed
        /// later and no projectile is subscribed twice.
        /// </summary>
        private Dictionary<int, Action<Collider, Vector3, Vector3>> actions =
            new Dictionary<int, Action<Collider, Vector3, Vector3>>();

        /// <summary>
        /// Tuning values: the longest a tazing lasts in seconds, a force multiplier, and the
        /// muzzle-to-target distance past which the effect ends.
        /// </summary>
        public float duration = 5f;
        public float strength = 1f;
        public float maxDistance = 6f;
        public bool painSounds = true;
        
        public Taser(IntPtr intPtr) : base(intPtr)
        {}
        
        private void Awake()
        {
            CustomMonoBehaviourHandler.SetFieldValues(this);
            gun = GetComponent<Gun>();
            // The fire hook passes any gun, so OnFireGun compares each one against this ID.
            uuid = gun.GetInstanceID();
            audioSource = GetComponent<AudioSource>();
            audioSource.outputAudioMixerGroup = Audio.gunshotMixer;
            Hooking.OnPostFireGun += OnFireGun;
        }

        private void OnDestroy()
        {
            Hooking.OnPostFireGun -= OnFireGun;
        }

        private void OnFireGun(Gun instance)
        {
            if (instance.GetInstanceID() != uuid) return;
            // Takes the pool's most recent spawn as this shot's projectile.
            var projectile = ProjectilePool._instance.lastSpawn;
            // The lambda captures the projectile, so OnCollision knows which entry to remove.
            Action<Collider, Vector3, Vector3> action = (collider, world, normal) => { OnCollision(collider, world, normal, projectile); };
            var projectileUUID = projectile.GetInstanceID();
            // Skips projectiles already tracked and shots from a gun that is still tazing.
            if (actions.ContainsKey(projectileUUID) || TaserEmbeddedMod.tazing.Contains(instance.GetInstanceID())) return;
            actions.Add(projectileUUID, action);
            projectile.onCollision.AddListener(action);
        }

        private void OnCollision(Collider col, Vector3 world, Vector3 normal, Projectile projectile)
        {
            var projectileUUID = projectile.GetInstanceID();
            // Only the first collision counts, because the listener and entry are removed here and
            // later hits return early.
            if (!actions.ContainsKey(projectileUUID)) return;
            projectile.onCollision.RemoveListener(actions[projectileUUID]);
            actions.Remove(projectileUUID);
            // Searches from the collider's root, so a hit on any body part finds the brain.
            var brain = col.transform.root.GetComponentInChildren<AIBrain>();
            if (brain != null && !brain.isDead)
                MelonCoroutines.Start(TaserCoroutine(brain, col));
        }

        private IEnumerator TaserCoroutine(AIBrain brain, Collider col)
        {
            // While the ID is listed, Prefix refuses Fire on this gun.
            TaserEmbeddedMod.tazing.Add(gun.GetInstanceID());

            var go1 = new GameObject("");
            var go2 = new GameObject("");
            var lr1 = go1.AddComponent<LineRenderer>();
            var lr2 = go2.AddComponent<LineRenderer>();
            lr1.material = TaserEmbeddedMod.material;
            lr2.material = TaserEmbeddedMod.material;
            lr1.widthMultiplier = 0.04f;
            lr2.widthMultiplier = 0.04f;

            audioSource.Play();
            Rigidbody[] rbs = brain._rigidbodies;
            float endTime = Time.time + duration;
            float start = Time.time;

            var faceAnim = brain.GetComponentInChildren<BehaviourPowerLegs>()?.faceAnim;
            // Uses face-animation pain when it exists and is enabled, otherwise the behaviour's
            // sfx; the handle is kept to stop the endless loop.
            object coroutine = faceAnim != null && faceAnim.faceAnimEnabled
                ? MelonCoroutines.Start(PainCoroutine(faceAnim))
                : MelonCoroutines.Start(PainCoroutine(null, brain.behaviour?.sfx));

            while (Time.time < endTime)
            {
                Rigidbody rb = null;
                if (Vector3.Distance(gun.firePointTransform.position, col.transform.position) > maxDistance)
                    break;
                // The effect continues only while the first thing hit toward the collider has a
                // rigidbody on layer 12, or one under a root whose name contains "crab".
                if (Physics.Raycast(gun.firePointTransform.position + gun.firePointTransform.forward * 0.04f, col.transform.position - gun.firePointTransform.position, out RaycastHit hit))
                    rb = hit.collider?.attachedRigidbody;
                if (brain.isDead || rb == null || (rb.gameObject.layer != 12 && !rb.transform.root.name.ToLower().Contains("crab"))) 
                    break;
                // Ramps from 0.25 to 1 over the first second, then stays at 1 because Lerp clamps;
                // at 0.5 s it is 0.625.
                float shakeScale = Mathf.Lerp(0.25f, 1f, Time.time - start);

                yield return new WaitForFixedUpdate();
                // Checked after the wait, since the collider or gun may be destroyed meanwhile.
                if (col == null || gun == null) break;

                lr1.SetPositions(new[]
                {
                    col.transform.position,
                    gun.firePointTransform.position + gun.firePointTransform.right * -0.015f
                });

                lr2.SetPositions(new[]
                {
                    col.transform.position,
                    gun.firePointTransform.position + gun.firePointTransform.right * 0.015f
                });

                brain?.behaviour?.SwitchLocoState(BehaviourBaseNav.LocoState.SIT);

                // At one iteration per physics step, damage totals about duration/30, which is
                // roughly 0.167 for 5 seconds.
                brain?.DealDamage(Time.deltaTime / 30f);
                    
                foreach (var r in rbs)
                {
                    Vector3 random = Vector3.zero;
                    random.x = UnityEngine.Random.RandomRange(-3f, 3f);
                    random.y = UnityEngine.Random.RandomRange(-0.05f, 0.05f);
                    random.z = UnityEngine.Random.RandomRange(-3f, 3f);
                    // The push is mostly horizontal and scaled by mass: a part of mass 2 at full
                    // shake and strength 1 gets up to 45 on x or z.
                    r.AddForce(random * r.mass * 7.5f * strength * shakeScale);
                }
            }

            // Cleanup runs whether time ran out or a check broke the loop.
            if (coroutine != null) MelonCoroutines.Stop(coroutine);
            Destroy(go1);
            Destroy(go2);
            TaserEmbeddedMod.tazing.Remove(gun.GetInstanceID());
            audioSource.Stop();
        }

        /// <summary>
        /// Every 0.45 s, triggers pain with a random value between 1.7 and 7 on whichever target
        /// was given; only Stop ends it.
        /// </summary>
        private IEnumerator PainCoroutine(SubBehaviourFaceanim faceAnim = null, SubBehaviourSfx sfx = null)
        {
            while (true)
            {
                yield return new WaitForSeconds(0.45f);
                if (!painSounds) continue;
                faceAnim?.Pain(UnityEngine.Random.RandomRange(1.7f, 7f));
                sfx?.Pain(UnityEngine.Random.RandomRange(1.7f, 7f));
            }
        }
    }
    
    public class TaserEmbeddedMod : EmbeddedMod
    {
        /// <summary>
        /// Instance IDs of guns currently tazing, shared by all Taser components and read by
        /// Prefix.
        /// </summary>
        public static List<int> tazing = new List<int>();
        public static Material material;

        public override void OnAssemblyLoaded()
        {
            var patcher = new HarmonyLib.Harmony("com.raldaren.patchthingy");
            patcher.Patch(typeof(Gun).GetMethod("Fire"), prefix: typeof(TaserEmbeddedMod).GetMethod("Prefix").ToNewHarmonyMethod());
        }

        /// <summary>
        /// Returning false makes Harmony skip the original Fire.
        /// </summary>
        public static bool Prefix(Gun __instance)
        {
            return !tazing.Contains(__instance.GetInstanceID());
        }

        public override void OnSceneWasLoaded(int buildIndex, string sceneName)
        {
            // Stays null if no loaded material has this name.
            material = Resources.FindObjectsOfTypeAll<Material>().FirstOrDefault(i => i.name == "ZPEFM_lighting");
        }
    }
}
