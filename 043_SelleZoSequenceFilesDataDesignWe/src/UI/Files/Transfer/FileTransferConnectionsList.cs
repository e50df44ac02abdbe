namespace SelleZo.Sequence.Files.Transfer.Design.Web.UI
{
    using System.Web.UI.WebControls;

    /// <summary>
    /// The list of file transfer connections the file data source wizard picks its connection from (no
    /// part holds the file transfer designer); it keeps the chosen connection's name.
    /// </summary>
    public class FileTransferConnectionsList : DropDownList
    {
        public string SelectedConnectionName
        {
            get { return SelectedValue; }
            set
            {
                if (Items.FindByValue(value ?? string.Empty) == null && !string.IsNullOrEmpty(value))
                {
                    Items.Add(new ListItem(value, value));
                }
                SelectedValue = value ?? string.Empty;
            }
        }
    }
}
