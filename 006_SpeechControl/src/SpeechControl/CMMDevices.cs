/*
 * Lists the active Windows capture endpoints and raises events when they change. Initialize
 * creates the enumerator and wires its device notifications to the two events. Each handler builds
 * a fresh snapshot through GetMicrophones, which returns an empty map whenever the enumerator is
 * missing. MicrophonesCollection and Microphone wrap snapshot entries for the type library's
 * out-parameter interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NAudio.CoreAudioApi;
using VoiceAssistant.Shared;

namespace SpeechControl
{
    internal delegate void MicrophonesChangeDelegate(IReadOnlyDictionary<string, MicrophoneInfo> microphones);

    /// <summary>
    /// Receives the new snapshot and the endpoint id named by the default-device notification.
    /// </summary>
    internal delegate void DefaultMicrophoneChangeDelegate(IReadOnlyDictionary<string, MicrophoneInfo> microphones, string id);

    /// <summary>
    /// The active capture endpoints (microphones) of Windows Core Audio and their changes (Windows only: elsewhere
    /// there are no microphones).
    /// </summary>
    internal class CMMDevices
    {
        private MMDeviceEnumerator _enumerator;
        private MMDeviceNotificationClient _notifications;

        public event MicrophonesChangeDelegate MicrophonesChange;

        public event DefaultMicrophoneChangeDelegate DefaultMicrophoneChange;

        public void Initialize()
        {
            try
            {
                _enumerator = new MMDeviceEnumerator();
                _notifications = _enumerator.CreateNotificationClient(false);
                // Any add, removal or state change re-enumerates, so subscribers get the full
                // current list rather than just the device that changed.
                _notifications.DeviceStateChanged += (sender, e) => MicrophonesChange?.Invoke(GetMicrophones());
                _notifications.DeviceAdded += (sender, e) => MicrophonesChange?.Invoke(GetMicrophones());
                _notifications.DeviceRemoved += (sender, e) => MicrophonesChange?.Invoke(GetMicrophones());
                _notifications.DefaultDeviceChanged += (sender, e) =>
                {
                    // Only the capture flow in the Console role is reported. Default changes for
                    // other roles or for playback are ignored, which matches the Console role
                    // GetMicrophones uses to mark the default.
                    if (e.Flow == DataFlow.Capture && e.Role == Role.Console)
                    {
                        DefaultMicrophoneChange?.Invoke(GetMicrophones(), e.DeviceId);
                    }
                };
            }
            catch (Exception ex)
            {
                // Nulling the enumerator turns later GetMicrophones calls into empty results
                // instead of failures.
                _enumerator = null;
                ExceptionLogging.Log("CMMDevices.Initialize", ex);
            }
        }

        public void Destroy()
        {
            try
            {
                _notifications?.Dispose();
                _enumerator?.Dispose();
            }
            catch (Exception ex)
            {
                ExceptionLogging.Log("CMMDevices.Destroy", ex);
            }
            // The fields are cleared even when disposing throws, so after Destroy the microphone
            // list is empty.
            _notifications = null;
            _enumerator = null;
        }

        /// <summary>The active microphones by id.</summary>
        public IReadOnlyDictionary<string, MicrophoneInfo> GetMicrophones()
        {
            var microphones = new Dictionary<string, MicrophoneInfo>();
            if (_enumerator == null)
            {
                return microphones;
            }

            try
            {
                // The default id is read once before the loop. With no default capture endpoint it
                // stays null and no entry is marked default. Because entries are keyed by device
                // id, at most one entry carries IsDefault.
                string defaultId = _enumerator.HasDefaultAudioEndpoint(DataFlow.Capture, Role.Console)
                    ? _enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Console).ID
                    : null;
                foreach (var device in _enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active))
                {
                    // A missing instance id leaves physicalId null, which makes IsBluetooth false.
                    // The prefix test ignores case, so an id starting with bth or Bth also counts.
                    device.Properties.TryGetValue(PropertyKeys.PKEY_Device_InstanceId, out string physicalId);
                    microphones[device.ID] = new MicrophoneInfo
                    {
                        Id = device.ID,
                        FriendlyName = device.FriendlyName,
                        IsDefault = device.ID == defaultId,
                        IsBluetooth = physicalId?.StartsWith("BTH", StringComparison.OrdinalIgnoreCase) == true,
                        PhysicalDeviceInstanceId = physicalId,
                    };
                }
            }
            catch (Exception ex)
            {
                // An error partway through enumeration is logged, and the devices gathered up to
                // that point are still returned.
                ExceptionLogging.Log("CMMDevices.GetMicrophones", ex);
            }
            return microphones;
        }

        /// <summary>The microphone with the id; the default microphone for a null or empty id; null when none.</summary>
        public MicrophoneInfo GetMicrophoneById(string id)
        {
            var microphones = GetMicrophones();
            if (string.IsNullOrEmpty(id))
            {
                // Every call re-enumerates the devices. An empty id yields the default entry, or
                // null when there is none.
                return microphones.Values.FirstOrDefault(microphone => microphone.IsDefault);
            }
            return microphones.TryGetValue(id, out var info) ? info : null;
        }
    }

    /// <summary>The microphones handed to the hosts (IVoiceAssistant.GetMicrophones).</summary>
    internal class MicrophonesCollection : VoiceAssistantTypeLib.IMicrophonesCollection
    {
        private readonly MicrophoneInfo[] _microphones;

        public MicrophonesCollection(MicrophoneInfo[] microphones)
        {
            // A null array is treated as empty, so GetCount returns 0.
            _microphones = microphones ?? Array.Empty<MicrophoneInfo>();
        }

        public void GetCount(out int count) => count = _microphones.Length;

        /// <summary>
        /// The index is not checked, so an index outside 0 to count-1 makes the array access throw.
        /// A new wrapper is made on each call.
        /// </summary>
        public void GetMicrophoneAt(int index, out VoiceAssistantTypeLib.IMicrophone microphone) => microphone = new Microphone(_microphones[index]);
    }

    internal class Microphone : VoiceAssistantTypeLib.IMicrophone
    {
        private readonly MicrophoneInfo _info;

        public Microphone(MicrophoneInfo info)
        {
            _info = info;
        }

        public void GetId(out string id) => id = _info.Id;

        public void GetFriendlyName(out string name) => name = _info.FriendlyName;

        /// <summary>
        /// Booleans cross the interface as integers: 1 for true and 0 for false.
        /// </summary>
        public void GetIsDefault(out int isDefault) => isDefault = Convert.ToInt32(_info.IsDefault);

        public void GetIsBluetooth(out int isBluetooth) => isBluetooth = Convert.ToInt32(_info.IsBluetooth);
    }
}
