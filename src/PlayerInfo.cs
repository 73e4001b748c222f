/*
 * Keeps player settings and progress in PlayerPrefs through static properties, so each read and
 * write goes straight to storage under a fixed key. Update(version) compares the stored version
 * with the given one and calls Clear on a mismatch before saving the new number. Quality level and
 * level count are filled in lazily: a stored -1 means unset, so the getter works out the value and
 * saves it. Assigning XP can raise PlayerLevel and keeps only the remainder.
 */
using System;
using UnityEngine;
using RALNEDEX;

public class PlayerInfo {
    /// <summary>
    /// Stored as ints under control_type, so existing numbers must not change; VehicleMobileInput
    /// maps each left and right pair to the same input mode.
    /// </summary>
    public enum ControlType : int
    {
        ARROWS_RIGHT = 0,
        VISUAL_WHEEL_RIGHT = 1,
        ACCELEROMETER = 2,
        ARROWS_LEFT = 3,
        VISUAL_WHEEL_LEFT = 4,
    }

    public enum ControlTypeOption : int
    {
        LEFT = 0,
        RIGHT = 1
    }

    private const string INFO_VERSION_TAG = "info_version";
    private const string CONTROL_TYPE_TAG = "control_type";
    private const string QUALITY_LEVEL_TAG = "quality_level";
    private const string LEVEL_COUNT_TAG = "level_count";
    private const string LEVEL_REACHED_TAG = "level_reached";
    private const string CURRENT_CAR_NAME_TAG = "current_car";
    private const string CURRENT_CAR_INDEX_TAG = "current_car_index";
    private const string ALL_INCLUSIVE_TAG = "all_inclusive";

    public const int LEVEL_REACHED_NONE = 0;
    private const string RATING_TAG = "rating";
    private const string WIN_COUNT_TAG = "win_count";
    private const string LOOSE_COUNT_TAG = "loose_count";
    private const string PLAYER_XP_COUNT_TAG = "player_xp";
    private const string PLAYER_LEVEL_TAG = "player_level";
    private const string PLAYER_NICKNAME_TAG = "player_nickname";
    private const string GARAGE_TUTORIAL_TAG = "tutorial_garage";
    private const string MENU_TUTORIAL_TAG = "tutorial_menu";

    public PlayerInfo() {
    }

    /// <summary>
    /// Resets car, control, quality, level and online progress to defaults; MenuTutorialViewed,
    /// IsAdmin and Nickname keep their stored values.
    /// </summary>
    public static void Clear()
    {
        CurrentCarName = null;
        CurrentCarIndex = 0;
        SelectedControlType = ControlType.ACCELEROMETER;
        // Goes through the setter, so quality level 2 is applied to QualitySettings immediately as
        // well as saved.
        QualityLevel = 2;
        // -1 is the unset marker: the next LevelsCount read recounts the locations and stores the
        // result.
        LevelsCount = -1;
        LevelReached = LEVEL_REACHED_NONE;
        GarageTutorialViewed = false;

        OnlineRating = 0f;
        OnlineWins = 0;
        OnlineLooses = 0;
        // With 0 the XP setter cannot trigger a level-up, so PlayerLevel being zeroed afterwards
        // is not affected.
        XP = 0;
        PlayerLevel = 0;
    }

    /// <summary>
    /// On a first run Version reads as its default 1, so any other value passed here runs Clear
    /// before the new number is saved.
    /// </summary>
    public static void Update(int version)
    {
        if(PlayerInfo.Version != version)
        {
            Clear();
        }

        PlayerInfo.Version = version;
    }

    public static int Version
    {
        get
        {
            return PlayerPrefs.GetInt(INFO_VERSION_TAG, 1);
        }
        internal set
        {
            PlayerPrefs.SetInt(INFO_VERSION_TAG, value);
        }
    }
    
    public static string CurrentCarName
    {
        get
        {
            return PlayerPrefs.GetString(CURRENT_CAR_NAME_TAG, null);
        }
        set
        {
            PlayerPrefs.SetString(CURRENT_CAR_NAME_TAG, value);
        }
    }

    public static int CurrentCarIndex
    {
        get
        {
            return PlayerPrefs.GetInt(CURRENT_CAR_INDEX_TAG, 0);
        }
        set
        {
            PlayerPrefs.SetInt(CURRENT_CAR_INDEX_TAG, value);
        }
    }

    public static ControlType SelectedControlType
    {
        get
        {
            // Casts the stored int back to the enum; numbers with no named member pass through as
            // they are and fall to VehicleMobileInput's default branch.
            return (ControlType)(PlayerPrefs.GetInt(CONTROL_TYPE_TAG, (int)ControlType.ACCELEROMETER));
        }
        set
        {
            PlayerPrefs.SetInt(CONTROL_TYPE_TAG, (int)value);
        }
    }

