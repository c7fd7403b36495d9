/*
 * Dispatches one text packet from a client to the user, room and chat handlers. Each packet starts
 * with a four-digit numeric id, which is parsed and stripped off. The first space-separated word
 * of the rest picks the command. Handlers get either split fields or the whole packet, and several
 * commands act on the session's userObject carried by the TcpClient. It returns true when a
 * command ran, and false for an unknown command or any thrown exception.
 */
using ParticleFramework;
using ParticleFramework.Communication;
using Mobiles.Users;
using System;
using Mobiles.Security;
using Mobiles.Rooms;

namespace Mobiles
{
    class MobilesPackets : ClientMessage
    {
        /// <summary>
        /// Example: "0001LOGIN bob pw" parses id 1, leaves "LOGIN bob pw", and logs in with the
        /// name bob. Command words are matched case-sensitively, so "Move" and "Dance" must arrive
        /// in that mixed case.
        /// </summary>
        public bool handle(string packet, TcpClient client)
        {
            try
            {
                #region Packet Decoding
                int PacketId = Convert.ToInt32(packet.Substring(0, 4));
                packet = packet.Substring(4);
                #endregion
                #region Packets
                switch (packet.Split(' ')[0])
                {
                    case "LOGIN":
                        string username = Cleaner.cleanString(packet.Split(' ')[1]);
                        string password = Cleaner.cleanString(packet.Split(' ')[2]);
                        Handler.login(username, password, client, false);
                        return true;

                    case "UPDATE":
                        Handler.updateUser(packet, client);
                        return true;

                    case "INFORETRIEVE":
                        string username_ = Cleaner.cleanString(packet.Split(' ')[1]);
                        string password_ = Cleaner.cleanString(packet.Split(' ')[2]);
                        Handler.login(username_, password_, client, true);
                        return true;

                    case "DISCOSTART":
                        client.sendData(RoomManager.buildDiscoPackets());
                        return true;

                    case "REGISTER":
                        Handler.registerUser(packet, client);
                        return true;

                    case "Move":
                        RoomManager.moveUser(client, Convert.ToInt32(packet.Split(' ')[1]), Convert.ToInt32(packet.Split(' ')[2]));
                        return true;

                    case "DROPDRINK":
                        // These commands rely on client.userObject, which login assigns.
                        client.userObject.removeFromStatus("carryd");
                        client.userObject.sendStatus();
                        return true;

                    case "Dance":
                        client.userObject.removeFromStatus("dance");
                        client.userObject.addToStatus("dance");
                        client.userObject.dancing = true;
                        client.userObject.sendStatus();
                        return true;

                    case "STOP":
                        client.userObject.stopAction(packet.Substring(5));
                        client.userObject.sendStatus();
                        return true;

                    case "GOAWAY":
                        client.Disconnect();
                        return true;

                    case "LOOKTO":
                        client.userObject.lookTo(Convert.ToInt32(packet.Split(' ')[1]), Convert.ToInt32(packet.Split(' ')[2]));
                        return true;

                    case "CHAT":
                        // Each Substring offset is the command word plus one space: STOP and CHAT
                        // skip 5 characters, SHOUT skips 6 and WHISPER skips 8. The argument
                        // therefore keeps any further spaces.
                        ChatHandler.chat(client, packet.Substring(5));
                        return true;

                    case "SHOUT":
                        ChatHandler.shout(client, packet.Substring(6));
                        return true;

                    case "WHISPER":
                        ChatHandler.whisper(client, packet.Substring(8));
                        return true;
                }
                #endregion
                return false;
            }
            catch (Exception e)
            {
                // Short packets, missing fields and non-numeric values throw from Substring,
                // indexing or Convert. They are logged here rather than passed to the caller.
                Log.Error("Packet handler: " + e.ToString());
                return false;
            }
        }
    }
}
