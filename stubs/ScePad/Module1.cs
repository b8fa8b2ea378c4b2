// Stand-in for the native SCE pad library (scePad* calls) and the native new, delete and PadData
// constructor that the mixed-mode LORVIVIO.Interop.SCE calls through Module1. It has no hardware:
// the pads are the ScePadDevice objects plugged in by the program (tests, example).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.SCE
{
	/// <summary>
	/// Hands out pad handles counting up from 1, each mapped to a user id, once scePadInit has run.
	/// Each read or output call goes from handle to user to the ScePadDevice plugged in for that
	/// user. An unknown handle gives ErrorInvalidHandle. A known handle whose user has no pad gives
	/// SCE_OK, with a zeroed read (connected 0), controller type 0 and output settings dropped.
	/// </summary>
	internal static unsafe class Module1
	{
		internal const int SCE_OK = 0;
		internal const int ErrorInvalidArgument = -1;
		internal const int ErrorInvalidHandle = -2;
		internal const int ErrorNotInitialised = -3;

		private static readonly object s_lock = new object();
		private static bool s_initialised;
		private static bool s_particularMode;
		private static int s_nextHandle = 1;
		private static readonly Dictionary<int, int> s_handleUsers = new Dictionary<int, int>();

		internal static int scePadInit()
		{
			s_initialised = true;
			return SCE_OK;
		}

		internal static void scePadSetParticularMode(bool mode)
		{
			s_particularMode = mode;
		}

		internal static bool scePadGetParticularMode()
		{
			return s_particularMode;
		}

		internal static void* @new(ulong size)
		{
			return (void*)Marshal.AllocHGlobal((IntPtr)(long)size);
		}

		internal static void delete(void* block, ulong size)
		{
			Marshal.FreeHGlobal((IntPtr)block);
		}

		internal static PadData* ConstructPadData(PadData* block)
		{
			NativePadData* data = (NativePadData*)block;
			*data = default(NativePadData);
			data->handle = -1;
			return block;
		}

		internal static int scePadOpen(int userId, int type, int index, void* param)
		{
			if (!s_initialised)
			{
				return ErrorNotInitialised;
			}
			if (userId <= 0 || type != 0 || index != 0)
			{
				return ErrorInvalidArgument;
			}
			lock (s_lock)
			{
				int handle = s_nextHandle++;
				s_handleUsers[handle] = userId;
				return handle;
			}
		}

		internal static int scePadClose(int handle)
		{
			lock (s_lock)
			{
				return s_handleUsers.Remove(handle) ? SCE_OK : ErrorInvalidHandle;
			}
		}

		/// <summary>
		/// Fills data from the pad plugged in for the handle's user; connected is 0 when none is.
		/// </summary>
		internal static int scePadReadState(int handle, ScePadData* data)
		{
			ScePadDevice device;
			int result = FindDevice(handle, out device);
			if (result != SCE_OK)
			{
				return result;
			}
			if (device == null)
			{
				*data = default(ScePadData);
				return SCE_OK;
			}
			device.Read(data);
			return SCE_OK;
		}

		internal static int scePadGetControllerType(int handle, int* type)
		{
			ScePadDevice device;
			int result = FindDevice(handle, out device);
			*type = device != null ? (int)device.ControllerType : 0;
			return result;
		}

		internal static int scePadSetVibration(int handle, ScePadVibrationParam* param)
		{
			ScePadDevice device;
			int result = FindDevice(handle, out device);
			if (device != null)
			{
				device.Vibration = *param;
			}
			return result;
		}

		internal static int scePadSetLightBar(int handle, ScePadLightBarParam* param)
		{
			ScePadDevice device;
			int result = FindDevice(handle, out device);
			if (device != null)
			{
				device.LightBar = *param;
			}
			return result;
		}

		internal static int scePadResetLightBar(int handle)
		{
			ScePadDevice device;
			int result = FindDevice(handle, out device);
			if (device != null)
			{
				device.LightBar = null;
			}
			return result;
		}

		internal static int scePadSetTriggerEffect(int handle, ScePadTriggerEffectParam* param)
		{
			ScePadDevice device;
			int result = FindDevice(handle, out device);
			if (device != null)
			{
				if ((param->triggerMask & 0x01) != 0)
				{
					device.LeftTriggerEffect = param->command0;
				}
				if ((param->triggerMask & 0x02) != 0)
				{
					device.RightTriggerEffect = param->command1;
				}
			}
			return result;
		}

		private static int FindDevice(int handle, out ScePadDevice device)
		{
			int userId;
			lock (s_lock)
			{
				if (!s_handleUsers.TryGetValue(handle, out userId))
				{
					device = null;
					return ErrorInvalidHandle;
				}
			}
			device = ScePadDevice.Find(userId);
			return SCE_OK;
		}
	}
}
