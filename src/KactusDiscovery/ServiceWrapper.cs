// Abre el canal WCF hacia el servidor de aplicaciones.
// pStServidor: host del servidor de aplicaciones; pStPuerto: su puerto TCP.
using System.ServiceModel;

namespace KactusDiscovery
{
    #region ServiceWrapper
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Canal con sesion (NetTcpBinding sin seguridad) a net.tcp://pStServidor:pStPuerto/KFdPadicWCF.
        /// </summary>
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/KFdPadicWCF");
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
    #endregion ServiceWrapper
}
