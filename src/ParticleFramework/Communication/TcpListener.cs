/*
 * Opens an IPv4 listening socket and accepts connections one at a time. Init binds the socket and
 * starts the first asynchronous accept. onClientConnected ends that accept, logs the remote
 * address, wraps the socket in a TcpClient stored in Clients and starts the next accept. The
 * index-based helpers count positions in the set's enumeration order, which is neither the
 * connection order nor the number given to each TcpClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;

namespace ParticleFramework.Communication
{
    class TcpListener
    {
        public int Port, Backlog;
        public bool Running;
        public Socket Listener;
        public HashSet<TcpClient> Clients;
        /// <summary>
        /// Initiates the server listener
        /// </summary>
        public bool Init(string port, string clientLimit)
        {
            try
            {
                // Non-numeric text throws and is reported by the catch below as a failed open. A
                // null string converts to 0 and is rejected by the check.
                Port = Convert.ToInt32(port);
                Backlog = Convert.ToInt32(clientLimit);
                if (Port <= 0 || Backlog <= 0)
                {
                    Log.Error("Port or client limit must be positive.");
                    return false;
                }
                // Clients must exist before BeginAccept, because the callback locks it and fills
                // it.
                Clients = new HashSet<TcpClient>();
                Running = true;
                Listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                Listener.Bind(new IPEndPoint(IPAddress.Any, Port));
                Listener.Listen(Backlog);
                Listener.BeginAccept(new AsyncCallback(onClientConnected), Listener);
                Console.WriteLine("  Port: " + Port + " Connexions: [" + Backlog + "]");
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("Could not open port: " + ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// removes a specified client from the Clients variable
        /// </summary>
        public void RemoveClient(TcpClient socket)
        {
            lock (Clients)
                Clients.Remove(socket);
        }
        /// <summary>
        /// removes client that is within the specified index.
        /// </summary>
        public void RemoveClient(int index)
        {
            int position = 0;
            foreach (TcpClient client in Clients)
            {
                // Breaking right after Remove matters, because continuing to enumerate a changed
                // HashSet throws.
                if (position == index)
                {
                    Clients.Remove(client);
                    break;
                }
                position++;
            }
        }
        /// <summary>
        /// returns the number of clients
        /// </summary>
        internal int clientCount
        {
            get { return Clients.Count; }
        }
        /// <summary>
        /// returns the client at the given index.
        /// </summary>
        public TcpClient GetClient(int index)
        {
            int value = 0;
            foreach (TcpClient client in Clients)
            {
                if (value == index)
                    return client;
                value++;
            }
            // Negative or too-large indexes return null.
            return null;
        }

        /// <summary>
        /// Upon a client is connected, execute this function 
        /// </summary>
        void onClientConnected(IAsyncResult result)
        {
            try
            {
                Socket clientSocket = (result.AsyncState as Socket).EndAccept(result);
                string ipAndPort = clientSocket.RemoteEndPoint.ToString();
                // The socket is InterNetwork, so the endpoint reads address:port and the first
                // piece is the address.
                string ipOnly = ipAndPort.Split(':')[0];
                Console.WriteLine("  Client porté IPv4: " + ipOnly);
                Log.Info(ipOnly + " " + clientSocket.RemoteEndPoint.ToString());
                // The number given is the set size at that moment, so numbers can repeat. With
                // clients 0, 1 and 2, removing client 0 means the next one gets 2 again.
                lock (Clients)
                    Clients.Add(new TcpClient(clientSocket, Clients.Count));
            } catch (Exception exc)
            {
                Log.Error("Could not connect, port drop: " + exc.ToString());
            }
            // Re-arming outside the try keeps the listener accepting after a failed connection.
            Listener.BeginAccept(new AsyncCallback(onClientConnected), Listener);
        }
    }
}
