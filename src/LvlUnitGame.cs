using UnityEngine;

public static class LvlUnitGame
{
    /// <summary>
    /// Levels per colour. maxLevelInColor holds the running totals: 3, 3+4=7, 7+5=12, ...
    /// </summary>
    private static int[] colorInLevel = { 3, 4, 5, 6, 7, 8 };
    private static int[] maxLevelInColor = { 3, 7, 12, 18, 25, 33 };

    public static int GetColorInLevel(UserData.ColorType colorType)
    {
        return colorInLevel[(int)colorType];
    }

    //Convert value to level
    public static int ConvertLevel(UserData.ColorType colorType, int privatLevel)
    {
        int lvl = privatLevel;
        for (int i=0; i< (int)colorType; i++)
        {
            lvl += colorInLevel[i];
        }

        return lvl;
    }

    //Convert value to color 
    public static UserData.ColorType ConvertLvlToColor(int publicLevel)
    {

        // Returns the first colour whose running total exceeds the level, e.g. 7 gives Blue.
        // Levels of 33 or more fall back to White.
        for (int i=0; i< maxLevelInColor.Length; i++)
        {
            if (maxLevelInColor[i] > publicLevel)
                return (UserData.ColorType)i;
        }

        return UserData.ColorType.White;
    }

    //Convert value to level
    public static int ConvertLvlToLvl(int publicLevel)
    {
        // e.g. publicLevel 5: colour Green, max 7, 5 - 7 <= 0, so it returns 5.
        int max =maxLevelInColor[(int)LvlUnitGame.ConvertLvlToColor(publicLevel)];
        int lvl = publicLevel - max;
        if (lvl <= 0)
            lvl = publicLevel;

        return lvl;
    }

}
