using System.ServiceModel;

namespace KactusDiscovery
{
    //abre el canal WCF con sesión hacia el back end de Kactus
    public class ServiceWrapper<T>
    {
        public T Channel { get; }

        //valueA: servidor del back end, valueB: puerto
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
