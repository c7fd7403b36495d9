using ParticleFramework.Communication;
using Mobiles.Rooms;
using Mobiles.Security;

namespace Mobiles.Users
{
    class ChatHandler
    {
        /// <summary>
        /// sends the line to the speaker's room; every bot in that room reads it
        /// </summary>
        public static void chat(TcpClient client, string text)
        {
            text = Cleaner.cleanString(text);
            client.userObject.toRoom("CHAT" + (char)13 + client.userObject.username + " " + text);
            foreach (Bot bot in RoomManager.roomBots)
            {
                if (bot.userObject.roomID == client.userObject.roomID)
                    bot.parseCommands(text, client);
            }
        }

        public static void shout(TcpClient client, string text)
        {
            text = Cleaner.cleanString(text);
            client.userObject.toRoom("SHOUT" + (char)13 + client.userObject.username + " " + text);
        }

        /// <summary>
        /// the text starts with the target's name; the speaker gets the line first, then the target
        /// </summary>
        public static void whisper(TcpClient client, string text)
        {
            text = Cleaner.cleanString(text);
            string line = "WHISPER" + (char)13 + client.userObject.username + " " + text;
            client.sendData(line);
            Handler.toUser(line, text.Split(' ')[0]);
        }
    }
}
