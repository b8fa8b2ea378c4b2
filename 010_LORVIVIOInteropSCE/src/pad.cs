/*
 * Wraps a native pad API. Static methods forward initialisation and mode calls to Module1. Each
 * Pad instance holds a natively allocated PadData block, a controller type, two trigger effect
 * states and two flags. The constructor allocates and builds the data block, resets the cached
 * state, then calls ConnectHandle. The query methods return the cached fields, and Dispose(true)
 * hands cleanup to Destroy.
 */
using System;
using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.SCE
{
    /// <summary>
    /// Pad input handler for the SCE
    /// </summary>
    public partial class Pad : IDisposable
    {
        public static int Initialise()
        {
            // Returns the native init result unchanged, so callers must interpret the code
            // themselves.
            return Module1.scePadInit();
        }

        public static void Shutdown()
        {
        
        }

        public static void SetDeveloperMode([MarshalAs(UnmanagedType.U1)] bool isDeveloper)
        {
            Module1.scePadSetParticularMode(isDeveloper);
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsDeveloperMode()
        {
            return Module1.scePadGetParticularMode();
        }

        /// <summary>
        /// The id of this pad
        /// </summary>
        private UserId m_id;

        /// <summary>
        /// Pointer to internal pad data
        /// </summary>
        private unsafe PadData* m_data;

        private ControllerType m_controllerType;

        private TriggerEffectState[] m_triggerEffectStates;

        private bool m_compatibleVibrationMode;

        private bool m_hasInputChanged;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id"></param>
        public unsafe Pad(UserId id)
        {
            m_id = id;

            // Allocates a raw block of size 280, and the cleanup below frees it with the same
            // size.
            PadData* allocated = (PadData*)Module1.@new(280ul);
            bool constructed = false;
            PadData* data;
            // If ConstructPadData throws, constructed stays false, the finally block frees the raw
            // block, and the exception still propagates. A null allocation skips construction and
            // leaves m_data null.
            try
            {
                data = allocated != null ? Module1.ConstructPadData(allocated) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(allocated, 280ul);
                }
            }

            m_data = data;
            m_controllerType = ControllerType.NotConnected;
            m_compatibleVibrationMode = false;
            m_hasInputChanged = false;

            // Index 0 holds the left trigger and index 1 the right, which is the order
            // GetTriggerEffectStates reads them back in.
            m_triggerEffectStates = new TriggerEffectState[2];
            for (int i = 0; i < 2; i++)
            {
                m_triggerEffectStates[i] = TriggerEffectState.Off;
            }

            // Runs last, so every field already has its default value when the handle is
            // connected.
            ConnectHandle();
        }

        public void GetTriggerEffectStates(out TriggerEffectState leftTrigger, out TriggerEffectState rightTrigger)
        {
            leftTrigger = m_triggerEffectStates[0];
            rightTrigger = m_triggerEffectStates[1];
        }

        public ControllerType GetControllerType()
        {
            return m_controllerType;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCompatibleVibrationMode()
        {
            return m_compatibleVibrationMode;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasAnyInput()
        {
            // Short-circuits, so the checks stop at the first one that reports input.
            return 
                HasButtonsInput() || 
                HasTriggerInput() || 
                HasThumbstickInput() ||
                HasTouchInput();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasInputChanged()
        {
            return m_hasInputChanged;
        }

        /// <summary>
        /// Checks if the thumbstick has input by comparing the deadzone value to the given 
        /// thumbstick values.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="deadzone"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ComputeThumbstickDeadzoneInput(uint x, uint y, uint deadzone)
        {
            // For example, deadzone 10 gives the range 118 to 138. The point (128, 130) lies
            // inside on both axes and returns false, while x = 150 falls outside and returns true.
            uint boundary = 128u - deadzone;
            uint upperBoundary = deadzone + 128u;


            return !(
                ((x >= boundary) && (x <= upperBoundary)) &&
                ((y >= boundary) && (y <= upperBoundary))
                );
        }

        /// <summary>
        /// Dispose function for this object
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only an explicit Dispose call frees native data here. The finalizer path, with
            // disposing false, does nothing.
            if (disposing)
            {
                Destroy();
            }
        }

        /// <summary>
        /// IDisposable method to free memory.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because Destroy has already run.
            GC.SuppressFinalize(this);
        }
    }
}
