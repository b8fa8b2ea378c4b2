using System.IO;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using RvCApi64;

namespace LORVIVIO.Editor.Controls.OrbisRemoteViewer
{
    /// <summary>
    /// Records the live stream by dumping raw video and audio callbacks to temporary files, then
    /// converting them to MP4 with FFMpeg when recording stops.
    /// </summary>
    public class OrbisRemoteViewRecorder : RemoteViewRecorder
    {
        #region Fields
        private OrbisRemoteViewModel _remoteViewModel;

        private OrbisAudioOutput _audioOutput;

        private OrbisVideoOutput _videoOutput;
        #endregion

        #region Properties
        public OrbisAudioOutput AudioOutput
        {
            get { return _audioOutput; }
        }

        public OrbisVideoOutput VideoOutput
        {
            get { return _videoOutput; }
        }
        #endregion

        #region Constructors
        public OrbisRemoteViewRecorder(OrbisRemoteViewModel remoteViewModel, ILog log)
            : base(log)
        {
            _remoteViewModel = remoteViewModel;
            _audioOutput = new OrbisAudioOutput(log);
            _videoOutput = new OrbisVideoOutput(log);
        }
        #endregion

        #region Methods
        public override void ForceCleanupTemporaryFiles()
        {
            _audioOutput?.DeleteFile();
            _videoOutput?.DeleteFile();
        }

        protected override bool OnStartRecordingLiveStream(string filepath)
        {
            // Early exit: Filepath needs to end with .mp4
            if (!filepath.EndsWith(".mp4", System.StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }

            // Early exit: FFMpeg needs to be available.
            if (IsFFMpegAvailable == false)
            {
                return false;
            }

            // Set the video and audio call backs.
            IRvContext2 rvContext = (IRvContext2)_remoteViewModel.RemoteViewContext;
            // The callbacks are registered before the temporary files exist, so early callbacks
            // may arrive before CreateFile finishes.
            rvContext.SetVideoCallback(1, VideoOutput, 0);
            rvContext.SetAudioCallback(1, AudioOutput, 0);
            RecordingFilepath = filepath;

            // Open two temporary files for audio and video.
            // (we can't assume hw resource available, say a dvr device)
            string tempFolder = GetTempFileFolder();
            // If either temporary file cannot be created, both are deleted so no partial pair is
            // left behind, and the callbacks are unregistered again.
            if (_videoOutput.CreateFile(tempFolder, "yuv") == false ||
                _audioOutput.CreateFile(tempFolder, "pcm") == false)
            {
                _videoOutput.DeleteFile();
                _audioOutput.DeleteFile();
                rvContext.SetVideoCallback(0, null, 0);
                rvContext.SetAudioCallback(0, null, 0);
                return false;
            }

            IsRecording = true;

            // Create an empty output file.
            try
            {
                // An empty placeholder marks the destination. Failure to create it is ignored, so
                // recording still proceeds.
                File.Create(RecordingFilepath)?.Close();
            }
            catch (System.Exception)
            { }

            return true;
        }

        protected override bool OnStopRecordingLiveStream()
        {
            // Stop recording and close the temporary files.
            PreProcessRecording();

            // Collect session info.
            SceRvSessionInfo sessionInfo = new SceRvSessionInfo();
            // Resolution and frame rate come from the live session, so this must run before the
            // callbacks are cleared in PostProcessRecording.
            _remoteViewModel.RemoteViewContext.GetSessionInfo(ref sessionInfo);

            // Process raw data into an mp4 video.
            int result = ConvertRawVideoAndAudioStreamToMp4(VideoOutput, AudioOutput, sessionInfo.horizontalResolution, sessionInfo.verticalResolution, sessionInfo.fps);

            // Clean up temporary files.
            PostProcessRecording();

            // If we failed to successfully convert the video output remove the empty file that FFMpeg made.
            if (result != 0)
            {
                try
                {
                    File.Delete(RecordingFilepath);
                }
                catch (System.Exception)
                { }
            }

            return (result == 0);
        }

        protected override void OnCancelRecordingLiveStream()
        {
            // Delete empty file.
            try
            {
                // The placeholder created at start is removed first, because a cancelled recording
                // produces no output.
                File.Delete(RecordingFilepath);
            }
            catch (System.Exception)
            { }

            // Stop recording and close the temporary files.
            PreProcessRecording();
          
            // Clean up temporary files.
            PostProcessRecording();
        }

        private void PreProcessRecording()
        {
            // IsRecording is cleared before the files close, so the flag no longer reports an
            // active recording.
            IsRecording = false;
            IsProcessingVideo = true;

            // Close temporary videos for reading.
            _videoOutput.CloseFile();
            _audioOutput.CloseFile();
        }

        private void PostProcessRecording()
        {
            // Clean up temporary files.
            _videoOutput.DeleteFile();
            _audioOutput.DeleteFile();

            IsProcessingVideo = false;

            // Unregister Video and Audio callbacks.
            IRvContext2 rvContext = (IRvContext2)_remoteViewModel.RemoteViewContext;
            // Unregistering with null stops further writes into the deleted temporary files.
            rvContext.SetVideoCallback(0, null, 0);
            rvContext.SetAudioCallback(0, null, 0);
        }
        #endregion
    } // LORVIVIO.Editor.Controls.OrbisRemoteViewer.OrbisRemoteViewRecorder {Class}
} // LORVIVIO.Editor.Controls.OrbisRemoteViewer {Namespace}
