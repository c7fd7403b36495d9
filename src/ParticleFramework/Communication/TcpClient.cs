/*
 * Name: TcpClient.cs
 * Purpose: One connected client. A packet is 4 decimal digits giving the length in bytes of the
 *          UTF-8 text after them; each whole packet goes to Particle.packetClass. What the server
 *          sends is framed as # + text + ##.
 */

using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using Mobiles.Users;

namespace ParticleFramework.Communication
{
    /// <summary>
    /// Each instance owns one socket; receiving runs through async callbacks with one BeginReceive
    /// outstanding at a time, while sendData may be called from any thread and serialises its
    /// writes on the stream lock.
    /// </summary>
    class TcpClient
    {
        public int index;
        public UserObject userObject;

        private Socket socket;
        private NetworkStream stream;
        private byte[] buffer = new byte[1024];
        /// <summary>
        /// Bytes read but not yet consumed as a whole packet, so a packet split over several reads
        /// waits here until its last byte has come in.
        /// </summary>
        private List<byte> received = new List<byte>();
        /// <summary>
        /// Set only once, under lock(this) in Disconnect; it stops both the parse loop and the next
        /// BeginReceive.
        /// </summary>
        private bool disconnected = false;

        public TcpClient(Socket socket, int index)
        {
            this.socket = socket;
            this.index = index;
            stream = new NetworkStream(socket);
            // Only the first receive starts here; each later one is started at the end of
            // onDataReceived after the buffered packets are handled.
            socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(onDataReceived), null);
        }

        private void onDataReceived(IAsyncResult result)
        {
            try
            {
                int length = socket.EndReceive(result);
                // A read of zero bytes means the peer closed its side.
                if (length <= 0)
                {
                    Disconnect();
                    return;
                }
                for (int i = 0; i < length; i++)
                    received.Add(buffer[i]);
                while (!disconnected && received.Count >= 4)
                {
                    // With NumberStyles.None only plain digits pass, with no sign or spaces:
                    // "0010DISCOSTART" gives a length of 10 and consumes 14 bytes, while "LOGIN x
                    // y" gives the header "LOGI" and ends the connection.
                    string header = Encoding.ASCII.GetString(received.GetRange(0, 4).ToArray());
                    int packetLength;
                    if (!int.TryParse(header, System.Globalization.NumberStyles.None, null, out packetLength))
                    {
                        Log.Error("Client " + index + " sent a bad header: " + header);
                        Disconnect();
                        return;
                    }
                    // The body is incomplete, so the bytes stay buffered and the next read
                    // completes them.
                    if (received.Count < 4 + packetLength)
                        break;
                    // The body is decoded only once it is whole, so a multi-byte UTF-8 character
                    // split between reads still decodes correctly; the handler gets the four
                    // header digits in front of the text.
                    string packet = header + Encoding.UTF8.GetString(received.GetRange(4, packetLength).ToArray());
                    received.RemoveRange(0, 4 + packetLength);
                    // The handler may disconnect this client, for example on GOAWAY, which is why
                    // the loop checks disconnected before parsing the next packet.
                    Particle.packetClass.handle(packet, this);
                }
                if (!disconnected)
                    socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(onDataReceived), null);
            }
            catch (Exception e)
            {
                Log.Error("Client " + index + " receiving: " + e.Message);
                Disconnect();
            }
        }

        public void sendData(string data)
        {
            // Framing differs by direction: clients send a length header, while replies are
            // wrapped as # + text + ##.
            byte[] bytes = Encoding.UTF8.GetBytes("#" + data + "##");
            try
            {
                // The lock keeps writes from different threads from interleaving their bytes on
                // the stream.
                lock (stream)
                    stream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                // A failed write is only logged; sendData does not call Disconnect.
                Log.Error("Client " + index + " sending: " + e.Message);
            }
        }

        public void Flush()
        {
            lock (stream)
                stream.Flush();
        }

        public void Disconnect()
        {
            // The flag is tested and set under the lock, so the cleanup below runs once even when
            // a receive error and another caller both disconnect.
            lock (this)
            {
                if (disconnected)
                    return;
                disconnected = true;
            }
            if (userObject != null)
            {
                // A user with a room id above zero is released; any other user is only taken out
                // of Handler.clientObjects.
                if (userObject.roomID > 0)
                    userObject.Release();
                else
                    Handler.clientObjects.Remove(userObject);
            }
            socket.Close();
            Particle.Server.RemoveClient(this);
            Log.Info("Client " + index + " disconnected");
        }
    }
}
