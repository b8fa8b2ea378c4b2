using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.Microsoft.Xbox.XTF
{
    /// <summary>
    /// One console the console manager reports. Only GameIPAddress is known until RequestInfo asks
    /// the console for the rest.
    /// </summary>
    public class XboxConsoleData
    {
        /// <summary>
        /// Gets the address the console manager reports for the console.
        /// </summary>
        public string GameIPAddress { get; private set; }

        /// <summary>
        /// Gets the address of the console's tools interface.
        /// </summary>
        public string ToolsIPAddress { get; private set; }

        /// <summary>
        /// Gets the console's own address.
        /// </summary>
        public string ConsoleIPAddress { get; private set; }

        /// <summary>
        /// Gets the console's host name.
        /// </summary>
        public string HostName { get; private set; }

        /// <summary>
        /// Gets the console type's code name.
        /// </summary>
        public string ConsoleType { get; private set; }

        /// <summary>
        /// Initializes empty console data, to be filled by XboxConsoleManager.GetDefaultConsole.
        /// </summary>
        public XboxConsoleData()
        {
        }

        internal XboxConsoleData(string gameIPAddress)
        {
            GameIPAddress = gameIPAddress;
        }

        /// <summary>
        /// Asks the console for its host name, addresses and type; false when it does not answer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RequestInfo()
        {
            string hostName, toolsAddress, consoleAddress, consoleType;
            if (!Module1.XboxConsole_RequestInfo(GameIPAddress, out hostName, out toolsAddress, out consoleAddress, out consoleType))
            {
                return false;
            }
            HostName = hostName;
            ToolsIPAddress = toolsAddress;
            ConsoleIPAddress = consoleAddress;
            ConsoleType = consoleType;
            return true;
        }

        /// <summary>
        /// Captures the console's screen through its tools interface as 32-bit pixels, width * 4
        /// bytes a row.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CaptureScreenshot(out uint width, out uint height, out byte[] pixels)
        {
            return Module1.XboxConsole_CaptureScreenshot(ToolsIPAddress, out width, out height, out pixels);
        }

        /// <summary>
        /// Gets the title process running on the console through its tools interface; false when
        /// none runs.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetRunningProcess(out string processName, out uint processId)
        {
            return Module1.XboxConsole_GetRunningProcess(ToolsIPAddress, out processName, out processId);
        }
    }
}
