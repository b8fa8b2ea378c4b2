// Stand-in for an XInput controller plugged into the host: one per user index 0 to 3. Programs
// plug it in and press and move it; it keeps the vibration XInput sends to it. Every change
// counts the packet number up, as XInput does.
using System.Collections.Generic;

namespace LORVIVIO.Interop.Microsoft.XInput
{
    public class XInputDevice
    {
        private static readonly Dictionary<uint, XInputDevice> s_devices = new Dictionary<uint, XInputDevice>();

        private readonly object _lock = new object();
        private uint _packetNumber;
        private ushort _buttons;
        private byte _leftTrigger, _rightTrigger;
        private short _leftX, _leftY, _rightX, _rightY;

        /// <summary>Plugs a controller in for the user index, replacing the one there.</summary>
        public static XInputDevice PlugIn(uint userIndex)
        {
            lock (s_devices)
            {
                XInputDevice device = new XInputDevice();
                s_devices[userIndex] = device;
                return device;
            }
        }

        public static void Unplug(uint userIndex)
        {
            lock (s_devices)
            {
                s_devices.Remove(userIndex);
            }
        }

        /// <summary>The controller plugged in for the user index, or null.</summary>
        public static XInputDevice Find(uint userIndex)
        {
            lock (s_devices)
            {
                XInputDevice device;
                return s_devices.TryGetValue(userIndex, out device) ? device : null;
            }
        }

        /// <summary>Held buttons, XInput button bits.</summary>
        public ushort Buttons { get { return _buttons; } set { Change(() => _buttons = value); } }

        public byte LeftTrigger { get { return _leftTrigger; } set { Change(() => _leftTrigger = value); } }
        public byte RightTrigger { get { return _rightTrigger; } set { Change(() => _rightTrigger = value); } }

        public void SetLeftThumb(short x, short y)
        {
            Change(() => { _leftX = x; _leftY = y; });
        }

        public void SetRightThumb(short x, short y)
        {
            Change(() => { _rightX = x; _rightY = y; });
        }

        public XINPUT_VIBRATION Vibration { get; internal set; }

        private void Change(System.Action change)
        {
            lock (_lock)
            {
                change();
                _packetNumber++;
            }
        }

        internal unsafe void Read(PadData* state)
        {
            lock (_lock)
            {
                state->dwPacketNumber = _packetNumber;
                state->wButtons = _buttons;
                state->bLeftTrigger = _leftTrigger;
                state->bRightTrigger = _rightTrigger;
                state->sThumbLX = _leftX;
                state->sThumbLY = _leftY;
                state->sThumbRX = _rightX;
                state->sThumbRY = _rightY;
            }
        }
    }
}
