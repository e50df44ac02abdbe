// The exception a deployment throws (through DeploymentThrowUtil, the deployment services) when a
// package can't be exported, validated or imported.
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Deployment
{
    [Serializable]
    public class DeploymentException : Exception
    {
        public DeploymentException()
        {
        }

        public DeploymentException(string message)
            : base(message)
        {
        }

        public DeploymentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected DeploymentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
