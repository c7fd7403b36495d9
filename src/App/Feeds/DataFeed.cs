/*
 * Loads a bot's account from users and its script lines and offsets from bots_data, registers the
 * Route with RecordManager, then runs a background loop that moves the route through a three-step
 * cycle and broadcasts one script line every DelayMs. HandleCommand adds keys to both routes and
 * raises breakLine. The loop consumes breakLine on its next pass by holding the cycle in place,
 * removing keys and publishing.
 */
using System;
using System.Linq;
using System.Threading;
using App.Networking;
using App.Database;
using MySql.Data.MySqlClient;
using App.Records;
using App.Analysis;

namespace App.Feeds
{
    class DataFeed
    {
        private Thread path;
        private bool breakLine = false;
        private int currentSpeakingLine = 0;
        private int step = 0;
        public int DelayMs = 25000;
        public Route Channel;

        public string[] Lines;
        public int StartOffset;
        public int EndOffset;

        /// <summary>
        /// Matching rows in users and bots_data are required, since neither Read result is checked.
        /// The thread starts only after Lines and both offsets are set, because the loop reads them
        /// at once.
        /// </summary>
        public DataFeed(string botUserName)
        {
            Console.WriteLine("     Bot path... [" + botUserName);
            Channel = LoadRoute(botUserName);
            MySqlCommand command = DatabaseManager.Database.getCommand("SELECT * FROM bots_data WHERE username=@username;");
            command.Parameters.AddWithValue("@username", botUserName);
            MySqlDataReader reader = command.ExecuteReader();
            reader.Read();
            // An empty script still splits into one empty line, so Lines is never empty and the
            // index wrap in the loop stays in range.
            Lines = reader["speaking_lines"].ToString().Split('\n');
            int genus = Convert.ToInt32(reader[StringTable.Decode("vŬɭͬ")]);
            RecordManager.Records.Add(this.Channel);
            StartOffset = Convert.ToInt32(reader["x"]);
            EndOffset = Convert.ToInt32(reader["y"]);
            reader.Close();
            // genus picks the SessionManager row whose column 5 is passed to Initialize.
            Channel.Initialize(genus, StartOffset, EndOffset, Convert.ToInt32(SessionManager.Rows[genus][5]));
            path = new Thread(updatePath);
            // A background thread does not keep the process running once Main returns.
            path.IsBackground = true;
            path.Start();
            RecordManager.RecordOffset++;
        }
        private void updatePath()
        {
            while (true)
            {
                // Holding step while breakLine is set makes the pass repeat the last segment. With
                // StartOffset 4 and EndOffset 6 the cycle is (9,2), (7,6), (4,6), then (9,2)
                // again.
                if (breakLine == false)
                    step++;
                Interval segment = NextSegment();
                Channel.SetRange(segment.Start, segment.End);
                if (breakLine)
                {
                    Channel.RemoveKeysWithPrefix(StringTable.Decode("bŭɵͧѥ"));
                    Channel.Publish();
                    breakLine = false;
                }
                // Wrapping before indexing makes the script repeat forever.
                if (currentSpeakingLine >= Lines.Length)
                    currentSpeakingLine = 0;
                Channel.Broadcast(StringTable.Decode("GŋɃ͕") + '\r' + Channel.Name + "!" + Lines[currentSpeakingLine]);
                currentSpeakingLine++;
                // DelayMs is read on every pass, so a change takes effect after the current sleep.
                Thread.Sleep(DelayMs);
            }
        }
        public void HandleCommand(string word, Client client)
        {
            // Lowercasing first makes the checks ignore case, and because the checks are
            // independent one text can add several keys.
            word = word.ToLower();
            if (word.Contains(StringTable.Decode("fŦɧͳ")))
            {
                Channel.AddKey("▸bot.chat.speak _");
                client.Route.AddKey(" ");
                breakLine = true;
            }
            if (word.Contains("bot.chat.exit _"))
            {
                Channel.AddKey("▸bot.chat.exit _");
                client.Route.AddKey(" ");
                breakLine = true;
            }
            if (word.Contains("§"))
            {
                Channel.AddKey("▸§");
                client.Route.AddKey(" ");
                breakLine = true;
            }
            // The lookup needs at least three space-separated words with "_" third. The second
            // word is escaped, used as the bots_comments id and echoed before the commentary in a
            // reply sent only to this client.
            string[] words = word.Split(' ');
            if (words.Length > 2)
                if (words[0] == StringTable.Decode("nūɰͩѠ"))
                    if (words[2] == "_")
                    {
                        string botReverseSpeakingText = DatabaseManager.Database.getString("SELECT commentary from bots_comments WHERE id='" + MySqlHelper.EscapeString(words[1]) + StringTable.Decode("%ĺ"));
                        client.Send(StringTable.Decode("GŋɃ͕") + '\r' + Channel.Name + "!" + words[1] + botReverseSpeakingText);
                    }
            // Both routes are published on every call, even when nothing matched.
            Channel.Publish();
            client.Route.Publish();
        }
        public Interval NextSegment()
        {
            int xMov;
            int yMov;
            switch (step)
            {
                case 1:
                    xMov = 9;
                    yMov = 2;
                    break;
                case 2:
                    xMov = StartOffset + 3;
                    yMov = EndOffset;
                    break;
                default:
                    xMov = StartOffset;
                    yMov = EndOffset;
                    // The loop increments before calling, so after this reset the next pass starts
                    // again at case 1. A step of 0 also lands here.
                    step = 0;
                    break;
            }
            Interval arr = new Interval(xMov, yMov);
            return arr;
        }
        public Route LoadRoute(string username)
        {
            MySqlCommand command = DatabaseManager.Database.getCommand("SELECT * FROM users WHERE username=@username;");
            command.Parameters.AddWithValue("@username", username);
            using MySqlDataReader reader = command.ExecuteReader();
            reader.Read();
            return new Route(reader[StringTable.Decode("jŢɯͤ")].ToString(), reader["password"].ToString(), reader["mail"].ToString(), reader[StringTable.Decode("`ũɢͫѭ")].ToString(), reader[StringTable.Decode("pŧɹ")].ToString(), Convert.ToInt32(reader["online_status"]), Convert.ToInt32(reader["pixels"]), Convert.ToInt32(reader[StringTable.Decode("lŦɣͥ")]), Convert.ToInt32(reader[StringTable.Decode("vŢɬͪ")]), Convert.ToInt32(reader[StringTable.Decode("bťɤ")]), null);
        }
    }
}
