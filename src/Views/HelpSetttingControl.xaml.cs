/*
 * Hosts debug-only test controls and a toggle that switches between an automatic dialing mode and
 * an automatic answering mode. In the constructor, the combo box is filled with the numbers 1 to
 * 181, and the saved selection is restored. Button_Click turns the chosen number into a zero-based
 * index, shows the matching entry of TestMacAuth.macAddresses, and saves that index to the
 * settings. Open_Feature is a toggle whose state lives in isButtonOn. When switched on, it presses
 * the Dss_1 to Dss_24 keys on MainWindow.model in an endless cycle. When switched off, a later
 * call cancels the shared CancellationTokenSource so that the running cycle stops.
 */
using PC8824.Model;
using PC8824.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace PC8824.Views
{
    /// <summary>
    /// HelpSetttingControl.xaml 的交互逻辑
    /// </summary>
    public partial class HelpSetttingControl : System.Windows.Controls.UserControl
    {
        
        /// <summary>
        /// Created anew each time the toggle turns on and cancelled when it turns off; every
        /// Task.Delay in the dialing cycle watches its token, so cancelling ends the current wait
        /// at once.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Milliseconds waited after each Dss key press before the microphone key is pressed.
        /// </summary>
        private int FeatureKeyExecTime = 4000;

        // 按下和松开之间的时间周期
        private int PressHoldOffTime = 2000;

        /// <summary>
        /// Toggle state shared between calls of Open_Feature. The running call reads it as its loop
        /// condition, and the next click flips it to false to stop that loop.
        /// </summary>
        private bool isButtonOn = false;

        public HelpSetttingControl()
        {
            InitializeComponent();
            // The test controls are filled and shown only when Constants.IsDebug is true. Otherwise
            // the combo box stays empty.
            if (Constants.IsDebug)
            {
                this.numberComboBox.Visibility = System.Windows.Visibility.Visible;
                this.SaveButton.Visibility = System.Windows.Visibility.Visible;
                this.resultTextBox.Visibility = System.Windows.Visibility.Visible;
                this.Open_Feature_key.Visibility = System.Windows.Visibility.Visible;
                // Items are the strings "1" to "181", so the zero-based index saved by
                // Button_Click ranges from 0 to 180.
                for (int i = 1; i <= 181; i++)
                {
                    this.numberComboBox.Items.Add(i.ToString());
                }
                // Restores the index written by Button_Click, so the last chosen entry is selected
                // again after a restart.
                this.numberComboBox.SelectedIndex = Properties.Settings.Default.Loading_Test_index;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            
            // The combo box text is one-based, while the array is zero-based. For example,
            // choosing "5" shows macAddresses[4]. The text must parse as an integer, which holds
            // only when the combo box was filled in debug mode.
            this.resultTextBox.Text = TestMacAuth.macAddresses[int.Parse(this.numberComboBox.Text) - 1];
            // Stores the same zero-based index that the constructor later assigns back to
            // SelectedIndex.
            Properties.Settings.Default.Loading_Test_index = int.Parse(this.numberComboBox.Text) - 1;
            Properties.Settings.Default.Save();

        }

        /// <summary>
        /// Each click flips isButtonOn. A click that turns it on stays in the loop below until a
        /// later click turns it off. A click that turns it off skips the loop and only runs the
        /// switch-off block at the end. Because this async handler resumes on the UI thread after
        /// each await, the flag is read and written on that one thread.
        /// </summary>
        private async void Open_Feature(object sender, RoutedEventArgs e)
        {   
            isButtonOn = !isButtonOn;
            if (isButtonOn)
            {
                this.Open_Feature_key.Content = "自动拨号版本";
                Constants.IsAutoRespose = false;
                // A fresh source is needed for each run, since a source that was already cancelled
                // would make every delay throw at once.
                cancellationTokenSource = new CancellationTokenSource();
            }
            // One pass presses 24 Dss keys, each followed by a 4000 ms wait, a microphone press,
            // and a 2000 ms wait. That gives 24 × 6000 ms = 144 s per cycle, as long as the field
            // values are unchanged.
            while (isButtonOn)
            {
                try
                {
                    // Each step has the same shape: press a Dss key, wait FeatureKeyExecTime,
                    // press the microphone key, wait PressHoldOffTime. The next step starts only
                    // after both waits have finished.
                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_1);
                    // Throws OperationCanceledException as soon as the switch-off click cancels
                    // the token. Any remaining keys of the current pass are then skipped.
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_2);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_3);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_4);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_5);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_6);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_7);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_8);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_9);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_10);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_11);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_12);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_13);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_14);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_15);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_16);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_17);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_18);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_19);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_20);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_21);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_22);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_23);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);

                    MainWindow.model.DigitButtonPressDeal(DigitButton.Dss_24);
                    await Task.Delay(FeatureKeyExecTime, cancellationTokenSource.Token);
                    MainWindow.model.DigitButtonPressDeal(DigitButton.microphone);
                    // If no cancellation occurs, the while condition is checked again here, and a
                    // new pass starts from Dss_1.
                    await Task.Delay(PressHoldOffTime, cancellationTokenSource.Token);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is only logged. Control then returns to the while check, which
                    // exits because isButtonOn is already false.
                    LogUtils.LogInfo("CancellationToken异常");
                }
            }
            // This block runs in the click that turned the toggle off, and again in the looping
            // call once it has left the loop. Cancelling a source that is already cancelled has no
            // further effect.
            if (isButtonOn == false)
            {
                this.Open_Feature_key.Content = "自动应答版本";
                Constants.IsAutoRespose = true;
                // Wakes the looping call from whichever Task.Delay it is awaiting, so it stops
                // within one step instead of finishing the pass.
                cancellationTokenSource.Cancel();

            }
        }
    }
}
