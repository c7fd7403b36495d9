/*
 * Acts as a protocol client for tests over a loopback socket to the shared TestServer. Outgoing
 * text is framed with a four-digit byte length; incoming bytes are decoded into a text buffer, and
 * Next cuts one # + text + ## packet from it at a time, waiting on the socket until a deadline.
 * Expect, Read and WaitClosed all go through Next, so packets that one call skips are gone for the
 * later calls. Registered adds a new user into room 1, and Dispose logs the user out with GOAWAY
 * before closing the socket.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Mobiles.Tests
{
    /// <summary>
    /// A client over a loopback socket: sends 4-digit-length packets and reads the server's
    /// # + text + ## packets.
    /// </summary>
    class TestClient : IDisposable
    {
        /// <summary>
        /// Together with the random hex digits, this counter keeps every name made in one process
        /// unique.
        /// </summary>
        private static int users = 0;

        public string Name;
        public bool Closed;
        private Socket socket;
        /// <summary>
        /// A single Decoder keeps its state between reads, so a multi-byte character split across
        /// two Receive calls still decodes as one character.
        /// </summary>
        private Decoder decoder = Encoding.UTF8.GetDecoder();
        private string received = "";

        public TestClient()
        {
            TestServer.Start();
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(new IPEndPoint(IPAddress.Loopback, TestServer.Port));
        }

        /// <summary>
        /// a new user, registered and so logged into room 1 at its door (8, 1)
        /// </summary>
        public static TestClient Registered()
        {
            TestClient client = new TestClient();
            // A name is "t", six hex digits and the counter, for example "t3fa9c20".
            client.Name = "t" + Guid.NewGuid().ToString("N").Substring(0, 6) + users++;
            client.Send("REGISTER " + client.Name + " pw " + client.Name + "@test 1/1/1 a b Male c 20 testing");
            // Waiting for USERS means the registration has finished and the user is in the room
            // before the test goes on.
            client.Expect("USERS");
            return client;
        }

        public static byte[] Frame(string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            byte[] packet = new byte[4 + body.Length];
            // D4 pads the byte count to four digits: "SHOUT é" is 8 bytes and gets the header
            // "0008".
            Encoding.ASCII.GetBytes(body.Length.ToString("D4")).CopyTo(packet, 0);
            body.CopyTo(packet, 4);
            return packet;
        }

        public void Send(string text)
        {
            socket.Send(Frame(text));
        }

        public void SendRaw(byte[] bytes)
        {
            socket.Send(bytes);
        }

        public string Expect(string start, int seconds = 5)
        {
            // Ordinal comparison matches the control characters such as '\r' in the prefix
            // exactly.
            return Expect(packet => packet.StartsWith(start, StringComparison.Ordinal), seconds);
        }

        /// <summary>
        /// reads packets until one matches; fails when none does in time
        /// </summary>
        public string Expect(Func<string, bool> match, int seconds = 5)
        {
            // One deadline covers the whole search, so time spent on packets that don't match
            // counts against it.
            DateTime deadline = DateTime.Now.AddSeconds(seconds);
            string packet;
            while ((packet = Next(deadline)) != null)
            {
                if (match(packet))
                    return packet;
            }
            Assert.Fail("No matching packet arrived for " + Name + (Closed ? "; the connection closed" : ""));
            return null;
        }

        /// <summary>
        /// the packets that arrive in the given time
        /// </summary>
        public List<string> Read(double seconds)
        {
            DateTime deadline = DateTime.Now.AddSeconds(seconds);
            List<string> packets = new List<string>();
            string packet;
            while ((packet = Next(deadline)) != null)
                packets.Add(packet);
            return packets;
        }

        public bool WaitClosed(int seconds = 5)
        {
            // Packets that arrive in the meantime are discarded; the call returns early only when
            // the socket closes.
            Read(seconds);
            return Closed;
        }

        private string Next(DateTime deadline)
        {
            while (true)
            {
                // A packet runs from a leading '#' to the next "##", searched from index 1, so
                // "#SHOUT\rt1 hey##" yields "SHOUT\rt1 hey"; a buffer that doesn't start with '#'
                // never yields a packet.
                int end = received.StartsWith("#") ? received.IndexOf("##", 1, StringComparison.Ordinal) : -1;
                if (end > 0)
                {
                    string packet = received.Substring(1, end - 1);
                    received = received.Substring(end + 2);
                    return packet;
                }
                int left = (int)(deadline - DateTime.Now).TotalMilliseconds;
                // Poll takes microseconds, hence milliseconds times 1000.
                if (Closed || left <= 0 || !socket.Poll(left * 1000, SelectMode.SelectRead))
                    return null;
                byte[] buffer = new byte[4096];
                int length = 0;
                try
                {
                    // A SocketException leaves length at 0, which is then handled like a closed
                    // connection.
                    length = socket.Receive(buffer);
                }
                catch (SocketException)
                {
                }
                if (length == 0)
                {
                    Closed = true;
                    return null;
                }
                char[] chars = new char[length];
                // GetChars returns how many characters it produced, which can be fewer than the
                // bytes read when a character is still incomplete.
                received += new string(chars, 0, decoder.GetChars(buffer, 0, length, chars, 0));
            }
        }

        public void Dispose()
        {
            // GOAWAY lets the server remove the user before the socket goes away; a connection
            // that is already closed is only closed locally.
            if (!Closed)
            {
                Send("GOAWAY");
                WaitClosed();
            }
            socket.Close();
        }
    }
}
