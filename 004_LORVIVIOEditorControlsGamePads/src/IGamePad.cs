using LORVIVIO.Editor.Controls.GamePads.GamePadLayout;

namespace LORVIVIO.Editor.Controls.GamePads
{
    /// <summary>
    /// 
    /// </summary>
    public interface IGamePad
    {
        /// <summary>
        /// 
        /// </summary>
        uint GamePadPortIndex { get; set; }

        /// <summary>
        /// 
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// 
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// 
        /// </summary>
        bool HasPendingInputThisUpdate { get; }

        /// <summary>
        /// 
        /// </summary>
        bool HasPendingInputThisUpdateImmediate { get; }

        /// <summary>
        /// 
        /// </summary>
        bool HasInputChangedThisUpdate { get; }

        /// <summary>
        /// 
        /// </summary>
        bool Connect();

        /// <summary>
        /// 
        /// </summary>
        bool Update(IGamePadLayout layout);

        /// <summary>
        /// 
        /// </summary>
        bool Disconnect();
    }
}
