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
        /// The endpoint is named after the contract, as in net.tcp://localhost:8090/IKNmLiapsWCF.
        /// </summary>
        public ServiceWrapper(String servidor, String puerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress(String.Format("net.tcp://{0}:{1}/{2}", servidor, puerto, typeof(T).Name)));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
