/*
 * Tests that the PS5 remote-view video and audio outputs append each callback's bytes to temporary
 * files, and that the recorder turns a real H.264 stream plus zeroed PCM into an MP4. Both tests
 * create each file before any callback and close it before reading or converting. The conversion
 * test calls the external ffmpeg to make input and ffprobe to inspect output, through Run. Dispose
 * deletes the test folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using LORVIVIO.Editor.Controls.ProsperoRemoteViewer;
using ProsperoRVAPILib;
using Xunit;

namespace LORVIVIO.Tests.Viewers
{
    /// <summary>
    /// J11 for PS5: the video and audio callbacks write into temporary files, and the recorder
    /// turns the H.264 stream and the PCM audio into an MP4.
    /// </summary>
    public class ProsperoRecordingTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so the GUID gives each test its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ProsperoRecordingTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                // Recursive delete removes the files the outputs created inside the folder.
                Directory.Delete(_folder, true);
            }
        }

        /// <summary>
        /// Implements both data interfaces so one object can feed either callback.
        /// </summary>
        private class Buffer : IProsperoRvVideoFrameData, IProsperoRvAudioData
        {
            public byte[] Data { get; set; }
        }

        /// <summary>
        /// Opens the recorder's conversion for a test: the recording goes to the given file.
        /// </summary>
        private class Recorder : RemoteViewRecorder
        {
            public Recorder(string filepath) : base(new TestLog()) { RecordingFilepath = filepath; }
            public int ConvertH264(TemporaryFile video, TemporaryFile audio, uint width, uint height, double fps)
                => ConvertH264VideoAndAudioStreamToMp4(video, audio, width, height, fps);
            /// <summary>
            /// These overrides do nothing or return false because the tests call only the
            /// conversion.
            /// </summary>
            public override void ForceCleanupTemporaryFiles() { }
            protected override bool OnStartRecordingLiveStream(string filepath) => false;
            protected override bool OnStopRecordingLiveStream() => false;
            protected override void OnCancelRecordingLiveStream() { }
        }

        [Fact]
        public void VideoAndAudioCallbacksWriteTheirBytesIntoTheTemporaryFiles()
        {
            var video = new ProsperoVideoOutput(new TestLog());
            var audio = new ProsperoAudioOutput(new TestLog());
            Assert.True(video.CreateFile(_folder, "h264"));
            Assert.True(audio.CreateFile(_folder, "pcm"));

            // The second write must follow the first, so the file holds their concatenation.
            video.OnRvVideo(new Buffer { Data = new byte[] { 0, 0, 0, 1, 0x67 } }, 0);
            video.OnRvVideo(new Buffer { Data = new byte[] { 0, 0, 0, 1, 0x68 } }, 0);
            audio.OnRvAudio(new Buffer { Data = new byte[] { 1, 2, 3, 4 } }, 0);
            video.CloseFile();
            audio.CloseFile();

            Assert.True(video.HasWrittenData && audio.HasWrittenData);
            Assert.Equal(new byte[] { 0, 0, 0, 1, 0x67, 0, 0, 0, 1, 0x68 }, File.ReadAllBytes(video.Filepath));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(audio.Filepath));
        }

        [Fact]
        public void H264StreamAndPcmAudioConvertIntoAnMp4()
        {
            var video = new ProsperoVideoOutput(new TestLog());
            var audio = new ProsperoAudioOutput(new TestLog());
            Assert.True(video.CreateFile(_folder, "h264"));
            Assert.True(audio.CreateFile(_folder, "pcm"));
            string h264 = Path.Combine(_folder, "in.h264");
            // Encodes one second of a 64x48, 30 fps test pattern as a raw H.264 stream, which is
            // then fed as one callback.
            Run("ffmpeg", $"-v error -y -f lavfi -i testsrc=size=64x48:rate=30 -t 1 -c:v libx264 -f h264 \"{h264}\"");
            video.OnRvVideo(new Buffer { Data = File.ReadAllBytes(h264) }, 0);
            // 48000 * 2 * 2 = 192000 zero bytes in a single callback.
            audio.OnRvAudio(new Buffer { Data = new byte[48000 * 2 * 2] }, 0);
            video.CloseFile();
            audio.CloseFile();

            string mp4 = Path.Combine(_folder, "out.mp4");
            // The recorder reports success with 0.
            Assert.Equal(0, new Recorder(mp4).ConvertH264(video, audio, 64, 48, 30));

            // csv=p=0 prints one comma-separated line per stream; Trim strips a trailing carriage
            // return.
            string[] streams = Run("ffprobe", $"-v error -show_entries stream=codec_name,width,height,r_frame_rate -of csv=p=0 \"{mp4}\"")
                .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
            // The video keeps its size and 30/1 frame rate, while the audio appears as AAC.
            Assert.Contains("h264,64,48,30/1", streams);
            Assert.Contains(streams, s => s.StartsWith("aac"));
        }

        private static string Run(string program, string arguments)
        {
            var startInfo = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(startInfo))
            {
                // Reading all output before WaitForExit keeps a full pipe from blocking the child.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A nonzero exit, such as a missing tool, fails the test.
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }
    }
}
