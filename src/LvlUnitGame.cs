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

        // Returns the first colour whose running total reaches the level, e.g. 7 gives Green.
        // Levels above 33 fall back to White.
        for (int i=0; i< maxLevelInColor.Length; i++)
        {
            if (maxLevelInColor[i] >= publicLevel)
                return (UserData.ColorType)i;
        }

        return UserData.ColorType.White;
    }

    //Convert value to level
    public static int ConvertLvlToLvl(int publicLevel)
    {
        // The levels of the colours below are taken off, e.g. publicLevel 5: colour Green, 5 - 3 = 2.
        int levelsBelow =ConvertLevel(LvlUnitGame.ConvertLvlToColor(publicLevel), 0);
        int lvl = publicLevel - levelsBelow;
        if (lvl <= 0)
            lvl = publicLevel;

        return lvl;
    }

}
