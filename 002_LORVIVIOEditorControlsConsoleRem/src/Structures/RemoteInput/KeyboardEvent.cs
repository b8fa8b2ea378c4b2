namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput
{
    /// <summary>
    /// Define Keyboard events for Server/Client communication.
    /// </summary>
    public enum KeyboardEvent
    {
        None,
        /// <summary>
        /// Values are sent to the console as uint, so their order is part of the protocol.
        /// </summary>
        KeyDown,
        KeyUp,
    }
}
