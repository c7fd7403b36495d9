/*
 * Starts the single server that every test uses, once per process, in the same way that Program
 * starts it. Start loads the real properties file found above the test output folder, adds a room
 * 3 after a gap in the ids, loads the rooms and adds GuideBot; the clients reach it on the port
 * read from those properties. The started flag relies on the serial test runs that the assembly
 * attribute turns on.
 */
using System;
using System.IO;
using Mobiles;
using Mobiles.Rooms;
using ParticleFramework;
using ParticleFramework.Storage;
using Xunit;

// Every test talks to one server, started once in this process the way Program starts it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mobiles.Tests
{
    static class TestServer
    {
        private static bool started;

        public static string PropertiesPath
        {
            get
            {
                string folder = AppContext.BaseDirectory;
                // The search climbs from the test output folder one parent at a time until it
                // finds particle.properties.
                while (!File.Exists(Path.Combine(folder, "particle.properties")))
                    folder = Path.GetDirectoryName(folder);
                return Path.Combine(folder, "particle.properties");
            }
        }

        public static int Port
        {
            // The port comes from the loaded properties, so it is only valid after Initialize has
            // run.
            get { return Convert.ToInt32(Particle.properties.Get("port")); }
        }

        public static void Start()
        {
            if (started)
                return;
            Assert.True(Particle.Initialize(PropertiesPath, new MobilesPackets()));
            // room 3 comes after a gap in the room ids
            DBManager.database.noCommand("INSERT IGNORE INTO `rooms` SELECT 3, 'terrace', `maxusers`, 2, `doorx`, `doory`, `doorz`, '1 chair 3 2 2 1', `heightmap` FROM `rooms` WHERE `id` = 1");
            // Rooms are loaded after the insert, so room 3 is included.
            RoomLoader.initializeRooms();
            RoomManager.roomBots.Add(new Bot("GuideBot"));
            started = true;
        }
    }
}
