/*
 * Keeps a per-thread chain of deployment scopes so code can ask whether it is running inside a
 * deployment and reach the active scope's log writer. Creating a scope makes it current, remembers
 * the scope it replaced and opens an appending UTF-8 log for the given file. Dispose restores the
 * replaced scope and closes the writer, so nested scopes must be disposed in reverse order of
 * creation.
 */
namespace SelleZo.Sequence.Deployment
{
    using System;
    using System.IO;
    using System.Text;

    internal sealed class DeploymentScope : IDisposable
    {
        /// <summary>
        /// Each thread sees its own current scope, so a scope created on one thread is not visible
        /// from another.
        /// </summary>
        [ThreadStatic]
        static DeploymentScope current;
        /// <summary>
        /// The scope that was current before this one, made current again by Dispose.
        /// </summary>
        DeploymentScope prev;
        bool deploymentExecution;
        string fileName;
        TextWriter writer;

        internal DeploymentScope(string fileName)
        {
            this.prev = current;
            current = this;

            this.deploymentExecution = true;
            this.fileName = fileName;
            this.EnsureWriter();
        }

        public static DeploymentScope Current
        {
            get { return current; }
        }

        public static bool DeploymentExecution
        {
            get { return current != null && current.deploymentExecution; }
        }

        public string FileName
        {
            get { return this.fileName; }
        }

        internal TextWriter Writer
        {
            get
            {
                this.EnsureWriter();

                if (this.writer == null)
                {
                    throw new NullReferenceException(string.Format("The log writer is null. Check that you have write permission to the folder: {0}.", Path.GetDirectoryName(Path.GetFullPath(this.fileName))));
                }

                return this.writer;
            }
        }

        /// <summary>
        /// Returns true if a writer already exists or is opened now. On failure it sets fileName to
        /// null, so later calls return false at once without retrying.
        /// </summary>
        internal bool EnsureWriter()
        {
            bool initialized = true;
            if (this.writer == null)
            {
                initialized = false;

                if (this.fileName == null)
                {
                    return initialized;
                }

                // Use UTF8Encoding(encoderShouldEmitUTF8Identifier:=false);
                Encoding encoding = GetEncodingWithFallback(new UTF8Encoding(false));

                string fileName = Path.GetFullPath(this.fileName);
                string directory = Path.GetDirectoryName(fileName);
                string file = Path.GetFileName(fileName);

                // At most two attempts. An IOException, such as a locked file, retries once with a
                // new GUID prefixed to the name in the same directory, so "deploy.log" becomes
                // "<guid>deploy.log". Any other exception stops at once and leaves no writer.
                for (int i = 0; i < 2; i++)
                {
                    try
                    {
                        // Opens in append mode with a 4096-byte buffer.
                        this.writer = new StreamWriter(fileName, true, encoding, 4096);
                        initialized = true;
                    }
                    catch (IOException)
                    {
                        file = Guid.NewGuid().ToString() + file;
                        fileName = Path.Combine(directory, file);
                        continue;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // do not write to the log
                    }
                    catch (Exception)
                    {
                    }
                    break;
                }

                if (initialized == false)
                {
                    this.fileName = null;
                }
            }
            return initialized;
        }

        static Encoding GetEncodingWithFallback(Encoding encoding)
        {
            // Get a UTF-8 encoding, but with different fallbacks.
            Encoding fallbackEncoding = (Encoding)encoding.Clone();

            fallbackEncoding.EncoderFallback = EncoderFallback.ReplacementFallback;
            fallbackEncoding.DecoderFallback = DecoderFallback.ReplacementFallback;

            return fallbackEncoding;
        }

        public void Dispose()
        {
            this.deploymentExecution = false;
            current = prev;
            if (writer != null)
            {
                writer.Close();
                writer = null;
            }
        }
    }
}
