using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;

namespace LORVIVIO.Editor.Controls.OrbisRemoteViewer
{
    /// <summary>
    /// Orbis console video output.
    /// </summary>
    public class OrbisVideoOutput : TemporaryFile, RvCApi64.IRvVideo
    {
        #region Constructors

        public OrbisVideoOutput(ILog log)
            : base(log)
        {
        }
        #endregion

        #region IRvVideo Functions

        public void OnRvVideo(RvCApi64.IRvVideoData videoData, ulong userData)
        {
            // Each callback appends raw video data to the temporary file, which is later read as
            // YUV for conversion.
            this.WriteToFile(videoData.Data);
            this.HasWrittenData = true;
        }
        #endregion
    } // LORVIVIO.Editor.Controls.OrbisRemoteViewer.OrbisVideoOutput {Class}
} // LORVIVIO.Editor.Controls.OrbisRemoteViewer {Namespace}
