/*
 * Checks whether a TCP port on a server accepts connections, from a dialog that reports the answer
 * as open or closed. TestPort validates the typed server and port text, then starts an
 * asynchronous connect and waits at most five seconds for it. The click handler shows the answer
 * in a label. Input mistakes come back as ArgumentException and are shown as a warning, while any
 * other exception is shown and also written to the log file.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;

namespace SelleZo.Sequence.Toolkit
{
    public partial class frmPortTester : System.Windows.Forms.Form
    {
        #region Constructors

        public frmPortTester()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Tries to open a TCP connection to the port. A refused connection, or none within five
        /// seconds, counts as closed.
        /// </summary>
        /// <param name="server">Server name or address</param>
        /// <param name="port">Port number as typed</param>
        /// <returns>true when something accepts connections on the port</returns>
        public static bool TestPort(string server, string port)
        {
            int portNumber;

            if (string.IsNullOrEmpty(server))
            {
                throw new ArgumentException("Enter the server to test.");
            }
            // Text that does not parse, such as "abc", and a number outside 1 to 65535, such as
            // "0" or "70000", both give this message.
            if (!int.TryParse(port, out portNumber) || portNumber < 1 || portNumber > 65535)
            {
                throw new ArgumentException("Enter a port number between 1 and 65535.");
            }

            using (TcpClient client = new TcpClient())
            {
                // BeginConnect with a wait handle bounds the wait, so the dialog never waits
                // longer than the five seconds below.
                IAsyncResult connecting = client.BeginConnect(server, portNumber, null, null);
                // After 5000 ms without completion the port counts as closed, and the using block
                // disposes the client without calling EndConnect.
                if (!connecting.AsyncWaitHandle.WaitOne(5000))
                {
                    return false;
                }
                try
                {
                    // EndConnect raises a failed connection, such as a refusal, as
                    // SocketException, which counts as closed; other exceptions reach the caller.
                    client.EndConnect(connecting);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        #region Control Events

        private void btnTest_Click(object sender, EventArgs e)
        {
            try
            {
                // The cursor is set inside the try, so the finally block restores it even when
                // validation throws.
                this.Cursor = Cursors.WaitCursor;
                bool isOpen = TestPort(this.txtServer.Text, this.txtPort.Text);
                // Uses the typed text, not the parsed number, for example "Port 80 on localhost is
                // open".
                this.lblResult.Text = string.Format("Port {0} on {1} is {2}", this.txtPort.Text, this.txtServer.Text, isOpen ? "open" : "closed");
            }
            catch (ArgumentException ex)
            {
                Program.showMessage(ex.Message, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                Program.showExceptionMessage(ex);
                // Any other failure is shown and then logged with the form's title as its source.
                Program.writeExceptionToLogFile(this.Text, ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion Control Events

        #endregion Methods
    }
}
