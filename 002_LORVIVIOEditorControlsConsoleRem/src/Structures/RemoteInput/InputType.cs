namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput
{
    /// <summary>
    /// Server/Client data InputType.
    /// </summary>
    public enum InputType
    {
        /// <summary>
        /// Zero, which the receive path treats as waiting for a header.
        /// </summary>
        None,
        Pad,
        Mouse,
        Keyboard,
    }
}
