namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures
{
    /// <summary>
    /// XInput gamepad button bits (XINPUT_GAMEPAD_*), as the console's pad record carries them.
    /// </summary>
    public enum XboxButton
    {
        None = 0x0000,
        DpadUp = 0x0001,
        DpadDown = 0x0002,
        DpadLeft = 0x0004,
        DpadRight = 0x0008,
        Start = 0x0010,
        Back = 0x0020,
        LeftThumb = 0x0040,
        RightThumb = 0x0080,
        LeftShoulder = 0x0100,
        RightShoulder = 0x0200,
        Guide = 0x0400,
        A = 0x1000,
        B = 0x2000,
        X = 0x4000,
        Y = 0x8000,
    }
}
