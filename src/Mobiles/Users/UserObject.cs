/*
 * Holds one connected user's profile, position and status keys, and sends packets to every user in
 * Handler.clientObjects with the same roomID, the sender included. Entering a room through toRoom
 * with coordinates fetches its PathFinder. moveTo sets a goal that each moveSelfOnThread call
 * approaches by one path step, and moves and looks broadcast ToStatus. Status keys sit in a
 * Hashtable under keys 0 to keyStackSize-1. Removals leave holes that scans skip, and leaveRoom
 * empties the table and resets the counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ParticleFramework.Communication;
using Mobiles.Rooms;
using Mobiles.Pathfinding;
using App.Analysis;

namespace Mobiles.Users
{
    class UserObject
    {
        public string username;
        public string Password;
        public string Email;
        public string Sex;
        public string Mission;

        public int Rank, Age, X, Y, Z, roomID, Pants, Shirt, Head;

        /// <summary>
        /// -1 means no goal until toRoom sets the goal to the entry cell.
        /// </summary>
        public int GoalX = -1, GoalY = -1;
        public int Rotation = 1, Scale = 1;

        private Hashtable keyStack = new Hashtable();
        /// <summary>
        /// This is the next Hashtable key to use. It counts slots ever filled rather than live
        /// entries, and only leaveRoom sets it back to 0.
        /// </summary>
        private int keyStackSize = 0;

        public TcpClient tcpClient;
        public bool dancing;
        public bool IsFlagged;

        private PathFinder room;
        public UserObject(string username, string password, string mission, string email, string sex,
            int pants, int shirt, int head, int rank, int age, TcpClient socket)
        {
            this.username = username;
            this.Password = password;
            this.Mission = mission;
            this.Email = email;
            this.Sex = sex;
            this.Pants = pants;
            this.Shirt = shirt;
            this.Head = head;
            this.Rank = rank;
            this.Age = age;
            this.tcpClient = socket;
        }
        public void Release()
        {
            // Leaving first, while username and roomID are still set, lets the leave packet reach
            // the old room under the right name.
            leaveRoom();
            Handler.clientObjects.Remove(this);
            this.tcpClient = null;
            this.Rank = 0;
            this.username = "";
        }
        public void leaveRoom()
        {
            // Snapping to the goal makes setCell act on the goal cell, even mid-walk. This needs
            // room to have been set by an earlier toRoom entry.
            X = GoalX;
            Y = GoalY;
            // The packet is sent before roomID is reset, so it reaches the room being left.
            String packetData = "@L" + "\r" + this.username;
            this.toRoom(packetData);
            this.ClearKeys();
            this.keyStackSize = 0;
            this.roomID = 0;
            this.room.setCell(X, Y, 1);
        }
        public void toRoom(String line)
        {
            // Looping over an array copy keeps the loop valid if the list changes while sending.
            // Released users, whose tcpClient is null, are skipped.
            foreach (UserObject user in Handler.clientObjects.ToArray())
            {
                if (user.roomID != this.roomID || user.tcpClient == null) continue;
                user.tcpClient.sendData(line);
            }
        }
        public void toRoom(string packet, bool flush)
        {
            foreach (UserObject user in Handler.clientObjects.ToArray())
            {
                if (user.roomID != this.roomID || user.tcpClient == null) continue;
                user.tcpClient.sendData(packet);
                if (flush)
                    user.tcpClient.Flush();
            }
        }
        public void toRoom(int id, int x, int y, int z)
        {
            // Position and goal start equal, so moveSelfOnThread stays idle until moveTo.
            GoalX = X = x;
            GoalY = Y = y;
            Z = z;
            roomID = id;
            Scale = 1;
            dancing = false;
            // as yields null for an entry that is not a PathFinder, and moveSelfOnThread then does
            // nothing.
            room = RoomManager.mPathFinder[roomID] as PathFinder;
            toRoom(StringTable.Decode("PŗɆ͐ђ") + '\r' + ToString());
        }
        public void SetState(int x, int y, int z, int scale)
        {
            // No goal is set and nothing is sent. If the goal differs from the new cell, the next
            // moveSelfOnThread walks back toward it.
            X = x;
            Y = y;
            Z = z;
            Scale = scale;
        }
        /// <summary>
        /// sets the goal that moveSelfOnThread walks to
        /// </summary>
        public void moveTo(int goalX, int goalY)
        {
            this.GoalX = goalX;
            this.GoalY = goalY;
        }
        public void stopAction(string key)
        {
            // This one key also clears dancing and strips a related prefix instead of the key
            // itself.
            if (key == StringTable.Decode("Aťɭ͡Ѥ"))
            {
                dancing = false;
                removeFromStatus(StringTable.Decode("aťɭ͡Ѥ"));
                return;
            }
            removeFromStatus(key);
        }
        /// <summary>
        /// removes the first key starting with the specified prefix
        /// </summary>
        public void removeFromStatus(string action)
        {
            int index = 0;
            while (index < keyStackSize)
            {
                if (keyStack[index] != null)
                {
                    if (keyStack[index].ToString().Split(new Char[] { ' ' }) != null)
                    {
                        // This is an ordinal prefix match on the stored text, and only the
                        // lowest-numbered match is removed.
                        if (keyStack[index].ToString().StartsWith(action, StringComparison.Ordinal))
                        {
                            keyStack.Remove(index);
                            return;
                        }
                    }
                }
                index++;
            }
        }
        public bool HasKeyWithPrefix(string key)
        {
            int index = 0;
            while (index < keyStackSize)
            {
                if (keyStack[index] != null)
                {
                    if (keyStack[index].ToString().Split(new Char[] { ' ' }) != null)
                    {
                        if (keyStack[index].ToString().StartsWith(key, StringComparison.Ordinal))
                            return true;
                    }
                }
                index++;
            }
            return false;
        }
        public void sendStatus()
        {
            toRoom("STATUS " + ToStatus());
        }
        public void lookTo(int x, int y)
        {
            // The user's own position is the first point, so at (5,5) looking at (3,7) Rotation
            // becomes 5.
            Rotation = IntervalComparer.CompareIntervals(X, Y, x, y);
            sendStatus();
        }
        /// <summary>
        /// takes one step of the room's path toward the goal; called every 500 ms for every user
        /// </summary>
        public void moveSelfOnThread()
        {
            try
            {
                if (roomID <= 0 || room == null || (X == GoalX && Y == GoalY))
                    return;
                List<PathFinderNode> path = room.FindPath(X, Y, GoalX, GoalY);
                // With no usable path the goal is reset to the current cell, so later ticks stop
                // retrying.
                if (path == null || path.Count < 2)
                {
                    moveTo(X, Y);
                    return;
                }
                // path[1] is taken as the next cell. The rotation is worked out before X and Y
                // change, so it faces the step being taken.
                Rotation = IntervalComparer.CompareIntervals(X, Y, path[1].X, path[1].Y);
                X = path[1].X;
                Y = path[1].Y;
                sendStatus();
            }
            catch (Exception e)
            {
                // The error is logged and not rethrown to the caller.
                ParticleFramework.Log.Error("Moving " + username + ": " + e.ToString());
            }
        }
        public void addToStatus(string key)
        {
            // Any key starting with the same first word is replaced, so adding "sit 2" first drops
            // a stored "sit 1.".
            removeFromStatus(key.Split(' ')[0]);
            keyStack.Add(keyStackSize, key + ".");
            keyStackSize++;
        }
        public void ClearKeys()
        {
            keyStack.Clear();
        }
        public string ToStatus()
        {
            // For user ann at 3,4,0 with Rotation 2, Scale 1 and key "sit 1", this gives
            // "\rann!3-4-0-2-1.sit 1..", since stored keys already end in a dot.
            string header = '\r' + username + "!" + X + "-" + Y + "-" + Z + "-" + Rotation + "-" + Scale + ".";
            header += returnStack();
            return header;
        }
        /// <summary>
        /// Returns the remaining stacks of the client
        /// </summary>
        private string returnStack()
        {
            string temp = "";
            int index = 0;
            while (index < keyStackSize)
            {
                if (keyStack[index] != null)
                    temp = temp + keyStack[index] + ".";
                else
                    keyStack.Remove(index);
                index++;
            }
            return temp;
        }
        public override string ToString()
        {
            return this.username + "!" + this.Pants + "-" + this.Shirt + "-" + this.Head + "!" + this.X + "!" + this.Y + "!" + this.Z + "!" + this.Mission;
        }
        public string ToPrivate()
        {
            string mode;
            if (Sex.Equals("L"))
                mode = StringTable.Decode("IŢɮͤ");
            else
                mode = "";
            // Sex must not be null. The extra text for "L" sits directly before Age, with no
            // separator.
            return username + "!" + Password + "!" + Email + "!" + Pants + "-" + Shirt + "-" + Head + mode + Age + "!" + Mission;
        }
    }
}
