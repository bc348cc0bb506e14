// Abre el canal WCF hacia el servidor de aplicaciones.
// valueA: host del servidor de aplicaciones; valueB: su puerto TCP.
using System.ServiceModel;

namespace KactusDiscovery
{
    #region ServiceWrapper
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Canal con sesion (NetTcpBinding sin seguridad) a net.tcp://valueA:valueB/KFdPadicWCF.
        /// </summary>
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KFdPadicWCF");
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
    #endregion ServiceWrapper
}
