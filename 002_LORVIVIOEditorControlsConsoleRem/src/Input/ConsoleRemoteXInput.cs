using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input
{
    /// <summary>
    /// Class that interfaces with RemoteXInput client.
    /// Does not support mouse, keyboard or any output from console.
    /// </summary>
    public class ConsoleRemoteXInput : BaseConsoleRemoteInput
    {
        public ConsoleRemoteXInput(ILog log)
            : base(log)
        {

        }

        #region Protected Functions
        /// <summary>
        /// XInput clients take the raw pad layout with no header.
        /// </summary>
        protected override bool OnSendPadDataToConsole(PadLayoutBase remotePadLayout)
        {
            return base.SendData(remotePadLayout);
        }
        #endregion
    }
}
