using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The editor a filter gives one field of the filtered data.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class RadFilterDataFieldEditor
    {
    }

    /// <summary>Edits a text field.</summary>
    public class RadFilterTextFieldEditor : RadFilterDataFieldEditor
    {
    }

    /// <summary>Edits a number field.</summary>
    public class RadFilterNumericFieldEditor : RadFilterDataFieldEditor
    {
    }

    /// <summary>Edits a yes/no field.</summary>
    public class RadFilterBooleanFieldEditor : RadFilterDataFieldEditor
    {
    }

    /// <summary>Edits a date field.</summary>
    public class RadFilterDateFieldEditor : RadFilterDataFieldEditor
    {
    }

    /// <summary>Edits a field by a choice from a list.</summary>
    public class RadFilterDropDownEditor : RadFilterDataFieldEditor
    {
    }

    /// <summary>Edits a field through a mask.</summary>
    public class RadFilterMaskedTextBoxEditor : RadFilterDataFieldEditor
    {
    }

    /// <summary>The field editors of a filter.</summary>
    public class RadFilterDataFieldEditorCollection : Collection<RadFilterDataFieldEditor>
    {
    }
}
