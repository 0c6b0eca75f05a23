// Stand-in for the phone's native settings screen (AndroidSettings plugin): toggles stored in PlayerPrefs as
// 1/0 under their keys. A device stand-in: opening the screen is recorded with UnityEngine.EngineHost.Record.
using System.Collections.Generic;
using UnityEngine;

public static class AndroidSettings
{
    public class ToggleSetting
    {
        public readonly string Key;
        public readonly bool DefaultValue;

        public ToggleSetting(string key, bool defaultValue)
        {
            Key = key;
            DefaultValue = defaultValue;
        }
    }

    static List<ToggleSetting> settings = new List<ToggleSetting>();

    /// <summary>Stores the default when the key is unset; registering a key again replaces it.</summary>
    public static void RegisterSetting(ToggleSetting setting)
    {
        if (PlayerPrefs.GetInt(setting.Key, int.MinValue) == int.MinValue)
            PlayerPrefs.SetInt(setting.Key, setting.DefaultValue ? 1 : 0);
        settings.RemoveAll(s => s.Key == setting.Key);
        settings.Add(setting);
    }

    public static void ShowSettings()
    {
        EngineHost.Record("AndroidSettings.ShowSettings: settings screen opened");
        foreach (ToggleSetting s in settings)
            Debug.Log("AndroidSettings: " + s.Key + " = " + PlayerPrefs.GetInt(s.Key, s.DefaultValue ? 1 : 0));
    }
}
