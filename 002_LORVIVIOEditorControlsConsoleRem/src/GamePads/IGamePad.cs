/*
 * Declares a host game pad the viewer works with: connection state, an enabled flag, a port index
 * and a virtual ID, plus calls to connect, update from a layout, disconnect, reset and set
 * vibration.
 */
using System;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.GamePads
{
    /// <summary>
    /// Game Pad Interface.
    /// </summary>
    public interface IGamePad
    {
        /// <summary>
        /// ConsoleRemoteInput forwards console output only to ports 0 to 3 and uses this value to
        /// index its last-used pad IDs.
        /// </summary>
        uint GamePadPortIndex { get; set; }
        bool IsConnected { get; }
        bool IsEnabled { get; set; }
        bool HasPendingInputThisUpdate { get; }
        bool HasPendingInputThisUpdateImmediate { get; }
        bool HasInputChangedThisUpdate { get; }
        Guid VirtualID { get; }

        bool Connect();
        bool Update(IGamePadLayout layout);
        bool Disconnect();
        void SetVibration(ushort leftMotorSpeed, ushort rightMotorSpeed);
        void Reset();
    }
}
