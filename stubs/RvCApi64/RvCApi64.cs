// Stand-in for RvCApi64, the COM interop of the PS4 SDK's remote viewing API, which streams a
// devkit's screen and sound and is missing on this machine with the devkit. Only the members
// LORVIVIO.Editor.Controls.OrbisRemoteViewer calls. The context keeps the session state the
// view model reads back (status, reported through the event handler; position; volume); with
// no devkit no stream arrives, so no video or audio callback is made.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace RvCApi64
{
    public enum SceRvSessionStatus
    {
        SCE_RV_SESSION_STATUS_CLOSED,
        SCE_RV_SESSION_STATUS_READY,
        SCE_RV_SESSION_STATUS_PLAYING,
        SCE_RV_SESSION_STATUS_PAUSED,
    }

    public enum SceRvEventId
    {
        SCE_RV_EVENT_SESSION_STATUS_UPDATE,
    }

    /// <summary>
    /// The open session's stream format.
    /// </summary>
    public struct SceRvSessionInfo
    {
        public uint horizontalResolution;
        public uint verticalResolution;
        public uint fps;
    }

    /// <summary>
    /// Receives the context's events; a status update carries the boxed SceRvSessionStatus.
    /// </summary>
    public interface IRvEvent
    {
        void OnRvEvent(SceRvEventId eventId, ref object pEventData, ulong userData);
    }

    public interface IRvVideoData
    {
        byte[] Data { get; }
    }

    public interface IRvVideoFrameData
    {
        byte[] Data { get; }
    }

    /// <summary>
    /// Receives the stream's video: a frame per call in the format given to SetVideoCallback.
    /// </summary>
    public interface IRvVideo
    {
        void OnRvVideo(IRvVideoData videoData, ulong userData);

        void OnRvVideo(IRvVideoFrameData videoFrameData, ulong userData);
    }

    public interface IRvAudioData
    {
        byte[] Data { get; }
    }

    /// <summary>
    /// Receives the stream's sound as PCM.
    /// </summary>
    public interface IRvAudio
    {
        void OnRvAudio(IRvAudioData audioData, ulong userData);
    }

    public interface IRvApi
    {
        void CreateContext(IRvEvent eventHandler, ulong userData, ref IRvContext context);
    }

    public interface IRvContext
    {
        double Volume { get; set; }

        void AddRenderWindowTarget(ulong hwnd, uint flags);

        void GetErrorDescription(int errorCode, ref string description);

        void Open(string url);

        void Play();

        void Pause();

        void Resume();

        void Stop();

        void Close();

        void Seek(ulong position, uint flags);

        void GetPosition(out ulong position, out ulong end);

        void Save(string url);

        void GetSessionInfo(ref SceRvSessionInfo sessionInfo);
    }

    public interface IRvContext2 : IRvContext
    {
        void SetVideoCallback(uint format, IRvVideo callback, ulong userData);

        void SetAudioCallback(uint format, IRvAudio callback, ulong userData);
    }

    public class RvApiClass : IRvApi
    {
        public void CreateContext(IRvEvent eventHandler, ulong userData, ref IRvContext context)
        {
            context = new RvContext(eventHandler, userData);
        }
    }

    /// <summary>
    /// A remote viewing session's state. Position and end are milliseconds of stream played.
    /// </summary>
    internal class RvContext : IRvContext2
    {
        private const int E_INVALID_STATE = unchecked((int)0x80AA0001);

        private static readonly Dictionary<int, string> ErrorDescriptions = new Dictionary<int, string>
        {
            { E_INVALID_STATE, "The session is not in a state that allows this call." },
        };

        private readonly IRvEvent _eventHandler;
        private readonly ulong _userData;
        private readonly List<ulong> _renderWindows = new List<ulong>();
        private readonly Stopwatch _played = new Stopwatch();
        private SceRvSessionStatus _status = SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED;
        private string _url;
        private ulong? _seekPosition;

        public RvContext(IRvEvent eventHandler, ulong userData)
        {
            _eventHandler = eventHandler;
            _userData = userData;
        }

        public double Volume { get; set; } = 1.0;

        public void AddRenderWindowTarget(ulong hwnd, uint flags)
        {
            _renderWindows.Add(hwnd);
        }

        public void GetErrorDescription(int errorCode, ref string description)
        {
            string text;
            description = ErrorDescriptions.TryGetValue(errorCode, out text) ? text : $"Unknown error 0x{errorCode:X8}.";
        }

        public void Open(string url)
        {
            Expect(_status == SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED);
            _url = url;
            _seekPosition = null;
            _played.Reset();
            SetStatus(SceRvSessionStatus.SCE_RV_SESSION_STATUS_READY);
        }

        public void Play()
        {
            Expect(_status != SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED);
            _played.Start();
            SetStatus(SceRvSessionStatus.SCE_RV_SESSION_STATUS_PLAYING);
        }

        public void Pause()
        {
            Expect(_status == SceRvSessionStatus.SCE_RV_SESSION_STATUS_PLAYING);
            _seekPosition = Position();
            SetStatus(SceRvSessionStatus.SCE_RV_SESSION_STATUS_PAUSED);
        }

        public void Resume()
        {
            Play();
        }

        public void Stop()
        {
            Expect(_status != SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED);
            _played.Stop();
            SetStatus(SceRvSessionStatus.SCE_RV_SESSION_STATUS_READY);
        }

        public void Close()
        {
            Expect(_status != SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED);
            _played.Reset();
            _url = null;
            SetStatus(SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED);
        }

        public void Seek(ulong position, uint flags)
        {
            Expect(_status != SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED);
            // At or past the end the session is back at live.
            _seekPosition = position < End() ? position : (ulong?)null;
        }

        public void GetPosition(out ulong position, out ulong end)
        {
            position = Position();
            end = End();
        }

        public void Save(string url)
        {
            // No stream arrives without a devkit, so there is nothing buffered to write.
            Expect(_status != SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED);
        }

        public void GetSessionInfo(ref SceRvSessionInfo sessionInfo)
        {
            // No stream arrives without a devkit, so its format is unknown (all zero).
            Expect(_status != SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED);
            sessionInfo = new SceRvSessionInfo();
        }

        public void SetVideoCallback(uint format, IRvVideo callback, ulong userData)
        {
            // No stream arrives without a devkit, so the callback is never made.
        }

        public void SetAudioCallback(uint format, IRvAudio callback, ulong userData)
        {
            // No stream arrives without a devkit, so the callback is never made.
        }

        private ulong End()
        {
            return (ulong)_played.ElapsedMilliseconds;
        }

        private ulong Position()
        {
            ulong end = End();
            return _seekPosition.HasValue && _seekPosition.Value < end ? _seekPosition.Value : end;
        }

        private void SetStatus(SceRvSessionStatus status)
        {
            _status = status;
            object data = (int)status;
            _eventHandler?.OnRvEvent(SceRvEventId.SCE_RV_EVENT_SESSION_STATUS_UPDATE, ref data, _userData);
        }

        private static void Expect(bool allowed)
        {
            if (!allowed)
            {
                throw new COMException(null, E_INVALID_STATE);
            }
        }
    }
}
