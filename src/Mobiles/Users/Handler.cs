/*
 * Manages user accounts in the users table and the in-memory list of logged-in users. login checks
 * the name and password with a count query, stamps the last visit and builds a UserObject through
 * newObject. It then disconnects other connections under the same name, stores the object on the
 * client and in clientObjects, and either enters room 1 or sends the private data. registerUser
 * and updateUser parse space-separated packets, normalise clothing values and check for taken
 * names or emails before writing. toAll and toUser send text to every listed user or to those with
 * a matching name.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using ParticleFramework.Communication;
using ParticleFramework.Storage;
using Mobiles.Users;
using Mobiles.Rooms;
using Mobiles.Security;

namespace Mobiles.Users
{
    static class Handler
    {
        /// <summary>
        /// login either overwrites the slot at client.index plus botCount or appends. Positions
        /// therefore need not match client indices.
        /// </summary>
        public static List<UserObject> clientObjects = new List<UserObject>();
        public static int botCount = 0;

        public static void login(string username, string password, TcpClient client, bool sendUserObject)
        {
            // An empty name or the one reserved name is only disconnected. The next check skips
            // the rest of login for both.
            if (username == "" || username.ToLower() == "jdoe")
            {
                client.Disconnect();
            }

            if (username != "" && username.ToLower() != "jdoe")
            {
                ParticleFramework.Log.Info("Client " + client.index + " logging in with username: " + username);
                // Parameterised count of rows with this exact name and password. Any result other
                // than "0" counts as a match.
                MySqlCommand loginCommand = DBManager.database.getCommand("SELECT COUNT(*) FROM `users` WHERE `name` = @name AND `password` = @password");
                loginCommand.Parameters.AddWithValue("@name", username);
                loginCommand.Parameters.AddWithValue("@password", password);
                if (Convert.ToString(loginCommand.ExecuteScalar()) != "0")
                {
                    // closeClient is called between this query and the next command, and again at
                    // the end of each branch.
                    DBManager.database.closeClient();
                    MySqlCommand visitCommand = DBManager.database.getCommand("UPDATE `users` SET `lastvisit` = @lastvisit WHERE `name` = @name;");
                    // The last visit is stored as text: day and month without leading zeros, a
                    // four-digit year and 24-hour time.
                    visitCommand.Parameters.AddWithValue("@lastvisit", String.Format("{0:d/M/yyyy HH:mm:ss}", DateTime.Now));
                    visitCommand.Parameters.AddWithValue("@name", username);
                    visitCommand.ExecuteNonQuery();
                    UserObject usrO = newObject(username, password, client);
                    // Loops over a copy, so Disconnect calls on older same-name connections can't
                    // break the enumeration even if they change clientObjects.
                    foreach (UserObject user in clientObjects.ToArray())
                    {
                        if (user.username == usrO.username && user.tcpClient != client)
                        {
                            user.tcpClient?.Disconnect();
                        }
                    }
                    // Example: client.index 3 with botCount 2 targets slot 5. That slot is
                    // replaced only when the list has more than 5 entries and slot 5 is not null;
                    // otherwise the object is appended at the end.
                    if (clientObjects.Count > client.index + botCount && clientObjects[client.index + botCount] != null)
                    {
                        client.userObject = usrO;
                        clientObjects[client.index + botCount] = usrO;
                    }
                    else
                    {
                        client.userObject = usrO;
                        clientObjects.Add(usrO);
                    }
                    // LOGIN and REGISTER pass false and put the user in room 1. INFORETRIEVE
                    // passes true and only gets USEROBJECT, a carriage return and the private
                    // data.
                    if (!sendUserObject)
                    {
                        RoomManager.toRoom(1, client);
                    }
                    else
                    {
                        client.sendData("USEROBJECT" + '\r' + client.userObject.ToPrivate());
                    }

                    DBManager.database.closeClient();
                }
                else
                {
                    DBManager.database.closeClient();
                    // A wrong name or password sends an error and leaves the connection open.
                    client.sendData("ERROR login in");
                }
            }
        }

        public static void toAll(string Data)
        {
            foreach (UserObject user in clientObjects)
            {
                user.tcpClient.sendData(Data);
            }
        }

        /// <summary>
        /// When disconnect is true, each user gets the text before being disconnected.
        /// </summary>
        public static void toAll(string Data, bool disconnect)
        {
            foreach (UserObject user in clientObjects)
            {
                user.tcpClient.sendData(Data);
                if (disconnect) user.tcpClient.Disconnect();
            }
        }

        /// <summary>
        /// Names match case-insensitively, and every matching entry in the list receives the data.
        /// </summary>
        public static void toUser(string Data, string uname)
        {
            foreach (UserObject user in clientObjects)
            {
                if (user.username.ToLower() == uname.ToLower())
                {
                    user.tcpClient.sendData(Data);
                }
            }
        }

        public static void toUser(string Data, string uname, bool disconnect)
        {
            foreach (UserObject user in clientObjects)
            {
                if (user.username.ToLower() == uname.ToLower())
                {
                    user.tcpClient.sendData(Data);
                    if (disconnect)
                    {
                        user.tcpClient.Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// After the whole packet is cleaned, fields are read by position: 1 name, 2 password, 3
        /// email, 4 clothing as p/s/h or p,s,h, 7 sex, 9 age, and 10 onward the mission. Fields 5,
        /// 6 and 8 are not read, and too few fields throw, which handle catches.
        /// </summary>
        public static void registerUser(string packet, TcpClient tclient)
        {
            packet = Cleaner.cleanString(packet);
            string[] temp = packet.Split(' ');
            string username = temp[1];
            string password = temp[2];
            string email = temp[3];
            string pants;
            string shirt;
            string head;
            // Slash-separated clothing is tried first, then commas. A value with neither separator
            // throws on index 1.
            if (temp[4].Contains("/"))
            {
                pants = temp[4].Split('/')[0];
                shirt = temp[4].Split('/')[1];
                head = temp[4].Split('/')[2];
            }
            else
            {
                pants = temp[4].Split(',')[0];
                shirt = temp[4].Split(',')[1];
                head = temp[4].Split(',')[2];
            }
            string sex;
            // Exactly "Male" gives M; any other text gives F.
            if (temp[7].ToString().Equals("Male")) { sex = "M"; } else { sex = "F"; }
            string age = temp[9];
            string mission = temp[10];
            // Rejoins fields 10 onward with single spaces, so "hello big world" split over fields
            // 10 to 12 becomes "hello big world" again.
            for (int i = 11; i < temp.Length; i++)
            {
                if (i > 10) mission = mission + " " + temp[i];
            }
            // Empty, 0 and 9 clothing values fall back to 1.
            if (pants == "" || pants == "0" || pants == "9") pants = "1";
            if (shirt == "" || shirt == "0" || shirt == "9") shirt = "1";
            if (head == "" || head == "0" || head == "9") head = "1";
            // Registration is refused if either the name or the email is already used.
            MySqlCommand existsCommand = DBManager.database.getCommand("SELECT COUNT(*) FROM `users` WHERE `name` = @name OR `email` = @email");
            existsCommand.Parameters.AddWithValue("@name", username);
            existsCommand.Parameters.AddWithValue("@email", email);
            if (Convert.ToString(existsCommand.ExecuteScalar()) != "0")
            {
                tclient.sendData("ERROR That username or email is already registered!");
            }
            else
            {
                // New users get rank 1 and a creation stamp in the same text format as the last
                // visit. login then runs with false, so they enter room 1.
                MySqlCommand insertCommand = DBManager.database.getCommand("INSERT INTO `users` (`name`, `password`, `email`, `age`, `pants`, `shirt`, `head`, `sex`, `mission`, `created`, `rank`) VALUES (@name, @password, @email, @age, @pants, @shirt, @head, @sex, @mission, @created, '1');");
                insertCommand.Parameters.AddWithValue("@name", username);
                insertCommand.Parameters.AddWithValue("@password", password);
                insertCommand.Parameters.AddWithValue("@email", email);
                insertCommand.Parameters.AddWithValue("@age", age);
                insertCommand.Parameters.AddWithValue("@pants", pants);
                insertCommand.Parameters.AddWithValue("@shirt", shirt);
                insertCommand.Parameters.AddWithValue("@head", head);
                insertCommand.Parameters.AddWithValue("@sex", sex);
                insertCommand.Parameters.AddWithValue("@mission", mission);
                insertCommand.Parameters.AddWithValue("@created", String.Format("{0:d/M/yyyy HH:mm:ss}", DateTime.Now));
                insertCommand.ExecuteNonQuery();
                login(username, password, tclient, false);
            }
        }

        /// <summary>
        /// Uses the registerUser layout without the name, so every index is one lower: 1 password,
        /// 2 email, 3 clothing, 6 sex, 8 age, and 9 onward the mission. The row changed is the one
        /// for the session's userObject.username, so a prior login is needed.
        /// </summary>
        public static void updateUser(string packet, TcpClient tclient)
        {
            packet = Cleaner.cleanString(packet);
            string[] temp = packet.Split(' ');
            string password = temp[1];
            string email = temp[2];
            string pants;
            string shirt;
            string head;
            if (temp[3].Contains("/"))
            {
                pants = temp[3].Split('/')[0];
                shirt = temp[3].Split('/')[1];
                head = temp[3].Split('/')[2];
            }
            else
            {
                pants = temp[3].Split(',')[0];
                shirt = temp[3].Split(',')[1];
                head = temp[3].Split(',')[2];
            }
            string sex;
            if (temp[6].ToString().Equals("Male")) { sex = "M"; } else { sex = "F"; }
            string age = temp[8];
            string mission = temp[9];
            for (int i = 10; i < temp.Length; i++)
            {
                if (i > 9) mission = mission + " " + temp[i];
            }
            if (pants == "" || pants == "0" || pants == "9") pants = "1";
            if (shirt == "" || shirt == "0" || shirt == "9") shirt = "1";
            if (head == "" || head == "0" || head == "9") head = "1";
            // The email may match only the user's own row; any other row that has it blocks the
            // update.
            MySqlCommand existsCommand = DBManager.database.getCommand("SELECT COUNT(*) FROM `users` WHERE `email` = @email AND `name` != @name");
            existsCommand.Parameters.AddWithValue("@email", email);
            existsCommand.Parameters.AddWithValue("@name", tclient.userObject.username);
            if (Convert.ToString(existsCommand.ExecuteScalar()) != "0")
            {
                tclient.sendData("ERROR That email is already registered!");
            }
            else
            {
                MySqlCommand updateCommand = DBManager.database.getCommand("UPDATE `users` SET `password` = @password, `email` = @email, `age` = @age, `pants` = @pants, `shirt` = @shirt, `head` = @head, `sex` = @sex, `mission` = @mission WHERE `name` = @name LIMIT 1;");
                updateCommand.Parameters.AddWithValue("@password", password);
                updateCommand.Parameters.AddWithValue("@email", email);
                updateCommand.Parameters.AddWithValue("@age", age);
                updateCommand.Parameters.AddWithValue("@pants", pants);
                updateCommand.Parameters.AddWithValue("@shirt", shirt);
                updateCommand.Parameters.AddWithValue("@head", head);
                updateCommand.Parameters.AddWithValue("@sex", sex);
                updateCommand.Parameters.AddWithValue("@mission", mission);
                updateCommand.Parameters.AddWithValue("@name", tclient.userObject.username);
                updateCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads the first matching row and maps its columns to the UserObject constructor,
        /// converting pants, shirt, head, rank and age to int.
        /// </summary>
        public static UserObject newObject(string username, string password, TcpClient tClient)
        {
            MySqlCommand command = DBManager.database.getCommand("SELECT * FROM `users` WHERE `name` = @name AND `password` = @password LIMIT 1");
            command.Parameters.AddWithValue("@name", username);
            command.Parameters.AddWithValue("@password", password);
            System.Data.IDataReader reader = command.ExecuteReader();
            reader.Read();
            return new UserObject(reader["name"].ToString(), reader["password"].ToString(), reader["mission"].ToString(), reader["email"].ToString(), reader["sex"].ToString(), Convert.ToInt32(reader["pants"]), Convert.ToInt32(reader["shirt"]), Convert.ToInt32(reader["head"]),
                Convert.ToInt32(reader["rank"]), Convert.ToInt32(reader["age"]), tClient);
        }
    }
}
