// Stand-in for the Kactus application server: hosts IKNmPsiscWCF over net.tcp.
using System;
using System.ServiceModel;
using System.Threading;
using KNmPsiscBD.ServiceReference;

namespace KactusServer
{
    public static class Program
    {
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KactusService));
            host.AddServiceEndpoint(typeof(IKNmPsiscWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + port + "/IKNmPsiscWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            Open(port);
            Console.WriteLine("Servidor Kactus (sustituto) escuchando en net.tcp://localhost:{0}/IKNmPsiscWCF", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
