/*
 * Checks startup failures and how rooms are found by id. Particle.Initialize has to return false
 * for a properties file that can't be read and for a wrong database password, while the last test
 * starts the shared server and reads room 3, which TestServer inserts after a gap in the ids.
 */
using System.IO;
using Mobiles;
using Mobiles.Rooms;
using ParticleFramework;
using Xunit;

namespace Mobiles.Tests
{
    public class StartupTests
    {
        [Fact]
        public void SettingsFileThatCantBeReadIsRefused()
        {
            // The folder doesn't exist, so reading the file fails.
            Assert.False(Particle.Initialize(Path.Combine(Path.GetTempPath(), "missing", "particle.properties"), new MobilesPackets()));
        }

        [Fact]
        public void WrongDatabasePasswordFails()
        {
            string properties = Path.GetTempFileName();
            // Putting "wrong" after "db.pass=" puts it in front of whatever password the real file
            // holds.
            File.WriteAllText(properties, File.ReadAllText(TestServer.PropertiesPath).Replace("db.pass=", "db.pass=wrong"));
            Assert.False(Particle.Initialize(properties, new MobilesPackets()));
            File.Delete(properties);
        }

        [Fact]
        public void RoomAfterAGapInTheIdsIsFoundByItsId()
        {
            TestServer.Start();
            // Looking up by key 3 gives the room with id 3, not the third room loaded.
            Assert.Equal("terrace", RoomManager.roomData[3][0]);
            // The seat value comes from the "1 chair 3 2 2 1" object string that TestServer
            // inserts for room 3.
            Assert.Equal(1, RoomManager.seatMaps[3][3, 2]);
        }
    }
}
