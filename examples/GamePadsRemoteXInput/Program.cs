/*
 * Runs a short demo that forwards the host's game pads to a console whose address and port come
 * from the command line. It plugs in a pad for user 1, sets Cross and then clears it, and after
 * each step prints the pads the manager reported as changed. EditorGamePadManager supplies a fresh
 * Xbox layout whenever its base class asks for one and also queues it, so that PrintSent can later
 * drain the queue. ConsoleLog turns the library's log calls into console lines.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.GamePads;
using LORVIVIO.Editor.Controls.GamePads.GamePadLayout;
using LORVIVIO.Interop.SCE;

namespace GamePadsRemoteXInput
{
    /// <summary>
    /// The editor's part for the GamePads library: forwards the host's pads to a console over
    /// RemoteXInput. Usage: mono GamePadsRemoteXInput.exe console-address port
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Any other number of arguments prints the usage line and exits with code 2, before
            // any pad is plugged in.
            if (args.Length != 2)
            {
                Console.WriteLine("usage: mono GamePadsRemoteXInput.exe <console address> <port>");
                return 2;
            }

            // The stand-in PlayStation pad of user 1, with no input yet.
            ScePadDevice device = ScePadDevice.PlugIn(1, ControllerType.DualSense);

            // The using block disposes the manager when the block ends, including when int.Parse
            // throws on a port that is not a number.
            using (EditorGamePadManager manager = new EditorGamePadManager(new ConsoleLog()))
            {
                manager.ConsoleIPAddress = args[0];
                manager.ConsolePort = int.Parse(args[1]);
                manager.AllowHostGamePad = true;
                Console.WriteLine("Forwarding host pads to {0}:{1}", manager.ConsoleIPAddress, manager.ConsolePort);

                Console.WriteLine("Pressing Cross on pad 1");
                // The whole button mask is replaced, so only Cross is held afterwards.
                device.Buttons = (uint)Buttons.Cross;
                // PrintSent reports only the layouts that were requested before it runs, so this
                // pause gives the manager time to ask for them; any layout requested later is
                // reported by the next PrintSent.
                Thread.Sleep(250);
                manager.PrintSent();

                Console.WriteLine("Releasing Cross");
                device.Buttons = 0;
                Thread.Sleep(250);
                manager.PrintSent();

                manager.AllowHostGamePad = false;
                Console.WriteLine("Stopped: sent the blank records for pads 0 to 3");
            }

            // The pad is unplugged only after the manager has been disposed.
            ScePadDevice.Unplug(1);
            return 0;
        }
    }

    /// <summary>
    /// The editor's GamePadManager: RemoteXInput mode, Xbox layouts for the console.
    /// </summary>
    public class EditorGamePadManager : GamePadManager
    {
        /// <summary>
        /// A concurrent queue lets GetGamePadLayout add layouts while PrintSent removes them on
        /// another thread.
        /// </summary>
        private readonly ConcurrentQueue<XboxGamePadLayout> _layouts = new ConcurrentQueue<XboxGamePadLayout>();

        public EditorGamePadManager(ILog log) : base(RemoteGamePadMode.LORVIVIO_RemoteXInput, log)
        {
        }

        /// <summary>
        /// The start, console update and stop hooks are left empty, so the base class does all the
        /// work.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnUpdateConsole(IGamePadLayout[] gamePadLayouts, uint availableLayouts)
        {
        }

        protected override void OnStop()
        {
        }

        /// <summary>
        /// Every call builds a new layout and keeps a reference to it, so the queue keeps growing
        /// until PrintSent drains it.
        /// </summary>
        protected override IGamePadLayout GetGamePadLayout()
        {
            XboxGamePadLayout layout = new XboxGamePadLayout();
            _layouts.Enqueue(layout);
            return layout;
        }

        /// <summary>
        /// Prints the layouts handed out since the last call that RemoteXInput sent: those with
        /// changed input.
        /// </summary>
        public void PrintSent()
        {
            XboxGamePadLayout layout;
            // The loop runs until the queue is empty, so it also picks up layouts added while it
            // is running.
            while (_layouts.TryDequeue(out layout))
            {
                // Layouts whose input did not change are dropped without being printed.
                if (layout.HasInputChangedThisUpdate)
                {
                    // The X4 format pads the buttons to at least four hex digits, and longer
                    // values print in full.
                    Console.WriteLine("  sent pad {0}: buttons 0x{1:X4}, triggers {2}/{3}, left stick {4},{5}, right stick {6},{7}",
                        layout.PadIndex, layout.Buttons, layout.LeftTrigger, layout.RightTrigger,
                        layout.LeftThumbstickX, layout.LeftThumbstickY, layout.RightThumbstickX, layout.RightThumbstickY);
                }
            }
        }
    }

    /// <summary>
    /// The editor's log, to the console.
    /// </summary>
    public class ConsoleLog : ILog
    {
        public void ToolError(string message, params object[] args) => Console.WriteLine("error: " + Format(message, args));
        public void ToolErrorCtx(string context, string message, params object[] args) => Console.WriteLine("error [{0}]: {1}", context, Format(message, args));
        public void ToolException(Exception ex, string message, params object[] args) => Console.WriteLine("error: {0} ({1})", Format(message, args), ex.Message);
        public void ToolExceptionCtx(string context, Exception ex, string message, params object[] args) => Console.WriteLine("error [{0}]: {1} ({2})", context, Format(message, args), ex.Message);
        public void ToolExceptionAsWarning(Exception ex, string message, params object[] args) => Console.WriteLine("warning: {0} ({1})", Format(message, args), ex.Message);
        public void MessageCtx(string context, string message, params object[] args) => Console.WriteLine("[{0}] {1}", context, Format(message, args));
        public void Warning(string message, params object[] args) => Console.WriteLine("warning: " + Format(message, args));

        /// <summary>
        /// string.Format is called only when there are arguments, so a message with braces and no
        /// arguments prints as it is instead of throwing.
        /// </summary>
        private static string Format(string message, object[] args) => args != null && args.Length > 0 ? string.Format(message, args) : message;
    }
}
