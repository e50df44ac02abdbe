// Stand-in for Microsoft.ServiceBus.dll (classic Service Bus client): the connectivity settings the callers set.
// The in-process bus has no transport, so the mode is kept and changes nothing.
namespace Microsoft.ServiceBus
{
    public enum ConnectivityMode
    {
        Tcp,
        Http,
        AutoDetect,
        Https
    }

    public sealed class ConnectivitySettings
    {
        public ConnectivityMode Mode { get; set; } = ConnectivityMode.AutoDetect;
    }

    public static class ServiceBusEnvironment
    {
        public static ConnectivitySettings SystemConnectivity { get; } = new ConnectivitySettings();
    }
}
