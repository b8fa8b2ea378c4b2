namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input
{
    /// <summary>
    /// Remote Input Mode.
    /// </summary>
    public enum RemoteInputMode
    {
        /// <summary>
        /// Selects which remote input protocol is used.
        /// </summary>
        Custom,
        LORVIVIO_RemoteXInput,
        LORVIVIO_RemoteInput,
    }
}
