using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using LORVIVIO.Base.Logging;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer
{
    /// <summary>
    /// Records a remote viewer's live stream: a subclass writes the stream's callbacks into
    /// temporary files, and FFMpeg turns them into an MP4 when the recording stops.
    /// </summary>
    public abstract class RemoteViewRecorder
    {
        #region Constants
        /// <summary>
        /// Sample rate of the raw audio file.
        /// </summary>
        public const int AudioSampleRate = 48000;

        /// <summary>
        /// Channel count of the raw audio file.
        /// </summary>
        public const int AudioChannels = 2;
        #endregion

        #region Fields
        /// <summary>
        /// Log that recording and conversion errors are written to.
        /// </summary>
        protected ILog _log;
        #endregion

        #region Properties
        /// <summary>
        /// Gets whether FFMpeg is beside the program or on the PATH.
        /// </summary>
        public bool IsFFMpegAvailable
        {
            get { return GetFFMpegPath() != null; }
        }

        /// <summary>
        /// Gets the MP4 file the current recording goes to.
        /// </summary>
        public string RecordingFilepath { get; protected set; }

        /// <summary>
        /// Gets whether the live stream is being recorded.
        /// </summary>
        public bool IsRecording { get; protected set; }

        /// <summary>
        /// Gets whether a stopped recording is being converted.
        /// </summary>
        public bool IsProcessingVideo { get; protected set; }
        #endregion

        #region Constructors
        protected RemoteViewRecorder(ILog log)
        {
            _log = log;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts recording the live stream into the MP4 file at filepath.
        /// </summary>
        public bool StartRecordingLiveStream(string filepath)
        {
            if (IsRecording || IsProcessingVideo)
            {
                return false;
            }

            try
            {
                return OnStartRecordingLiveStream(filepath);
            }
            catch (Exception ex)
            {
                _log.ToolException(ex, "Unable to start recording the live stream to {0}.", filepath);
                return false;
            }
        }

        /// <summary>
        /// Stops recording and converts what was recorded; true when the MP4 file was written.
        /// </summary>
        public bool StopRecordingLiveStream()
        {
            if (!IsRecording)
            {
                return false;
            }

            try
            {
                return OnStopRecordingLiveStream();
            }
            catch (Exception ex)
            {
                _log.ToolException(ex, "Unable to stop recording the live stream to {0}.", RecordingFilepath);
                // A failed stop ends the processing too, so a new recording can start.
                IsProcessingVideo = false;
                return false;
            }
        }

        /// <summary>
        /// Stops recording and drops what was recorded.
        /// </summary>
        public void CancelRecordingLiveStream()
        {
            if (!IsRecording)
            {
                return;
            }

            try
            {
                OnCancelRecordingLiveStream();
            }
            catch (Exception ex)
            {
                _log.ToolException(ex, "Unable to cancel recording the live stream to {0}.", RecordingFilepath);
                IsProcessingVideo = false;
            }
        }

        /// <summary>
        /// Deletes the recorder's temporary files whatever state it is in.
        /// </summary>
        public abstract void ForceCleanupTemporaryFiles();

        protected abstract bool OnStartRecordingLiveStream(string filepath);

        protected abstract bool OnStopRecordingLiveStream();

        protected abstract void OnCancelRecordingLiveStream();

        /// <summary>
        /// Gets the folder the temporary files are created in.
        /// </summary>
        protected string GetTempFileFolder()
        {
            return Path.Combine(Path.GetTempPath(), "RemoteViewRecorder");
        }

        /// <summary>
        /// Converts the raw video and audio files into the MP4 file at RecordingFilepath.
        /// The video file holds raw YUV 4:2:0 planar frames (I420, the PS4 video callback's
        /// format 1) of width x height at fps; the audio file holds raw PCM, signed 16-bit
        /// little-endian, <see cref="AudioChannels"/> channels at <see cref="AudioSampleRate"/> Hz.
        /// Returns FFMpeg's exit code.
        /// </summary>
        protected int ConvertRawVideoAndAudioStreamToMp4(TemporaryFile video, TemporaryFile audio, uint width, uint height, double fps)
        {
            string videoInput = string.Format(CultureInfo.InvariantCulture,
                "-f rawvideo -pix_fmt yuv420p -video_size {0}x{1} -framerate {2} -i \"{3}\"",
                width, height, fps, video.Filepath);
            return RunFFMpeg(videoInput, "-c:v libx264 -pix_fmt yuv420p", audio);
        }

        /// <summary>
        /// Converts the H.264 video and raw audio files into the MP4 file at RecordingFilepath.
        /// The video file holds the H.264 stream the PS5 video callback delivers (Annex B byte
        /// stream, which carries its own width x height), copied as it is at fps; the audio file
        /// is as for <see cref="ConvertRawVideoAndAudioStreamToMp4"/>. Returns FFMpeg's exit code.
        /// </summary>
        protected int ConvertH264VideoAndAudioStreamToMp4(TemporaryFile video, TemporaryFile audio, uint width, uint height, double fps)
        {
            string videoInput = string.Format(CultureInfo.InvariantCulture,
                "-f h264 -framerate {0} -i \"{1}\"", fps, video.Filepath);
            return RunFFMpeg(videoInput, "-c:v copy", audio);
        }

        /// <summary>
        /// Runs FFMpeg on the video input (its FFMpeg input options) and the raw audio file (when
        /// the audio callback wrote any data), writing the video with the given output options
        /// and the audio as AAC into RecordingFilepath. Returns FFMpeg's exit code.
        /// </summary>
        protected int RunFFMpeg(string videoInput, string videoOutput, TemporaryFile audio)
        {
            string ffmpeg = GetFFMpegPath();
            if (ffmpeg == null)
            {
                _log.ToolError("FFMpeg is not available.");
                return -1;
            }

            string audioInput = string.Empty;
            if (audio != null && audio.HasWrittenData)
            {
                audioInput = string.Format(CultureInfo.InvariantCulture,
                    " -f s16le -ar {0} -ac {1} -i \"{2}\" -c:a aac", AudioSampleRate, AudioChannels, audio.Filepath);
            }

            ProcessStartInfo startInfo = new ProcessStartInfo(ffmpeg)
            {
                Arguments = $"-hide_banner -loglevel error -nostdin -y {videoInput}{audioInput} {videoOutput} \"{RecordingFilepath}\"",
                UseShellExecute = false,
                CreateNoWindow = true,
            };

            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        _log.ToolError("FFMpeg failed to convert the recording to {0} (exit code {1}).", RecordingFilepath, process.ExitCode);
                    }

                    return process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                _log.ToolException(ex, "Unable to run FFMpeg.");
                return -1;
            }
        }

        /// <summary>
        /// Gets the FFMpeg executable beside the program or on the PATH, or null.
        /// </summary>
        private static string GetFFMpegPath()
        {
            string[] names = { "ffmpeg.exe", "ffmpeg" };
            string path = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            string[] folders = (AppDomain.CurrentDomain.BaseDirectory + Path.PathSeparator + path).Split(Path.PathSeparator);
            foreach (string folder in folders)
            {
                foreach (string name in names)
                {
                    try
                    {
                        string candidate = Path.Combine(folder.Trim('"'), name);
                        if (File.Exists(candidate))
                        {
                            return candidate;
                        }
                    }
                    catch (ArgumentException)
                    {
                        // A PATH entry that is not a valid folder name.
                    }
                }
            }

            return null;
        }
        #endregion
    } // LORVIVIO.Editor.Controls.ConsoleRemoteViewer.RemoteViewRecorder {Class}
} // LORVIVIO.Editor.Controls.ConsoleRemoteViewer {Namespace}
