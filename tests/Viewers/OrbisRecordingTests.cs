/*
 * Drives the PS4 recording outputs the way the remote viewing callbacks do. Raw video and audio
 * bytes are appended to temporary files only between CreateFile and CloseFile. The base recorder's
 * conversion then turns both files into an MP4 through ffmpeg, and ffprobe reads back the streams.
 * A small recorder subclass exposes that protected conversion, and each test instance uses its own
 * temporary folder, removed in Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using LORVIVIO.Editor.Controls.OrbisRemoteViewer;
using RvCApi64;
using Xunit;

namespace LORVIVIO.Tests.Viewers
{
    /// <summary>
    /// J11 for PS4: the remote viewing API's callbacks into temporary files, then the ffmpeg
    /// conversion of the raw video (I420) and PCM (s16le, 48 kHz, stereo) into an MP4.
    /// </summary>
    public class OrbisRecordingTests : IDisposable
    {
        /// <summary>
        /// One class implements all three callback data interfaces, so the same object can be
        /// handed to either output's callback.
        /// </summary>
        private class Frame : IRvVideoFrameData, IRvVideoData, IRvAudioData
        {
            public byte[] Data { get; set; }
        }

        /// <summary>
        /// A recorder of no platform, to reach the base's conversion.
        /// </summary>
        private class Recorder : RemoteViewRecorder
        {
            public Recorder(TestLog log) : base(log) { }

            /// <summary>
            /// Sets the path the base conversion writes to, then returns the conversion's result: 0
            /// on success, non-zero when ffmpeg fails.
            /// </summary>
            public int Convert(string mp4, TemporaryFile video, TemporaryFile audio, uint width, uint height, double fps)
            {
                RecordingFilepath = mp4;
                return ConvertRawVideoAndAudioStreamToMp4(video, audio, width, height, fps);
            }

            /// <summary>
            /// The live stream hooks are unused here; they do nothing and report failure.
            /// </summary>
            public override void ForceCleanupTemporaryFiles() { }
            protected override bool OnStartRecordingLiveStream(string filepath) => false;
            protected override bool OnStopRecordingLiveStream() => false;
            protected override void OnCancelRecordingLiveStream() { }
        }

        /// <summary>
        /// A fresh GUID per test instance keeps tests from sharing a folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ViewersTests_" + Guid.NewGuid().ToString("N"));
        private readonly TestLog _log = new TestLog();

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void OutputsAppendEachCallbacksBytesOnlyWhileTheirFileIsOpen()
        {
            var video = new OrbisVideoOutput(_log);
            var audio = new OrbisAudioOutput(_log);

            // A callback before the file exists (the recorder registers them first) is dropped.
            video.OnRvVideo((IRvVideoFrameData)new Frame { Data = new byte[] { 9 } }, 0);
            // CreateFile takes the folder and the file extension; HasWrittenData stays false until
            // bytes arrive.
            Assert.True(video.CreateFile(_folder, "yuv"));
            Assert.True(audio.CreateFile(_folder, "pcm"));
            Assert.False(video.HasWrittenData);

            video.OnRvVideo((IRvVideoFrameData)new Frame { Data = new byte[] { 1, 2, 3 } }, 0);
            // Both video overloads append to the same file, so 1, 2, 3 and 4, 5 read back as one
            // run of five bytes.
            video.OnRvVideo((IRvVideoData)new Frame { Data = new byte[] { 4, 5 } }, 0);
            audio.OnRvAudio(new Frame { Data = new byte[] { 6, 7, 8, 9 } }, 0);
            video.CloseFile();
            audio.CloseFile();
            // This callback arrives after CloseFile and is dropped, which is why byte 10 is
            // missing below.
            video.OnRvVideo((IRvVideoFrameData)new Frame { Data = new byte[] { 10 } }, 0);

            Assert.True(video.HasWrittenData && audio.HasWrittenData);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(video.Filepath));
            Assert.Equal(new byte[] { 6, 7, 8, 9 }, File.ReadAllBytes(audio.Filepath));

            string videoPath = video.Filepath;
            video.DeleteFile();
            Assert.False(File.Exists(videoPath));
        }

        [Fact]
        public void RawVideoAndPcmConvertToAnMp4OfTheSessionsSizeAndFrameRate()
        {
            const int width = 64, height = 48, fps = 10;
            var video = new OrbisVideoOutput(_log);
            var audio = new OrbisAudioOutput(_log);
            Assert.True(video.CreateFile(_folder, "yuv"));
            Assert.True(audio.CreateFile(_folder, "pcm"));
            for (int i = 0; i < fps; i++)
            {
                // One I420 frame: a luma plane and two quarter-size chroma planes.
                byte[] frame = Enumerable.Repeat((byte)(i * 20), width * height * 3 / 2).ToArray();
                video.OnRvVideo((IRvVideoFrameData)new Frame { Data = frame }, 0);
            }

            // One second of 48 kHz stereo 16-bit silence.
            audio.OnRvAudio(new Frame { Data = new byte[48000 * 2 * 2] }, 0);
            video.CloseFile();
            audio.CloseFile();

            string mp4 = Path.Combine(_folder, "out.mp4");
            Assert.Equal(0, new Recorder(_log).Convert(mp4, video, audio, width, height, fps));

            string[] streams = Probe(mp4);
            // Probe rows read type, width, height and frame rate, so this shows that the size and
            // the 10 fps given to Convert reached the MP4.
            Assert.Contains("video,64,48,10/1", streams);
            Assert.Contains(streams, s => s.StartsWith("audio"));
        }

        [Fact]
        public void AFailedConversionReturnsNonZero()
        {
            // No session info (the stand-in's, without a devkit) gives a 0x0 size.
            uint width = 0, height = 0;
            var video = new OrbisVideoOutput(_log);
            Assert.True(video.CreateFile(_folder, "yuv"));
            video.OnRvVideo((IRvVideoFrameData)new Frame { Data = new byte[64 * 48 * 3 / 2] }, 0);
            video.CloseFile();

            // The audio output here is a new one whose file was never created, and with the 0x0
            // size the conversion must report failure.
            Assert.NotEqual(0, new Recorder(_log).Convert(Path.Combine(_folder, "out.mp4"), video, new OrbisAudioOutput(_log), width, height, 10));
            Assert.Contains(_log.Lines, l => l.Contains("FFMpeg failed"));
        }

        /// <summary>
        /// Each stream of the file as "type,width,height,frame rate".
        /// </summary>
        private static string[] Probe(string file)
        {
            var info = new ProcessStartInfo("ffprobe", $"-v error -show_entries stream=codec_type,width,height,r_frame_rate -of csv=p=0 \"{file}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Empty lines are dropped and trailing commas trimmed, so each row compares as a
                // plain comma-joined string.
                return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim().TrimEnd(',')).ToArray();
            }
        }
    }
}
