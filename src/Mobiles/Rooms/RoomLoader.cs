/*
 * Loads every room row at startup and fills RoomManager's per-room lists so that a room's id is
 * its index in both roomData and seatMaps. The room status thread is started before the first row
 * is read.
 */
using System;
using System.Collections.Generic;
using ParticleFramework;
using ParticleFramework.Storage;

namespace Mobiles.Rooms
{
    class RoomLoader
    {
        public static void initializeRooms() {
            // The highest id only sets the initial capacity of the lists, which can still grow
            // past it.
            int amount = Convert.ToInt32(DBManager.database.getString("SELECT `id` FROM `rooms` ORDER BY `id` DESC LIMIT 1" ));
            // The rows must come in ascending id order, because the padding below only appends
            // slots and cannot fill earlier ones.
            MySql.Data.MySqlClient.MySqlDataReader reader = DBManager.database.getCommand("SELECT * FROM `rooms` ORDER BY `id` ASC").ExecuteReader();
            RoomManager.roomData = new System.Collections.Generic.List<string[]>(amount);
            RoomManager.seatMaps = new System.Collections.Generic.List<int[,]>(amount);
            // Index 0 holds null so that room 1 lands at index 1.
            RoomManager.roomData.Add(null);
            RoomManager.seatMaps.Add(null);

            RoomManager.setupThreads();

            while (reader.Read()) {
                string[] data = new string[7]; // amount of required info for a room
                int id = Convert.ToInt32(reader["id"].ToString());
                // Ids with gaps get null slots, so that each id still indexes the lists directly.
                while (RoomManager.roomData.Count < id) {
                    RoomManager.roomData.Add(null);
                    RoomManager.seatMaps.Add(null);
                }
                data[0] = reader["layout"].ToString(); data[1] = reader["maxusers"].ToString(); data[2] = reader["decorid"].ToString();
                data[3] = reader["doorx"].ToString(); data[4] = reader["doory"].ToString(); data[5] = reader["doorz"].ToString();
                data[6] = reader["objects"].ToString();

                // This call must come first, because it appends this room's seat map and registers
                // the PathFinder that parseObjects reads.
                RoomManager.parseHeightmap(id, reader["heightmap"].ToString());
                ObjectManager.parseObjects(data[6], id, RoomManager.mPathFinder[id] as Pathfinding.PathFinder);

                RoomManager.roomData.Add(data);

                System.Console.WriteLine("\tInitialized room " + reader["id"].ToString() + " [" + data[0] + "]");
            }
            DBManager.database.closeClient();
        }
    }
}
