// Stand-in for ProsperoRVAPILib, the COM interop of the PS5 SDK's remote viewing API (context,
// open, play, pause, resume, stop, close, seek, position, volume, save, session info, status
// events, video and audio callbacks). This machine has no devkit, so no stream ever arrives: the
// context keeps the session state the view model reads back (status through the event handler,
// position, volume) and makes no video or audio callback. Only the members
// LORVIVIO.Editor.Controls.ProsperoRemoteViewer calls are declared.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ProsperoRVAPILib
{
    #region Enums
    public enum SceProsperoRvEventId
    {
        /// <summary>
        /// The session status changed; the event data is the new SceProsperoRvSessionStatus.
        /// </summary>
        SCE_PROSPERO_RV_EVENT_SESSION_STATUS,
    }

    public enum SceProsperoRvSessionStatus
    {
        SCE_PROSPERO_RV_SESSION_STATUS_NULL,
        SCE_PROSPERO_RV_SESSION_STATUS_PLAYING,
        SCE_PROSPERO_RV_SESSION_STATUS_PAUSED,
        SCE_PROSPERO_RV_SESSION_STATUS_STOPPED,
    }

    /// <summary>
    /// Formats the video callback delivers frames in; 0 sets no video callback.
    /// </summary>
    public enum SceProsperoRvVideoOutFormat
    {
        SCE_PROSPERO_RV_VIDEO_OUT_FORMAT_H264_YCBCR420 = 1,
    }
    #endregion // Enums

    #region Structures
    public struct SceProsperoRvSessionInfo
    {
        public UInt32 horizontalResolution;
        public UInt32 verticalResolution;
        public UInt32 fps;
    }
    #endregion // Structures

    #region Callbacks
    public interface IProsperoRvEvent
    {
        void OnRvEvent(SceProsperoRvEventId eventId, ref object pEventData, UInt64 userData);
    }

    public interface IProsperoRvVideoFrameData
    {
        /// <summary>
        /// The frame's bytes in the format the video callback was set with.
        /// </summary>
        byte[] Data { get; }
    }

    public interface IProsperoRvVideo
    {
        void OnRvVideo(IProsperoRvVideoFrameData videoFrameData, UInt64 userData);
    }

    public interface IProsperoRvAudioData
    {
        /// <summary>
        /// The buffer's PCM bytes.
        /// </summary>
        byte[] Data { get; }
    }

    public interface IProsperoRvAudio
    {
        void OnRvAudio(IProsperoRvAudioData audioData, UInt64 userData);
    }
    #endregion // Callbacks

    #region API
    public interface IProsperoRvApi
    {
        void CreateContext(IProsperoRvEvent eventHandler, UInt64 userData, ref IProsperoRvContext context);
    }

    public class ProsperoRvApiClass : IProsperoRvApi
    {
        public void CreateContext(IProsperoRvEvent eventHandler, UInt64 userData, ref IProsperoRvContext context)
        {
            context = new ProsperoRvContext(eventHandler, userData);
        }
    }
    #endregion // API

    #region Context
    public interface IProsperoRvContext
    {
        void AddRenderWindowTarget(UInt64 hwnd, UInt32 flags);

        void GetErrorDescription(int errorCode, ref string description);

        void Open(string url);

        void Play();

        void Pause();

        void Resume();

        void Stop();

        void Close();

        void Seek(UInt64 position, UInt32 flags);

        void GetPosition(out UInt64 position, out UInt64 duration);

        /// <summary>
        /// Saves the buffered stream to a file URL.
        /// </summary>
        void Save(string url);

        double Volume { get; set; }

        void GetSessionInfo(out SceProsperoRvSessionInfo info);
    }

    public interface IProsperoRvContext2 : IProsperoRvContext
    {
        /// <summary>
        /// Sets the callback that receives the video frames in the given format (0 and null remove it).
        /// </summary>
        void SetVideoCallback(UInt32 format, IProsperoRvVideo callback, UInt64 userData);

        /// <summary>
        /// Sets the callback that receives the PCM audio (0 and null remove it).
        /// </summary>
        void SetAudioCallback(UInt32 format, IProsperoRvAudio callback, UInt64 userData);
    }

    /// <summary>
    /// A remote viewing session's state. Position and end are milliseconds of stream played.
    /// </summary>
    internal class ProsperoRvContext : IProsperoRvContext2
    {
        private const int E_INVALID_STATE = unchecked((int)0x80AA0001);

        private static readonly Dictionary<int, string> ErrorDescriptions = new Dictionary<int, string>
        {
            { E_INVALID_STATE, "The session is not in a state that allows this call." },
        };

        private readonly IProsperoRvEvent _eventHandler;
        private readonly UInt64 _userData;
        private readonly List<UInt64> _renderWindows = new List<UInt64>();
        private readonly Stopwatch _played = new Stopwatch();
        private SceProsperoRvSessionStatus _status = SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_NULL;
        private string _url;
        private UInt64? _seekPosition;

        public ProsperoRvContext(IProsperoRvEvent eventHandler, UInt64 userData)
        {
            _eventHandler = eventHandler;
            _userData = userData;
        }

        public double Volume { get; set; } = 1.0;

        public void AddRenderWindowTarget(UInt64 hwnd, UInt32 flags)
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
            // The session stays NULL until it plays.
            Expect(_url == null);
            _url = url;
            _seekPosition = null;
            _played.Reset();
        }

        public void Play()
        {
            Expect(_url != null);
            _played.Start();
            SetStatus(SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_PLAYING);
        }

        public void Pause()
        {
            Expect(_status == SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_PLAYING);
            _seekPosition = Position();
            SetStatus(SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_PAUSED);
        }

        public void Resume()
        {
            Expect(_status == SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_PAUSED
                || _status == SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_STOPPED);
            Play();
        }

        public void Stop()
        {
            Expect(_url != null);
            _played.Stop();
            SetStatus(SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_STOPPED);
        }

        public void Close()
        {
            Expect(_url != null);
            _played.Reset();
            _url = null;
            SetStatus(SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_NULL);
        }

        public void Seek(UInt64 position, UInt32 flags)
        {
            Expect(_url != null);
            // At or past the end the session is back at live.
            _seekPosition = position < End() ? position : (UInt64?)null;
        }

        public void GetPosition(out UInt64 position, out UInt64 duration)
        {
            position = Position();
            duration = End();
        }

        public void Save(string url)
        {
            // No stream arrives without a devkit, so there is nothing buffered to write.
            Expect(_url != null);
        }

        public void GetSessionInfo(out SceProsperoRvSessionInfo info)
        {
            // No stream arrives without a devkit, so its format is unknown (all zero).
            Expect(_url != null);
            info = new SceProsperoRvSessionInfo();
        }

        public void SetVideoCallback(UInt32 format, IProsperoRvVideo callback, UInt64 userData)
        {
            // No stream arrives without a devkit, so the callback is never made.
        }

        public void SetAudioCallback(UInt32 format, IProsperoRvAudio callback, UInt64 userData)
        {
            // No stream arrives without a devkit, so the callback is never made.
        }

        private UInt64 End()
        {
            return (UInt64)_played.ElapsedMilliseconds;
        }

        private UInt64 Position()
        {
            UInt64 end = End();
            return _seekPosition.HasValue && _seekPosition.Value < end ? _seekPosition.Value : end;
        }

        private void SetStatus(SceProsperoRvSessionStatus status)
        {
            _status = status;
            object data = (int)status;
            _eventHandler?.OnRvEvent(SceProsperoRvEventId.SCE_PROSPERO_RV_EVENT_SESSION_STATUS, ref data, _userData);
        }

        private static void Expect(bool allowed)
        {
            if (!allowed)
            {
                throw new COMException(null, E_INVALID_STATE);
            }
        }
    }
    #endregion // Context
}
