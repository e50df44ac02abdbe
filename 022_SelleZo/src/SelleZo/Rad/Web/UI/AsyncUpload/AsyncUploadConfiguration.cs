/*
 * Carries the upload limits and temporary-folder settings between the control and its handler as a
 * flat JSON object. ToJson writes MaxFileSize, TempTargetFolder and TimeToLive, with TimeToLive as
 * whole seconds. FromJson reads them back onto a new instance and keeps the constructor's defaults
 * for any key that is absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Script.Serialization;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The largest file the upload handler takes, and where and how long it keeps it.</summary>
    public interface IAsyncUploadConfiguration
    {
        long MaxFileSize { get; }

        string TempTargetFolder { get; }

        TimeSpan TimeToLive { get; }
    }

    public class AsyncUploadConfiguration : IAsyncUploadConfiguration
    {
        public AsyncUploadConfiguration()
        {
            // FromJson keeps these defaults when the JSON lacks the key; MaxFileSize keeps 0.
            TempTargetFolder = "~/App_Data/RadUploadTemp";
            TimeToLive = TimeSpan.FromHours(4);
        }

        public long MaxFileSize { get; set; }

        public string TempTargetFolder { get; set; }

        public TimeSpan TimeToLive { get; set; }

        internal string ToJson()
        {
            // TimeToLive is written as truncated whole seconds, so 90.7 seconds goes out as 90 and
            // a round trip drops fractions of a second.
            return new JavaScriptSerializer().Serialize(new Dictionary<string, object>
            {
                { "MaxFileSize", MaxFileSize },
                { "TempTargetFolder", TempTargetFolder },
                { "TimeToLive", (long)TimeToLive.TotalSeconds }
            });
        }

        internal static AsyncUploadConfiguration FromJson(string json)
        {
            var values = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
            var configuration = new AsyncUploadConfiguration();
            object value;
            if (values.TryGetValue("MaxFileSize", out value))
            {
                configuration.MaxFileSize = Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            // A null folder keeps the default instead of clearing it. The two numeric keys are
            // converted even when null, and Convert.ToInt64 turns a null into 0.
            if (values.TryGetValue("TempTargetFolder", out value) && value != null)
            {
                configuration.TempTargetFolder = value.ToString();
            }
            if (values.TryGetValue("TimeToLive", out value))
            {
                configuration.TimeToLive = TimeSpan.FromSeconds(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            return configuration;
        }
    }
}
