// Stand-in for ortmapix64, the COM interop of the PS4 SDK's Target Manager API (ORTMAPI), which
// needs the SDK's Target Manager Server and a devkit, both missing on this machine. Only the
// members LORVIVIO.Editor.Controls.OrbisRemoteViewer calls; the target manager lists no devkit.
using System;

namespace ortmapix64
{
    /// <summary>
    /// The Target Manager: the devkits it knows.
    /// </summary>
    public interface ORTMAPI
    {
        /// <summary>
        /// The targets, as an array of ITarget.
        /// </summary>
        object Targets { get; }

        /// <summary>
        /// Checks that the caller's interface version can talk to this Target Manager.
        /// </summary>
        void CheckCompatibility(uint version);
    }

    /// <summary>
    /// The Target Manager of this machine: no devkit is registered with it.
    /// </summary>
    public class ORTMAPIClass : ORTMAPI
    {
        public object Targets
        {
            get { return new ITarget[0]; }
        }

        public void CheckCompatibility(uint version)
        {
            // Every interface version is accepted: there is no server whose version could differ.
        }
    }

    public enum ePowerStatus
    {
        ON,
    }

    public enum eConnectionState
    {
        AVAILABLE,
        CONNECTING,
        CONNECTED,
    }

    public enum eScreenShotMode
    {
        SCREEN_SHOT_TV,
    }

    public enum StopCode
    {
        STOP_CODE_SUSPEND,
    }

    /// <summary>
    /// Size of a screenshot's pixel data (32-bit pixels).
    /// </summary>
    public struct ScreenShotData
    {
        public uint Width;
        public uint Height;
    }

    /// <summary>
    /// A devkit.
    /// </summary>
    public interface ITarget
    {
        string CachedName { get; }

        string HostName { get; }

        bool Default { get; }

        ePowerStatus PowerStatus { get; }

        eConnectionState ConnectionState { get; }

        string ConnectionInfo { get; }

        /// <summary>
        /// The target's information, as an array of INameValuePair.
        /// </summary>
        object TargetInfo { get; }

        /// <summary>
        /// The running processes, as an array of IProcessInfo.
        /// </summary>
        object ProcessInfoSnapshot { get; }

        IControllerInterface ControllerInterface { get; }

        void Connect();

        /// <summary>
        /// The screen's pixels as a byte array; data receives their size.
        /// </summary>
        object ScreenShot(eScreenShotMode mode, ref ScreenShotData data);
    }

    /// <summary>
    /// A devkit, with its tool type.
    /// </summary>
    public interface ITarget10 : ITarget
    {
        string GetToolTypeString();
    }

    public interface INameValuePair
    {
        string Name { get; }

        string ValueString { get; }
    }

    public interface IStopReason
    {
        int Code { get; }
    }

    public interface IProcessInfo
    {
        string Name { get; }

        uint Id { get; }

        IStopReason StopReason { get; }
    }

    /// <summary>
    /// Controller playback: states sent to the devkit as pad input.
    /// </summary>
    public interface IControllerInterface
    {
        void StartPlayback(uint flags);

        void StopPlayback();

        /// <summary>
        /// Plays the controller states (an array of IControllerState).
        /// </summary>
        void PlaybackData(uint flags, object states);

        IControllerState AllocControllerState();

        IControllerData AllocControllerData();

        ITouchData AllocTouchData();

        ITouchPoint AllocTouchPoint();
    }

    public interface IControllerState
    {
        void SetData(uint index, IControllerData data);
    }

    public interface IControllerData
    {
        uint ControllerNumber { get; set; }

        uint Buttons { get; set; }

        byte LX { get; set; }

        byte LY { get; set; }

        byte RX { get; set; }

        byte RY { get; set; }

        byte L2Analog { get; set; }

        byte R2Analog { get; set; }

        /// <summary>
        /// An array of ITouchData.
        /// </summary>
        object TouchData { get; set; }
    }

    public interface ITouchData
    {
        /// <summary>
        /// An array of ITouchPoint.
        /// </summary>
        object TouchPoints { get; set; }
    }

    public interface ITouchPoint
    {
        ushort X { get; set; }

        ushort Y { get; set; }

        byte Id { get; set; }
    }
}
