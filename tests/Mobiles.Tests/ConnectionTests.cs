/*
 * Covers the packet framing and how a connection ends. One test sends two packets in a single
 * write and then one packet in two writes, to show that the server splits and joins bytes by the
 * length header; another sends a header that isn't digits; the last checks that GOAWAY closes the
 * socket and tells the rest of the room.
 */
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace Mobiles.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void PacketsAreSplitByTheirLength()
        {
            using (TestClient client = TestClient.Registered())
            {
                // two packets in one write, the second with a two-byte character
                client.SendRaw(TestClient.Frame("DISCOSTART").Concat(TestClient.Frame("SHOUT é")).ToArray());
                // DISCOSTART is answered with the SPOTTY lines, which proves the first packet was
                // cut off at its own length.
                client.Expect("SPOTTY1 ");
                client.Expect("SHOUT\r" + client.Name + " é");

                // one packet in two writes
                byte[] packet = TestClient.Frame("SHOUT again");
                // Six bytes are the four header digits plus two body bytes; the pause makes it
                // likely that the server reads the packet in two parts.
                client.SendRaw(packet.Take(6).ToArray());
                Thread.Sleep(200);
                client.SendRaw(packet.Skip(6).ToArray());
                client.Expect("SHOUT\r" + client.Name + " again");
            }
        }

        [Fact]
        public void HeaderThatIsNotDigitsEndsTheConnection()
        {
            using (TestClient client = new TestClient())
            {
                // The first four bytes, "LOGI", are not digits, so the server has to drop the
                // connection.
                client.SendRaw(Encoding.ASCII.GetBytes("LOGIN x y"));
                Assert.True(client.WaitClosed());
            }
        }

        [Fact]
        public void GoawayTellsTheRoomAndCloses()
        {
            using (TestClient stays = TestClient.Registered())
            using (TestClient leaves = TestClient.Registered())
            {
                leaves.Send("GOAWAY");
                Assert.True(leaves.WaitClosed());
                // The user still in the room gets "@L" followed by the name of the user who left.
                stays.Expect("@L\r" + leaves.Name);
            }
        }
    }
}
