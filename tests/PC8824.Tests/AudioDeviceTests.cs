/*
 * Checks that a device's position in the audio page's list maps to the media library's index, even
 * when the library lists devices in another order or with shortened names. Each test sets the
 * library's text, builds the tables with getCallPlayMedia or getRecordMedia, and reads positions
 * back through the table lookups.
 */
using System.Collections.Generic;
using PC8824.Utils;
using Xunit;

namespace PC8824.Tests
{
    /// <summary>
    /// The audio page lists the system's devices (system default first); the media library lists
    /// its own, in its own order and with its own names. A list position goes through
    /// getCurrentIndex and GetIndexTable to the library's device index (-1 is its default).
    /// </summary>
    public class AudioDeviceTests
    {
        [Fact]
        public void APlaybackPositionBecomesTheLibrarysDeviceIndex()
        {
            var system = new List<string> { "Speakers (Realtek High Definition Audio)", "Headphones (USB Audio Device)", "HDMI Output (Monitor)" };
            StringMatchUtils.AddDllSystemDefault(system);
            StringMatchUtils.CallPlay_Volume = "Headphones (USB Audio)\r\nHDMI Output (Monitor)\r\nSpeakers (Realtek High Defini\r\n";

            StringMatchUtils.getCallPlayMedia(system);

            // Position 0 is the system default added above, which maps to -1.
            Assert.Equal(-1, StringMatchUtils.GetIndexTable(StringMatchUtils.getCurrentIndex(0)));
            Assert.Equal(2, StringMatchUtils.GetIndexTable(StringMatchUtils.getCurrentIndex(1)));
            Assert.Equal(0, StringMatchUtils.GetIndexTable(StringMatchUtils.getCurrentIndex(2)));
            Assert.Equal(1, StringMatchUtils.GetIndexTable(StringMatchUtils.getCurrentIndex(3)));
        }

        [Fact]
        public void ARecordingPositionWithNoMatchFallsBackToTheDefault()
        {
            var system = new List<string> { "Microphone (Realtek Audio)", "Line In (Studio Box)" };
            StringMatchUtils.AddDllSystemDefault(system);
            // Only the microphone is listed, so position 2, Line In, finds no match and is
            // expected to fall back to -1.
            StringMatchUtils.Record_Volume = "Microphone (Realtek Audio)\r\n";

            StringMatchUtils.getRecordMedia(system);

            Assert.Equal(0, StringMatchUtils.GetIndexTableOut(StringMatchUtils.getCurrentIndexOut(1)));
            Assert.Equal(-1, StringMatchUtils.GetIndexTableOut(StringMatchUtils.getCurrentIndexOut(2)));
        }

        [Fact]
        public void TenDevicesAndTheDefaultStillMatch()
        {
            var names = new List<string> { "Speakers", "Headphones", "HDMI Output", "Line Out", "Bluetooth", "USB Dock", "Monitor", "Optical", "Virtual Cable", "Front Panel" };
            var library = new List<string>(names);
            library.Reverse();
            StringMatchUtils.CallPlay_Volume = StringMatchUtils.Record_Volume = string.Join("\r\n", library) + "\r\n";
            var system = new List<string>(names);
            StringMatchUtils.AddDllSystemDefault(system);

            StringMatchUtils.getCallPlayMedia(system);
            StringMatchUtils.getRecordMedia(system);

            Assert.Equal(0, StringMatchUtils.GetIndexTable(StringMatchUtils.getCurrentIndex(10)));
            Assert.Equal(9, StringMatchUtils.GetIndexTableOut(StringMatchUtils.getCurrentIndexOut(1)));
        }
    }
}
