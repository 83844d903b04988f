namespace KactusDiscovery {
    using System.ServiceModel;
    
    // Abre el canal WCF (net.tcp, con sesión) hacia el servidor de aplicaciones: servidor es host[:puerto], servicio el nombre del servicio.
    public class ServiceWrapper<T> {
        
        public ServiceWrapper(string servidor, string servicio)
        {
            // The binding, including transport security, has to match the server's. The channel
            // opens on its first call.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), "net.tcp://" + servidor + "/" + servicio);
            this.Channel = factory.CreateChannel();
        }
        
        public T Channel { get; private set; }
    }
}
