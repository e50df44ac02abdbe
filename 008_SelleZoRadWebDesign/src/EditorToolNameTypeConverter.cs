/*
 * Offers, as drop-down choices for a string property, the name of each public property found on
 * ToolsStrings. The names are collected by reflection every time the list is requested, so a
 * property added to ToolsStrings appears without changes here.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using SelleZo.Rad.Web.UI.Editor;

namespace SelleZo.Rad.Web.Design
{
    public class EditorToolNameTypeConverter : StringConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // GetProperties with no binding flags returns public instance and static properties,
            // including inherited ones, in no guaranteed order, so the drop-down order follows
            // reflection.
            var properties = typeof(ToolsStrings).GetProperties();
            var values = new List<string>();

            foreach (PropertyInfo propertyInfo in properties)
            {
                values.Add(propertyInfo.Name);
            }

            return new StandardValuesCollection(values);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
