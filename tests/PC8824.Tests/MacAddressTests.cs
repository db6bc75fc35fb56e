/*
 * Checks which MAC strings ValidateMacAddress takes, and what Program.PrintMacInfo puts into
 * mac_list and mac_len in manual and auto mode.
 */
using System.Collections.Generic;
using PC8824.Properties;
using PC8824.Utils;
using Xunit;

namespace PC8824.Tests
{
    public class MacAddressTests
    {
        [Theory]
        [InlineData("00:1A:2B:3C:4D:5E")]
        [InlineData("00-1a-2b-3c-4d-5e")]
        public void TransferTakesColonAndDashForms(string mac)
        {
            Assert.True(StringUtils.ValidateMacAddress(mac));
        }

        /// <summary>
        /// Five groups, or slashes as separators, are refused.
        /// </summary>
        [Theory]
        [InlineData("00:1A:2B:3C:4D")]
        [InlineData("00/1A/2B/3C/4D/5E")]
        public void TransferRefusesOtherForms(string mac)
        {
            Assert.False(StringUtils.ValidateMacAddress(mac));
        }

        [Fact]
        public void DevidSendsTheSavedAddressInManualModeAndFiveDistinctInAutoMode()
        {
            // Seven addresses with 02 twice. Auto mode is expected to take five distinct ones, 01
            // to 05, so mac_len is 5 × 6 = 30, bytes 6 to 11 hold 02 and byte 29 is 05.
            Constants.AuthMacAddress = new List<string>
            {
                "00-11-22-33-44-01", "00-11-22-33-44-02", "00-11-22-33-44-02", "00-11-22-33-44-03",
                "00-11-22-33-44-04", "00-11-22-33-44-05", "00-11-22-33-44-06",
            };
            try
            {
                Settings.Default.IsMacAuto = false;
                Settings.Default.ComboBoxSelectedItem = "AA-BB-CC-DD-EE-FF";
                Program.PrintMacInfo();
                Assert.Equal(new byte[] { 0xAA, 0xBB, 0xCC, 0xDD, 0xEE, 0xFF }, Program.mac_list);
                Assert.Equal(6, Program.mac_len);

                Settings.Default.IsMacAuto = true;
                Program.PrintMacInfo();
                Assert.Equal(30, Program.mac_len);
                Assert.Equal(new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x02 }, Program.mac_list[6..12]);
                Assert.Equal(0x05, Program.mac_list[29]);
            }
            finally
            {
                // Reload drops the setting changes made above, so later tests see the saved
                // values.
                Settings.Default.Reload();
            }
        }
    }
}
