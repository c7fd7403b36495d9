/*
 * Starts the server in a fixed order. It prints a banner, loads the properties file, stores the
 * packet handler, opens the log, connects the database unless db is "none", and then starts
 * listening. Each step returns false at its first failure, so later steps don't run on a
 * half-started setup. The log opens before the database and server because a server failure is
 * reported there.
 */
using Mobiles;
using ParticleFramework.Communication;
using ParticleFramework.Data;
using ParticleFramework.Storage;
using System;

namespace ParticleFramework
{
    static class Particle
    {
        //to deal with packet interaction.
        public static ClientMessage packetClass;

        //what everything revolves around
        public static Properties properties = new Properties();

        //initialise our TCP networking class
        public static TcpListener Server = new TcpListener();

        /// <summary>
        /// prop is the properties file path. myClass is stored in packetClass before the log,
        /// database or server are set up.
        /// </summary>
        public static bool Initialize(String prop, ClientMessage myClass)
        {
            Console.WriteLine("");
            Console.WriteLine("###################################");
            Console.WriteLine("##   Particle Server Framework   ##");
            Console.WriteLine("##         Version 0.0.1         ##");
            Console.WriteLine("##      Copyright (C) 2010       ##");
            Console.WriteLine("##     Written by Jane Doe       ##");
            Console.WriteLine("###################################");
            Console.WriteLine("");

            Console.WriteLine("Loading Particle properties file " + prop + "...");

            //load properties file
            if (properties.Load(prop) == false)
                return false;

            //and our packetClass
            packetClass = myClass;

            //init the logging system
            Console.WriteLine("Initiating logging system...");
            if (Log.Initialize(properties.Get("logfile")) == false)
            {
                Console.WriteLine("Unable to initialize the log file! (" + properties.Get("logfile") + ")");
                return false;
            }

            //is the database going to be used?
            if (properties.Get("db") != "none")
            {
                Console.WriteLine("Initiating the database...");
                // The arguments are the db type, then the user, password, host and database name
                // read from the properties.
                if (!DBManager.Initialize(
                    properties.Get("db"),
                    properties.Get("db.user"),
                    properties.Get("db.pass"),
                    properties.Get("db.host"),
                    properties.Get("db.name")
                ))
                {
                    Console.WriteLine("Unable to initialize the database! (" + properties.Get("db") + ")");
                    return false;
                }
            }

            //start the server
            Console.WriteLine("Starting the server...");
            // The port and connection limit are passed on as read from the properties.
            if (!Server.Init(properties.Get("port"), properties.Get("maxconnections")))
            {
                Console.WriteLine("Server initialization failed. Error reported to log file.");
                return false;
            }

            //magically work!
            Console.WriteLine("Particle initialized successfully.");
            return true;
        }
    }
}
