/*
 * Checks walking and the room 1 heightmap. A Move request should produce step status lines that go
 * around the wall, a goal inside the wall should leave the user standing at the door, and the byte
 * map should mark the wall cell blocked and the cell above it open. The second test reads the
 * server's user objects directly, so it depends on the server running in the same process.
 */
using System.Linq;
using System.Threading;
using Mobiles.Rooms;
using Mobiles.Users;
using Xunit;

namespace Mobiles.Tests
{
    public class WalkTests
    {
        [Fact]
        public void WalkGoesAroundTheWall()
        {
            using (TestClient client = TestClient.Registered())
            {
                // the door (8, 1) is above the wall at (7..10, 3); (8, 5) is below it
                client.Send("Move 8 5");
                string status = "STATUS \r" + client.Name + "!";
                // Each step status is cut after the name and split on '-', so step[0] is x and
                // step[1] is y.
                var steps = client.Read(4).Where(packet => packet.StartsWith(status)).Select(packet => packet.Substring(status.Length).Split('-')).ToList();
                // Four steps from (8, 1) to (8, 5) around the wall need diagonal moves, for
                // example (7, 2), (6, 3), (7, 4) and (8, 5).
                Assert.Equal(4, steps.Count);
                // No step may land on row 3 at x from 7 to 10.
                Assert.DoesNotContain(steps, step => step[1] == "3" && int.Parse(step[0]) >= 7 && int.Parse(step[0]) <= 10);
                Assert.Equal(new[] { "8", "5" }, steps.Last().Take(2));
            }
        }

        [Fact]
        public void GoalThatCantBeReachedIsDropped()
        {
            using (TestClient client = TestClient.Registered())
            {
                // (9, 3) lies in the wall and can't be reached.
                client.Send("Move 9 3");
                // The pause gives the server's walking time to run and drop the goal.
                Thread.Sleep(1500);
                UserObject user = Handler.clientObjects.ToArray().First(u => u.username == client.Name);
                // Both the position and the goal have to stay at the door (8, 1).
                Assert.Equal(new[] { 8, 1, 8, 1 }, new[] { user.X, user.Y, user.GoalX, user.GoalY });
            }
        }

        [Fact]
        public void HeightmapBlocksTheWallCell()
        {
            TestServer.Start();
            // The map is indexed [x, y], with 0 for a blocked cell and 1 for an open one.
            byte[,] map = (byte[,])RoomManager.roomMaps["1_byte"];
            // column 7 of line 3 is an x: cell (8, 3)
            Assert.Equal(0, map[8, 3]);
            // The cell just above the wall, (8, 2), is open.
            Assert.Equal(1, map[8, 2]);
        }
    }
}
