/*
 * Selects one of three remote input modes, with Custom as zero.
 */
namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input
{
    public enum RemoteInputMode
    {
        Custom,
        LORVIVIO_RemoteXInput,
        LORVIVIO_RemoteInput,
    }
}
