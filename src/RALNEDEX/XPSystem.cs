/*
 * Computes XP thresholds per level recursively: 0 at level zero or below, 1000 at level one, then
 * each level is 1.2 times the previous plus 800, floored.
 */
using UnityEngine;

namespace RALNEDEX
{
    public abstract class XPSystem
    {
        public const float NEXT_LEVEL_MODIFYER = 2.2f;
        public const int FIRST_LEVEL_XP_AMOUNT = 1000;

        public static int XPToLevel(int levelNumber)
        {
            if (levelNumber <= 0) return 0;
            if (levelNumber == 1) return FIRST_LEVEL_XP_AMOUNT;

            int prevAmount = XPToLevel(levelNumber - 1);
            // Example: level 2 gives 1000*1.2+800 = 2000, and level 3 gives 2000*1.2+800 = 3200.
            return Mathf.FloorToInt(prevAmount * 1.2f + 800);
        }
    }
}
