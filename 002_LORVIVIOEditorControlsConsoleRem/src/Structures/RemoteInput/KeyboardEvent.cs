namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput
{
    /// <summary>
    /// Define Keyboard events for Server/Client communication.
    /// Values are sent to the console as uint, so their order is part of the protocol.
    /// </summary>
    public enum KeyboardEvent
    {
        None,
        KeyDown,
        KeyUp,
    }
}
