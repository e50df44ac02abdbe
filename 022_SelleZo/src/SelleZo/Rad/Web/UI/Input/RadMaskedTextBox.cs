using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// A text box whose text follows a mask; its display mask shows the value when not editing.
    /// Setting Mask (DisplayMask) parses it into MaskParts (DisplayMaskParts), which the designer
    /// may also edit part by part.
    /// </summary>
    public class RadMaskedTextBox : RadInputControl
    {
        private MaskPartCollection maskParts = new MaskPartCollection();
        private MaskPartCollection displayMaskParts = new MaskPartCollection();

        /// <summary>The mask the text is typed through, e.g. "(###) ###-####".</summary>
        [DefaultValue("")]
        public virtual string Mask
        {
            get { return GetViewStateValue("Mask", string.Empty); }
            set
            {
                ViewState["Mask"] = value;
                maskParts = new MaskPartCollection(new MaskParser().Parse(value));
            }
        }

        /// <summary>The mask the value is shown through when the box is not being edited.</summary>
        [DefaultValue("")]
        public virtual string DisplayMask
        {
            get { return GetViewStateValue("DisplayMask", string.Empty); }
            set
            {
                ViewState["DisplayMask"] = value;
                displayMaskParts = new MaskPartCollection(new MaskParser().Parse(value));
            }
        }

        /// <summary>The parts of the mask.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MaskPartCollection MaskParts
        {
            get { return maskParts; }
        }

        /// <summary>The parts of the display mask.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MaskPartCollection DisplayMaskParts
        {
            get { return displayMaskParts; }
        }

        /// <summary>The empty box as the mask shows it: its literals, and the prompt character where a character is to be typed.</summary>
        [Browsable(false)]
        public string Prompt
        {
            get { return MaskParts.Prompt; }
        }
    }

    /// <summary>The parts of a mask.</summary>
    public class MaskPartCollection : Collection<MaskPart>
    {
        /// <summary>The character shown where a character is to be typed.</summary>
        public const char PromptChar = '_';

        public MaskPartCollection()
        {
        }

        public MaskPartCollection(IList<MaskPart> parts)
            : base(new List<MaskPart>(parts))
        {
        }

        /// <summary>The literals of the mask, and PromptChar for each part to be typed.</summary>
        public string Prompt
        {
            get
            {
                StringBuilder prompt = new StringBuilder();
                foreach (MaskPart part in this)
                {
                    LiteralMaskPart literal = part as LiteralMaskPart;
                    if (literal != null)
                    {
                        prompt.Append(literal.Text);
                    }
                    else
                    {
                        prompt.Append(part.Kind == "literal" ? part.Literal : PromptChar);
                    }
                }
                return prompt.ToString();
            }
        }
    }
}
