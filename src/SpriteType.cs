namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// Kinds of sprites, each loaded from Resources/sprites/(name in lower case)/. FirePatterns takes
    /// the first name found in a file name, so Final_Boss comes before Boss.
    /// </summary>
    public enum SpriteType
    {
        Small,
        Medium,
        Large,
        Fat,
        Final_Boss,
        Boss,
        Warpzone,
        Player
    }
}
