using System.Linq;
using System.Text;
using Newtonsoft.Json;
using PC8824.Model;
using PC8824.Utils;
using Xunit;

namespace PC8824.Tests
{
    /// <summary>
    /// SocketUtils.ReceivedCallBack itself reaches MainWindow and cannot load here; this takes its
    /// steps on one read: ASCII, Trim, SpiltString, then one MessageModel per part.
    /// </summary>
    public class ReceiveTests
    {
        [Fact]
        public void OneReadWithTwoMessagesGivesBothMessages()
        {
            byte[] read = Encoding.ASCII.GetBytes("{\"evt\":\"LINKID\",\"info\":\"0004A1B2C3D4\"}\0{\"evt\":\"EKTCMD\",\"info\":\"01020304\"}\0");

            string[] parts = StringUtils.SpiltString(Encoding.ASCII.GetString(read, 0, read.Length).Trim());
            MessageModel[] messages = parts.Select(JsonConvert.DeserializeObject<MessageModel>).ToArray();

            Assert.Equal(2, messages.Length);
            Assert.Equal(("LINKID", "0004A1B2C3D4"), (messages[0].evt, messages[0].info));
            Assert.Equal(("EKTCMD", "01020304"), (messages[1].evt, messages[1].info));
        }
    }
}
