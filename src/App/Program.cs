/*
 * Main needs one argument, which it passes with the shared Packets object to Particle.Initialize.
 * A missing argument or a failed initialize waits for a key and exits. Otherwise Main prints the
 * banner, loads the rooms, then creates GuideBot and adds it to RoomManager.roomBots.
 */
namespace App
{
    using Mobiles;
    using Mobiles.Rooms;
    using ParticleFramework;

    using System;

    internal class Program
    {
        public static MobilesPackets Packets = new MobilesPackets();
        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Pas de nouvelles mise ā jour.");
                Console.WriteLine();
                Console.ReadKey();
                return;
            }
            if (!Particle.Initialize(args[0], Packets))
            {
                Console.ReadKey();
                return;
            }
            Console.WriteLine("Bienvenue dans Paticle.");
            Console.WriteLine("  Addresse IP: 127.0.0.1:3000");
            Console.WriteLine();
            Console.WriteLine("                 - Console -                 ");
            Console.WriteLine(" Écrivez une addresse IP correct comme: 192.168.2.36");
            Console.WriteLine(" au cas où le serveur n'est pas en live pour tester");
            Console.WriteLine(" le server IP de test sera 127.0.0.1");
            RoomLoader.initializeRooms();
            Console.WriteLine();
            Console.WriteLine("                - Database -                 ");
            Bot bot = new Bot("GuideBot");
            RoomManager.roomBots.Add(bot);
            Console.WriteLine("Nous vous souhaitons bonne continuation");
            // Main blocks here until a key is pressed, and returning ends the process.
            Console.ReadKey();
        }
    }
}
