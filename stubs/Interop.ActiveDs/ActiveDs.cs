// Stands in for Interop.ActiveDs, the COM interop assembly of Windows' Active DS type library (ADSI),
// which no registry serves and which has no COM server under Mono. It holds only the members parts 082
// and 039 (the designer's directory attribute page: a schema class's and attribute's definitions) call. Under Mono, System.DirectoryServices reads over LDAP and hands attribute values as strings
// and byte arrays, never as these ADSI value objects, so the interfaces are implemented by nothing
// here; ADsSecurityUtilityClass converts a security descriptor between the raw (byte array) and
// hexadecimal string forms, and refuses the ADSI object form (IID), which needs ADSI.
using System;
using System.Globalization;
using System.Text;

namespace ActiveDs
{
    public enum ADS_SD_FORMAT_ENUM
    {
        ADS_SD_FORMAT_IID = 1,
        ADS_SD_FORMAT_RAW = 2,
        ADS_SD_FORMAT_HEXSTRING = 3
    }

    public interface IADsDNWithBinary
    {
        object BinaryValue { get; set; }
        string DNString { get; set; }
    }

    public interface IADsDNWithString
    {
        string StringValue { get; set; }
        string DNString { get; set; }
    }

    public interface IADsLargeInteger
    {
        int HighPart { get; set; }
        int LowPart { get; set; }
    }

    public interface IADsSecurityDescriptor
    {
    }

    /// <summary>A schema class: the attributes its objects must and may have (arrays of names).</summary>
    public interface IADsClass
    {
        string Parent { get; }
        object MandatoryProperties { get; set; }
        object OptionalProperties { get; set; }
    }

    /// <summary>A schema attribute: its syntax name and whether it holds several values.</summary>
    public interface IADsProperty
    {
        string Syntax { get; set; }
        bool MultiValued { get; set; }
    }

    public class ADsSecurityUtilityClass
    {
        public object ConvertSecurityDescriptor(object varSD, int lDataFormat, int lOutFormat)
        {
            if (varSD == null)
                throw new ArgumentNullException("varSD");

            byte[] raw;
            switch ((ADS_SD_FORMAT_ENUM)lDataFormat)
            {
                case ADS_SD_FORMAT_ENUM.ADS_SD_FORMAT_RAW:
                    raw = (byte[])varSD;
                    break;
                case ADS_SD_FORMAT_ENUM.ADS_SD_FORMAT_HEXSTRING:
                    string hex = (string)varSD;
                    raw = new byte[hex.Length / 2];
                    for (int i = 0; i < raw.Length; i++)
                        raw[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new NotSupportedException("ADSI security descriptor objects need the Active DS COM server, which is not available here.");
            }

            switch ((ADS_SD_FORMAT_ENUM)lOutFormat)
            {
                case ADS_SD_FORMAT_ENUM.ADS_SD_FORMAT_RAW:
                    return (byte[])raw.Clone();
                case ADS_SD_FORMAT_ENUM.ADS_SD_FORMAT_HEXSTRING:
                    var builder = new StringBuilder(raw.Length * 2);
                    foreach (byte b in raw)
                        builder.Append(b.ToString("X2", CultureInfo.InvariantCulture));
                    return builder.ToString();
                default:
                    throw new NotSupportedException("ADSI security descriptor objects need the Active DS COM server, which is not available here.");
            }
        }
    }
}
