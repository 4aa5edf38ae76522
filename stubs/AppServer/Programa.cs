// Stand-in for the application server: hosts IKNmLiapsWCF on net.tcp at the port given, until its
// standard input ends or a line is read.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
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
            foreach (ChannelDispatcher despachador in host.ChannelDispatchers)
                despachador.ErrorHandlers.Add(new Fallo());
            Console.WriteLine("Escuchando en " + endpoint.Address);
            Console.ReadLine();
            host.Close();
        }
    }

    /// <summary>
    /// Sends the text of a FaultException back as the fault's reason. Mono's own fault leaves out
    /// RelatesTo, and the client then never matches it with its request.
    /// </summary>
    class Fallo : IErrorHandler
    {
        public bool HandleError(Exception error) { return true; }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), error.Message),
                "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }
    }
}
