/*
 * Lets a property grid edit a System.Web.UI.WebControls.FontInfo value through a modal dialog
 * page. The grid item keeps the value in a hidden field and shows a label. At pre-render it builds
 * the dialog options and, when the current value is a FontInfo, wraps it in a FontInfoWrapper for
 * the dialog. On postback SetValue receives either a wrapper or a Base64 string. A string is
 * deserialized into a FontInfoWrapper through a binder that limits which types may be bound, and
 * the wrapper's settings are then copied onto the existing FontInfo between component-change
 * notifications.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.ComponentModel.Design;
    using System.Text.RegularExpressions;

    using WebControls = SelleZo.Sequence.Design.Web.UI.WebControls;
    using FontInfo = System.Web.UI.WebControls.FontInfo;

    public class FontInfoWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new FontInfoPropertyGridWindowOpenItem(context);
        }

        private class FontInfoPropertyGridWindowOpenItem : WebControls.PropertyGridShowModalDialogItem
        {
            public FontInfoPropertyGridWindowOpenItem(ITypeDescriptorContext context) : base(context) { }

            /// <summary>
            /// A read-only grid gets the same hidden field, label and dialog button as an editable
            /// one. Writes are still blocked, because SetValue returns at once when IsGridReadOnly
            /// is true.
            /// </summary>
            protected override void CreateReadOnlyControl(Control container)
            {
                base.CreateEditControl(container);
            }

            protected override Control CreateValueControl()
            {
                return new HiddenField();
            }

            protected override Control CreateLabelControl()
            {
                return new Label();
            }

            protected override void OnPreRender(EventArgs e)
            {
                // The options are rebuilt on every pre-render, so ClientValueControl points at
                // this request's hidden field and Object holds the current value.
                Options = new FontInfoWizardOptions(this);

                Options.ClientValueControl = Value.ClientID;

                // This is an exact type comparison, so a type derived from FontInfo leaves
                // Options.Object unset.
                if (GetValue().GetType() == typeof (FontInfo))
                {
                    var fiw = new WebControls.FontInfoWrapper((FontInfo)GetValue());
                    Options.Object = fiw;
                }

                base.OnPreRender(e);
            }

            protected override void SetValue(object value)
            {
                if (IsGridReadOnly)
                {
                    return;
                }

                byte[] bytes;

                // Only a string that passes the Base64 check is deserialized. Any other string
                // reaches the next test as a string, fails it and is dropped.
                if (value is string && TryParseBase64(value, out bytes))
                {
                    using (var stream = new MemoryStream(bytes))
                    {
                        var bf = new BinaryFormatter();
                        bf.Binder = new FontInfoWrapperBinder();
                        value = (WebControls.FontInfoWrapper)bf.Deserialize(stream);
                    }
                }

                // The value is applied only when the instance is a sited IComponent whose site
                // provides IComponentChangeService. Otherwise the posted value is discarded
                // without error.
                if (value is WebControls.FontInfoWrapper && value != null && Instance is IComponent)
                {
                    var cp = (IComponent)Instance;
                    if (cp.Site != null)
                    {
                        var cs = cp.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                        if (cs != null)
                        {
                            // The notifications bracket the copy, with the row first and the
                            // service inside it. CopyTo changes the FontInfo returned by GetValue
                            // in place rather than assigning a new object to the property.
                            Row.OnComponentChanging();
                            cs.OnComponentChanging(Instance, PropertyDescriptor);
                            ((WebControls.FontInfoWrapper)value).CopyTo((FontInfo)GetValue());
                            cs.OnComponentChanged(Instance, PropertyDescriptor, null, null);
                            Row.OnComponentChanged();
                        }
                    }
                }
            }

            private bool TryParseBase64(object value, out byte[] result)
            {
                result = null;

                // The pattern accepts whole groups of four Base64 characters, optionally followed
                // by one final group padded with one or two '='. The character just before the
                // padding is restricted to values whose unused bits are zero.
                var regex = new Regex(@"^(?:[A-Za-z0-9+/]{4})*(?:[A-Za-z0-9+/]{2}[AEIMQUYcgkosw048]=|[A-Za-z0-9+/][AQgw]==)?$", RegexOptions.Compiled);

                // For null the method returns false and result stays null.
                if (value == null)
                    return false;

                var valueString = value.ToString();

                // The checks short-circuit from cheapest to costliest. For example, "" stops at
                // the length test, a six-character string stops at the modulo test, and "QUJD"
                // reaches the regex and then the real decode.
                return
                    (
                        valueString.Length > 0
                        && valueString.Length % 4 == 0
                        && regex.IsMatch(valueString)
                        && SmartTryParse(valueString, out result)
                        );
            }

            /// <summary>
            /// Only a FormatException is turned into false with a null result. Any other exception
            /// from the conversion propagates to the caller.
            /// </summary>
            private bool SmartTryParse(string inputValue, out byte[] result)
            {
                try
                {
                    result = Convert.FromBase64String(inputValue);
                    return true;
                }
                catch (FormatException)
                {
                    result = null;
                    return false;
                }
            }

            /// <summary>
            /// Type.GetType is called without throwing. A name that does not resolve, or a type
            /// outside this set, makes the binder throw SerializationException, which aborts
            /// Deserialize and leaves SetValue through that exception. The set is: the
            /// FontInfoWrapper assembly, primitives, enums, string, string[], FontUnit and Unit.
            /// </summary>
            private sealed class FontInfoWrapperBinder : SerializationBinder
            {
                public override Type BindToType(string assemblyName, string typeName)
                {
                    var type = Type.GetType(typeName + ", " + assemblyName, false);
                    if (type != null
                        && (type.Assembly == typeof(WebControls.FontInfoWrapper).Assembly
                            || type.IsPrimitive
                            || type.IsEnum
                            || type == typeof(string)
                            || type == typeof(string[])
                            || type == typeof(FontUnit)
                            || type == typeof(Unit)))
                    {
                        return type;
                    }

                    throw new SerializationException("Type not allowed: " + typeName);
                }
            }

        }

        /// <summary>
        /// These are dialog options for the font page: a fixed 450 by 425 pixel window with no
        /// scrolling or status bar that does not cancel the postback. The internal constructor
        /// passes a query to the base and leaves the other settings at their defaults.
        /// </summary>
        private sealed class FontInfoWizardOptions : ShowModalDialogOptions
        {
            internal FontInfoWizardOptions(Control owner, string query)
                : base(owner, query)
            { }

            public FontInfoWizardOptions(Control owner)
                : base(owner)
            {
                Url = "~/Web/UI/Common/Pages/FontInfo.aspx";
                Width = Unit.Pixel(450);
                Height = Unit.Pixel(425);
                Scrollable = false;
                ShowStatusBar = false;
                ShowStatusBar = false;
                CancelPostBack = false;
            }
        }
    }
}
