// Stand-in for Microsoft.ReportViewer.WebForms.dll: a report on a report server, reached through URL access. The
// parameters a report declares are read from its definition (RDL); the values set are sent when it is rendered.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace Microsoft.Reporting.WebForms
{
    public interface IReportServerCredentials
    {
        WindowsIdentity ImpersonationUser { get; }

        ICredentials NetworkCredentials { get; }

        bool GetFormsCredentials(out Cookie authCookie, out string userName, out string password, out string authority);
    }

    public class ServerReport
    {
        private readonly List<ReportParameter> parameters = new List<ReportParameter>();
        private ReportParameterInfoCollection parameterInfos;
        private Uri reportServerUrl;
        private string reportPath;

        public Uri ReportServerUrl
        {
            get { return reportServerUrl; }
            set { reportServerUrl = value; parameterInfos = null; }
        }

        public string ReportPath
        {
            get { return reportPath; }
            set { reportPath = value; parameterInfos = null; }
        }

        public IReportServerCredentials ReportServerCredentials { get; set; }

        /// <summary>
        /// The parameters the report's definition declares, with the values set so far.
        /// </summary>
        public ReportParameterInfoCollection GetParameters()
        {
            if (parameterInfos == null)
            {
                if (ReportServerUrl == null || string.IsNullOrEmpty(ReportPath))
                    throw new InvalidOperationException("The report server URL and the report path must be set.");

                string definition;
                using (var client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    ApplyCredentials(client);
                    // The parameter list comes from the report definition fetched through URL
                    // access, whereas the ReportViewer control asks the report server's web
                    // service, which also gives each parameter's data type, prompt and valid
                    // values that this stub does not keep.
                    definition = client.DownloadString(GetUrl("rs:Command=GetReportDefinition"));
                }

                var root = XDocument.Parse(definition).Root;
                var ns = root.Name.Namespace;
                var infos = root.Descendants(ns + "ReportParameter").Select(p => new ReportParameterInfo(
                    (string)p.Attribute("Name"),
                    IsTrue(p.Element(ns + "MultiValue")),
                    IsTrue(p.Element(ns + "Nullable")),
                    IsTrue(p.Element(ns + "AllowBlank")))).ToList();
                parameterInfos = new ReportParameterInfoCollection(infos);
            }
            foreach (var info in parameterInfos)
            {
                var set = parameters.LastOrDefault(p => string.Equals(p.Name, info.Name, StringComparison.OrdinalIgnoreCase));
                // Values hold only what SetParameters gave, and default values from the definition
                // are never filled in here, whereas the ReportViewer control reports each
                // parameter's current values, defaults included.
                info.Values = set == null ? new List<string>() : set.Values.ToList();
            }
            return parameterInfos;
        }

        public void SetParameters(ReportParameter parameter)
        {
            SetParameters(new[] { parameter });
        }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (var parameter in parameters)
            {
                this.parameters.RemoveAll(p => string.Equals(p.Name, parameter.Name, StringComparison.OrdinalIgnoreCase));
                this.parameters.Add(parameter);
            }
        }

        /// <summary>
        /// The URL that renders the report as HTML with the parameters set.
        /// </summary>
        internal string GetRenderUrl(bool toolbar, bool parameterPrompts)
        {
            if (ReportServerUrl == null || string.IsNullOrEmpty(ReportPath))
                return "about:blank";

            var query = new StringBuilder("rs:Command=Render&rs:Format=HTML4.0");
            query.Append("&rc:Toolbar=").Append(toolbar ? "true" : "false");
            query.Append("&rc:Parameters=").Append(parameterPrompts ? "true" : "false");
            foreach (var parameter in parameters)
            {
                foreach (var value in parameter.Values)
                {
                    query.Append('&').Append(HttpUtility.UrlEncode(parameter.Name));
                    if (value == null)
                        query.Append(":isnull=true");
                    else
                        query.Append('=').Append(HttpUtility.UrlEncode(value));
                }
            }
            return GetUrl(query.ToString());
        }

        private string GetUrl(string query)
        {
            var path = ReportPath.StartsWith("/") ? ReportPath : "/" + ReportPath;
            return ReportServerUrl.ToString().TrimEnd('/') + "?" + HttpUtility.UrlPathEncode(path) + "&" + query;
        }

        private void ApplyCredentials(WebClient client)
        {
            var credentials = ReportServerCredentials;
            if (credentials == null)
            {
                client.UseDefaultCredentials = true;
                return;
            }
            // ImpersonationUser is never read, and of the forms credentials only the cookie is
            // used; the user name, password and authority are dropped here, while the ReportViewer
            // control logs on with them when no cookie is given.
            client.Credentials = credentials.NetworkCredentials;
            Cookie cookie;
            string user, password, authority;
            if (credentials.GetFormsCredentials(out cookie, out user, out password, out authority) && cookie != null)
                client.Headers.Add(HttpRequestHeader.Cookie, cookie.Name + "=" + cookie.Value);
        }

        private static bool IsTrue(XElement element)
        {
            return element != null && string.Equals(element.Value.Trim(), "true", StringComparison.OrdinalIgnoreCase);
        }
    }

    public class ReportParameter
    {
        private readonly List<string> values = new List<string>();

        public ReportParameter()
        {
        }

        public ReportParameter(string name)
        {
            Name = name;
        }

        public ReportParameter(string name, string value) : this(name)
        {
            values.Add(value);
        }

        public ReportParameter(string name, string[] values) : this(name)
        {
            this.values.AddRange(values);
        }

        public string Name { get; set; }

        public List<string> Values
        {
            get { return values; }
        }
    }

    public sealed class ReportParameterInfo
    {
        internal ReportParameterInfo(string name, bool multiValue, bool nullable, bool allowBlank)
        {
            Name = name;
            MultiValue = multiValue;
            Nullable = nullable;
            AllowBlank = allowBlank;
            Values = new List<string>();
        }

        public string Name { get; private set; }
        public bool MultiValue { get; private set; }
        public bool Nullable { get; private set; }
        public bool AllowBlank { get; private set; }
        public IList<string> Values { get; internal set; }
    }

    public sealed class ReportParameterInfoCollection : ReadOnlyCollection<ReportParameterInfo>
    {
        internal ReportParameterInfoCollection(IList<ReportParameterInfo> list) : base(list)
        {
        }

        public ReportParameterInfo this[string name]
        {
            get { return this.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }
}
