using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts of the chosen language, read from a Resources TextAsset (JsonClasses.LocalizationData).
/// A key without a text gives the key itself, since callers also pass ready text.
/// </summary>
public static class LocalizationManager
{
    private static Dictionary<string, string> localizedText = new Dictionary<string, string>();

    public static void LoadLocalizedText(string resourcePath)
    {
        localizedText = new Dictionary<string, string>();
        TextAsset asset = Resources.Load<TextAsset>(resourcePath);
        if (asset == null)
        {
            Utils.LOG_ERROR("Localization data is missing: " + resourcePath);
            return;
        }
        JsonClasses.LocalizationData data = JsonUtility.FromJson<JsonClasses.LocalizationData>(asset.text);
        foreach (JsonClasses.LocalizationItem item in data.items)
        {
            localizedText[item.key] = item.value;
        }
    }

    public static string GetLocalizedValue(string key)
    {
        string value;
        if (key != null && localizedText.TryGetValue(key, out value))
        {
            return value;
        }
        return key;
    }
}
