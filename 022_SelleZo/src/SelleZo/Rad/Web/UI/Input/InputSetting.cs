using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>One setting of an input manager: the input behaviour given to its target inputs.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class InputSetting
    {
        private readonly TargetInputCollection targetControls = new TargetInputCollection();

        /// <summary>The text boxes the setting applies to.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TargetInputCollection TargetControls
        {
            get { return targetControls; }
        }
    }

    /// <summary>Plain text entry.</summary>
    public class TextBoxSetting : InputSetting
    {
    }

    /// <summary>Numbers only.</summary>
    public class NumericTextBoxSetting : InputSetting
    {
    }

    /// <summary>Text that matches a regular expression.</summary>
    public class RegExpTextBoxSetting : InputSetting
    {
    }

    /// <summary>Text that follows a mask.</summary>
    public class MaskedTextBoxSetting : InputSetting
    {
    }

    /// <summary>A date typed in.</summary>
    public class DateInputSetting : InputSetting
    {
    }

    /// <summary>A date chosen in a picker.</summary>
    public class DatePickerSetting : InputSetting
    {
    }

    /// <summary>The settings of an input manager.</summary>
    public class InputSettingsCollection : Collection<InputSetting>
    {
    }
}
