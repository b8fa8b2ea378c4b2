/*
 * Records a Prospero remote view session to an mp4 file. Starting registers video and audio
 * callbacks on the view model's remote view context, which stream raw H.264 and PCM data into two
 * temporary files. Stopping closes those files and converts them into the mp4 using the session's
 * resolution and frame rate. Stopping and cancelling both go through PreProcessRecording and then
 * PostProcessRecording, which close and delete the temporary files and unregister the callbacks.
 * Cancelling deletes the output file instead of converting.
 */
using ProsperoRVAPILib;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using System;
using System.IO;

namespace LORVIVIO.Editor.Controls.ProsperoRemoteViewer
{
    public class ProsperoRemoteViewRecorder : RemoteViewRecorder
    {
        #region Fields
        /// <summary>
        /// Not cached as a context: RemoteViewContext is read again at start, at stop and in
        /// post-processing.
        /// </summary>
        private ProsperoRemoteViewModel _remoteViewModel;

        private ProsperoAudioOutput _audioOutput;

        private ProsperoVideoOutput _videoOutput;
        #endregion

        #region Properties
        public ProsperoAudioOutput AudioOutput
        {
            get { return _audioOutput; }
        }

        public ProsperoVideoOutput VideoOutput
        {
            get { return _videoOutput; }
        }
        #endregion

        #region Constructor / Destructor
        public ProsperoRemoteViewRecorder(ProsperoRemoteViewModel remoteViewModel, ILog log)
            : base(log)
        {
            _remoteViewModel = remoteViewModel;
            // Both outputs are created once here and reused by every recording; each recording
            // creates and then deletes their files.
            _audioOutput = new ProsperoAudioOutput(log);
            _videoOutput = new ProsperoVideoOutput(log);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only deletes the two temporary files; it leaves the recording flags and the SDK
        /// callbacks untouched.
        /// </summary>
        public override void ForceCleanupTemporaryFiles()
        {
            _audioOutput?.DeleteFile();
            _videoOutput?.DeleteFile();
        }

        protected override bool OnStartRecordingLiveStream(String filepath)
        {
            // we only support creation of mp4 files
            if (!filepath.EndsWith(".mp4", StringComparison.CurrentCultureIgnoreCase))
            {
                // The check ignores case, so "clip.MP4" passes and "clip.mov" is rejected before
                // any callback or file is touched.
                return false;
            }

            if (!IsFFMpegAvailable)
            {
                return false;
            }

            // set the event callbacks
            IProsperoRvContext2 remoteView = (IProsperoRvContext2)_remoteViewModel.RemoteViewContext;
            // Requests H.264 YCbCr 4:2:0 frames, which matches the "h264" temporary file the
            // converter reads at stop.
            remoteView.SetVideoCallback((uint)SceProsperoRvVideoOutFormat.SCE_PROSPERO_RV_VIDEO_OUT_FORMAT_H264_YCBCR420, VideoOutput, 0);
            remoteView.SetAudioCallback(1, AudioOutput, 0);

            RecordingFilepath = filepath;

            // create the temp files
            var tempFolder = GetTempFileFolder();
            // If either temp file fails, both are removed so no half-open recording is left, and
            // the callbacks set above are unregistered again.
            if (!VideoOutput.CreateFile(tempFolder, "h264") || !AudioOutput.CreateFile(tempFolder, "pcm"))
            {
                VideoOutput.DeleteFile();
                AudioOutput.DeleteFile();
                remoteView.SetVideoCallback(0, null, 0);
                remoteView.SetAudioCallback(0, null, 0);
                return false;
            }

            // Set only after both temporary files exist, so a failed start never reports that
            // recording is in progress.
            IsRecording = true;

            // create the output file
            try
            {
                // Creates or truncates the output file so it exists while recording; any failure
                // is swallowed and the start still succeeds.
                File.Create(RecordingFilepath)?.Close();
            }
            catch (Exception) { }

            return true;
        }

        protected override bool OnStopRecordingLiveStream()
        {
            PreProcessRecording();

            SceProsperoRvSessionInfo info;
            // Resolution and fps come from the live session after the files are closed, and they
            // tell the converter how to interpret the raw stream.
            _remoteViewModel.RemoteViewContext.GetSessionInfo(out info);

            // convert the files 
            int result = ConvertH264VideoAndAudioStreamToMp4(VideoOutput, AudioOutput, info.horizontalResolution, info.verticalResolution, info.fps);

            // Runs whatever the conversion result is, so the temporary files and callbacks are
            // always cleared after a stop.
            PostProcessRecording();

            // there was a problem during the conversion, so delete the output file
            if (result != 0)
            {
                try
                {
                    File.Delete(RecordingFilepath);
                }
                catch (Exception) { }
            }

            // A result of zero is treated as success; any other value has already removed the
            // partial output.
            return result == 0;
        }

        protected override void OnCancelRecordingLiveStream()
        {
            // delete the output file
            try
            {
                File.Delete(RecordingFilepath);
            }
            catch (Exception) { }

            // With no conversion in between, IsProcessingVideo is set and cleared again straight
            // away.
            PreProcessRecording();
            PostProcessRecording();
        }

        private void PreProcessRecording()
        {
            IsRecording = false;
            IsProcessingVideo = true;

            // close both of the temp files down so that IO is complete
            VideoOutput.CloseFile();
            AudioOutput.CloseFile();
        }

        private void PostProcessRecording()
        {
            // delete the temp files
            VideoOutput.DeleteFile();
            AudioOutput.DeleteFile();

            IsProcessingVideo = false;

            IProsperoRvContext2 remoteView = (IProsperoRvContext2)_remoteViewModel.RemoteViewContext;
            // Zero and null replace the callbacks set at start, so the SDK no longer writes into
            // the deleted temporary files.
            remoteView.SetVideoCallback(0, null, 0);
            remoteView.SetAudioCallback(0, null, 0);
        }
        #endregion
    } // ProsperoRemoteViewRecorder
} // LORVIVIO.Editor.Controls.ProsperoRemoteViewer
