// Stand-in of the app's native bridge (ServerInterface). The app's version, build and language come from the
// build's settings: the global settings of Resources/Config/Config, keys "Version" (a dotted version of at least
// three parts, "1.0.0" when missing), "Build" ("0" when missing) and "Language" (empty when missing); the format
// is the one at the top of src/GLib/GUtConfiguration.cs. There is no App Store: a price query or a purchase is
// answered to the AppStore object (named "__AppStore__", as native callbacks address it) as failed, unpaid.
using System;
using UnityEngine;

/// <summary>
/// What the native side of the app tells about the app, and the App Store calls made through it.
/// </summary>
public static class ServerInterface
{
    private const string ConfigPath = "Config/Config";
    private const string AppStoreObjectName = "__AppStore__";

    /// <summary>
    /// The app's version, such as "1.0.0".
    /// </summary>
    public static string Version()
    {
        return _ReadSetting("Version", "1.0.0");
    }

    /// <summary>
    /// The version of the app bundle, which is the app's version.
    /// </summary>
    public static string BundleVersion()
    {
        return Version();
    }

    /// <summary>
    /// The app's build number.
    /// </summary>
    public static string Build()
    {
        return _ReadSetting("Build", "0");
    }

    /// <summary>
    /// The language the app runs in; empty when the build names none.
    /// </summary>
    public static string GetLanguage()
    {
        return _ReadSetting("Language", string.Empty);
    }

    /// <summary>
    /// Asks the App Store for the prices of the '@'-separated product IDs; there is no App Store, so the query fails.
    /// </summary>
    public static void QueryProduct(string productIDs)
    {
        GameObject receiver = GameObject.Find(AppStoreObjectName);
        if (receiver != null)
        {
            receiver.SendMessage("QueryProductFailed", "The App Store is not available");
        }
    }

    /// <summary>
    /// Buys a product in the App Store; there is no App Store, so the purchase fails, unpaid.
    /// </summary>
    public static void PurchaseItem(string productID)
    {
        GameObject receiver = GameObject.Find(AppStoreObjectName);
        if (receiver != null)
        {
            receiver.SendMessage("PurchaseFailed");
        }
    }

    /// <summary>
    /// A global setting of the Config (one before the first [block]); the last line of the key counts.
    /// </summary>
    private static string _ReadSetting(string key, string defaultValue)
    {
        TextAsset config = Resources.Load(ConfigPath, typeof(TextAsset)) as TextAsset;
        if (config == null || string.IsNullOrEmpty(config.text))
        {
            return defaultValue;
        }

        string value = defaultValue;
        string[] lines = config.text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim().TrimStart('\uFEFF');
            if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//"))
            {
                continue;
            }
            if (line.StartsWith("["))
            {
                break;
            }
            int equals = line.IndexOf('=');
            if (equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
            {
                value = line.Substring(equals + 1).Trim();
            }
        }
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
}
