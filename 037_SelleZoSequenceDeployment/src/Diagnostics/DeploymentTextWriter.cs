/*
 * Sends text written to it on to the writer of DeploymentScope.Current, but only while
 * DeploymentScope.DeploymentExecution is true; at any other time every override here writes
 * nothing. DeploymentTraceListener hands an instance to XmlWriterTraceListener, so trace output
 * reaches the deployment scope's writer only during deployment.
 */
using System.IO;
using System.Text;

namespace SelleZo.Sequence.Deployment.Diagnostics
{
    /// <summary>
    /// A TextWriter that will write to DeploymentScope.Current.Writer if the current thread is the deployment executor.
    /// </summary>
    internal sealed class DeploymentTextWriter : TextWriter
    {
        /// <summary>
        /// Unlike the writes, reading Encoding is not gated, so DeploymentScope.Current and its
        /// Writer must be set whenever this property is read.
        /// </summary>
        public override Encoding Encoding
        {
            get { return DeploymentScope.Current.Writer.Encoding; }
        }

        public override void Write(bool value)
        {
            if (DeploymentScope.DeploymentExecution) base.Write(value);
        }

        /// <summary>
        /// Write(char) is the base primitive that TextWriter's members which are not overridden
        /// here fall back on, so this gate also covers them.
        /// </summary>
        public override void Write(char value)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(value);
        }

        public override void Write(char[] buffer)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(buffer);
        }

        /// <summary>
        /// The index and count are passed on unchanged, so only that slice of the buffer is
        /// written.
        /// </summary>
        public override void Write(char[] buffer, int index, int count)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(buffer, index, count);
        }

        public override void Write(decimal value)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(value);
        }

        public override void Write(double value)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(value);
        }

        public override void Write(float value)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(value);
        }

        public override void Write(int value)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(value);
        }

        public override void Write(long value)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(value);
        }

        public override void Write(object value)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(value);
        }

        /// <summary>
        /// The format overloads pass the format and arguments through unformatted, so formatting
        /// uses the scope writer's format provider.
        /// </summary>
        public override void Write(string format, object arg0)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(format, arg0);
        }

        public override void Write(string format, object arg0, object arg1)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(format, arg0, arg1);
        }

        public override void Write(string format, object arg0, object arg1, object arg2)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(format, arg0, arg1, arg2);
        }

        public override void Write(string format, params object[] arg)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(format, arg);
        }

        public override void Write(string value)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(value);
        }

        public override void Write(uint value)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(value);
        }

        public override void Write(ulong value)
        {
            if (DeploymentScope.DeploymentExecution) DeploymentScope.Current.Writer.Write(value);
        }
    }
}
