using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore;
using Mpv.NET.API;
using Xunit;

namespace LORVIVIO.Tests.MediaPlayer
{
    /// <summary>
    /// RsMediaPlayerCore on Debian's libmpv (mpv-2.dll beside the test program, kernel32 through the
    /// stand-in), with the host's Dispatcher on a thread of the test's own. Run under xvfb-run with LC_NUMERIC=C.
    /// </summary>
    [Collection(nameof(RsMediaPlayerCoreTests))]
    public class RsMediaPlayerCoreTests : IClassFixture<RsMediaPlayerCoreTests.PlayerFixture>
    {
        /// <summary>
        /// Run alone: beside parallel tests the resync helper's timer ticks come late and in bursts.
        /// </summary>
        [CollectionDefinition(nameof(RsMediaPlayerCoreTests), DisableParallelization = true)]
        public class Alone
        {
        }

        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// 3 s of test pattern at 10 fps (30 frames, 160x120, every frame a key frame) with a tone.
        /// </summary>
        private static readonly Lazy<string> Clip = new Lazy<string>(() =>
        {
            string path = Path.Combine(Path.GetTempPath(), "lorvivio-mediaplayer-" + Process.GetCurrentProcess().Id + ".mp4");
            var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg",
                "-y -loglevel error -f lavfi -i testsrc=size=160x120:rate=10 -f lavfi -i sine=frequency=440 " +
                "-t 3 -g 1 -c:v mpeg4 -c:a aac \"" + path + "\"") { UseShellExecute = false });
            ffmpeg.WaitForExit();
            Assert.Equal(0, ffmpeg.ExitCode);
            return path;
        });

        /// <summary>
        /// The host's UI thread: a Dispatcher running on a thread of its own, posting awaits back to itself.
        /// Mono's Dispatcher has only the priority-first BeginInvoke forms and lets exceptions end Run, so
        /// they are kept in Errors and Run goes on.
        /// </summary>
        public sealed class UiThread : SynchronizationContext, IDisposable
        {
            public Dispatcher Dispatcher;
            public readonly List<Exception> Errors = new List<Exception>();
            private readonly Thread _thread;
            private readonly DispatcherFrame _frame = new DispatcherFrame();
            private volatile bool _stopped;

            public UiThread()
            {
                var ready = new ManualResetEventSlim();
                _thread = new Thread(() =>
                {
                    Dispatcher = Dispatcher.CurrentDispatcher;
                    SetSynchronizationContext(this);
                    ready.Set();
                    while (!_stopped)
                    {
                        try { Dispatcher.PushFrame(_frame); }
                        catch (Exception e) { lock (Errors) Errors.Add(e); }
                    }
                }) { IsBackground = true };
                _thread.Start();
                ready.Wait();
            }

            public override void Post(SendOrPostCallback d, object state) =>
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => d(state)));

            public override SynchronizationContext CreateCopy() => this;

            public T Invoke<T>(Func<T> f)
            {
                var result = new TaskCompletionSource<T>();
                Post(_ => { try { result.SetResult(f()); } catch (Exception e) { result.SetException(e); } }, null);
                Assert.True(result.Task.Wait(Timeout), "UI thread timed out");
                return result.Task.Result;
            }

            public void Dispose()
            {
                _stopped = true;
                Post(_ => _frame.Continue = false, null);
                _thread.Join(Timeout);
            }
        }

        /// <summary>
        /// Calls the command on the UI thread and waits for it, rethrowing its exception.
        /// </summary>
        private static void Run(UiThread ui, Func<Task> command)
        {
            Task task = ui.Invoke(command);
            Assert.True(Task.WhenAny(task, Task.Delay(Timeout)).Result == task, "command timed out");
            task.GetAwaiter().GetResult();
        }

        private static void WaitUntil(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < Timeout, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// RsMediaPlayerCore(IntPtr, Dispatcher). Found by reflection: Mono cannot bind a call to it while
        /// the overload on WPF's Image names an assembly it does not have.
        /// </summary>
        private static RsMediaPlayerCore NewPlayer(IntPtr windowHandle, Dispatcher dispatcher)
        {
            foreach (ConstructorInfo ctor in typeof(RsMediaPlayerCore).GetConstructors())
            {
                try
                {
                    if (ctor.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(IntPtr), typeof(Dispatcher) }))
                        return (RsMediaPlayerCore)ctor.Invoke(new object[] { windowHandle, dispatcher });
                }
                catch (FileNotFoundException)
                {
                }
            }
            throw new MissingMethodException("RsMediaPlayerCore(IntPtr, Dispatcher)");
        }

        /// <summary>
        /// One player for the whole class, so one mpv instance per test run.
        /// </summary>
        public sealed class PlayerFixture : IDisposable
        {
            public readonly UiThread Ui = new UiThread();
            public readonly RsMediaPlayerCore Player;

            public PlayerFixture()
            {
                Player = Ui.Invoke(() => NewPlayer(IntPtr.Zero, Ui.Dispatcher));
                // xvfb has only software GL: allow it, else mpv 0.35's VO probe reaches the drm context, whose failed init closes fd 0 (the host's stdin, then any file or socket reusing it).
                ((Mpv.NET.API.Mpv)typeof(RsMediaPlayerCore).GetField("_mpv", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Player)).SetPropertyString("gpu-sw", "yes");
            }

            public void Dispose()
            {
                Ui.Invoke(() => { Player.Dispose(); return 0; });
                Ui.Dispose();
            }
        }

        private readonly PlayerFixture _fixture;

        public RsMediaPlayerCoreTests(PlayerFixture fixture)
        {
            _fixture = fixture;
        }

        private void WithPlayer(Action<UiThread, RsMediaPlayerCore> test)
        {
            string clip = Clip.Value;
            test(_fixture.Ui, _fixture.Player);
            Assert.Empty(_fixture.Ui.Errors);
        }

        [Fact]
        public void J12_J13_PlaysAClipOnLibmpvAndResyncsIt()
        {
            WithPlayer((ui, player) =>
            {
                Func<RsPlayerState> state = () => ui.Invoke(() => player.GetState());
                var loaded = new List<RsPlayerState>();
                var changes = new List<RsPlayerState>();
                var logs = new List<IRsMediaPlayerLogEvent>();
                RsPlayerTrackInfo tracks = null;
                int endOfFile = 0, mediaError = 0;
                ui.Invoke(() =>
                {
                    player.OnMediaLoaded += (s, e) => loaded.Add(e.State);
                    player.StateChanged += (s, e) => changes.Add(e.State);
                    player.TrackInfoChanged += (s, e) => tracks = e.TrackInfo;
                    player.EndOfFile += (s, e) => endOfFile++;
                    player.MediaError += (s, e) => mediaError++;
                    player.LogEvent += (s, e) => logs.Add(e);
                    player.SetMpvLogLevel(MpvLogLevel.Info);
                    return 0;
                });

                // The player is shared: start from nothing loaded, at normal speed.
                Run(ui, () => player.UnloadAsync());
                Run(ui, () => player.SetSpeedAsync(1));
                Run(ui, () => player.LoadAsync(Clip.Value));
                WaitUntil(() => loaded.Count == 1 && tracks != null, "OnMediaLoaded");
                RsPlayerState s0 = loaded[0];
                Assert.True(s0._isLoaded);
                Assert.InRange(s0._duration.TotalSeconds, 2.9, 3.1);
                Assert.InRange(s0._frameCount, 29, 31);
                Assert.Single(tracks.VideoTracks);
                Assert.Single(tracks.AudioTracks);

                Run(ui, () => player.ResumeAsync());
                WaitUntil(() => state()._position > TimeSpan.FromSeconds(0.3), "playback");
                Assert.Contains(ui.Invoke(() => changes.ToArray()), c => c._isPlaying);
                ui.Invoke(() => { player.SetAudioTrackEnabled(false); player.SetAudioTrackEnabled(true); return 0; });
                TimeSpan audioBack = state()._position;
                WaitUntil(() => state()._isPlaying && state()._position > audioBack, "playback with audio on again");
                Run(ui, () => player.PauseAsync());
                Assert.False(state()._isPlaying);

                // Under a locale with a decimal comma, as the host's may be.
                CultureInfo hostCulture = ui.Invoke(() => CultureInfo.CurrentCulture);
                ui.Invoke(() => CultureInfo.CurrentCulture = new CultureInfo("de-DE"));
                Run(ui, () => player.SeekAsync(TimeSpan.FromSeconds(1.2), true, true));
                ui.Invoke(() => CultureInfo.CurrentCulture = hostCulture);
                WaitUntil(() => Math.Abs(state()._position.TotalSeconds - 1.2) < 0.05, "seek to 1.2 s");
                Run(ui, () => player.SeekFrameAsync(15, true, true));
                WaitUntil(() => state()._currentFrame == 15, "seek to frame 15");
                Run(ui, () => player.StepAsync(true));
                WaitUntil(() => state()._currentFrame == 16, "step");
                Run(ui, () => player.StepBackAsync(true));
                WaitUntil(() => state()._currentFrame == 15, "step back");

                Run(ui, () => player.SetVolumeAsync(40));
                Run(ui, () => player.SetSpeedAsync(2));
                Run(ui, () => player.SetLoopAsync(true));
                Assert.Equal(40, state()._volume);
                Assert.Equal(2, state()._speed);
                Assert.True(state()._loop);
                Run(ui, () => player.SetLoopAsync(false));

                IRsPlayerImageData shot = null;
                Run(ui, () => player.ScreenShotAsync((s, e) => shot = e.ImageData, false));
                Assert.Equal(160, shot.Width);
                Assert.Equal(120, shot.Height);

                // J13 on the same clip (one clip per process: a second video output trips over X11 state).
                var helper = new RsMediaPlayerStreamResyncHelper(player, ui.Dispatcher)
                {
                    ResyncTestInterval = TimeSpan.FromMilliseconds(100),
                    ResyncBoundaryTarget = TimeSpan.FromSeconds(1),
                };
                // Within the boundary: 0.5 s from the end, crawling at 0.05x, gets normal speed.
                Run(ui, () => player.SeekAsync(TimeSpan.FromSeconds(2.5), true, true));
                Run(ui, () => player.SetSpeedAsync(0.05));
                Run(ui, () => player.ResumeAsync());
                helper.Enabled = true;
                WaitUntil(() => state()._speed == helper.SpeedNormalMultiplier, "normal speed");
                helper.Enabled = false;
                // Behind by more than the boundary: 3 s from the end gets the catch-up speed, and
                // plays on to the end.
                Run(ui, () => player.PauseAsync());
                Run(ui, () => player.SeekAsync(TimeSpan.Zero, true, true));
                Run(ui, () => player.ResumeAsync());
                helper.Enabled = true;
                WaitUntil(() => state()._speed == helper.SpeedCatchupMultiplier, "catch-up speed");
                helper.Enabled = false;

                WaitUntil(() => endOfFile > 0 && !state()._isPlaying, "end of file");
                Run(ui, () => player.SetSpeedAsync(1));
                Run(ui, () => player.ResumeAsync());
                WaitUntil(() => state()._isPlaying && !state()._isEof && state()._position < TimeSpan.FromSeconds(2), "restart");

                Run(ui, () => player.UnloadAsync());
                Assert.False(state()._isLoaded);
                Assert.Empty(tracks.VideoTracks);

                Run(ui, () => player.LoadAsync("/nonexistent/clip.mp4"));
                WaitUntil(() => mediaError == 1, "media error");
                Assert.Contains(ui.Invoke(() => logs.ToArray()), l => l.Type == RsMediaPlayerLogMessageType.Mpv);
            });
        }

        [Fact]
        public void OutOfRangeSeekVolumeAndSpeedThrowAndTheQueueGoesOn()
        {
            WithPlayer((ui, player) =>
            {
                Assert.Throws<ArgumentOutOfRangeException>(() => Run(ui, () => player.SeekAsync(TimeSpan.FromHours(1), true, false)));
                Assert.Throws<ArgumentOutOfRangeException>(() => Run(ui, () => player.SetVolumeAsync(101)));
                Assert.Throws<ArgumentOutOfRangeException>(() => Run(ui, () => player.SetSpeedAsync(0)));

                Run(ui, () => player.SetVolumeAsync(55));
                Assert.Equal(55, ui.Invoke(() => player.GetState())._volume);
            });
        }

        [Fact]
        public void QueueRunsCommandsOneAtATimeInCallOrder()
        {
            WithPlayer((ui, player) =>
            {
                var done = new List<int>();
                Task all = ui.Invoke(() => Task.WhenAll(new[] { 10, 20, 30 }.Select(volume =>
                    player.SetVolumeAsync(volume).ContinueWith(t => { lock (done) done.Add(volume); }, TaskContinuationOptions.ExecuteSynchronously))));
                Run(ui, () => all);
                Assert.Equal(new[] { 10, 20, 30 }, done);
                Assert.Equal(30, ui.Invoke(() => player.GetState())._volume);
            });
        }
    }
}
