/*
 * Keeps all room state in static tables and moves clients between rooms. parseHeightmap and
 * RoomLoader fill the tables once per room. toRoom later reads them by room id to send the
 * heightmap, objects and user list and to place the user at the door. A background thread moves
 * every user every half second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using ParticleFramework;
using ParticleFramework.Communication;
using ParticleFramework.Storage;

using Mobiles.Users;

using Mobiles.Pathfinding;

namespace Mobiles.Rooms
{
    class RoomManager
    {
        /// <summary>
        /// Holds three entries per room: the click map under the integer id, the byte map under id
        /// + "_byte" and the raw heightmap under id + "_text".
        /// </summary>
        public static Hashtable roomMaps = new Hashtable();
        /// <summary>
        /// Each parseHeightmap call replaces this; the per-room copies are kept in seatMaps.
        /// </summary>
        public static int[,] seatMap;

        public static Hashtable mPathFinder = new Hashtable();

        public static List<string[]> roomData;
        public static List<int[,]> seatMaps;
        public static List<Bot> roomBots = new List<Bot>();

        public static Thread roomStatusThread;

        public static string spotLight1Follow = "";
        public static string spotLight2Follow = "";
        public static string spotLight1Moveto = "0";
        public static string spotLight2Moveto = "0";
        public static string spotLight1Status = "off";
        public static string spotLight2Status = "off";
        public static string discoBallStatus = "on";
        public static string roomCol = "";

        /// <summary>
        /// Does nothing when the client is already in roomID. Otherwise the room must exist in the
        /// rooms table, and the database client is closed on both branches.
        /// </summary>
        public static void toRoom(int roomID, TcpClient client) {
            Log.Info("Client " + client.index + "  " + roomID);
            if (client.userObject.roomID != roomID) // may cause problems!
            {
                Log.Info("Client " + client.index + " going to public room " + roomID);
                if (DBManager.database.getString("SELECT COUNT(*) FROM `rooms` WHERE `id` = '" + roomID + "';") != "0") {
                    DBManager.database.closeClient();
                    if (client.userObject.roomID > 0)
                        client.userObject.leaveRoom();
                    client.sendData("HEIGHTMAP " + roomMaps[roomID + "_text"].ToString());
                    // roomData is indexed directly by room id; slots without a room hold null.
                    client.sendData("OBJECTS " + Convert.ToInt32(roomData[roomID][2]) + '\r' + roomData[roomID][6]);
                    // Columns 3 to 5 hold doorx, doory and doorz, so the user starts at the door.
                    client.userObject.toRoom(roomID, Convert.ToInt32(roomData[roomID][3]), Convert.ToInt32(roomData[roomID][4]), Convert.ToInt32(roomData[roomID][5]));
                    sendUserList(client);
                }
                else {
                    DBManager.database.closeClient();
                    client.sendData("ER You have an invalid SSO ticket. Please re-login and then reload.");
                }
            }
        }

        public static void setupThreads() {
            roomStatusThread = new Thread(new ThreadStart(roomStatusUpdate));
            roomStatusThread.IsBackground = true;
            roomStatusThread.Start();
        }

        /// <summary>
        /// For each spotlight, follow takes precedence over moveto, and a moveto of "0" adds
        /// nothing. With the defaults this returns "SPOTTY1 off###SPOTTY2 off###DISCOBALL on".
        /// </summary>
        public static string buildDiscoPackets() {
            string disco = "SPOTTY1 " + spotLight1Status;

            if (spotLight1Follow != "")
                disco += "###SPOTTY1 follow " + spotLight1Follow;
            else if (spotLight1Moveto != "0")
                disco += "###SPOTTY1 " + spotLight1Moveto;

            string disco2 = "###SPOTTY2 " + spotLight2Status;
            if (spotLight2Follow != "")
                disco2 += "###SPOTTY2 follow " + spotLight2Follow;
            else if (spotLight2Moveto != "0")
                disco2 += "###SPOTTY2 " + spotLight2Moveto;

            if(roomCol != "")
                disco2 += "###ROOMCOL " + roomCol;

            return disco + disco2 + "###DISCOBALL " + discoBallStatus;
        }

        public static void moveUser(TcpClient client, int _x, int _y) {
            client.userObject.moveTo(_x, _y);
        }

        /// <summary>
        /// Runs forever on the background thread: it calls moveSelfOnThread on each entry of
        /// Handler.clientObjects, then sleeps 500 ms.
        /// </summary>
        private static void roomStatusUpdate() {
            while (true) {
                foreach (UserObject userObject in Handler.clientObjects.ToArray()){
                    userObject.moveSelfOnThread();
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Lists only the other users in the client's room, which are told apart by username. Two
        /// others give "USERS\r" followed by each one's ToString and a \r.
        /// </summary>
        public static void sendUserList(TcpClient client) {
            string data = "USERS" + '\r';
            string statusData = "STATUS ";
            foreach (UserObject userObject in Handler.clientObjects) {
                if (userObject.roomID == client.userObject.roomID) {
                    if (userObject.username != client.userObject.username) {
                        data += userObject.ToString() + '\r';
                        statusData += userObject.ToStatus() + '\r';
                    }
                }
            }
            client.sendData(data);
        }

        public static void parseHeightmap(int roomID, string heightmap) {
            string[] lines = heightmap.Split('\n');
            int lengthX = lines[0].Length-1;
            int lengthY = lines.Length-1;
            string[,] clickMap = new string[lengthX+1, lengthY+1];
            bool[,] hasUser = new bool[lengthX+1, lengthY+1];
            byte[,] byteMap = new byte[1+lengthX+1, 1+lengthY+1];
            seatMap = new int[lengthX + 2, lengthY + 2];

            // Rows 1 to lengthY start walkable (1) with no seat (-1), while row 0 keeps 0.
            for (int _x = 0; _x <= lengthX; _x++)
            {
                for (int _y = 1; _y <= lengthY; _y++)
                {
                    byteMap[_x, _y] = 1;
                    seatMap[_x, _y] = -1;
                }
            }

            // Cells marked x are blocked at (x+1, y), where other marks are stored in clickMap.
            for (int _x = 0; _x < lengthX; _x++)
            {
                for (int _y = 1; _y < lengthY; _y++)
                {
                    // For the lines "000", "0x0", "000", lengthX and lengthY are 2. Only columns 0
                    // and 1 of row 1 are read, giving clickMap[1,1] = "0" and byteMap[2,1] = 0.
                    string thisMark = lines[_y].Substring(_x, 1);
                    if (thisMark.ToLower() == "x")
                    {
                        byteMap[_x + 1, _y] = 0;
                    }
                    else
                    {
                        clickMap[_x+1, _y] = thisMark;
                    }
                }
            }
            // RoomLoader pads seatMaps with null up to the room id, so its index equals the room id.
            seatMaps.Add(seatMap);
            // Hashtable.Add throws when the key is already present, so parsing the same room id
            // twice fails here.
            roomMaps.Add(roomID, clickMap);
            roomMaps.Add(roomID + "_byte", byteMap);
            roomMaps.Add(roomID + "_text", heightmap);
            mPathFinder.Add(roomID, new PathFinder(byteMap));
            
        }

    }
}
