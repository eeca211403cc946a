using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the example does, with none of an earlier test's singletons, events or saved file.
public static class Play
{
    /// <summary>
    /// Each test gets a new empty folder, so no saved file carries over.
    /// </summary>
    public static void Fresh(int seed = 1, Action<SlotsPreferences> before = null)
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
        Restart(seed, before);
    }
    // a new run on the same saved file
    public static void Restart(int seed = 1, Action<SlotsPreferences> before = null)
    {
        foreach (Type type in new[] { typeof(SlotsPreferences), typeof(ResultChecker), typeof(AndroidAdMobController), typeof(UnityAdsExample), typeof(playgames.GameManager) })
        {
            // Clearing the private static field makes the next Instance build a new object; a
            // renamed field gives null here and SetValue throws.
            typeof(MySingleton<>).MakeGenericType(type).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        // Static handlers left by an earlier scene would otherwise still run.
        foreach (FieldInfo handlers in typeof(minigame.MiniGameObjects).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => f.FieldType.IsSubclassOf(typeof(Delegate))))
        {
            handlers.SetValue(null, null);
        }
        // Runs before Scene.Load, so the scene starts with these values.
        before?.Invoke(SlotsPreferences.Instance);
        Scene.Load(seed);
    }
    public static string Do(string command) => Scene.Command(command);
    public static string Text(string name) => Scene.text(name);
    // the texts after a command, joined by "/"
    public static string After(string command, params string[] names)
    {
        Do(command);
        return string.Join("/", names.Select(Text));
    }
    public static string Shown => Scene.Screen();
}
