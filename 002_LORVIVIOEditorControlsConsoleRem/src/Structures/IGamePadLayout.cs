using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.GamePads;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures
{
    /// <summary>
    /// IGamePadLayout interface.
    /// Structures that define gamepad layout for client/host transfer.
    /// </summary>
    public interface IGamePadLayout
    {
        bool HasPendingInputThisUpdate { get; }
        bool HasInputChangedThisUpdate { get; set; }
        bool IsEmptyLayout { get; set; }
        uint PadIndex { get; set; }

        void UpdateFromGamePad(IGamePad gamePad);
    }
}
