using System;
using System.Collections;
using System.Collections.Generic;
using App.Networking;
using App.Feeds;
using App.Analysis;

namespace App.Records
{
    class Route
    {
        public string Name;
        public string Group;
        public string Category;
        public string Mode;
        public string Note;

        public int Priority, Weight, StartA, StartB, Step, Slot, Code, Rank, Tier;

        public int OffsetA = -1, OffsetB = -1;
        public int Relation = 1, Scale = 1;

        private Hashtable keyStack = new Hashtable();
        private int keyStackSize = 0;

        public Client Peer;
        public bool IsActive;
        public bool IsFlagged;

        private ItemDefinition room;
        public Route(string username, string password, string email, string name, string look,
            int online_status, int pixels, int last_online, int vip_rank, int roomid, Client socket)
        {
            this.Name = username;
            this.Group = password;
            this.Note = email;
            this.Category = name;
            this.Mode = look;
            this.Code = online_status;
            this.Rank = pixels;
            this.Tier = last_online;
            this.Priority = vip_rank;
            this.Weight = roomid;
            this.Peer = socket;
        }
        public void Release()
        {
            Close();
            RecordManager.Records.Remove(this);
            this.Peer = null;
            this.Priority = 0;
            this.Name = "";
        }
        public void Close()
        {
            StartA = OffsetA;
            StartB = OffsetB;
            String packetData = "@L" + "\r" + this.Name;
            this.Broadcast(packetData);
            this.ClearKeys();
            this.keyStackSize = 0;
            this.Slot = 0;
            this.room.updateMap(StartA, StartB, 1);
        }
        public void Broadcast(String line)
        {
            foreach (Route user in RecordManager.Records)
            {
                if (user.Slot != this.Slot || user.Peer == null) continue;
                user.Peer.Send(line);
            }
        }
        public void Broadcast(string packet, bool flush)
        {
            foreach (Route user in RecordManager.Records)
            {
                if (user.Slot != this.Slot || user.Peer == null) continue;
                user.Peer.Send(packet);
                if (flush)
                    user.Peer.Flush();
            }
        }
        public void Initialize(int slot, int startA, int startB, int step)
        {
            OffsetA = StartA = startA;
            OffsetB = StartB = startB;
            Step = step;
            Slot = slot;
            Scale = 1;
            IsActive = false;
            room = SessionManager.ItemLookup[Slot] as ItemDefinition;
            Broadcast(StringTable.Decode("PŗɆ͐ђ") + '\r' + ToString());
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
        public void SetRange(int offsetA, int offsetB)
        {
            this.OffsetA = offsetA;
            this.OffsetB = offsetB;
        }
        public void Assign(string key)
        {
            if (key == StringTable.Decode("Aťɭ͡Ѥ"))
            {
                IsActive = false;
                RemoveKeysWithPrefix(StringTable.Decode("aťɭ͡Ѥ"));
                return;
            }
            RemoveKeysWithPrefix(key);
        }
        /// <summary>
        /// removes the first key starting with the specified prefix
        /// </summary>
        public void RemoveKeysWithPrefix(string action)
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
        public void Publish()
        {
            Broadcast(BuildHeader());
        }
        public void Evaluate(int x, int y)
        {
            Relation = IntervalComparer.CompareIntervals(StartA, StartB, x, y);
            Publish();
        }
        public void AddKey(string key)
        {
            RemoveKeysWithPrefix(key.Split(' ')[0]);
            keyStack.Add(keyStackSize, key + ".");
            keyStackSize++;
        }
        public void ClearKeys()
        {
            keyStack.Clear();
        }
        public string BuildHeader()
        {
            string header = '\r' + Name + "!" + StartA + "-" + StartB + "-" + Step + "-" + Relation + "-" + Scale + ".";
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
            return this.Name + "!" + this.Code + "-" + this.Rank + "-" + this.Tier + "!" + this.StartA + "!" + this.StartB + "!" + this.Step + "!" + this.Note;
        }
        public string BuildRecord()
        {
            string mode;
            if (Mode.Equals("L"))
                mode = StringTable.Decode("IŢɮͤ");
            else
                mode = "";
            return Name + "!" + Group + "!" + Category + "!" + Code + "-" + Rank + "-" + Tier + mode + Weight + "!" + Note;
        }
    }
}
