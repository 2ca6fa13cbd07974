using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the net.tcp channel for the contract T at net.tcp://{address}/{service}, where address is the
    /// server's host:port and service the service's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string address, string service)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + address + "/" + service));

            Channel = factory.CreateChannel();
        }
    }
}
