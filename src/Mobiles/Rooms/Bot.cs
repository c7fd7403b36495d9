/*
 * Runs a scripted room character. Construction loads its user row and its bot row from the
 * database, places it in a room and starts a background loop. The loop walks it between fixed
 * tiles and posts its stored shouts in turn. Chat passed to parseCommands can set drink status on
 * the bot and the speaker, and it flags the loop to clear the bot's "gived" status on its next
 * pass. A lookup phrase queries the users table and replies to that client.
 */
using System;
using MySql.Data.MySqlClient;
using ParticleFramework.Storage;
using ParticleFramework.Communication;
using Mobiles.Users;
using Mobiles.Pathfinding;
using System.Threading;

namespace Mobiles.Rooms
{
    class Bot
    {
        Thread movementThread;
        /// <summary>
        /// Set by parseCommands when a drink is asked for and cleared by the loop after one pass.
        /// While it is set, moveStage is not advanced.
        /// </summary>
        bool givingDrink = false;
        /// <summary>
        /// Step in the walk cycle: getNextTile maps 1 to a fixed tile, 2 to three tiles right of
        /// the start, and anything else to the start, resetting it to 0.
        /// </summary>
        int moveStage = 0;
        /// <summary>
        /// Index of the next shout to post. It wraps to 0 once it reaches the array length.
        /// </summary>
        int talkStage = 0;
        public int startX, startY;

        public UserObject userObject;
        public string[] botShouts;
        /// <summary>
        /// Pause between loop passes in milliseconds, here 25 seconds.
        /// </summary>
        public int moveTimeout = 25000; 

        public Bot(string username)
        {
            Console.WriteLine("[pMobiles] Initalizing bot: " + username);
            // newObject closes the database client itself before the bot query below is issued.
            userObject = newObject(username);
            MySqlCommand botCommand = DBManager.database.getCommand("SELECT * FROM `bots` WHERE `name` = @name LIMIT 1");
            botCommand.Parameters.AddWithValue("@name", username);
            MySqlDataReader botQuery = botCommand.ExecuteReader();
            botQuery.Read();

            // Each line of the stored text becomes one shout, posted in order by the loop.
            botShouts = botQuery["shouts"].ToString().Split('\n');

            int room = Convert.ToInt32(botQuery["room"]);
            Handler.clientObjects.Add(this.userObject);
            startX = Convert.ToInt32(botQuery["startx"]);
            startY = Convert.ToInt32(botQuery["starty"]);
            DBManager.database.closeClient();
            userObject.toRoom(room, startX, startY, Convert.ToInt32(RoomManager.roomData[room][5]));

            movementThread = new Thread(new ThreadStart(this.moveandChat));
            // A background thread does not keep the process alive when foreground threads end.
            movementThread.IsBackground = true;
            movementThread.Start();
            Handler.botCount++;
        }

        private void moveandChat()
        {
            while (true)
            {
                // Trace: moveStage goes 1, 2, 3. At 3, getNextTile resets it to 0 and returns the
                // start, so the bot cycles fixed tile, start+3, start. During a drink the stage
                // holds, so it repeats the same tile.
                if (!givingDrink) moveStage++;
                Tile newTile = getNextTile();
                userObject.moveTo(newTile.x, newTile.y);

                if (givingDrink)
                {
                    userObject.removeFromStatus("gived");
                    userObject.sendStatus();
                    givingDrink = false;
                }

                // Checked before indexing so a wrapped count never reads past the last shout.
                if (talkStage >= botShouts.Length) talkStage = 0;
                userObject.toRoom("CHAT" + (char)13 + userObject.username + " "+botShouts[talkStage]);
                talkStage++;

                Thread.Sleep(moveTimeout);
            }
        }


        public void parseCommands(string msg, TcpClient client)
        {
            // Lowercasing makes the word matching case-insensitive. One message naming several
            // drinks adds each of their statuses.
            msg = msg.ToLower();

            // Drinks

            if (msg.Contains("beer"))
            {
                this.userObject.addToStatus("gived Beer");
                client.userObject.addToStatus("carryd Beer");
                givingDrink = true;
            }

            if (msg.Contains("coffee"))
            {
                this.userObject.addToStatus("gived Coffee");
                client.userObject.addToStatus("carryd Coffee");
                givingDrink = true;
            }

            if (msg.Contains("whisky"))
            {
                this.userObject.addToStatus("gived Whisky");
                client.userObject.addToStatus("carryd Whisky");
                givingDrink = true;
            }

            // Last visit check

            if (msg.Split(' ').Length > 2 && msg.Split(' ')[0] == "koska" && msg.Split(' ')[2] == "viimeksi")
            {
                // Matches "koska <name> viimeksi", so the looked-up name is exactly the second
                // space-separated word.
                string user = msg.Split(' ')[1];
                MySqlCommand lastVisitCommand = DBManager.database.getCommand("SELECT `lastvisit` FROM `users` WHERE `name` = @name;");
                lastVisitCommand.Parameters.AddWithValue("@name", user);
                string lastVisit = Convert.ToString(lastVisitCommand.ExecuteScalar());
                client.sendData("CHAT" + (char)13 + userObject.username + " "+ user+ " last visited on " + lastVisit);
            }


            // Both statuses are resent even when no command matched.
            this.userObject.sendStatus();
            client.userObject.sendStatus();
        }

        public Tile getNextTile()
        {
            int newX, newY;
            switch (moveStage)
            {
                case 1:
                    newX = 9;
                    newY = 2;
                    break;

                case 2:
                    newX = startX + 3;
                    newY = startY;
                    break;


                default:
                    newX = startX;
                    newY = startY;
                    moveStage = 0;
                    break;

            }

            return new Tile(newX, newY);

        }

        /// <summary>
        /// Builds the bot's UserObject from its users row, passing null as the last constructor
        /// argument. The result of Read is not checked before the columns are used.
        /// </summary>
        public UserObject newObject(string username)
        {
            MySqlCommand userCommand = DBManager.database.getCommand("SELECT * FROM `users` WHERE `name` = @name LIMIT 1");
            userCommand.Parameters.AddWithValue("@name", username);
            MySqlDataReader userQuery = userCommand.ExecuteReader();
            userQuery.Read();

            UserObject user = new UserObject(userQuery["name"].ToString(), userQuery["password"].ToString(), userQuery["mission"].ToString(), userQuery["email"].ToString(), userQuery["sex"].ToString(), Convert.ToInt32(userQuery["pants"]), Convert.ToInt32(userQuery["shirt"]), Convert.ToInt32(userQuery["head"]), Convert.ToInt32(userQuery["rank"]), Convert.ToInt32(userQuery["age"]), null);
            DBManager.database.closeClient();
            return user;
        }
    }
}
