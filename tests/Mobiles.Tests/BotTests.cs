/*
 * Checks the guide bot against a live server through real client sockets. The first test waits for
 * one of the bot's timed chat lines and checks that its new walking goal is one of three fixed
 * points; the second asks for a drink by chat and follows the status lines through giving,
 * carrying and dropping; the third checks the bot's reply about a user's last visit. Every test
 * reads the bot as RoomManager.roomBots[0], which TestServer.Start adds.
 */
using System;
using Mobiles.Rooms;
using Xunit;

namespace Mobiles.Tests
{
    public class BotTests
    {
        [Fact]
        public void GuideBotSaysItsLinesAndWalksItsRoute()
        {
            using (TestClient client = TestClient.Registered())
            {
                // a line and a new goal come every 25 seconds
                string line = client.Expect("CHAT\rGuideBot ", 30);
                // The spoken text after the prefix has to be one of the bot's configured lines.
                Assert.Contains(line.Substring("CHAT\rGuideBot ".Length), RoomManager.roomBots[0].botShouts);
                Bot bot = RoomManager.roomBots[0];
                int x = bot.userObject.GoalX, y = bot.userObject.GoalY;
                // The goal has to be (9, 2), three cells right of the bot's start, or its start
                // itself.
                Assert.Contains(x + "," + y, new[] { "9,2", (bot.startX + 3) + "," + bot.startY, bot.startX + "," + bot.startY });
                // while a drink is handed over the bot keeps its goal and may stand on it already
                if (bot.userObject.X != x || bot.userObject.Y != y)
                    client.Expect("STATUS \rGuideBot!" + x + "-" + y + "-", 5);
            }
        }

        [Fact]
        public void BeerIsGivenAndCanBeDropped()
        {
            using (TestClient client = TestClient.Registered())
            {
                client.Send("CHAT a beer please");
                // Two status lines follow: the bot's, with "gived Beer", and then the requester's,
                // with "carryd Beer".
                client.Expect(packet => packet.StartsWith("STATUS \rGuideBot!") && packet.Contains("gived Beer"));
                client.Expect(packet => packet.StartsWith("STATUS \r" + client.Name + "!") && packet.Contains("carryd Beer"));
                client.Send("DROPDRINK");
                // The exact match shows that the drink suffix is gone and the user is back at the
                // door, (8, 1), with the plain status.
                client.Expect(packet => packet == "STATUS \r" + client.Name + "!8-1-0-1-1.");
            }
        }

        [Fact]
        public void LastVisitIsAnswered()
        {
            using (TestClient visitor = TestClient.Registered())
            using (TestClient client = TestClient.Registered())
            {
                // The visitor's name sits between the two words of the chat line that the bot
                // reacts to.
                client.Send("CHAT koska " + visitor.Name + " viimeksi");
                string answer = client.Expect("CHAT\rGuideBot " + visitor.Name + " last visited on ");
                // The visitor has just registered, so the date after " on " has to be today's, in
                // d/M/yyyy form.
                Assert.StartsWith(string.Format("{0:d/M/yyyy}", DateTime.Now), answer.Substring(answer.IndexOf(" on ") + 4));
            }
        }
    }
}
