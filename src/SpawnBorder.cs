namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// Screen border an entity behavior spawns from.
    /// </summary>
    public enum SpawnBorder
    {
        Right,
        Left,
        Top,
        Bottom
    }
}
