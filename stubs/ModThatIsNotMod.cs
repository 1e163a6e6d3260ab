// Stand-in for the ModThatIsNotMod item framework.
using System.Globalization;
using HarmonyLib;
using StressLevelZero.Props.Weapons;
using UnityEngine;
using UnityEngine.Audio;

namespace ModThatIsNotMod
{
    public class EmbeddedMod
    {
        public virtual void OnAssemblyLoaded() { }
        public virtual void OnSceneWasLoaded(int buildIndex, string sceneName) { }
    }

    public static class Hooking
    {
        public static event Action<Gun> OnPostFireGun;

        // Also after a Fire that a prefix skipped.
        static Hooking() => new Harmony("hooking").Patch(typeof(Gun).GetMethod("Fire"), postfix: new(typeof(Hooking).GetMethod("Postfix")));

        public static void Postfix(Gun __instance) => OnPostFireGun?.Invoke(__instance);
    }

    public static class Audio
    {
        public static AudioMixerGroup gunshotMixer = new();
    }
}

namespace ModThatIsNotMod.MonoBehaviours
{
    public static class CustomMonoBehaviourHandler
    {
        // Children named "field=value" set that field.
        public static void SetFieldValues(MonoBehaviour behaviour)
        {
            foreach (var child in behaviour.transform.children)
            {
                var pair = child.name.Split('=');
                var field = behaviour.GetType().GetField(pair[0]);
                if (field != null)
                    field.SetValue(behaviour, Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
            }
        }
    }
}
