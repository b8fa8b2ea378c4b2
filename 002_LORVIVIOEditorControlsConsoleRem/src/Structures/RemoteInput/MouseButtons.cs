namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput
{
    /// <summary>
    /// Mouse keys that define our Input for Client/Server communication.
    /// Bit flags that can be combined; they are sent in a ushort button field.
    /// </summary>
    /// <remarks>Many-Key-Support</remarks>
    public enum MouseButtons
    {
        None = 0x0,
        Left = 0x1,
        Right = 0x2,
        Middle = 0x4,
        ExtraButton1 = 0x8,
        ExtraButton2 = 0x10,
        ExtraButton3 = 0x20,
        ExtraButton4 = 0x40,
        ExtraButton5 = 0x80,
    };
}
