// Stand-in for the native half of the C++/CLI Xbox tools interop (LORVIVIO.Interop.Microsoft.Xbox.XTF):
// the C++ runtime's operator new and delete, and the Xbox Tools Framework (XTF) of the Xbox One XDK
// behind XboxConsoleManagerImpl, XboxConsoleData and XboxInputClientImpl (console manager, console
// info, screenshot, running process, virtual gamepad input client). This machine has no devkit and no
// XDK: the console manager knows no console and no console answers at any address, so every call
// that needs a console fails. Only the functions the interop's managed classes call are declared.
using System;
using System.Runtime.InteropServices;
using LORVIVIO.Interop.Microsoft.Xbox.XTF;

internal static unsafe class Module1
{
    #region C++ runtime
    /// <summary>
    /// operator new: size bytes of unmanaged memory.
    /// </summary>
    internal static void* @new(ulong size)
    {
        return (void*)Marshal.AllocHGlobal((IntPtr)(long)size);
    }

    /// <summary>
    /// Sized operator delete: frees what @new returned.
    /// </summary>
    internal static void delete(void* ptr, ulong size)
    {
        Marshal.FreeHGlobal((IntPtr)ptr);
    }
    #endregion

    #region Console manager
    /// <summary>
    /// Constructs the 32-byte manager: no XTF console manager yet.
    /// </summary>
    internal static void XboxConsoleManagerImpl_Construct(XboxConsoleManagerImpl* impl)
    {
        *impl = default(XboxConsoleManagerImpl);
    }

    /// <summary>
    /// Creates the XTF console manager; the first 8 bytes mark it created.
    /// </summary>
    internal static bool XboxConsoleManagerImpl_Create(XboxConsoleManagerImpl* impl)
    {
        *(long*)impl = 1;
        return true;
    }

    /// <summary>
    /// Hands the address of each console the manager knows to onConsole: there is none here.
    /// Fails when the manager was not created.
    /// </summary>
    internal static bool XboxConsoleManagerImpl_EnumerateConsoles(XboxConsoleManagerImpl* impl, Action<string> onConsole)
    {
        return *(long*)impl != 0;
    }

    /// <summary>
    /// The default console's address: no console is known, so there is no default one.
    /// </summary>
    internal static bool XboxConsoleManagerImpl_GetDefaultConsole(XboxConsoleManagerImpl* impl, out string address)
    {
        address = null;
        return false;
    }

    /// <summary>
    /// Releases the XTF console manager.
    /// </summary>
    internal static void XboxConsoleManagerImpl_Release(XboxConsoleManagerImpl* impl)
    {
        *(long*)impl = 0;
    }
    #endregion

    #region Console
    /// <summary>
    /// Asks the console at address for its host name, tools and console addresses and console
    /// type: no console answers here.
    /// </summary>
    internal static bool XboxConsole_RequestInfo(string address, out string hostName, out string toolsAddress, out string consoleAddress, out string consoleType)
    {
        hostName = null;
        toolsAddress = null;
        consoleAddress = null;
        consoleType = null;
        return false;
    }

    /// <summary>
    /// Captures the screen of the console at address as 32-bit pixels, width * 4 bytes a row: no
    /// console answers here.
    /// </summary>
    internal static bool XboxConsole_CaptureScreenshot(string address, out uint width, out uint height, out byte[] pixels)
    {
        width = 0;
        height = 0;
        pixels = null;
        return false;
    }

    /// <summary>
    /// The title process running on the console at address: no console answers here.
    /// </summary>
    internal static bool XboxConsole_GetRunningProcess(string address, out string processName, out uint processId)
    {
        processName = null;
        processId = 0;
        return false;
    }
    #endregion

    #region Input client
    /// <summary>
    /// Constructs the 8-byte client: no XTF input client yet.
    /// </summary>
    internal static void XboxInputClientImpl_Construct(XboxInputClientImpl* impl)
    {
        *impl = default(XboxInputClientImpl);
    }

    /// <summary>
    /// Connects an XTF input client to the console at address: no console answers here, so the
    /// client stays unconnected.
    /// </summary>
    internal static bool XboxInputClientImpl_Create(XboxInputClientImpl* impl, string address)
    {
        return false;
    }

    /// <summary>
    /// Connects a virtual gamepad and gives its id; fails, as no client is ever connected here.
    /// </summary>
    internal static bool XboxInputClientImpl_ConnectGamepad(XboxInputClientImpl* impl, out ulong id)
    {
        id = 0;
        return false;
    }

    /// <summary>
    /// Disconnects one virtual gamepad; fails, as no client is ever connected here.
    /// </summary>
    internal static bool XboxInputClientImpl_DisconnectGamepad(XboxInputClientImpl* impl, ulong id)
    {
        return false;
    }

    /// <summary>
    /// Disconnects every virtual gamepad on the console; fails, as no client is ever connected here.
    /// </summary>
    internal static bool XboxInputClientImpl_DisconnectAllGamepads(XboxInputClientImpl* impl)
    {
        return false;
    }

    /// <summary>
    /// Sends a report to one virtual gamepad; fails, as no client is ever connected here.
    /// </summary>
    internal static bool XboxInputClientImpl_SendGamepadReport(XboxInputClientImpl* impl, ulong id, XboxGamepadReport report)
    {
        return false;
    }

    /// <summary>
    /// Releases the XTF input client.
    /// </summary>
    internal static void XboxInputClientImpl_Release(XboxInputClientImpl* impl)
    {
        *impl = default(XboxInputClientImpl);
    }
    #endregion
}
