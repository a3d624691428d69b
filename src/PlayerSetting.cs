/*
 * Static accessors over PlayerPrefs for the settings and the continue flag. Booleans are stored as
 * 1 or 0, and each getter returns its default until its key has been written.
 */
using UnityEngine;

public class PlayerSetting
{
    public static bool HasContinue
	{
		get
		{
            // Any stored value other than 1 reads as false.
            return PlayerPrefs.GetInt("HasContinue", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("HasContinue", value ? 1 : 0);
		}
	}

    public static int Resolution
	{
		get
		{
			return PlayerPrefs.GetInt("Resolution", 1);
		}
		set
		{
			PlayerPrefs.SetInt("Resolution", value);
		}
	}

    public static int ScreenMode
	{
		get
		{
			return PlayerPrefs.GetInt("ScreenMode", 1);
		}
		set
		{
			PlayerPrefs.SetInt("ScreenMode", value);
		}
	}

    public static int BgmVolume
	{
		get
		{
			// Stored under the key MusicVolume rather than the property name; it defaults to 70.
			return PlayerPrefs.GetInt("MusicVolume", 70);
		}
		set
		{
			PlayerPrefs.SetInt("MusicVolume", value);
		}
	}

    public static int SfxVolume
	{
		get
		{
			// Stored under the key SoundVolume; it defaults to 85.
			return PlayerPrefs.GetInt("SoundVolume", 85);
		}
		set
		{
			PlayerPrefs.SetInt("SoundVolume", value);
		}
	}

    public static bool IsMusicOn
	{
		get
		{
			return PlayerPrefs.GetInt("IsMusicOn", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("IsMusicOn", value ? 1 : 0);
		}
	}

    public static bool IsSoundOn
	{
		get
		{
			return PlayerPrefs.GetInt("IsSoundOn", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("IsSoundOn", value ? 1 : 0);
		}
	}

    public static bool IsShowActualPoint
	{
		get
		{
			return PlayerPrefs.GetInt("IsShowActualPoint", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("IsShowActualPoint", value ? 1 : 0);
		}
	}

	public static bool IsTestMode
	{
		get
		{
			// Test mode stays off until it is explicitly set.
			return PlayerPrefs.GetInt("IsTestMode", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("IsTestMode", value ? 1 : 0);
		}
	}
}
