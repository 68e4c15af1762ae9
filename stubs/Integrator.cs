// Stand-in for the maker's Belnelia.Integration.Pims.Integrator library: sends the export
// document to the scheduler over TCP. The scheduler at the other end is not part of this project.
using System;
using System.Net.Sockets;
using System.Text;

namespace Belnelia.Integration.Pims.Integrator
{
    public class AtIntegrator
    {
        public enum IntegrationType
        {
            Scheduling
        }
    }

    public class AtIntegratorKpi : AtIntegrator
    {
        private readonly string serverAndPort;

        /// <param name="serverAndPort">"host:port" of the scheduler's service</param>
        public AtIntegratorKpi(string serverAndPort, IntegrationType type)
        {
            this.serverAndPort = serverAndPort;
        }

        /// <summary>
        /// Connects, writes the document and returns true once it is written; false when the
        /// address is malformed or the connection fails.
        /// </summary>
        public bool Send(string bpd)
        {
            try
            {
                int colon = serverAndPort.LastIndexOf(':');
                string host = serverAndPort.Substring(0, colon);
                int port = int.Parse(serverAndPort.Substring(colon + 1));
                using (TcpClient client = new TcpClient(host, port))
                using (NetworkStream stream = client.GetStream())
                {
                    byte[] data = Encoding.UTF8.GetBytes(bpd);
                    stream.Write(data, 0, data.Length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
