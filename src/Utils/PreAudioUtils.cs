using System;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace PC8824.Utils
{
    /// <summary>
    /// The key-press tone. The PBX's touch-tone command sets ismute, which silences it.
    /// </summary>
    public class PreAudioUtils
    {
        public static WaveOutEvent playerAudio;
        public static bool ismute = false;
        private static RawSourceWaveStream keyTone;

        /// <summary>
        /// Renders an 80 ms tone of 1 kHz once and opens the default output device for it.
        /// </summary>
        public static void InitAudio()
        {
            ISampleProvider tone = new SignalGenerator(8000, 1) { Frequency = 1000, Gain = 0.2 }.Take(TimeSpan.FromMilliseconds(80));
            IWaveProvider pcm = tone.ToWaveProvider16();
            byte[] buffer = new byte[pcm.WaveFormat.AverageBytesPerSecond * 80 / 1000];
            int length = pcm.Read(buffer, 0, buffer.Length);
            keyTone = new RawSourceWaveStream(buffer, 0, length, pcm.WaveFormat);
            try
            {
                playerAudio = new WaveOutEvent();
                playerAudio.Init(keyTone);
            }
            catch (Exception ex)
            {
                playerAudio = null;
                LogUtils.LogInfo("Key tone unavailable: " + ex.Message);
            }
        }

        public static void ButtonFunction(WaveOutEvent player, bool mute)
        {
            if (mute || player == null)
            {
                return;
            }
            player.Stop();
            keyTone.Position = 0;
            player.Play();
        }
    }
}
