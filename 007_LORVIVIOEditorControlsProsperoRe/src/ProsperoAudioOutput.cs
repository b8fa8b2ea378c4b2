/*
 * Receives audio callbacks from the Prospero remote view SDK and appends each buffer's data to the
 * temporary file inherited from TemporaryFile, then flags that data has arrived.
 */
using ProsperoRVAPILib;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;

namespace LORVIVIO.Editor.Controls.ProsperoRemoteViewer
{
    public class ProsperoAudioOutput : TemporaryFile, IProsperoRvAudio
    {
        #region Constructor
        public ProsperoAudioOutput(ILog log)
            : base(log)
        {
        }
        #endregion

        #region Methods
        public void OnRvAudio(IProsperoRvAudioData audioData, ulong userData)
        {
            WriteToFile(audioData.Data);
            // Set on every callback once the write call returns, so one buffer is enough to raise
            // the flag.
            HasWrittenData = true;
        }
        #endregion
    } // ProsperoAudioOutput
} // LORVIVIO.Editor.Controls.ProsperoRemoteViewer
