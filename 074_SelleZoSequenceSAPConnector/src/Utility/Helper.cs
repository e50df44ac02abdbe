/*
 * Static helpers for generating C# and Visual Basic classes from SAP metadata. ABAP type codes,
 * dictionary types and RFCTYPE values are mapped to .NET type names, which GetTypeNameCSharp and
 * GetTypeNameVisualBasic then turn into language keywords. Field names are made into valid
 * identifiers and moved off reserved words. A caller-owned dictionary keyed by ABAP type name lets
 * one generated class be reused for repeated types. The rest converts range operators to and from
 * symbols, packs string lists with a '|' separator, reads XML attributes, writes doc comments into
 * generated code and encodes stored passwords.
 */
using ERPConnect;
using ERPConnect.Queries;
using SelleZo.Sequence.SAPConnector.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace SelleZo.Sequence.SAPConnector.Utility
{
    internal static class Helper
    {
        public static R3Connection GetConnectionInstance()
        {
            return null;
        }

        public static Definitions GetDefinitions()
        {
            return GetDefinitions(Guid.NewGuid());
        }

        public static Definitions GetDefinitions(Guid id)
        {
            return new Definitions();
        }                

        /// <summary>
        /// Mandatory form: a missing attribute throws, and the message names both the attribute and
        /// the element.
        /// </summary>
        public static string GetXmlAttributeValue(XmlNode node, string name)
        {
            return GetXmlAttributeValue(node, name, true, string.Empty);
        }

        /// <summary>
        /// Optional form: a missing attribute yields defaultValue, while an attribute that is
        /// present but empty still returns the empty string.
        /// </summary>
        public static string GetXmlAttributeValue(XmlNode node, string name, string defaultValue)
        {
            return GetXmlAttributeValue(node, name, false, defaultValue);
        }

        public static string GetXmlAttributeValue(XmlNode node, string name, bool mandatory, string defaultValue)
        {
            // The lookup is by exact, case-sensitive attribute name, as XML names are.
            XmlAttribute attr = node.Attributes[name];

            if (attr != null)
                return attr.Value;
            else
            {
                if (mandatory)
                    throw new Exception(String.Format("Attribute '{0}' missing for element '{1}'.", name, node.Name));
                else
                    return defaultValue;
            }
        }

        /// <summary>
        /// Words that generated property names must avoid, stored upper-case; IsReservedName
        /// upper-cases its input, so 'class', 'Class' and 'CLASS' all match.
        /// </summary>
        private static string[] _reservedNames = new string[] {
            "ABSTRACT",
            "ADDHANDLER",
            "ALIAS",
            "ANSI",
            "AS",
            "ASSEMBLY",
            "AUTO",
            "BASE",
            "BINARY",
            "BOOL",
            "BREAK",
            "BYREF",
            "BYTE",
            "BYVAL",
            "CASE",
            "CATCH",
            "CHAR",
            "CHECKED",
            "CLASS",
            "CONST",
            "CONTINUE",
            "CUSTOM",
            "DECIMAL",
            "DEFAULT",
            "DELEGATE",
            "DIRECTCAST",
            "DO",
            "DOUBLE",
            "EACH",
            "ELSE",
            "ELSEIF",
            "END",
            "ENUM",
            "ERROR",
            "EVENT",
            "EXPLICIT",
            "EXTERN",
            "FALSE",
            "FINALLY",
            "FIXED",
            "FLOAT",
            "FOR",
            "FOREACH",
            "FRIEND",
            "FROM",
            "GET",
            "GLOBAL",
            "GOTO",
            "GROUP",
            "HANDLES",
            "IF",
            "IMPLEMENTS",
            "IMPLICIT",
            "IN",
            "INT",
            "INTERFACE",
            "INTERNAL",
            "INTO",
            "IS",
            "JOIN",
            "KEY",
            "LET",
            "LIB",
            "LOCK",
            "LONG",
            "LOOP",
            "ME",
            "MODULE",
            "MUSTINHERIT",
            "MUSTOVERRIDE",
            "MYBASE",
            "MYCLASS",
            "NAMESPACE",
            "NARROWING",
            "NEXT",
            "NOTHING",
            "NOTINHERITABLE",
            "NOTOVERRIDABLE",
            "NULL",
            "OBJECT",
            "OF",
            "OFF",
            "ON",
            "OPERATOR",
            "OPTION",
            "OPTIONAL",
            "ORDERBY",
            "OUT",
            "OVERLOADS",
            "OVERRIDABLE",
            "OVERRIDE",
            "OVERRIDES",
            "PARAMARRAY",
            "PARAMS",
            "PARTIAL",
            "PRESERVE",
            "PRIVATE",
            "PROTECTED",
            "PUBLIC",
            "RAISEEVENT",
            "READONLY",
            "REF",
            "REMOVEHANDLER",
            "RESUME",
            "RETURN",
            "SBYTE",
            "SEALED",
            "SELECT",
            "SET",
            "SHADOWS",
            "SHARED",
            "SHORT",
            "SIZEOF",
            "STACKALLOC",
            "STATIC",
            "STEP",
            "STRING",
            "STRUCT",
            "STRUCTURE",
            "SUB",
            "SWITCH",
            "TEXT",
            "THEN",
            "THIS",
            "THROW",
            "TO",
            "TRUE",
            "TRY",
            "TRYCAST",
            "TYPEOF",
            "UINT",
            "ULONG",
            "UNCHECKED",
            "UNICODE",
            "UNSAFE",
            "UNTIL",
            "USHORT",
            "USING",
            "VALUE",
            "VALUES",
            "VAR",
            "VIRTUAL",
            "VOID",
            "VOLATILE",
            "WHEN",
            "WHERE",
            "WHILE",
            "WIDENING",
            "WITHEVENTS",
            "WRITEONLY",
            "YIELD"
        };
        
        /// <summary>
        /// Maps a one-letter ABAP type code to a .NET type name. The match is case-sensitive
        /// because upper-case and lower-case letters are distinct codes ('b' and 's' versus 'P').
        /// Any unlisted code, or null, falls to the default and becomes String.
        /// </summary>
        public static string GetTypeName(string abapTypeName)
        {
            switch (abapTypeName)
            {
                case "C":   // Character string
                    return @"String";
                case "N":   // Character string
                    return @"String";
                case "D":   // Date
                    return @"String";
                case "T":   // Time
                    return @"String";
                case "X":   // Hexadecimal (binary content)
                    return @"String";
                // All integer widths become Int32, which GetTypeNameCSharp turns into int and
                // GetTypeNameVisualBasic into Integer.
                case "I":   // INT4
                    return @"Int32";
                case "b":   // INT1
                    return @"Int32";
                case "s":   // INT2
                    return @"Int32";
                case "P":   // Mathematical number
                    return "Decimal";
                // "Double" upper-cases to "DOUBLE", which GetTypeNameCSharp maps to double and
                // GetTypeNameVisualBasic maps to Double.
                case "F":   // Floating point
                    return @"Double";
                case "g":   // Character string with variable length
                    return @"String";
                case "y":   // Character string with variable length that is converted with binary zeros when sent
                    return @"String";
                case "u":   // Flat structure
                    return @"String";
                case "v":   // Deep structure
                    return @"String";
                case "h":   // Internal table
                    // Internal tables, references and exceptions have no scalar mapping, so these
                    // three codes raise ERPException instead of returning a name.
                    throw new ERPException("Data type (ABAPType 'h') is not supported with LINQ to ERP");
                case "V":   // Character string of variable length treated as varchar in the database
                    return @"String";
                case "r":   // SAP reference RFCTYPE_REFERENCE
                    throw new ERPException("Data type (ABAPType 'r') is not supported with LINQ to ERP");
                case "l":   // RFC exception
                    throw new ERPException("Data type (ABAPType 'l') is not supported with LINQ to ERP");
                default:
                    return @"String";
            }
        }

        /// <summary>
        /// Maps a dictionary data type name: FLTP and NUMC become Decimal, and everything else,
        /// null included, becomes String.
        /// </summary>
        public static string GetTypeName2(string dataType)
        {
            switch (dataType)
            {
                case "FLTP":
                    return "Decimal";
                case "NUMC":
                    return "Decimal";
                default:
                    return "String";
            }
        }

        /// <summary>
        /// Narrower variant of GetTypeName2 in which only FLTP is numeric; NUMC stays String.
        /// </summary>
        public static string GetTypeNameBW(string typeName)
        {
            if (typeName == "FLTP")
            {
                return "Decimal";
            }
            else
            {
                return "String";
            }
        }

        /// <summary>
        /// Maps an RFC parameter type to a .NET type name; unlisted types default to String.
        /// </summary>
        public static string GetTypeNameFromRFCTYPE(RFCTYPE rfcType)
        {
            switch (rfcType)
            {
                case RFCTYPE.RFCTYPE_FLOAT:
                    return "Double";
                case RFCTYPE.RFCTYPE_INT:
                case RFCTYPE.RFCTYPE_INT1:
                case RFCTYPE.RFCTYPE_INT2:
                    return "Int32";
                case RFCTYPE.RFCTYPE_BCD:
                    return "Decimal";
                // ITAB and STRUCTURE are markers rather than .NET types; if they are passed on to
                // GetTypeNameCSharp or GetTypeNameVisualBasic, they fall to the default and come
                // out as string.
                case RFCTYPE.RFCTYPE_TABLE:
                    return "ITAB";
                case RFCTYPE.RFCTYPE_STRUCTURE:
                    return "STRUCTURE";
                // Both raw byte types yield byte[], one of the names the language mappers
                // recognise.
                case RFCTYPE.RFCTYPE_BYTE:
                case RFCTYPE.RFCTYPE_XSTRING:
                    return "byte[]";
                default:
                    return "String";
            }
        }

        /// <summary>
        /// Upper-cases the .NET name before matching, so 'Int32', 'int32' and 'INT32' all give int;
        /// null and anything unknown, such as 'String' or 'ITAB', give string.
        /// </summary>
        public static string GetTypeNameCSharp(string typeName)
        {
            switch ((typeName ?? string.Empty).ToUpper())
            {
                case "INT32":
                    return "int";
                case "FLOAT":
                    return "float";
                case "DOUBLE":
                    return "double";
                case "DECIMAL":
                    return "decimal";
                case "BYTE[]":
                    return "byte[]";
                default:
                    return "string";
            }
        }

        /// <summary>
        /// "byte[]" becomes Byte() in Visual Basic, matching byte[] in C#.
        /// </summary>
        public static string GetTypeNameVisualBasic(string typeName)
        {
            // Uses the same case-insensitive matching as GetTypeNameCSharp, with Visual Basic
            // keywords and String as the fallback for null or unknown names.
            switch ((typeName ?? string.Empty).ToUpper())
            {
                case "INT32":
                    return "Integer";
                case "FLOAT":
                    return "Single";
                case "DOUBLE":
                    return "Double";
                case "DECIMAL":
                    return "Decimal";
                case "BYTE[]":
                    return "Byte()";
                default:
                    return "String";
            }
        }

        /// <summary>
        /// Maps a C#-style access modifier to its Visual Basic form; the match ignores case, and
        /// null, empty or unknown input falls through to Public.
        /// </summary>
        public static string GetAccessModifierVisualBasic(string accessModifier)
        {
            switch ((accessModifier ?? string.Empty).ToUpper())
            {
                case "PRIVATE":
                    return "private";
                case "PROTECTED":
                    return "protected";
                // Only the exact two-word form with a single space matches; any other spacing
                // falls to Public.
                case "PROTECTED INTERNAL":
                    return "Protected Friend";
                case "INTERNAL":
                    return "Friend";
                case "PUBLIC":
                default:
                    return "Public";
            }
        }

        /// <summary>
        /// Only DECIMAL is actually tested; every other type name is accepted without looking at
        /// the value. A null dataType throws on ToUpper.
        /// </summary>
        public static bool CanConvertValueIntoDataType(string dataType, string value)
        {
            switch (dataType.ToUpper())
            {
                case "DECIMAL":
                    try
                    {
                        // Decimal.Parse follows the current culture, so whether '1,5' or '1.5'
                        // parses depends on the machine's settings; any parse failure, including a
                        // null value, returns false.
                        decimal decimalValue = Decimal.Parse(value);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                default:
                    return true;

            }
        }

        /// <summary>
        /// Emits a C# expression for a literal value: for DECIMAL, value 12.5 gives
        /// Convert.ToDecimal("12.5"), and for every other type the value is placed in plain double
        /// quotes.
        /// </summary>
        public static string ConvertValueIntoDataTypeCSharp(string dataType, string value)
        {
            switch (dataType.ToUpper())
            {
                case "DECIMAL":
                    return string.Format("Convert.ToDecimal(\"{0}\")", value);
                default:
                    return string.Format("\"{0}\"", value);
            }
        }

        public static string ConvertValueIntoDataTypeVisualBasic(string dataType, string value)
        {
            return string.Empty;
        }

        /// <summary>
        /// Parses the name into RangeOption ignoring case and returns the enum's own spelling of
        /// the member; a name that is not a member makes Enum.Parse throw.
        /// </summary>
        public static string ToRangeOptionValueCSharp(string value)
        {
            return ((RangeOption)Enum.Parse(typeof(RangeOption), value, true)).ToString();            
        }

        /// <summary>
        /// Identical to the C# variant, since the enum member name is the same in both languages.
        /// </summary>
        public static string ToRangeOptionValueVisualBasic(string value)
        {
            return ((RangeOption)Enum.Parse(typeof(RangeOption), value, true)).ToString();
        }

        /// <summary>
        /// Turns a range option name into the symbol shown for it; matching ignores case, and null
        /// or any unknown name gives '*'.
        /// </summary>
        public static string ToRangeOptionValue(string value)
        {
            switch ((value ?? string.Empty).ToUpper())
            {
                case "EQUALS":
                    return @"=";
                case "NOTEQUALS":
                    return @"!=";
                case "LESSTHAN":
                    return @"<";
                case "GREATERTHAN":
                    return @">";
                case "LESSTHANOREQUALTO":
                    return @"<=";
                case "GREATERTHANOREQUALTO":
                    return @">=";
                // BETWEEN and NOTBETWEEN use bracket pairs facing inward and outward;
                // FromRangeOptionValue maps these exact strings back, inner space included.
                case "BETWEEN":
                    return @"[ ]";
                case "NOTBETWEEN":
                    return @"] [";
                default:
                    return @"*";
            }
        }

        /// <summary>
        /// Inverse of ToRangeOptionValue for the eight listed symbols. Anything else, including
        /// '*', null and empty, becomes MATCHESPATTERN, so an unknown option name round-trips to
        /// MATCHESPATTERN rather than to itself.
        /// </summary>
        public static string FromRangeOptionValue(string value)
        {
            switch ((value ?? string.Empty).ToUpper())
            {
                case "=":
                    return @"EQUALS";
                case "!=":
                    return @"NOTEQUALS";
                case "<":
                    return @"LESSTHAN";
                case ">":
                    return @"GREATERTHAN";
                case "<=":
                    return @"LESSTHANOREQUALTO";
                case ">=":
                    return @"GREATERTHANOREQUALTO";
                case "[ ]":
                    return @"BETWEEN";
                case "] [":
                    return @"NOTBETWEEN";
                default:
                    return @"MATCHESPATTERN";
            }
        }

        public static bool IsReservedName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            return _reservedNames.Contains(name.ToUpper());
        }

        /// <summary>
        /// Accepts only names that start with a non-digit and consist of letters, digits and
        /// underscores. Letters are recognised through Char.IsLower and Char.IsUpper, so accented
        /// letters pass, while letters with no case are rejected.
        /// </summary>
        public static bool IsValidIdentifier(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            if (Char.IsDigit(name.Substring(0, 1).ToCharArray()[0]))
                return false;

            foreach (char c in name.ToCharArray())
                if (!Char.IsLower(c) && !Char.IsUpper(c) && c != '_' && !Char.IsDigit(c))
                    return false;

            return true;
        }

        /// <summary>
        /// Replaces each character that IsValidIdentifier would reject with '_', then prefixes '_'
        /// if the result starts with a digit, e.g. '1st-name' becomes '1st_name' and then
        /// '_1st_name'. Null or empty input is returned unchanged.
        /// </summary>
        public static string ConvertNameToValidIdentifier(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            StringBuilder sb = new StringBuilder();
            foreach (char c in name.ToCharArray())            
                sb.Append(Char.IsLower(c) || Char.IsUpper(c) || Char.IsDigit(c) || c == '_' ? c : '_');

            string value = sb.ToString();

            if (!Char.IsDigit(value.ToCharArray()[0]))
                return value;
            else
                return "_" + value;
        }

        /// <summary>
        /// Records names case-insensitively in usedList, which must hold only upper-cased entries
        /// for the check to work. A repeat such as 'Id' after 'ID' throws an Exception whose
        /// message is just the name. Null and empty names are neither checked nor recorded.
        /// </summary>
        public static void ValidateForUniqueNameInObject(List<string> usedList, string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                if (usedList.Contains(name.ToUpper()))
                    throw new Exception(name);

                usedList.Add(name.ToUpper());
            }
        }

        /// <summary>
        /// Sets f.Property only when the name needs changing; a name that is already valid and not
        /// reserved leaves Property as it was.
        /// </summary>
        public static void CheckFieldNaming(StructureFieldDefinition f)
        {
            string propertyName = f.Name;

            // Check to ensure that the name is a valid identifier;
            // invalid characters are converted into _ and
            // a name that begins with a number is prepended with _
            if (!Helper.IsValidIdentifier(propertyName))
            {
                propertyName = Helper.ConvertNameToValidIdentifier(propertyName);

                f.Property = propertyName;
            }


            // For reserved names a suffix is appended
            if (Helper.IsReservedName(propertyName))
            {
                // The reserved check runs on the possibly converted name, so 'Class', which is
                // valid but reserved, becomes 'Class1'.
                f.Property = propertyName + "1";
            }
        }

        /// <summary>
        /// Joins strings with '|' after escaping any '|' inside an item as '&amp;ts;', and writes
        /// null items as empty, e.g. ('a|b', null, 'c') gives 'a&amp;ts;b||c'.
        /// </summary>
        public static string Join(params string[] text)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                sb.Append((text[i] ?? string.Empty).Replace("|", "&ts;"));
                if (i + 1 < text.Length)
                    sb.Append("|");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reverses Join: splits on '|' and turns '&amp;ts;' back into '|', so 'a&amp;ts;b||c'
        /// yields 'a|b', '' and 'c'. Null or empty text gives an empty array, not one empty item.
        /// </summary>
        public static string[] Split(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new string[] { };

            string[] items = text.Split("|".ToCharArray());
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = items[i].Replace("&ts;", "|");
            }

            return items;
        }

        /// <summary>
        /// Overload that takes the first stored name.
        /// </summary>
        public static string GetReuseClass(string className, bool reuseClasses, string abapTypeName, Dictionary<string, string> generatedObjectMap)
        {
            return GetReuseClass(className, reuseClasses, abapTypeName, generatedObjectMap, 0);
        }

        /// <summary>
        /// When reuse is on and the ABAP type is already mapped, returns the index-th '|'-separated
        /// name stored for it, e.g. 'Item|ItemList' with index 1 gives 'ItemList'. An index past
        /// the stored names throws IndexOutOfRangeException. Otherwise className comes back
        /// unchanged.
        /// </summary>
        public static string GetReuseClass(string className, bool reuseClasses, string abapTypeName, Dictionary<string, string> generatedObjectMap, int index)
        {
            if (reuseClasses)
                if (generatedObjectMap.ContainsKey(abapTypeName))
                    return generatedObjectMap[abapTypeName].Split("|".ToCharArray())[index];

            return className;
        }

        /// <summary>
        /// Records className for the ABAP type only when reuse is on and the type has no entry yet,
        /// so the first class generated for a type wins.
        /// </summary>
        public static void SetReuseClass(string className, bool reuseClasses, string abapTypeName, Dictionary<string, string> generatedObjectMap)
        {
            if (reuseClasses)
                if (!generatedObjectMap.ContainsKey(abapTypeName))
                    generatedObjectMap.Add(abapTypeName, className);
        }

        /// <summary>
        /// Returns true when the class must be generated: always when reuse is off, and when reuse
        /// is on only for a type not yet mapped, which is then recorded through SetReuseClass. A
        /// second call for the same type with reuse on returns false.
        /// </summary>
        public static bool CanGenerateClass(string className, bool reuseClasses, string abapTypeName, Dictionary<string, string> generatedObjectMap)
        {
            if (!reuseClasses || (reuseClasses && !generatedObjectMap.ContainsKey(abapTypeName)))
            {
                SetReuseClass(className, reuseClasses, abapTypeName, generatedObjectMap);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// A '###' prefix marks a value as already encoded, so such input is returned unchanged, as
        /// is null or empty input, and encoding twice has no effect; any other input is encoded by
        /// the helper class.
        /// </summary>
        public static string EncryptPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return password;

            if (!password.StartsWith("###"))
                return Obfuscation.Obfuscate(password);

            return password;
        }

        /// <summary>
        /// Counterpart of EncryptPassword: only values with the '###' prefix are decoded, so a
        /// plain password stored without it passes through as is.
        /// </summary>
        public static string DecryptPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return password;

            if (!password.StartsWith("###"))
                return password;

            return Obfuscation.Deobfuscate(password);
        }

        /// <summary>
        /// Writes text as a C# summary block at the given indent. A '#NEWLINE#' marker starts a new
        /// '/// ' line, so text 'A#NEWLINE#B' gives a summary holding the two lines A and B. A null
        /// builder or empty text writes nothing, and a null indent counts as none.
        /// </summary>
        public static void WriteXmlCommentForCSharp(StringBuilder sb, string text, string indent)
        {
            if (sb == null)
                return;

            if (string.IsNullOrEmpty(text))
                return;

            string ind = indent ?? string.Empty;
            string comments = text.Replace("#NEWLINE#", "\r\n" + ind + "/// ");

            sb.AppendFormat("{0}/// <summary>", ind).AppendLine();
            sb.AppendFormat("{0}/// {1}", ind, comments).AppendLine();
            sb.AppendFormat("{0}/// </summary>", ind).AppendLine();
        }

        /// <summary>
        /// Visual Basic counterpart of WriteXmlCommentForCSharp, using the ''' marker for the tags
        /// and for each line opened by '#NEWLINE#'.
        /// </summary>
        public static void WriteXmlCommentForVisualBasic(StringBuilder sb, string text, string indent)
        {
            if (sb == null)
                return;

            if (string.IsNullOrEmpty(text))
                return;

            string ind = indent ?? string.Empty;
            string comments = text.Replace("#NEWLINE#", "\r\n" + ind + "''' ");

            sb.AppendFormat("{0}''' <summary>", ind).AppendLine();
            sb.AppendFormat("{0}''' {1}", ind, comments).AppendLine();
            sb.AppendFormat("{0}''' </summary>", ind).AppendLine();
        }
    }        
}
