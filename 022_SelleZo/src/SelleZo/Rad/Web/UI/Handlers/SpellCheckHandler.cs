using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The spell checker's handler (registered as "SelleZo.Rad.Web.UI.SpellCheckHandler.axd"): it
    /// reads the posted "text" and "language" (default "en-US") and answers, as JSON, the words of
    /// the text that the language's dictionary does not hold. A dictionary is a word list, one word a
    /// line, in "~/App_Data/RadSpell/&lt;language&gt;.txt"; without one every word is unknown.
    /// </summary>
    public class SpellCheckHandler : IHttpHandler
    {
        public const string DictionaryPath = "~/App_Data/RadSpell";

        private static readonly Regex Words = new Regex(@"[\p{L}']+", RegexOptions.Compiled);

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string text = context.Request.Form["text"] ?? string.Empty;
            string language = context.Request.Form["language"];
            if (string.IsNullOrEmpty(language) || language.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                language = "en-US";
            }

            HashSet<string> dictionary = LoadDictionary(context.Server.MapPath(DictionaryPath + "/" + language + ".txt"));
            var unknown = new List<string>();
            foreach (Match match in Words.Matches(text))
            {
                string word = match.Value.Trim('\'');
                if (word.Length > 0 && !dictionary.Contains(word) && !unknown.Contains(word))
                {
                    unknown.Add(word);
                }
            }

            context.Response.ContentType = "application/json";
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.Write(new JavaScriptSerializer().Serialize(new Dictionary<string, object> { { "badWords", unknown } }));
        }

        private static HashSet<string> LoadDictionary(string path)
        {
            var words = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string word = line.Trim();
                    if (word.Length > 0)
                        words.Add(word);
                }
            }
            return words;
        }
    }
}
