/*
 * Implements NAudio's device notification interface so that adding or removing a device, or a
 * change in its state, triggers a rebuild of the audio settings page's device lists. Changes of
 * the default device and of device properties are ignored.
 */
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using PC8824.Views;

namespace PC8824.Utils
{
    /// <summary>
    /// Refreshes the audio page's device lists when a device comes, goes or changes state.
    /// </summary>
    public class DeviceNotificationCallback : IMMNotificationClient
    {
        private readonly AudioSettingControl audioSettingControl;

        public DeviceNotificationCallback(AudioSettingControl audioSettingControl)
        {
            this.audioSettingControl = audioSettingControl;
        }

        public void OnDeviceStateChanged(string deviceId, DeviceState newState)
        {
            // The task is discarded with _ so the callback returns at once, and events in quick
            // succession each start their own refresh.
            _ = audioSettingControl.UpdateDeviceListAsync();
        }

        public void OnDeviceAdded(string pwstrDeviceId)
        {
            _ = audioSettingControl.UpdateDeviceListAsync();
        }

        public void OnDeviceRemoved(string deviceId)
        {
            _ = audioSettingControl.UpdateDeviceListAsync();
        }

        public void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
        {
        }

        public void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key)
        {
        }
    }
}
