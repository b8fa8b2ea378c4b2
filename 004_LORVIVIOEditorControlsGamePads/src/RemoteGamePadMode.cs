/*
 * Chooses whether GamePadManager hands pad state to subclass hooks or sends it over UDP.
 */
namespace LORVIVIO.Editor.Controls.GamePads
{
    /// <summary>
    /// 
    /// </summary>
    public enum RemoteGamePadMode
    {
        Custom = 0,
        LORVIVIO_RemoteXInput = 1
    } // RemoteGamePadMode
} // LORVIVIO.Editor.Controls.GamePads
