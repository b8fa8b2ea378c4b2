using System;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using RvCApi64;

namespace LORVIVIO.Editor.Controls.OrbisRemoteViewer
{
    /// <summary>
    /// Orbis console video output.
    /// Saves video frames received from the remote viewer to a temporary file.
    /// </summary>
    public class OrbisVideoOutput : TemporaryFile, RvCApi64.IRvVideo
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OrbisVideoOutput"/> class
        /// using the specified log to log messages.
        /// </summary>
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

        /// <summary>
        /// Callback for each frame the remote viewer delivers. The userData argument is ignored.
        /// </summary>
        public void OnRvVideo(IRvVideoFrameData videoFrameData, UInt64 userData)
        {
            this.WriteToFile(videoFrameData.Data);
            // Set only after the write returns, so a write that throws leaves the flag unchanged.
            this.HasWrittenData = true;
        }
        #endregion
    } // LORVIVIO.Editor.Controls.OrbisRemoteViewer.OrbisVideoOutput {Class}
} // LORVIVIO.Editor.Controls.OrbisRemoteViewer {Namespace}
