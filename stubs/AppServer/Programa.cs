// Stand-in for the application server: hosts IKNmLiapsWCF on net.tcp at the port given, until its
// standard input ends or a line is read.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using KNmLiapsBD.ServiceReference;

namespace AppServer
{
    class Programa
    {
        static void Main(string[] args)
        {
            ServiceHost host = new ServiceHost(typeof(Servicio));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmLiapsWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + args[0] + "/IKNmLiapsWCF");
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
                operacion.Behaviors.Add(new Formateador());
            host.Open();
            Console.WriteLine("Escuchando en " + endpoint.Address);
            Console.ReadLine();
            host.Close();
        }
    }
}
