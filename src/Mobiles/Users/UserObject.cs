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
        public string Group;
        public string Category;
        public string Mode;
        public string Note;

        public int Priority, Weight, StartA, StartB, Step, roomID, Code, Rank, Tier;

        public int OffsetA = -1, OffsetB = -1;
        public int Relation = 1, Scale = 1;

        private Hashtable keyStack = new Hashtable();
        private int keyStackSize = 0;

        public TcpClient tcpClient;
        public bool dancing;
        public bool IsFlagged;

        private PathFinder room;
        public UserObject(string username, string password, string email, string name, string look,
            int online_status, int pixels, int last_online, int vip_rank, int roomid, TcpClient socket)
        {
            this.username = username;
            this.Group = password;
            this.Note = email;
            this.Category = name;
            this.Mode = look;
            this.Code = online_status;
            this.Rank = pixels;
            this.Tier = last_online;
            this.Priority = vip_rank;
            this.Weight = roomid;
            this.tcpClient = socket;
        }
        public void Release()
        {
            leaveRoom();
            Handler.clientObjects.Remove(this);
            this.tcpClient = null;
            this.Priority = 0;
            this.username = "";
        }
        public void leaveRoom()
        {
            StartA = OffsetA;
            StartB = OffsetB;
            String packetData = "@L" + "\r" + this.username;
            this.toRoom(packetData);
            this.ClearKeys();
            this.keyStackSize = 0;
            this.roomID = 0;
            this.room.setCell(StartA, StartB, 1);
        }
        public void toRoom(String line)
        {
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
        public void toRoom(int slot, int startA, int startB, int step)
        {
            OffsetA = StartA = startA;
            OffsetB = StartB = startB;
            Step = step;
            roomID = slot;
            Scale = 1;
            dancing = false;
            room = RoomManager.mPathFinder[roomID] as PathFinder;
            toRoom(StringTable.Decode("PŗɆ͐ђ") + '\r' + ToString());
        }
        public void SetState(int startA, int startB, int step, int scale)
        {
            StartA = startA;
            StartB = startB;
            Step = step;
            Scale = scale;
        }
        /// <summary>
        /// sets both offsets
        /// </summary>
        public void moveTo(int offsetA, int offsetB)
        {
            this.OffsetA = offsetA;
            this.OffsetB = offsetB;
        }
        public void stopAction(string key)
        {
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
            Relation = IntervalComparer.CompareIntervals(StartA, StartB, x, y);
            sendStatus();
        }
        /// <summary>
        /// takes one step of the room's path toward the offsets; called every 500 ms for every user
        /// </summary>
        public void moveSelfOnThread()
        {
            try
            {
                if (roomID <= 0 || room == null || (StartA == OffsetA && StartB == OffsetB))
                    return;
                List<PathFinderNode> path = room.FindPath(StartA, StartB, OffsetA, OffsetB);
                if (path == null || path.Count < 2)
                {
                    moveTo(StartA, StartB);
                    return;
                }
                Relation = IntervalComparer.CompareIntervals(StartA, StartB, path[1].X, path[1].Y);
                StartA = path[1].X;
                StartB = path[1].Y;
                sendStatus();
            }
            catch (Exception e)
            {
                ParticleFramework.Log.Error("Moving " + username + ": " + e.ToString());
            }
        }
        public void addToStatus(string key)
        {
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
            string header = '\r' + username + "!" + StartA + "-" + StartB + "-" + Step + "-" + Relation + "-" + Scale + ".";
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
            return this.username + "!" + this.Code + "-" + this.Rank + "-" + this.Tier + "!" + this.StartA + "!" + this.StartB + "!" + this.Step + "!" + this.Note;
        }
        public string ToPrivate()
        {
            string mode;
            if (Mode.Equals("L"))
                mode = StringTable.Decode("IŢɮͤ");
            else
                mode = "";
            return username + "!" + Group + "!" + Category + "!" + Code + "-" + Rank + "-" + Tier + mode + Weight + "!" + Note;
        }
    }
}
