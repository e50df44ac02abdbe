/*
 * Shows a combo box of supported text encodings and exposes the chosen one as an Encoding. The
 * list of names and code pages is built once per application domain. It is added to the combo box
 * lazily, either at prerender or when a value is assigned first, so that selecting an item always
 * has matching items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    public class FileDataSourceEncoding : SequenceUserControl
    {
        protected System.Web.UI.WebControls.Label EncodingLabel;
        protected RadComboBox EncodingRadComboBox;

        /// <summary>
        /// Maps each display name to its code page. Both the item values and the setter's check
        /// depend on it.
        /// </summary>
        static Dictionary<String, Int32> encodings = CreateEncodings();

        internal Encoding Encoding
        {
            get
            {
                // An empty selection returns null, which stands for the default encoding.
                // Otherwise the stored code-page string is parsed and passed to
                // Encoding.GetEncoding.
                if (String.IsNullOrEmpty(EncodingRadComboBox.SelectedValue))
                {
                    return null; //Use the defaults
                }

                var codePage = Int32.Parse(EncodingRadComboBox.SelectedValue);
                return Encoding.GetEncoding(codePage);
            }
            set 
            {
                // Assigning null leaves the current selection unchanged. An encoding whose code
                // page is not in the list throws ArgumentException.
                if (value != null)
                {
                    //Check if the codepage is valid.
                    if (!encodings.Values.Any(c => c == value.CodePage))
                    {
                        throw new ArgumentException("The supplied Encoding is not supported for FileDataSourceDefinition");
                    }

                    //Lazy load the collection if not loaded already;
                    if (EncodingRadComboBox.Items.Count == 0)
                        InitializeEncodings();

                    // Selects the item whose value is the code page as a string, which is the same
                    // form InitializeEncodings writes.
                    EncodingRadComboBox.SelectedValue = value.CodePage.ToString();
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            EncodingRadComboBox.EmptyMessage = DesignRs.SelectEncoding;

            // The Items.Count check stops the setter and OnPreRender from adding the list twice.
            if (EncodingRadComboBox.Items.Count == 0)
                InitializeEncodings();
        }

        private static Dictionary<String, Int32> CreateEncodings()
        {
            var encodings = new Dictionary<String, Int32>();
            encodings.Add("ASCII", System.Text.Encoding.ASCII.CodePage);
            encodings.Add("Big Endian Unicode", System.Text.Encoding.BigEndianUnicode.CodePage);
            encodings.Add("Unicode", System.Text.Encoding.Unicode.CodePage);
            encodings.Add("UTF32", System.Text.Encoding.UTF32.CodePage);
            encodings.Add("UTF7", System.Text.Encoding.UTF7.CodePage);
            encodings.Add("UTF8", System.Text.Encoding.UTF8.CodePage);

            return encodings;
        }

        /// <summary>
        /// Each item shows the dictionary key as its text and carries the code page, as a string,
        /// as its value.
        /// </summary>
        private void InitializeEncodings()
        {
            foreach (var encoding in encodings)
            {
                EncodingRadComboBox.Items.Add(new RadComboBoxItem(encoding.Key, encoding.Value.ToString()));
            }
        }
    }
}
