// Stand-in for the MelonLoader mod loader.
using System.Collections;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace MelonLoader;

public static class MelonCoroutines
{
    static Dictionary<IEnumerator, float> due = new();

    public static object Start(IEnumerator routine)
    {
        Resume(routine);
        return routine;
    }

    public static void Stop(object routine) => due.Remove((IEnumerator)routine);

    // One frame of the host.
    public static void Frame()
    {
        Time.time += Time.deltaTime;
        foreach (var routine in due.Keys.ToArray())
            if (due.TryGetValue(routine, out var at) && at <= Time.time) Resume(routine);
    }

    static void Resume(IEnumerator routine)
    {
        if (!routine.MoveNext()) due.Remove(routine);
        else due[routine] = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
    }
}

public static class HarmonyExtensions
{
    public static HarmonyMethod ToNewHarmonyMethod(this MethodInfo method) => new(method);
}
