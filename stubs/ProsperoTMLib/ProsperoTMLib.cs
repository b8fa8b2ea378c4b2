// Stand-in for ProsperoTMLib, the COM interop of the PS5 SDK's Target Manager (the devkits the
// Target Manager Server knows, their attributes, connection, system control, dev LAN settings,
// power state, debugging and controller playback). This machine has no devkit and no SDK: the
// target manager lists no devkit, so the target interfaces below are never handed out here.
// Only the members LORVIVIO.Editor.Controls.ProsperoRemoteViewer calls are declared.
using System;
using System.Collections.Generic;

namespace ProsperoTMLib
{
    #region Enums
    public enum eCompileTimeVersion
    {
        COMPILE_TIME_VERSION,
    }

    public enum eConnectionLevel
    {
        CONNECTION_LEVEL_NONE,
        CONNECTION_LEVEL_OBSERVER,
        CONNECTION_LEVEL_OWNER,
    }

    /// <summary>
    /// Connection states, ordered from no connection up to an owning connection.
    /// </summary>
    public enum eConnectionState
    {
        CONNECTION_STATE_NONE,
        CONNECTION_STATE_OBSERVER,
        CONNECTION_STATE_OWNER_HOST_TOOL,
    }

    public enum eAvailability
    {
        AVAILABILITY_AVAILABLE,
        AVAILABILITY_INUSE,
    }

    public enum eDisplayPowerState
    {
        DISPLAY_POWER_STATE_ON,
    }

    public enum eScreenShotMode
    {
        SCREEN_SHOT_MODE_AUTO,
    }

    public enum eScreenShotFlags
    {
        SCREEN_SHOT_FLAG_JPEG_XR_LOSSLESS,
    }

    public enum eControllerDevice
    {
        CONTROLLER_DEVICE_ALL,
    }
    #endregion // Enums

    #region Target Manager
    public interface ITMAPI
    {
        /// <summary>
        /// The devkits the Target Manager Server knows.
        /// </summary>
        IEnumerable<ITarget> Targets { get; }

        void CheckCompatibility(eCompileTimeVersion version);
    }

    /// <summary>
    /// The Target Manager API. No Target Manager Server runs here, so it knows no devkit.
    /// </summary>
    public class TMAPI : ITMAPI
    {
        private readonly List<ITarget> _targets = new List<ITarget>();

        public IEnumerable<ITarget> Targets => _targets;

        /// <summary>
        /// The stand-in is built with its caller, so the caller's compile time version is always
        /// the one it implements.
        /// </summary>
        public void CheckCompatibility(eCompileTimeVersion version)
        {
        }
    }
    #endregion // Target Manager

    #region Target
    public interface ITarget
    {
        /// <summary>
        /// True for the devkit set as the default one.
        /// </summary>
        bool Default { get; }

        string HostName { get; }

        IPowerState PowerState { get; }

        ITargetAttributes Attributes { get; }

        IConnectionInfo ConnectionInfo { get; }

        void RequestConnection(eConnectionLevel level, bool force);

        IController GetControllerInterface();

        ISystemControl GetSystemControlInterface();

        IDevLanSettings GetDevLanSettings();

        IDebugging GetDebuggingInterface();
    }

    public interface IPowerState
    {
        eDisplayPowerState DisplayPowerState { get; }
    }

    public interface ITargetAttributes
    {
        /// <summary>
        /// True when the cached attributes need a connection to be refreshed.
        /// </summary>
        bool Stale { get; }

        string DevkitName { get; }
    }

    public interface IConnectionInfo
    {
        eConnectionState ConnectionState { get; }

        eAvailability Availability { get; }

        string CurrentOwner { get; }
    }

    public interface IIpAddress
    {
        UInt32 IPv4 { get; }
    }

    public interface IDevLanSettings
    {
        IIpAddress Address { get; }
    }
    #endregion // Target

    #region System Control
    public interface ISystemControl
    {
        /// <summary>
        /// A screenshot of the devkit's screen as JPEG XR data.
        /// </summary>
        byte[] ScreenShotJxr(eScreenShotMode mode, eScreenShotFlags flags);

        ITargetInfo TargetInfo { get; }
    }

    public interface ITargetInfo
    {
        IIpAddress GameLanIpAddress { get; }
    }
    #endregion // System Control

    #region Debugging
    public interface IDebugging
    {
        IProcessInfoCollection GetProcessList(object filter);
    }

    public interface IProcessInfoCollection
    {
        int Count { get; }

        IProcessInfo this[int index] { get; }
    }

    public interface IProcessInfo
    {
        string Name { get; }

        UInt32 ProcessId { get; }

        IStopReason StopReason { get; }
    }

    public interface IStopReason
    {
        /// <summary>
        /// 0 while the process runs.
        /// </summary>
        UInt32 Code { get; }
    }
    #endregion // Debugging

    #region Controller Playback
    public interface IController
    {
        void StartPlayback(eControllerDevice device);

        void StopPlayback(UInt32 flags);

        /// <summary>
        /// Plays the controllers' samples back on the devkit.
        /// </summary>
        void PlaybackData(UInt32 sampleCount, IControllerVariantDataCollection controllers);

        IControllerVariantDataCollection AllocateControllerVariantDataCollection();

        IControllerVariantData AllocateControllerVariantData();

        IControllerSample AllocateControllerSample();

        ITouchData AllocateTouchData();

        ITouchPoint AllocateTouchPoint();
    }

    public interface IControllerVariantDataCollection
    {
        int Count { get; }

        void Add(IControllerVariantData data);
    }

    public interface IControllerVariantData
    {
        void SetData(Int64 index, IControllerSample sample);
    }

    public interface IControllerSample
    {
        UInt32 ControllerNumber { get; set; }

        UInt32 Buttons { get; set; }

        byte LX { get; set; }

        byte LY { get; set; }

        byte RX { get; set; }

        byte RY { get; set; }

        byte L2Analog { get; set; }

        byte R2Analog { get; set; }

        ICollection<ITouchData> TouchData { get; }
    }

    public interface ITouchData
    {
        ICollection<ITouchPoint> TouchPoints { get; }
    }

    public interface ITouchPoint
    {
        UInt16 X { get; set; }

        UInt16 Y { get; set; }

        byte Id { get; set; }
    }
    #endregion // Controller Playback
}
