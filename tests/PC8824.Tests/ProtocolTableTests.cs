using PC8824.Utils;
using Xunit;

namespace PC8824.Tests
{
    public class ProtocolTableTests
    {
        /// <summary>
        /// ekt_decode cannot load here (it holds WPF buttons), so this takes its two rules on the
        /// tables: encode_data sends encode[index &amp; 7, v], XORed with 0x5A when index &amp; 8;
        /// decode_string XORs back when index &amp; 8, then looks up decode[index &amp; 7, b].
        /// </summary>
        [Fact]
        public void DecodeUndoesEncodeForEveryIndexAndByte()
        {
            for (int index = 0; index < 16; index++)
            {
                for (int v = 0; v < 256; v++)
                {
                    byte wire = Constants.encode[index & 7, v];
                    if ((index & 8) != 0)
                    {
                        wire = (byte)(wire ^ 0x5A);
                    }

                    byte back = wire;
                    if ((index & 8) != 0)
                    {
                        back ^= 90;
                    }
                    Assert.Equal(v, Constants.decode[index & 7, back]);
                }
            }
        }
    }
}
