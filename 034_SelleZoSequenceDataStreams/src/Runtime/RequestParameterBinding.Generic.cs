/*
 * Copies one request value into the parameter dictionary used during binding, converting it to the
 * parameter's declared data type. ExecuteBindingAsync reads the descriptor from the context, finds
 * the value under its request-side name, enforces IsRequired, and stores the converted value under
 * the descriptor's own name. Convert turns the value into text. It then either parses that text
 * directly or reads it back with DataContractJsonSerializer, and for some types IsValidJson
 * chooses between the two. GetRequestParameters and Convert are virtual, so derived bindings can
 * change the source or the conversion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

using System.Threading.Tasks;
using SelleZo.Sequence.DataStreams.Utility;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal class RequestParameterBinding : IParameterBinding
    {
        public virtual Task ExecuteBindingAsync(IDictionary<string, object> parameters, IParameterBindingContext context)
        {
            var descriptor = (RequestParameter)context.ParameterDescriptor.Parameter;
            // RequestParameterName, when set, changes only the lookup name. With
            // RequestParameterName "r" and Name "n", the value is read from request key "r" and
            // written to key "n".
            var requestParameterName = descriptor.RequestParameterName ?? descriptor.Name;
            object value;

            // A missing optional parameter leaves value null, which Convert passes through, so the
            // key is still written, with null.
            if (!GetRequestParameters(context).TryGetValue(requestParameterName, out value) && descriptor.IsRequired)
            {
                throw ThrowUtil.RequestParameterIsRequired(descriptor.Name);
            }

            parameters[descriptor.Name] = Convert(value, descriptor);
            // The work is synchronous; the returned task is already completed.
            return Task.FromResult<object>(null);
        }

        protected virtual IDictionary<string, object> GetRequestParameters(IParameterBindingContext context)
        {
            return context.Request.Parameters;
        }

        protected virtual object Convert(object value, RequestParameter parameter)
        {
            var convertedValue = value;

            if (value != null)
            {
                // Any failure inside the try, including a direct Parse that throws, is swallowed,
                // and the original value is returned unchanged.
                try
                {
                    var strValue = value.ToString();
                    DataContractJsonSerializer serializer;

                    // For plain numbers the text is read as JSON, so Int32 with "42" deserializes
                    // to 42. An unquoted word such as abc for String cannot be read as JSON and
                    // falls back to the original value.
                    switch (parameter.DataType)
                    {
                        case ParameterDataType.Object:
                            serializer = new DataContractJsonSerializer(typeof(object));
                            break;
                        case ParameterDataType.DBNull:
                            // For DBNull, text that IsValidJson rejects counts as no value, so the
                            // result is null.
                            if (!IsValidJson(strValue))
                                return null;
                            serializer = new DataContractJsonSerializer(typeof(DBNull));
                            break;
                        case ParameterDataType.Boolean:
                            // Text such as "true" or "False" is not accepted by IsValidJson, so
                            // bool.Parse handles it directly.
                            if (!IsValidJson(strValue))
                                return bool.Parse(strValue);
                            serializer = new DataContractJsonSerializer(typeof(bool));
                            break;
                        case ParameterDataType.Char:
                            serializer = new DataContractJsonSerializer(typeof(char));
                            break;
                        case ParameterDataType.SByte:
                            serializer = new DataContractJsonSerializer(typeof(sbyte));
                            break;
                        case ParameterDataType.Byte:
                            bool byteFlag;
                            // A boolean word maps to a byte: "true" gives 1 and "false" gives 0.
                            // Numeric text like "5" fails TryParse and is read by the serializer
                            // instead.
                            if (!IsValidJson(strValue) && bool.TryParse(strValue, out byteFlag))
                                return System.Convert.ToByte(byteFlag ? 1 : 0);
                            serializer = new DataContractJsonSerializer(typeof(byte));
                            break;
                        case ParameterDataType.Int16:
                            serializer = new DataContractJsonSerializer(typeof(short));
                            break;
                        case ParameterDataType.UInt16:
                            serializer = new DataContractJsonSerializer(typeof(ushort));
                            break;
                        case ParameterDataType.Int32:
                            serializer = new DataContractJsonSerializer(typeof(int));
                            break;
                        case ParameterDataType.UInt32:
                            serializer = new DataContractJsonSerializer(typeof(uint));
                            break;
                        case ParameterDataType.Int64:
                            serializer = new DataContractJsonSerializer(typeof(long));
                            break;
                        case ParameterDataType.UInt64:
                            serializer = new DataContractJsonSerializer(typeof(ulong));
                            break;
                        case ParameterDataType.Single:
                            serializer = new DataContractJsonSerializer(typeof(float));
                            break;
                        case ParameterDataType.Double:
                            serializer = new DataContractJsonSerializer(typeof(double));
                            break;
                        case ParameterDataType.Decimal:
                            serializer = new DataContractJsonSerializer(typeof(decimal));
                            break;
                        case ParameterDataType.DateTime:
                            // Ordinary date text goes to DateTime.Parse, which follows the current
                            // culture; only a JSON date string reaches the serializer.
                            if (!IsValidJson(strValue))
                                return DateTime.Parse(strValue);
                            serializer = new DataContractJsonSerializer(typeof(DateTime));
                            break;
                        case ParameterDataType.String:
                            serializer = new DataContractJsonSerializer(typeof(string));
                            break;
                        case ParameterDataType.Currency:
                            serializer = new DataContractJsonSerializer(typeof(decimal));
                            break;
                        case ParameterDataType.Date:
                            if (!IsValidJson(strValue))
                                return DateTime.Parse(strValue);
                            serializer = new DataContractJsonSerializer(typeof(DateTime));
                            break;
                        case ParameterDataType.Guid:
                            if (!IsValidJson(strValue))
                                return Guid.Parse(strValue);
                            serializer = new DataContractJsonSerializer(typeof(Guid));
                            break;
                        case ParameterDataType.Time:
                            // Ordinary time text such as "01:30:00" becomes a TimeSpan of 1.5
                            // hours.
                            if (!IsValidJson(strValue))
                                return TimeSpan.Parse(strValue);
                            serializer = new DataContractJsonSerializer(typeof(DateTime));
                            break;
                        default:
                            serializer = new DataContractJsonSerializer(typeof(object));
                            break;
                    }

                    // The original value's text is encoded as UTF-8 and read as JSON of the chosen
                    // type.
                    convertedValue = serializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(value.ToString())));
                }
                catch
                {
                }
            }

            return convertedValue;
        }

        private static bool IsValidJson(string strInput)
        {
            // Only objects, arrays, and strings that begin with "\/ and end with \/" are
            // considered, and each must also parse. Numbers, true, false, null and ordinary quoted
            // strings all return false, while "[1,2]" returns true.
            strInput = strInput.Trim();
            if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || //For object
                (strInput.StartsWith("[") && strInput.EndsWith("]")) || //For array
                (strInput.StartsWith("\"\\/") && strInput.EndsWith("\\/\""))) //For string
            {
                try
                {
                    Newtonsoft.Json.Linq.JToken.Parse(strInput);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }
    }
}
