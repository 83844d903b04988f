namespace KactusDiscovery {
    using System.ServiceModel;
    
    // Abre el canal WCF (net.tcp, con sesión) hacia el servidor de aplicaciones: valueA es host[:puerto], valueB el servicio.
    public class ServiceWrapper<T> {
        
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), "net.tcp://" + valueA + "/" + valueB);
            this.Channel = factory.CreateChannel();
        }
        
        public T Channel { get; private set; }
    }
}
