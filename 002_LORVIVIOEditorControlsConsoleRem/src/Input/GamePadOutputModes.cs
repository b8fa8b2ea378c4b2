namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input
{
    /// <summary>
    /// Game Pad Output Modes.
    /// </summary>
    public enum GamePadOutputModes
    {
        /// <summary>
        /// None applies no console output to local pads.
        /// </summary>
        None,
        EnabledOnly,
        /// <summary>
        /// Output goes only to the pad whose VirtualID was last used on its port.
        /// </summary>
        OutputToLastUsed
    }
}
