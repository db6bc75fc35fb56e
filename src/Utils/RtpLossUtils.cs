/*
 * Reads the media status and shows it in WPF controls. UpdateRTPLossUI tints a TextBlock with the
 * next of three colors and writes the Rx_Rate value into it. DisplaySignalUI turns the same value
 * into one of four signal icons, or hides the button. Both run their work through the application
 * dispatcher with Invoke and both go through GetRtpLossValue, which also refreshes the static
 * talking string on every call.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using PC8824.Themes;
using System.Security.Policy;

namespace PC8824.Utils
{
    /// <summary>
    /// 这是显示rtp丢包率的类
    /// 主要是显示rtp丢包率和对应的信号强度
    /// </summary>
    class RtpLossUtils
    {
        /// <summary>
        /// Background colors used in turn by UpdateRTPLossUI; colorIndex points at the next one and
        /// the modulo step keeps it within 0 to 2.
        /// </summary>
        private SolidColorBrush[] colors;
        private int colorIndex;
        /// <summary>
        /// Text form of RTP_Talking from the latest status read, shared by all instances and
        /// overwritten whenever GetRtpLossValue runs.
        /// </summary>
        public static string talking;
        public RtpLossUtils()
        {
            colors = new SolidColorBrush[] { Brushes.Green, Brushes.Yellow, Brushes.Orange };
            colorIndex = 0;
        }
        public string GetRtpLossValue()
        {

            STATUS status = new STATUS();
            // Get_Status fills the status passed by reference; only RTP_Talking and Rx_Rate are
            // read from it here.
            GalbevexMedia.Get_Status(ref status);
            talking=status.RTP_Talking.ToString();
            return status.Rx_Rate.ToString();

        }
        /// <summary>
        /// 更新RTP丢包率的UI
        /// </summary>
        /// <param name="textBlock"></param>
        public void UpdateRTPLossUI(TextBlock textBlock)
        {
            // Invoke runs the block synchronously on the UI thread, so a caller on a worker thread
            // waits until the control has been updated.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Create the ColorAnimation
                ColorAnimation animation = new ColorAnimation();
                animation.To = colors[colorIndex].Color;
                animation.Duration = TimeSpan.FromSeconds(0.5);
                animation.AutoReverse = true;

                // Apply the animation to the Background property
                textBlock.Background = new SolidColorBrush(colors[colorIndex].Color);
                textBlock.Background.BeginAnimation(SolidColorBrush.ColorProperty, animation);

                // Update the color index
                colorIndex = (colorIndex + 1) % colors.Length;

                // Update the TextBlock text
                textBlock.Text = GetRtpLossValue();
            }));

        }

        /// <summary>
        /// 显示信号的图标UI
        /// </summary>
        /// <param name="SignalImage"></param>
        public void DisplaySignalUI(ButtonEx SignalImage)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //获取rtp丢包率值
                int rtpLossValue = int.Parse(GetRtpLossValue());
                // The bands are 0–4 hidden, 5–69 first level, 70–84 second, 85–94 third, and 95 or
                // more fourth; for example, 80 shows the second-level image.
                if (rtpLossValue >= 0 && rtpLossValue < 5)
                {
                    SignalImage.Visibility = Visibility.Hidden;
                }
                else if (rtpLossValue >= 5 && rtpLossValue < 70)
                {
                    SignalImage.Visibility = Visibility.Visible;
                    SignalImage.Icon = new BitmapImage(new Uri("pack://application:,,,/Resources/DefaultUI/FunctionButton/Function/Signal_1st_Level.png", UriKind.RelativeOrAbsolute));
                }
                else if (rtpLossValue >= 70 && rtpLossValue < 85)
                {
                    SignalImage.Visibility = Visibility.Visible;
                    SignalImage.Icon = new BitmapImage(new Uri("pack://application:,,,/Resources/DefaultUI/FunctionButton/Function/Signal_2nd_Level.png", UriKind.RelativeOrAbsolute));
                }
                else if (rtpLossValue >= 85 && rtpLossValue < 95)
                {
                    SignalImage.Visibility = Visibility.Visible;
                    SignalImage.Icon = new BitmapImage(new Uri("pack://application:,,,/Resources/DefaultUI/FunctionButton/Function/Signal_3rd_Level.png", UriKind.RelativeOrAbsolute));
                }
                else if (rtpLossValue >= 95)
                {
                    SignalImage.Visibility = Visibility.Visible;
                    SignalImage.Icon = new BitmapImage(new Uri("pack://application:,,,/Resources/DefaultUI/FunctionButton/Function/Signal_4th_Level.png", UriKind.RelativeOrAbsolute));
                }
                else
                {
                    // Reached only for negative values, since every non-negative value falls in
                    // one of the bands above.
                    SignalImage.Visibility = Visibility.Hidden;
                }
            }));

        }
    }
}
