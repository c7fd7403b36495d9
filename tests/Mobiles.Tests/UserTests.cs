/*
 * Checks login, registration, profile update and simple user actions on a live server. Each test
 * usually registers a user first, disposes it to log out, and then logs in again on a new
 * connection to look at what the server sends; the later tests check the status lines that
 * dancing, stopping and turning produce. Several tests show that logging in again as the same user
 * closes the earlier connection.
 */
using Xunit;
using Mobiles.Users;

namespace Mobiles.Tests
{
    public class UserTests
    {
        [Fact]
        public void LoginEntersRoomOne()
        {
            string name;
            // Disposing sends GOAWAY, so the user is logged out before the next login.
            using (TestClient registered = TestClient.Registered())
                name = registered.Name;

            using (TestClient client = new TestClient())
            {
                client.Send("LOGIN " + name + " wrong");
                // A wrong password gets an error and the connection stays open, so the correct
                // login can follow on it.
                client.Expect("ERROR login in");
                client.Send("LOGIN " + name + " pw");
                // The map text starts with a row of x cells, and the next row has an x at each end
                // with zeros between.
                Assert.StartsWith("HEIGHTMAP xxxxxxxxxxxx\nx0000000000x", client.Expect("HEIGHTMAP"));
                Assert.Contains("table 4 4", client.Expect("OBJECTS 1\r"));
                // The user list already holds the bot when the user enters the room.
                Assert.Contains("\rGuideBot!", client.Expect("USERS"));
            }
            using (TestClient client = new TestClient())
            {
                // The two spaces give an empty name, and the server closes the connection.
                client.Send("LOGIN  pw");
                Assert.True(client.WaitClosed());
            }
        }

        [Fact]
        public void InfoRetrieveThenLoginKeepsTheBot()
        {
            string name;
            using (TestClient registered = TestClient.Registered())
                name = registered.Name;

            using (TestClient client = new TestClient())
            {
                client.Send("INFORETRIEVE " + name + " pw");
                // The user object line begins with the name and the password, separated by '!'.
                Assert.StartsWith("USEROBJECT\r" + name + "!pw!", client.Expect("USEROBJECT"));
                client.Send("LOGIN " + name + " pw");
                // Asking for user info before logging in must not remove the bot from the list
                // sent at login.
                Assert.Contains("\rGuideBot!", client.Expect("USERS"));
            }
        }

        [Fact]
        public void SecondLoginEndsTheFirstSession()
        {
            using (TestClient first = TestClient.Registered())
            using (TestClient second = new TestClient())
            {
                second.Send("LOGIN " + first.Name + " pw");
                second.Expect("USERS");
                // The first connection is closed and only one session for that name is left in
                // Handler.clientObjects.
                Assert.True(first.WaitClosed());
                Assert.Single(Handler.clientObjects, user => user.username == first.Name);
            }
        }

        [Fact]
        public void RegisterRefusesTakenNameOrEmail()
        {
            using (TestClient first = TestClient.Registered())
            using (TestClient client = new TestClient())
            {
                // The name is already taken, while the email is a new one.
                client.Send("REGISTER " + first.Name + " pw other@test 1/1/1 a b Male c 20 x");
                client.Expect("ERROR That username or email is already registered!");
                // Here the name is new and the email is the one the first user registered.
                client.Send("REGISTER other" + first.Name + " pw " + first.Name + "@test 1/1/1 a b Male c 20 x");
                client.Expect("ERROR That username or email is already registered!");
            }
        }

        [Fact]
        public void UpdateIsSavedUnlessTheEmailIsAnotherUsers()
        {
            using (TestClient other = TestClient.Registered())
            using (TestClient client = TestClient.Registered())
            {
                // UPDATE carries no username and applies to the logged-in user; this email belongs
                // to the other user.
                client.Send("UPDATE pw " + other.Name + "@test 1/1/1 a b Male c 20 x");
                client.Expect("ERROR That email is already registered!");
                client.Send("UPDATE newpw new" + client.Name + "@test 2/3/4 a b Female c 33 a new mission");
                // UPDATE has no answer: the next packet's answer shows that it is done
                client.Send("DISCOSTART");
                client.Expect("SPOTTY1");

                using (TestClient again = new TestClient())
                {
                    again.Send("INFORETRIEVE " + client.Name + " newpw");
                    // The line read back shows that the new password, email, date and number
                    // fields and mission were all stored.
                    Assert.Equal("USEROBJECT\r" + client.Name + "!newpw!new" + client.Name + "@test!2-3-433!a new mission", again.Expect("USEROBJECT"));
                    // a login of the same user ends the earlier session
                    Assert.True(client.WaitClosed());
                }
            }
        }

        [Fact]
        public void DanceAndStopDance()
        {
            using (TestClient client = TestClient.Registered())
            {
                client.Send("Dance");
                // Dancing adds "dance.." after the status fields, which stay at the door values.
                client.Expect("STATUS \r" + client.Name + "!8-1-0-1-1.dance..");
                client.Send("STOP dance");
                // An exact match is needed, because the dancing status also starts with this text.
                client.Expect(packet => packet == "STATUS \r" + client.Name + "!8-1-0-1-1.");
            }
        }

        [Fact]
        public void LookToTurnsTheUser()
        {
            using (TestClient client = TestClient.Registered())
            {
                client.Send("LOOKTO 8 4");
                // Only the fourth field changes, from 1 at the door to 4.
                client.Expect("STATUS \r" + client.Name + "!8-1-0-4-1.");
            }
        }

        [Fact]
        public void DiscoStartSendsTheLights()
        {
            using (TestClient client = TestClient.Registered())
            {
                client.Send("DISCOSTART");
                // Both spotlights are reported off and the disco ball on.
                client.Expect("SPOTTY1 off");
                client.Expect("SPOTTY2 off");
                client.Expect("DISCOBALL on");
            }
        }
    }
}
