/*
 * Immutable, validated set of names identifying a broker endpoint. Invalid input fails in the
 * constructor rather than later in a SQL call.
 */
namespace SelleZo.Sequence.Notifications.Sql
{
    using System;

    internal sealed class ServiceBrokerOptions
    {
        public string ServiceName { get; }
        public string QueueName { get; }
        public string MessageType { get; }
        public string Contract { get; }
        public string Name { get; }
        public string Scope { get; }

        public ServiceBrokerOptions(string serviceName, string queueName, string messageType, string contract, string name, string scope)
        {
            // The 128 limits match the parameter sizes ServiceBrokerSql builds for these names,
            // and 256 and 76 match its Name and Scope parameters.
            ServiceName = Validate(serviceName, nameof(serviceName), 128 /*SYSNAME*/);
            QueueName = Validate(queueName, nameof(queueName), 128 /*SYSNAME*/);
            MessageType = Validate(messageType, nameof(messageType), 128 /*SYSNAME*/);
            Contract = Validate(contract, nameof(contract), 128 /*SYSNAME*/);
            Name = Validate(name, nameof(name), 256);
            Scope = Validate(scope, nameof(scope), 76, true);
        }

        /// <summary>
        /// Only Scope may be null or empty, and such a value is returned unchecked. For the other
        /// names, null, empty or whitespace raises ArgumentNullException, and a whitespace-only
        /// Scope raises it too. Length is checked last; for example, a 77-character scope throws
        /// ArgumentException.
        /// </summary>
        private static string Validate(string value, string paramName, int maxLength, bool isNullable = false)
        {
            if (isNullable && string.IsNullOrEmpty(value))
            {
                return value;
            }
            else if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentNullException(paramName);
            }
            else if (value.Length > maxLength)
            {
                throw new ArgumentException($"Parameter {paramName} value '{value}' is too long. Max length is '{maxLength}'");
            }

            return value;
        }
    }
}
