/*
 * Exports the results of an LDAP search to a CSV file from a small dialog. btnRun_Click reads the
 * LDAPQueryTesterConfig section from the application configuration and passes it, together with
 * the text box values, to RunQuery. RunQuery validates the input, runs a paged DirectorySearcher
 * and writes a header row plus one quoted row per entry through appendCsvField. The configured
 * attribute list sets both the properties the searcher loads and the column order, so the header
 * and data rows always line up. Input errors surface as ArgumentException and show as warnings;
 * any other failure is shown and logged.
 */
using System;
using System.DirectoryServices;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SelleZo.Sequence.Toolkit.Configuration;

namespace SelleZo.Sequence.Toolkit
{
    public partial class frmLDAPQueryTester : System.Windows.Forms.Form
    {
        #region Properties

        /// <summary>
        /// One dialog instance lives as long as the form, so a second Browse starts from the file
        /// picked before.
        /// </summary>
        public SaveFileDialog saveFileDialog = new SaveFileDialog();

        #endregion Properties

        #region Constructors

        public frmLDAPQueryTester()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Runs the LDAP filter the way the AD synchronization service does (LDAP://path, with or
        /// without credentials) and writes one CSV line per result holding the attributes listed in
        /// the LDAPQueryTesterConfig section, after a header line of the attribute names.
        /// </summary>
        /// <param name="ldapPath">Server and base of the search, e.g. server/DC=domain,DC=local</param>
        /// <returns>The number of results written</returns>
        public static int RunQuery(LDAPQueryTesterConfig ldapQueryTesterConfig, string ldapPath, string username, string password, string filter, string csvFile)
        {
            // The three checks run before any directory entry or file is created, so missing input
            // never reaches the server or leaves an empty CSV behind.
            if (string.IsNullOrEmpty(ldapPath))
            {
                throw new ArgumentException("Enter the LDAP path.");
            }
            if (string.IsNullOrEmpty(filter))
            {
                throw new ArgumentException("Enter the LDAP filter.");
            }
            if (string.IsNullOrEmpty(csvFile))
            {
                throw new ArgumentException("Choose the CSV file to write the results to.");
            }

            // Without a user name the query runs under the current account, as the service does.
            DirectoryEntry entry = string.IsNullOrEmpty(username)
                ? new DirectoryEntry(string.Format("LDAP://{0}", ldapPath))
                : new DirectoryEntry(string.Format("LDAP://{0}", ldapPath), username, password);

            using (entry)
            using (DirectorySearcher searcher = new DirectorySearcher(entry))
            {
                searcher.Filter = filter;
                // A non-zero page size makes the searcher fetch results page by page, so searches
                // larger than the server's per-request limit still return every entry.
                searcher.PageSize = 1000;

                StringBuilder line = new StringBuilder();
                // The same loop fills the load list and the header, so column i of every row is
                // the i-th configured attribute.
                foreach (ADAttributeElement attribute in ldapQueryTesterConfig.ADAttributes)
                {
                    searcher.PropertiesToLoad.Add(attribute.ADAttributeName);
                    appendCsvField(line, attribute.ADAttributeName);
                }

                int count = 0;
                using (SearchResultCollection results = searcher.FindAll())
                using (StreamWriter writer = new StreamWriter(csvFile, false, Encoding.UTF8))
                {
                    writer.WriteLine(line.ToString());
                    foreach (SearchResult result in results)
                    {
                        // Clearing the builder lets it be reused for each row; without this, every
                        // row would be appended onto the header text.
                        line.Length = 0;
                        foreach (ADAttributeElement attribute in ldapQueryTesterConfig.ADAttributes)
                        {
                            // A multi-valued attribute is written as one field, its values joined by "; ";
                            // an attribute the entry lacks gives an empty field.
                            string[] texts = new string[0];
                            if (result.Properties.Contains(attribute.ADAttributeName))
                            {
                                ResultPropertyValueCollection values = result.Properties[attribute.ADAttributeName];
                                texts = new string[values.Count];
                                for (int iValue = 0; iValue < values.Count; iValue++)
                                {
                                    // Convert.ToString formats numbers and dates with the current
                                    // culture.
                                    texts[iValue] = Convert.ToString(values[iValue]);
                                }
                            }
                            appendCsvField(line, string.Join("; ", texts));
                        }
                        writer.WriteLine(line.ToString());
                        count++;
                    }
                }
                // Only data rows are counted, so a search with no matches returns 0 and leaves a
                // CSV holding just the header.
                return count;
            }
        }

        /// <summary>
        /// Adds value as a double-quoted field, doubling embedded quotes, with a comma first unless
        /// the builder is empty; e.g. a"b after existing text gives ,"a""b". Every field adds at
        /// least its two quotes, so an empty first field still makes the next one start with a
        /// comma.
        /// </summary>
        private static void appendCsvField(StringBuilder line, string value)
        {
            if (line.Length > 0)
            {
                line.Append(',');
            }
            line.Append('"').Append(value.Replace("\"", "\"\"")).Append('"');
        }

        #region Control Events

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            this.saveFileDialog.Filter = "CSV files (*.csv)|*.csv";
            if (this.saveFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                this.txtCsvFile.Text = this.saveFileDialog.FileName;
            }
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            try
            {
                // The cursor is reset in finally, so it comes back whether the query succeeds,
                // fails validation or throws.
                this.Cursor = Cursors.WaitCursor;
                LDAPQueryTesterConfig ldapQueryTesterConfig =
                    (LDAPQueryTesterConfig)System.Configuration.ConfigurationManager.GetSection("LDAPQueryTesterConfig");

                int count = RunQuery(ldapQueryTesterConfig, this.txtLDAPPath.Text, this.txtUsername.Text,
                    this.txtPassword.Text, this.txtFilter.Text, this.txtCsvFile.Text);
                this.lblResult.Text = string.Format("{0} result(s) written to the CSV file", count);
            }
            catch (ArgumentException ex)
            {
                Program.showMessage(ex.Message, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                // Directory, file and configuration failures land here and are both shown and
                // logged under the window title.
                Program.showExceptionMessage(ex);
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
