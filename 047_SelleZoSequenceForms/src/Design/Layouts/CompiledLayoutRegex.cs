/*
 * Holds the regular expressions the layout designer uses to recognise sqf- class tokens inside a
 * class attribute. Each pattern allows leading whitespace, puts the token in a "class" group and
 * requires whitespace or the end of the string right after it, so one token is not matched as the
 * prefix of a longer one. The column patterns also capture "value", and the general one captures
 * "screen". Two factories build per-screen column patterns on request, while the rest are static
 * and shared.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using System.Text.RegularExpressions;

    internal static class CompiledLayoutRegex
    {
        // layout

        private static readonly Regex layoutRegex = new Regex(@"\s*(?<class>" + "sqf-layout(-fluid|-fixed)?" + @")(\s|$)", RegexOptions.Multiline | RegexOptions.Singleline);

        /// <summary>
        /// Matches sqf-layout, sqf-layout-fluid and sqf-layout-fixed. It does not match
        /// sqf-layout-row, because after "sqf-layout" the next character is "-" rather than
        /// whitespace or the end of the string.
        /// </summary>
        internal static Regex LayoutRegex
        {
            get
            {
                return CompiledLayoutRegex.layoutRegex;
            }
        }

        // header

        private static readonly Regex headerRegex = new Regex(@"\s*(?<class>" + "sqf-header" + @")(\s|$)", RegexOptions.Multiline | RegexOptions.Singleline);

        internal static Regex HeaderRegex
        {
            get
            {
                return CompiledLayoutRegex.headerRegex;
            }
        }

        // placeholder

        private static readonly Regex placeHolderRegex = new Regex(@"\s*(?<class>" + "sqf-placeholder" + @")(\s|$)", RegexOptions.Multiline | RegexOptions.Singleline);

        internal static Regex PlaceHolderRegex
        {
            get
            {
                return CompiledLayoutRegex.placeHolderRegex;
            }
        }

        // section

        private static readonly Regex sectionRegex = new Regex(@"\s*(?<class>" + "sqf-section" + @")(\s|$)", RegexOptions.Multiline | RegexOptions.Singleline);

        /// <summary>
        /// The trailing whitespace-or-end rule keeps this from matching sqf-section-header or
        /// sqf-section-body.
        /// </summary>
        internal static Regex SectionRegex
        {
            get
            {
                return CompiledLayoutRegex.sectionRegex;
            }
        }

        // section header

        private static readonly Regex sectionHeaderRegex = new Regex(@"\s*(?<class>" + "sqf-section-header" + @")(\s|$)", RegexOptions.Multiline | RegexOptions.Singleline);

        internal static Regex SectionHeaderRegex
        {
            get
            {
                return CompiledLayoutRegex.sectionHeaderRegex;
            }
        }

        // section body

        private static readonly Regex sectionBodyRegex = new Regex(@"\s*(?<class>" + "sqf-section-body" + @")(\s|$)", RegexOptions.Multiline | RegexOptions.Singleline);

        internal static Regex SectionBodyRegex
        {
            get
            {
                return CompiledLayoutRegex.sectionBodyRegex;
            }
        }

        // footer

        private static readonly Regex footerRegex = new Regex(@"\s*(?<class>" + "sqf-footer" + @")(\s|$)", RegexOptions.Multiline | RegexOptions.Singleline);

        internal static Regex FooterRegex
        {
            get
            {
                return CompiledLayoutRegex.footerRegex;
            }
        }

        // rtl

        private static readonly Regex dirRtlRegex = new Regex(@"\s*(?<class>" + "sqf-rtl" + @")(\s|$)", RegexOptions.Multiline | RegexOptions.Singleline);

        internal static Regex DirRtlRegex
        {
            get
            {
                return dirRtlRegex;
            }
        }

        // layout row

        private static readonly Regex layoutRowRegex = new Regex(@"\s*(?<class>" + "sqf-layout-row" + @")(\s|$)", RegexOptions.Multiline | RegexOptions.Singleline);

        internal static Regex LayoutRowRegex
        {
            get
            {
                return CompiledLayoutRegex.layoutRowRegex;
            }
        }

        // container

        private static readonly Regex containerRegex = new Regex(@"\s*(?<class>" + "sqf-container" + @")(\s|$)", RegexOptions.Multiline | RegexOptions.Singleline);

        internal static Regex ContainerRegex
        {
            get
            {
                return CompiledLayoutRegex.containerRegex;
            }
        }

        // row

        private static readonly Regex rowRegex = new Regex(@"\s*(?<class>" + "sqf-row" + @")(\s|$)", RegexOptions.Multiline | RegexOptions.Singleline);

        internal static Regex RowRegex
        {
            get
            {
                return CompiledLayoutRegex.rowRegex;
            }
        }
 
        // column

        private const string ColumnWidthRegexFormatString = @"\s*(?<class>" + "sqf-col-{0}-" + @"(?<value>[1-9]([0-2])?))(\s|$)";
        /// <summary>
        /// On "a sqf-col-md-12 b" the groups are class "sqf-col-md-12", screen "md" and value "12".
        /// The value is a digit 1-9, optionally followed by 0, 1 or 2, and the greedy optional
        /// digit is tried first, so "12" is taken whole rather than "1".
        /// </summary>
        private static readonly Regex columnRegex = new Regex(@"\s*(?<class>" + "sqf-col-(?<screen>xs|sm|md|lg|xl)-" + @"(?<value>[1-9]([0-2])?))(\s|$)", RegexOptions.Multiline | RegexOptions.Singleline);

        internal static Regex ColumnRegex
        {
            get
            {
                return CompiledLayoutRegex.columnRegex;
            }
        }

        // control group

        private const string ColumnSpecificRegexFormatString = @"\s*(?<class>" + "sqf-col-{0}-{1}-" + @"(?<value>[1-9]([0-2])?))(\s|$)";
        /// <summary>
        /// The "class" group holds the whole token, sqf-control-group-h or -v, which
        /// ColumnTypePropertyDescriptor compares against literal class names.
        /// </summary>
        private static readonly Regex controlGroupRegex = new Regex(@"\s*(?<class>" + "sqf-control-group-(h|v)" + @")(\s|$)", RegexOptions.Multiline | RegexOptions.Singleline);

        internal static Regex ControlGroupRegex
        {
            get
            {
                return CompiledLayoutRegex.controlGroupRegex;
            }
        }

        // factories

        internal static Regex MakeColumnRegex(string screen)
        {
            // Fills the screen into the format, giving the column pattern without a "screen"
            // group. A new Regex is built on each call; ColumnPropertyDescriptor calls it once per
            // screen when its static list is built.
            return new Regex(string.Format(ColumnWidthRegexFormatString, screen), RegexOptions.Multiline | RegexOptions.Singleline);
        }

        internal static Regex MakeColumnRegex(string screen, string type)
        {
            // Same shape, but with a type segment after the screen, e.g. screen "md" and type "x"
            // give tokens of the form sqf-col-md-x-{n}.
            return new Regex(string.Format(ColumnSpecificRegexFormatString, screen, type), RegexOptions.Multiline | RegexOptions.Singleline);
        }
    }
}
