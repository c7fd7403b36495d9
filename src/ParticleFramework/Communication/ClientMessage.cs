/*
 * Name: ClientMessage.cs
 * Purpose: Handles all the packets.
 * Date: 4th July, 2010
 */

namespace ParticleFramework.Communication
{
    /// <summary>
    /// Implemented once per application and handed to Particle.Initialize.
    /// </summary>
    internal interface ClientMessage
    {
        //a function to handle all the packets
        bool handle(string packet, TcpClient client);
    }
}
