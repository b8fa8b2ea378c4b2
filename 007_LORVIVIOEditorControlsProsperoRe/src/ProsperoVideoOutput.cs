/*
 * Receives video frame callbacks from the Prospero remote view SDK and appends each frame's data
 * to the temporary file inherited from TemporaryFile, then flags that data has arrived.
 */
using ProsperoRVAPILib;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;

namespace LORVIVIO.Editor.Controls.ProsperoRemoteViewer
{
    public class ProsperoVideoOutput : TemporaryFile, IProsperoRvVideo
    {
        #region Constructor
        public ProsperoVideoOutput(ILog log)
            : base(log)
        {
        }
        #endregion

        #region Methods
        public void OnRvVideo(IProsperoRvVideoFrameData videoFrameData, ulong userData)
        {
            WriteToFile(videoFrameData.Data);
            // Set on every frame once the write call returns.
            HasWrittenData = true;
        }
        #endregion
    } // ProsperoVideoOutput
} // LORVIVIO.Editor.Controls.ProsperoRemoteViewer
