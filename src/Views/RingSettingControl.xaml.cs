/*
 * Sets the call volume, the ring and keypress volume, and the touch-tone switch. The static
 * MircoVolume_1 and RingVolume_1 keep the last values across instances, seed the sliders in the
 * constructor, and are overwritten on load from saved settings. Save stores the slider values,
 * persists them and applies them to the media layer. Touch-tone changes are allowed only while the
 * socket is connected and the phone is idle.
 */
using PC8824.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PC8824.Views
{
    public partial class RingSettingControl : UserControl
    {
        public static int MircoVolume_1;
        public static int RingVolume_1;
        public RingSettingControl()
        {
            InitializeComponent();

            MircoVolume.Value = MircoVolume_1;
            RingVolume.Value = RingVolume_1;
        }

        private void Save(object sender, RoutedEventArgs e)
        {
            MircoVolume_1 = (int)MircoVolume.Value;
            Properties.Settings.Default.MircoVolume = (int)MircoVolume.Value;
            RingVolume_1 = (int)RingVolume.Value;
            Properties.Settings.Default.RingVolume = (int)RingVolume.Value;
            Properties.Settings.Default.Save();

            LogUtils.LogInfo("User Click Save Button");
            LogUtils.LogInfo("Call Volume set: " + MircoVolume_1.ToString());
            LogUtils.LogInfo("Ring and Keypress Volume set: " + RingVolume_1.ToString());
            if (ekt_decode.green_handset)
            {
                GalbevexMedia.Set_Play_Volume(2, RingVolume_1);
            }
            else
            {
                // With the green handset, only channel 2 gets the ring volume; otherwise channel 0
                // gets 80% of the call volume, truncated, and channel 1 gets the full value, so 33
                // gives (int)26.4 = 26 and 33.
                GalbevexMedia.Set_Play_Volume(0, (int)(0.8 * MircoVolume_1));
                GalbevexMedia.Set_Play_Volume(1, MircoVolume_1);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // A saved value of -1 means nothing was stored, so the slider keeps the value taken
            // from the static field.
            if (Properties.Settings.Default.MircoVolume != -1)
            {
                MircoVolume.Value = Properties.Settings.Default.MircoVolume;
                MircoVolume_1 = (int)MircoVolume.Value;
            }
            if (Properties.Settings.Default.RingVolume != -1)
            {
                RingVolume.Value = Properties.Settings.Default.RingVolume;
                RingVolume_1 = (int)RingVolume.Value;
            }


            // The checkbox shows tones as on when they are not muted.
            TouchToneStatus.IsChecked = !PreAudioUtils.ismute;
            TouchToneStatus.Content = PreAudioUtils.ismute ?  "OFF": "ON";
        }

        private void btn_SetTouchToneStatus(object sender, RoutedEventArgs e)
        {
            // Keyboard presses raise no mouse-down event, so the connection and the idle phone are
            // checked again here.
            if (SocketUtils.socket_connected && ekt_decode.phone_idle)
            {
                // The mute state is read before sending, and the switch then shows the opposite of
                // it; for example, muted before the send means ON afterwards.
                var wasMuted = PreAudioUtils.ismute;
                LogUtils.LogInfo("Touch Tone(Switch):" + (wasMuted ? "Enable" : "Disable"));
                SendInfoToServer.Send_TouchTone();
                TouchToneStatus.IsChecked = wasMuted;
                TouchToneStatus.Content = wasMuted ? "ON" : "OFF";
            }
        }

        private void TouchToneStatus_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SocketUtils.socket_connected&&ekt_decode.phone_idle)
            {
                e.Handled = false;

            }
            else
            {
                // Marking the event handled stops the click from toggling the switch; the toast
                // reports the lost connection first, and otherwise the phone not being idle.
                e.Handled = true;
                string msg = !SocketUtils.socket_connected ? (string)Application.Current.FindResource("Not_Server_Connect") : (string)Application.Current.FindResource("Error_CloseTouchTone");
                StringUtils.ToastShow(msg);
            }
        }
    }
}
