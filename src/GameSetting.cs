/*
 * Holds global settings in static fields and stores them in PlayerPrefs as 1 or 0. Load must run
 * before stored values apply; until then the field initializers are in effect.
 */
using UnityEngine;


public class GameSetting
{
    static public float petAniFps = 50f;
    /// <summary>
    /// Separate field from petAniFps: changing one does not update the other (1/50 = 0.02).
    /// </summary>
    static public float petAniFrameSecond = 0.02f;

    static public bool snd = true;
    static public bool music = true;
    static public bool clickMove = true;
    static public bool keyMove = true;
    static public bool showOthers = false;
    static public bool enableDual = true;
    static public bool showPhone = true;
    static public bool enableChat = true;
	static public bool enableChatIcon = true;

    static public void Load()
    {
        // Any stored value other than 1 reads as false.
        snd = 1 == PlayerPrefs.GetInt("snd", 1);
        music = 1 == PlayerPrefs.GetInt("music", 1);
        // With no stored key, Load turns click movement off even though the field starts as true;
        // showOthers works the other way round.
        clickMove = 1 == PlayerPrefs.GetInt("clickmove", 0);
        keyMove = 1 == PlayerPrefs.GetInt("keymove", 1);

        showOthers = 1 == PlayerPrefs.GetInt("showothers", 1);

        enableDual = 1 == PlayerPrefs.GetInt("dual", 1);
        showPhone = 1 == PlayerPrefs.GetInt("showphone", 1);

        enableChat = 1 == PlayerPrefs.GetInt("enablechat", 1);
		enableChatIcon = 1 == PlayerPrefs.GetInt("enableChatIcon", 1);
    }

    static public void Save()
    {
        PlayerPrefs.SetInt("snd", snd ? 1 : 0);
        PlayerPrefs.SetInt("music", music ? 1 : 0);
        PlayerPrefs.SetInt("clickmove", clickMove ? 1 : 0);
        PlayerPrefs.SetInt("keymove", keyMove ? 1 : 0);

        PlayerPrefs.SetInt("showothers", showOthers ? 1 : 0 );
        PlayerPrefs.SetInt("dual", enableDual ? 1 : 0);
        PlayerPrefs.SetInt("showphone", showPhone ? 1 : 0);
        PlayerPrefs.SetInt("enablechat", enableChat ? 1 : 0);
		PlayerPrefs.SetInt("enableChatIcon", enableChatIcon ? 1 : 0);

        // Writes the changed keys to disk right away instead of waiting for the application to
        // quit.
        PlayerPrefs.Save();
    }
}
