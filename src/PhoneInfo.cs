using System.IO;
using UnityEngine;

/// <summary>
/// What the game reads from the device: its screen, language, network, identity and where the
/// save files go. The chosen language and the Korean agreement are kept in PlayerPrefs.
/// </summary>
public static class PhoneInfo
{
    const string langKey = "Language";
    const string agreementKey = "KRAgreement";

    public static eScreenType ScreenType { get; private set; }
    public static float ScaledDensity { get; private set; }
    public static float ScreenMatchValue { get; private set; }
    public static float DPI { get; private set; }

    /// <summary>
    /// Screens taller than 16:9 match the canvas by height, squarer ones by width; 16:9 is left as
    /// the canvas was made.
    /// </summary>
    public static void InitializeScreenInfo(Camera camera)
    {
        float ratio = (float)Screen.height / Screen.width;
        if (ratio >= 2f)
        {
            ScreenType = eScreenType.Wide18_9;
            ScreenMatchValue = 1f;
        }
        else if (ratio <= 1.5f)
        {
            ScreenType = eScreenType.Wide3_4;
            ScreenMatchValue = 0.5f;
        }
        else
        {
            ScreenType = eScreenType.Wide16_9;
            ScreenMatchValue = 0f;
        }

        DPI = Screen.dpi;
        ScaledDensity = Screen.dpi / 160f;
    }

    /// <summary>
    /// Only development builds count as the developer zone.
    /// </summary>
    public static bool IsInDeveloperZone()
    {
        return Debug.isDebugBuild;
    }

    public static bool IsKRAgreementAccepted
    {
        get { return PlayerPrefs.GetInt(agreementKey, 0) == 1; }
        set { PlayerPrefs.SetInt(agreementKey, value ? 1 : 0); PlayerPrefs.Save(); }
    }

    /// <summary>
    /// The language the player chose, or the system language until one is chosen.
    /// </summary>
    public static eLang Language
    {
        get
        {
            if (PlayerPrefs.HasKey(langKey))
                return (eLang)PlayerPrefs.GetInt(langKey);

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean: return eLang.KR;
                case SystemLanguage.Japanese: return eLang.JP;
                case SystemLanguage.ChineseTraditional: return eLang.ZhHant;
                case SystemLanguage.German: return eLang.DE;
                case SystemLanguage.French: return eLang.FR;
                default: return eLang.EN;
            }
        }
        set
        {
            PlayerPrefs.SetInt(langKey, (int)value);
            PlayerPrefs.Save();
        }
    }

    public static bool IsEnableNetwork
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    /// <summary>
    /// The signed-in game-service account, empty for a guest.
    /// </summary>
    public static string UserID
    {
        get { return App.Instance.GameServiceMgr.UserID; }
    }

    public static string UID { get { return SystemInfo.deviceUniqueIdentifier; } }

    public static string Model { get { return SystemInfo.deviceModel; } }

    public static string GetSavePath(eFile type)
    {
        return Path.Combine(Application.persistentDataPath, type.ToString() + ".dat");
    }
}
