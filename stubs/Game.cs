// Stand-in for the game.
using StressLevelZero.Combat;
using StressLevelZero.Pool;
using UnityEngine;

namespace StressLevelZero.Props.Weapons
{
    public class Gun : MonoBehaviour
    {
        public Transform firePointTransform;
        public int shots;

        public void Fire()
        {
            ProjectilePool._instance.lastSpawn = new GameObject("projectile").AddComponent<Projectile>();
            shots++;
        }
    }
}

namespace StressLevelZero.Combat
{
    public class Projectile : MonoBehaviour
    {
        public UnityEvent<Collider, Vector3, Vector3> onCollision = new();
    }
}

namespace StressLevelZero.Pool
{
    public class ProjectilePool
    {
        public static ProjectilePool _instance = new();
        public Projectile lastSpawn;
    }
}

namespace StressLevelZero.AI
{
    public class AIBrain : MonoBehaviour
    {
        public float health = 1;
        public bool isDead => health <= 0;
        public Rigidbody[] _rigidbodies;
        public PuppetMasta.BehaviourBaseNav behaviour;
        public void DealDamage(float damage) => health -= damage;
    }
}

namespace PuppetMasta
{
    public class BehaviourBaseNav : MonoBehaviour
    {
        public enum LocoState { IDLE, SIT }
        public LocoState locoState;
        public SubBehaviourSfx sfx;
        public void SwitchLocoState(LocoState state) => locoState = state;
    }

    public class BehaviourPowerLegs : BehaviourBaseNav
    {
        public SubBehaviourFaceanim faceAnim;
    }

    public class SubBehaviourFaceanim : SubBehaviourSfx
    {
        public bool faceAnimEnabled;
    }

    public class SubBehaviourSfx
    {
        public int pains;
        public void Pain(float intensity) => pains++;
    }
}
