/*
 * Holds the player's settings and progress as one shared instance that loads itself from
 * slots.json when it is first created; saveExternalData writes it back. Only public properties
 * travel through the file, since System.Text.Json skips fields by default. So miniGameTiers and
 * RechargePeriod always start at the values set here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

// The player's progress and settings, kept between runs in a file under Application.persistentDataPath.
public class SlotsPreferences : MySingleton<SlotsPreferences>
{
    // the spins between two mini games, by NextMiniGame
    public int[] miniGameTiers = { 5, 10, 20 };
    // milliseconds from one bonus to the next
    public long RechargePeriod = 2 * 60 * 1000;
    public float Credits { get; set; } = 1000;
    public int Sound { get; set; } = 1;
    public string User { get; set; }
    public bool PlayerPrefsFirstTime { get; set; } = true;
    public bool HasLogInGplus { get; set; }
    public short FreeCoinsIndex { get; set; } = 1;
    public long LastTime { get; set; }
    public int SpinCount { get; set; }
    public int NextMiniGame { get; set; }
    public int[] MiniGameOrder { get; set; }
    public int NextMiniGamePosition { get; set; }

    public SlotsPreferences()
    {
        tryReadExternalData();
    }
    private static string path => Path.Combine(Application.persistentDataPath, "slots.json");

    public void switchUser(string user)
    {
        User = user;
    }
    public void saveExternalData()
    {
        // The folder is created first so the first save does not fail on a missing directory.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(path, JsonSerializer.Serialize(this));
    }
    public void tryReadExternalData()
    {
        // A missing file or bad JSON leaves the defaults; other errors still throw.
        try
        {
            Dictionary<string, JsonElement> values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path));
            // Only writable properties present in the file are read, and the rest keep their
            // defaults. All values are converted before any is set, so one bad value leaves every
            // property as it was.
            var read = GetType().GetProperties().Where(p => p.CanWrite && values.ContainsKey(p.Name))
                .Select(p => (property: p, value: values[p.Name].Deserialize(p.PropertyType))).ToList();
            foreach (var (property, value) in read)
            {
                property.SetValue(this, value);
            }
        }
        catch (Exception e) when (e is IOException || e is JsonException)
        {
        }
    }
}
