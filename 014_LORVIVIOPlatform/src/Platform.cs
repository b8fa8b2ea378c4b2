namespace LORVIVIO.Platform
{
    /// <summary>
    /// The console platforms the editor targets.
    /// </summary>
    public enum Platform
    {
        XboxOne,
        XboxSeriesX,
        Orbis,
        PS4DevkitNeo,
        Prospero,
    }
}
