/*
 * Receives remote viewer audio callbacks and hands each buffer's data to WriteToFile on its
 * temporary file, which the recorder creates with a pcm extension.
 */
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;

namespace LORVIVIO.Editor.Controls.OrbisRemoteViewer
{
    /// <summary>
    /// Orbis console audio output.
    /// </summary>
    public class OrbisAudioOutput : TemporaryFile, RvCApi64.IRvAudio
    {
        #region Constructors

        public OrbisAudioOutput(ILog log)
            : base(log)
        {
        }
        #endregion

        #region IRvAudio Functions

        public void OnRvAudio(RvCApi64.IRvAudioData audioData, ulong userData)
        {
            this.WriteToFile(audioData.Data);
            // Set only after the write returns, so a throwing write leaves the flag as it was.
            this.HasWrittenData = true;
        }
        #endregion
    } // LORVIVIO.Editor.Controls.OrbisRemoteViewer.OrbisAudioOutput {Class}
} // LORVIVIO.Editor.Controls.OrbisRemoteViewer {Namespace}
