/*
 * An abstract base for the queue and topic senders. It keeps the connection string and entity
 * path, and its static constructor sets the Service Bus connectivity mode for the whole process
 * from configuration. That constructor runs once, before the first sender of any derived type is
 * built.
 */
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;
using SelleZo.Sequence.Diagnostics;
using System;
using System.Configuration;

namespace SelleZo.Sequence.AzureServiceBus
{
    internal abstract class MessageSenderBase : IMessageSender, IDisposable
    {
        protected string entityPath;
        protected string connectionString;

        public abstract void Dispose();
        public abstract void Send(BrokeredMessage message);

        protected MessageSenderBase(string connectionString, string entityPath)
        {
            this.entityPath = entityPath;
            this.connectionString = connectionString;
        }

        static MessageSenderBase()
        {
            ConnectivityMode connectivityMode = ConnectivityMode.Https;

            var connectivityModeValue = ConfigurationManager.AppSettings["SelleZo.Sequence.AzureServiceBus.ConnectivityMode"];
            // A missing or empty setting keeps HTTPS. Parsing is case-sensitive, so "tcp" is
            // rejected, logged and replaced by HTTPS, while "Tcp" is accepted.
            if (!String.IsNullOrEmpty(connectivityModeValue))
            {
                if (!Enum.TryParse(connectivityModeValue, out connectivityMode))
                {
                    DiagnosticUtility.EventLog.LogInformation("Invalid ConnectivityMode is set for AzureServiceBus connections. The default connectivity mode is applied (HTTPS). The following are valid values: \"AutoDetect\", \"Http\",\t\"Https\", \"Tcp\".");
                    connectivityMode = ConnectivityMode.Https;
                }
            }

            ServiceBusEnvironment.SystemConnectivity.Mode = connectivityMode;
        }
    }
}
