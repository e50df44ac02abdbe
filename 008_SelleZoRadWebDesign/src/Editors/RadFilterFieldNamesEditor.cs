/*
 * Collects the distinct, non-empty FieldName values of the objects in the component's FieldEditors
 * collection, in the order first seen. Both names are looked up through TypeDescriptor, so a
 * component or editor that lacks them adds nothing instead of throwing.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>Picks a field of a filter: the field names of the filter's field editors.</summary>
    public class RadFilterFieldNamesEditor : ComponentListEditor
    {
        protected override IList<string> GetValues(IComponent component)
        {
            List<string> names = new List<string>();
            PropertyDescriptor editorsProperty = TypeDescriptor.GetProperties(component)["FieldEditors"];
            IEnumerable editors = editorsProperty == null ? null : editorsProperty.GetValue(component) as IEnumerable;
            if (editors != null)
            {
                foreach (object editor in editors)
                {
                    PropertyDescriptor nameProperty = TypeDescriptor.GetProperties(editor)["FieldName"];
                    string name = nameProperty == null ? null : nameProperty.GetValue(editor) as string;
                    // Contains compares strings ordinally and case-sensitively, so "Name" and
                    // "name" are both kept.
                    if (!string.IsNullOrEmpty(name) && !names.Contains(name))
                    {
                        names.Add(name);
                    }
                }
            }
            return names;
        }
    }
}