    public static int QualityLevel
    {
        get
        {
            int result = PlayerPrefs.GetInt(QUALITY_LEVEL_TAG, -1);

            // -1 means nothing saved yet: the engine's current quality level is adopted and stored
            // so later reads stay the same.
            if(result == -1)
            {
                result = QualitySettings.GetQualityLevel();
                PlayerPrefs.SetInt(QUALITY_LEVEL_TAG, result);
            }

            return result;
        }
        set
        {
            PlayerPrefs.SetInt(QUALITY_LEVEL_TAG, value);
            QualitySettings.SetQualityLevel(value);
        }
    }

    public static int LevelsCount
    {
        get
        {
            int result = PlayerPrefs.GetInt(LEVEL_COUNT_TAG, -1);

            if (result == -1)
            {
                // Counts the entries returned by OGResources.Locations.GetAll() once and caches
                // that count until Clear sets it back to -1.
                result = OGResources.Locations.GetAll().Length;
                PlayerPrefs.SetInt(LEVEL_COUNT_TAG, result);
            }

            return result;
        }
        set
        {
            PlayerPrefs.SetInt(LEVEL_COUNT_TAG, value);
        }
    }

    public static int LevelReached
    {
        get
        {
            return PlayerPrefs.GetInt(LEVEL_REACHED_TAG, LEVEL_REACHED_NONE);
        }
        set
        {
            PlayerPrefs.SetInt(LEVEL_REACHED_TAG, value);
        }
    }

    public static bool GarageTutorialViewed
    {
        get
        {
            // Booleans here are stored as 0 or 1, and only 1 reads as true.
            return PlayerPrefs.GetInt(GARAGE_TUTORIAL_TAG, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(GARAGE_TUTORIAL_TAG, value ? 1 : 0);
        }
    }

    public static bool MenuTutorialViewed
    {
        get
        {
            return PlayerPrefs.GetInt(MENU_TUTORIAL_TAG, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(MENU_TUTORIAL_TAG, value ? 1 : 0);
        }
    }

    public static bool IsAdmin
    {
        get
        {
            return PlayerPrefs.GetInt(ALL_INCLUSIVE_TAG, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(ALL_INCLUSIVE_TAG, value ? 1 : 0);
        }
    }

    public static float OnlineRating
    {
        get
        {
            return PlayerPrefs.GetFloat(RATING_TAG, 0f);
        }
        set
        {
            PlayerPrefs.SetFloat(RATING_TAG, value);
        }
    }

    public static int OnlineWins
    {
        get
        {
            return PlayerPrefs.GetInt(WIN_COUNT_TAG, 0);
        }
        set
        {
            PlayerPrefs.SetInt(WIN_COUNT_TAG, value);
        }
    }

    public static int OnlineLooses
    {
        get
        {
            return PlayerPrefs.GetInt(LOOSE_COUNT_TAG, 0);
        }
        set
        {
            PlayerPrefs.SetInt(LOOSE_COUNT_TAG, value);
        }
    }

    public static string Nickname
    {
        get
        {
            return PlayerPrefs.GetString(PLAYER_NICKNAME_TAG, null);
        }
        set
        {
            PlayerPrefs.SetString(PLAYER_NICKNAME_TAG, value);
        }
    }

    public static int XP
    {
        get
        {
            return PlayerPrefs.GetInt(PLAYER_XP_COUNT_TAG, 0);
        }
        // The stored value is XP within the current level. Example at level 0: XPToLevel(1) is
        // 1000, so assigning 1300 raises the level to 1 and stores 300. Only one level is gained
        // per assignment, so assigning 5000 at level 0 gives level 1 with 4000 stored.
        set
        {
            int newXP = value;

            int currentLevel = PlayerInfo.PlayerLevel;
            int currentLevelXP = XPSystem.XPToLevel(currentLevel + 1); // XP to current level + 1

            if (newXP >= currentLevelXP) // when new XP amount enough for next level
            {
                PlayerInfo.PlayerLevel += 1;
                newXP -= currentLevelXP;
            }

            PlayerPrefs.SetInt(PLAYER_XP_COUNT_TAG, newXP);
        }
    }

    public static long XPToNextLevel
    {
        get
        {
            // Example: at level 1 with 300 stored, XPToLevel(2) is 2000, so 1700 remain.
            return XPSystem.XPToLevel(PlayerLevel + 1) - XP;
        }
    }

    public static int PlayerLevel
    {
        get
        {
            return PlayerPrefs.GetInt(PLAYER_LEVEL_TAG, 0);
        }
        // Outside code can raise the level only by assigning XP.
        private set
        {
            PlayerPrefs.SetInt(PLAYER_LEVEL_TAG, value);
        }
    }
}
