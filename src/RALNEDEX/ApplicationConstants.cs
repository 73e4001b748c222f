/*
 * Groups string constants shared across the game; the class is abstract, so it cannot be
 * instantiated.
 */
namespace RALNEDEX
{
    public abstract class ApplicationConstants
    {
        /// <summary>
        /// Same key that PlayerInfo uses for CurrentCarName.
        /// </summary>
        public const string CURRENT_CAR_NAME_PREF_TAG = "current_car";
        public const string DEFAULT_CAR_RESOURCE_PATH = "Sport Coupe";

        /// <summary>
        /// Format string with three placeholders, {0}, {1} and {2}, for string.Format.
        /// </summary>
        public const string SHARE_SCREENSHOT_TEXT_FORMAT = "Я прошел {0} прошел за {1}. Сможешь пройти быстрее?{2}";
    }
}
