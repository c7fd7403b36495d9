/*
 * Checks how chat, shout and whisper lines spread over the room. Each test registers its clients
 * into room 1 and reads the framed replies through TestClient.Expect, while the whisper test also
 * collects everything a bystander gets for a second to show that the line never reaches it.
 */
using Xunit;

namespace Mobiles.Tests
{
    public class ChatTests
    {
        [Fact]
        public void ChatReachesTheRoomWithoutFramingCharacters()
        {
            using (TestClient listener = TestClient.Registered())
            using (TestClient speaker = TestClient.Registered())
            {
                // The '#' is stripped before sending, because the server frames its own packets
                // with '#'.
                speaker.Send("CHAT hello #world");
                listener.Expect("CHAT\r" + speaker.Name + " hello world");
                // The speaker gets its own chat line back too.
                speaker.Expect("CHAT\r" + speaker.Name + " hello world");
            }
        }

        [Fact]
        public void ShoutReachesTheRoom()
        {
            using (TestClient listener = TestClient.Registered())
            using (TestClient speaker = TestClient.Registered())
            {
                speaker.Send("SHOUT hey");
                listener.Expect("SHOUT\r" + speaker.Name + " hey");
            }
        }

        [Fact]
        public void WhisperReachesOnlyTheTargetAndTheSpeaker()
        {
            using (TestClient bystander = TestClient.Registered())
            using (TestClient target = TestClient.Registered())
            using (TestClient speaker = TestClient.Registered())
            {
                speaker.Send("WHISPER " + target.Name + " psst");
                string line = "WHISPER\r" + speaker.Name + " " + target.Name + " psst";
                speaker.Expect(line);
                target.Expect(line);
                // Read gathers whatever arrives within one second, so the line has to be missing
                // from that whole list.
                Assert.DoesNotContain(line, bystander.Read(1));
            }
        }
    }
}
