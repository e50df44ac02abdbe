using System;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;

namespace SelleZo.Sequence.Toolkit
{
    static class Program
    {
        #region Fields

        /// <summary>
        /// The log sits in the working directory at startup, not beside the executable, so a
        /// shortcut's start folder decides where it lands.
        /// </summary>
        public static string logFile = Directory.GetCurrentDirectory() + "\\SelleZo.Sequence.Toolkit.log";

        #endregion Fields

        #region Methods

        /// <summary>
        /// Windows Forms needs a single-threaded apartment for dialogs such as SaveFileDialog and
        /// for clipboard access.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Both calls must come before any window is created, which means they must run ahead
            // of Application.Run.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmSequenceToolkit());
        }

        public static bool isAdmin()
        {
            bool isAdmin;
            WindowsIdentity user = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(user);
            isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            // This is true only when the process token holds the Administrators role, so under UAC
            // a non-elevated admin gets false.
            return isAdmin;
        }

        /// <summary>
        /// Display an exception message to the user. It's just a MessageBox without options
        /// </summary>
        /// <param name="ex">Exception to display</param>
        public static void showExceptionMessage(Exception ex)
        {
            MessageBox.Show(
                ex.Message, "Sequence Toolkit Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void showMessage(string messageText, MessageBoxIcon messageIcon)
        {
            MessageBox.Show(
                messageText, "Sequence Toolkit", MessageBoxButtons.OK, messageIcon);
        }


        /// <summary>
        /// Accepts an exception object and writes the message, additional text and stack trace to the defined log File
        /// </summary>
        /// <param name="source">Exception source</param>
        /// <param name="ex">Exception to write in full</param>
        /// <param name="additionalText">Any additional text to add to the description of the exception</param>
        public static void writeExceptionToLogFile(string source, Exception ex, string additionalText = "")
        {
            // The file is opened before the try, so a failure to open it is thrown to the caller
            // and does nothing to the UI.
            StreamWriter writer = File.AppendText(logFile);
            string outputPattern = "";

            try
            {
                // The stack trace is null for an exception that was created but never thrown, and
                // in that case this line throws inside the logger.
                outputPattern = string.Format("{0:G}: {1}, {2}, {3}, {4}",
                    DateTime.Now,
                    source,
                    ex.Message,
                    additionalText,
                    ex.StackTrace.ToString());
                writer.WriteLine(outputPattern);
                writer.WriteLine();
            }
            finally
            {
                // The writer is always closed, even if formatting fails, so the log file is never
                // left locked.
                writer.Close();
            }
        }

        /// <summary>
        ///  Get the Description attribute value for the supplied enum
        /// </summary>
        /// <param name="value">enum to return description for</param>
        /// <returns></returns>
        public static string GetEnumDescription(Enum value)
        {
            System.ComponentModel.DescriptionAttribute[] attributes =
                (System.ComponentModel.DescriptionAttribute[])value.GetType().GetField(value.ToString())
                .GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

            // It falls back to the enum name when no Description attribute is present.
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        #endregion Methods
    }
}
