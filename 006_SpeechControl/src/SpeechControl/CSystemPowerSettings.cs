/*
 * Subscribes to Windows power-setting notifications for the console display and raises
 * DisplayEvent with true or false as the display state changes. Register allocates an unmanaged
 * subscription block that points at this instance's callback, then registers it. Unregister
 * removes the registration and frees the block, and Dispose simply calls Unregister.
 */
using System;
using System.Runtime.InteropServices;
using VoiceAssistant.Shared;

namespace SpeechControl
{
    internal delegate void DisplayPowerEventDelegate(bool isDisplayOn);

    /// <summary>
    /// Reports the console display turning on and off (Windows power setting notifications, GUID_CONSOLE_DISPLAY_STATE).
    /// </summary>
    internal class CSystemPowerSettings : IDisposable
    {
        private const uint DEVICE_NOTIFY_CALLBACK = 2;
        private const uint PBT_POWERSETTINGCHANGE = 0x8013;
        private static readonly Guid GUID_CONSOLE_DISPLAY_STATE = new Guid("6FE69556-704A-47A0-8F24-C28D936FDA47");

        private delegate uint PowerNotificationCallback(IntPtr context, uint type, IntPtr setting);

        [StructLayout(LayoutKind.Sequential)]
        private struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
        {
            public PowerNotificationCallback Callback;
            public IntPtr Context;
        }

        /// <summary>
        /// The delegate is held in a field for the object's lifetime because native code keeps only
        /// a function pointer to it. Without this reference the garbage collector could free the
        /// delegate while notifications still arrive.
        /// </summary>
        private readonly PowerNotificationCallback _callback;
        private IntPtr _parameters = IntPtr.Zero;
        private IntPtr _registration = IntPtr.Zero;

        public event DisplayPowerEventDelegate DisplayEvent;

        public CSystemPowerSettings()
        {
            _callback = OnPowerSettingChange;
        }

        public void Register()
        {
            // Calling Register again while already registered does nothing.
            if (_registration != IntPtr.Zero)
            {
                return;
            }

            try
            {
                _parameters = Marshal.AllocHGlobal(Marshal.SizeOf<DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS>());
                // Context is left zero because the callback does not use it. fDeleteOld is false
                // because the freshly allocated block holds nothing to release.
                Marshal.StructureToPtr(new DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS { Callback = _callback }, _parameters, false);
                var setting = GUID_CONSOLE_DISPLAY_STATE;
                var result = PowerSettingRegisterNotification(ref setting, DEVICE_NOTIFY_CALLBACK, _parameters, out _registration);
                if (result != 0)
                {
                    SyraRex.Logging.FSLogError(LogSpeechControl.General, $"PowerSettingRegisterNotification failed: {result}");
                    // On a nonzero result, or on an exception below, Unregister frees the block,
                    // so a failed Register leaves nothing allocated.
                    Unregister();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogging.Log(nameof(Register), ex);
                Unregister();
            }
        }

        public void Unregister()
        {
            try
            {
                if (_registration != IntPtr.Zero)
                {
                    PowerSettingUnregisterNotification(_registration);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogging.Log(nameof(Unregister), ex);
            }
            // The handle is cleared even if unregistering throws, and the block is freed only
            // after the registration is gone. A second call to Unregister does nothing.
            _registration = IntPtr.Zero;

            if (_parameters != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_parameters);
                _parameters = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Unregister();
        }

        private uint OnPowerSettingChange(IntPtr context, uint type, IntPtr setting)
        {
            // POWERBROADCAST_SETTING: GUID PowerSetting; DWORD DataLength; UCHAR Data[] (0 off, 1 on, 2 dimmed).
            if (type == PBT_POWERSETTINGCHANGE && setting != IntPtr.Zero &&
                Marshal.PtrToStructure<Guid>(setting) == GUID_CONSOLE_DISPLAY_STATE)
            {
                // The state starts after the 16-byte GUID and the 4-byte DataLength, at offset 20.
                // Any nonzero value counts as on, so a dimmed display (2) reports true.
                var state = Marshal.ReadInt32(setting, 20);
                DisplayEvent?.Invoke(state != 0);
            }
            // Other notification types and settings are ignored, and 0 is returned in every case.
            return 0;
        }

        [DllImport("powrprof.dll")]
        private static extern uint PowerSettingRegisterNotification(ref Guid settingGuid, uint flags, IntPtr recipient, out IntPtr registrationHandle);

        [DllImport("powrprof.dll")]
        private static extern uint PowerSettingUnregisterNotification(IntPtr registrationHandle);
    }
}
