using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A text box an input setting applies to, named by its control ID.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TargetInput
    {
        public TargetInput()
        {
            ControlID = string.Empty;
            Enabled = true;
        }

        public TargetInput(string controlID, bool enabled)
        {
            ControlID = controlID;
            Enabled = enabled;
        }

        [DefaultValue("")]
        public string ControlID { get; set; }

        [DefaultValue(true)]
        public bool Enabled { get; set; }
    }

    /// <summary>The text boxes an input setting applies to.</summary>
    public class TargetInputCollection : Collection<TargetInput>
    {
    }
}
