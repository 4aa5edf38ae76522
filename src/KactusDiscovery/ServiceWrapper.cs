using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the net.tcp channel to the application server for the service contract T.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// valueA is the host name of the application server and valueB its port; the endpoint is
        /// named after the contract, as in net.tcp://localhost:8090/IKNmLiapsWCF.
        /// </summary>
        public ServiceWrapper(String valueA, String valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress(String.Format("net.tcp://{0}:{1}/{2}", valueA, valueB, typeof(T).Name)));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
