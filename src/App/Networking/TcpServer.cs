using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using App.Startup;

namespace App.Networking
{
    class TcpServer
    {
        public int Port, Backlog;
        public bool Running;
        public Socket Listener;
        public HashSet<Client> Clients;
        /// <summary>
        /// Initiates the server listener
        /// </summary>
        public bool Start(string port, string clientLimit)
        {
            try
            {
                Port = Convert.ToInt32(port);
                Backlog = Convert.ToInt32(clientLimit);
                if (Port <= 0 && Backlog <= 0)
                {
                    Logger.serverLogger("Port or client limit must be positive.");
                    return false;
                }
                Clients = new HashSet<Client>();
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
                Logger.serverLogger("Could not open port: " + ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// removes a specified client from the Clients variable
        /// </summary>
        public void RemoveClient(Client socket)
        {
            Clients.Remove(socket);
        }
        /// <summary>
        /// removes client that is within the specified index.
        /// </summary>
        public void RemoveClient(int index)
        {
            int valueSimul = 0;
            foreach (Client client in Clients)
            {
                if (valueSimul == index)
                {
                    Clients.Remove(client);
                    break;
                }
                valueSimul++;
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
        public Client GetClient(int index)
        {
            int value = 0;
            foreach (Client client in Clients)
            {
                if (value == index)
                    return client;
                value++;
            }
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
                string ipOnly = ipAndPort.Split(':')[0];
                Console.WriteLine("  Client porté IPv4: " + ipOnly);
                Logger.connectToServer(ipOnly + " " + clientSocket.RemoteEndPoint.ToString());
                Clients.Add(new Client(clientSocket, Clients.Count));
            } catch (Exception exc)
            {
                Logger.serverLogger("Could not connect, port drop: " + exc.ToString());
            }
            Listener.BeginAccept(new AsyncCallback(onClientConnected), Listener);
        }
    }
}
