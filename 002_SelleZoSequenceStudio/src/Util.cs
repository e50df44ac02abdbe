using System;
using System.Collections;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Web.UI;
using System.Web;
using System.Web.Configuration;
using System.Text;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.Studio
{
    [Serializable]
    public sealed class Util
    {
        /// <summary>
        /// Contant Field representing the Maximum length a SQL Server NVarChar column supports (2 ^ 30 -1)
        /// </summary>
        public const int NVARCHARMAX = 1073741823;

        #region Instantiation
        private Util()
        {
        }

        #endregion

        #region NVL functions
        public static string NVL(Object Value, string altValue)
        {
            if (Value == null || DBNull.Value.Equals(Value))
                return altValue;
            return Value.ToString();
        }

        public static int NVL(Object Value, int altValue)
        {
            if (Value == null || DBNull.Value.Equals(Value))
                return altValue;
            // Non-numeric text throws FormatException, because only null and DBNull fall back to
            // altValue.
            return int.Parse(Value.ToString());
        }

        public static string NVL(string Value, string altValue)
        {
            // DBNull.Value.ToString() is the empty string, so an empty string also returns
            // altValue here and in the other string overloads.
            if ((Value == DBNull.Value.ToString()) || (Value == null))
                return altValue;
            return Value;
        }

        public static int NVL(string Value, int altValue)
        {
            if ((Value == null) || (Value == DBNull.Value.ToString()))
                return altValue;
            return int.Parse(Value);
        }

        public static bool NVL(string Value, bool altValue)
        {
            if ((Value == null) || (Value == DBNull.Value.ToString()))
                return altValue;
            return bool.Parse(Value.ToString());
        }

        public static bool NVL(Object Value, bool altValue)
        {
            if (Value == null || DBNull.Value.Equals(Value))
                return altValue;
            // This is a direct unbox, so the value must already be a bool. A string or an int
            // throws InvalidCastException.
            return (bool) Value;
        }

        public static DateTime NVL(string Value, DateTime altValue)
        {
            if ((Value == null) || (Value == DBNull.Value.ToString()))
                return altValue;
            return DateTime.Parse(Value);
        }

        public static DateTime NVL(Object Value, DateTime altValue)
        {
            if (Value == null || DBNull.Value.Equals(Value))
                return altValue;
            // The value must already be a boxed DateTime. Strings are not parsed here.
            return (DateTime) Value;
        }

        public static long NVL(string Value, long altValue)
        {
            if ((Value == null) || (Value == DBNull.Value.ToString()))
                return altValue;
            return long.Parse(Value);
        }

        public static byte NVL(string Value, byte altValue)
        {
            if ((Value == null) || (Value == DBNull.Value.ToString()))
                return altValue;
            return byte.Parse(Value);
        }

        public static byte NVL(Object Value, byte altValue)
        {
            if (Value == null || DBNull.Value.Equals(Value))
                return altValue;
            return Convert.ToByte(Value);
        }

        public static short NVL(string Value, short altValue)
        {
            if ((Value == null) || (Value == DBNull.Value.ToString()))
                return altValue;
            return short.Parse(Value);
        }

        public static short NVL(Object Value, short altValue)
        {
            if (Value == null || DBNull.Value.Equals(Value))
                return altValue;
            return Convert.ToInt16(Value);
        }

        public static Guid NVL(Object Value, Guid altValue)
        {
            if (Value == null || DBNull.Value.Equals(Value))
                return altValue;
            return new Guid(Value.ToString());
        }

        public static TaskActivityInstancing NVL(Object Value, TaskActivityInstancing altValue)
        {
            if (Value == null || DBNull.Value.Equals(Value))
                return altValue;
            // The number is parsed as an int, truncated to a byte, and cast to the enum. A value
            // above 255 keeps only its low byte.
            return (TaskActivityInstancing)(Byte)int.Parse(Value.ToString());
        }

        public static double NVL(string Value, double altValue)
        {
            if ((Value == null) || (Value == DBNull.Value.ToString()))
                return altValue;
            return double.Parse(Value);
        }

        public static double NVL(Object Value, double altValue)
        {
            if (Value == null || DBNull.Value.Equals(Value))
                return altValue;
            return Convert.ToDouble(Value);
        }
        #endregion		

        #region Get/Set Data Base Settings

        /// <summary>
        /// Gets the left-to-right flag of a language
        /// 0 is defaut(RTL), 1 is LTR
        /// </summary>
        /// <param name="Language"></param>
        /// <returns></returns>
        public static string GetLTR(int Language)
        {
            string Response = string.Empty;

            SqlParameter LangNum = new SqlParameter("@Language", System.Data.SqlDbType.Int, 4);
            LangNum.Value = Language;
            string SQLStr = "Select fldLeftToRight from tblLanguages Where fldLanguageCode=@Language";
            // If the language has no row, GetDataScalar returns null and ToString throws.
            Response = GetDataScalar(SQLStr, System.Data.CommandType.Text, new SqlParameter[] { LangNum }).ToString();

            // The text of the stored value is lowercased, so a bit column comes back as "true" or
            // "false".
            return Response.ToLower();
        }

        /// <summary>
        /// Get calculation webservice URI
        /// </summary>
        /// <returns>BREServices.asmx URI</returns>
        public static string GetBREWS()
        {
            AppConfig AC = new AppConfig();

            return AC.GetValue("SelleZo.Sequence.BREServicesRef.BRE_Services");
        }

        public static string GetDefValWS()
        {
            AppConfig AC = new AppConfig();

            return AC.GetValue("SelleZo.Sequence.DefaultValuesMngRef.DefaultValuesMng");
        }

        /// <summary>
        /// Get proxy webservice URI
        /// </summary>
        /// <returns>ProxyService.asmx URI</returns>
        public static string GetProxyWS()
        {
            AppConfig AC = new AppConfig();

            return AC.GetValue("SelleZo.Sequence.WebServiceProxyRef.WebServiceProxy");
        }

        public static string GetEnumWS()
        {
            AppConfig AC = new AppConfig();

            return AC.GetValue("SelleZo.Sequence.EnumerateBTCompRef.EnumerateBTComp");
        }

        /// <summary>
        /// Get the connection string <B>will be obsolete. Use <see cref="ConfigurationManager.ConnectionStrings" /> instead.</B>
        /// </summary>        
        public static string GetConnectionString()
        {
            return Sequence.Utility.ConfigUtil.GetDatabase().ConnectionString;
        }

        /// <summary>
        /// Gets the ADO connection string
        /// </summary>
        /// <returns>the ADO connection string</returns>
        public static string GetADOConnStr()
        {
            AppConfig AC = new AppConfig();

            // The decrypted Credentials setting is appended directly, so ADOParams must end where
            // the credential part begins.
            return AC.GetValue("ADOParams") + Cryptography.Decrypt(AC.GetValue("Credentials"));
        }

        /// <summary>
        /// Get Login Page url
        /// </summary>
        /// <returns></returns>
        public static string GetLoginPage()
        {
            AppConfig AC = new AppConfig();
            return AC.GetValue("LoginPage");
        }

        public static string GetAppPhisicalPath()
        {
            AppConfig AC = new AppConfig();
            return AC.GetValue("APPLICATION_PATH");
        }

        public static string GetAppDatabaseName()
        {
            AppConfig AC = new AppConfig();
            return AC.GetValue("DataBaseName");
        }

        public static string GetAppDBServerName()
        {
            AppConfig AC = new AppConfig();
            return AC.GetValue("DataBaseServerName");
        }

        #endregion

        #region Date Format Functions

        public static string FormatDateOut(DateTime crtDate, string dateFormat, bool withTime)
        {
            string result = string.Empty;
            // An invalid format string returns "" instead of throwing.
            try
            {
                result = crtDate.ToString(dateFormat);
                if (withTime)
                    result += " " + crtDate.ToString("HH:mm");
            }
            catch
            {
            }
            return result;
        }

        public static DateTime FormatDateIn(string crtDate, string dateFormat, bool withTime)
        {
            // An empty input, or one that does not parse, returns DateTime(1,1,1) rather than
            // throwing. An input with fewer than three parts is handled the same way.
            DateTime result = new DateTime(1, 1, 1);

            System.Globalization.CultureInfo provider = null;

            if (crtDate != string.Empty)
            {
                string strSep = "/.-_ ";

                string[] strArr = crtDate.Split(strSep.ToCharArray());
                if (strArr.Length < 3)
                    return result;

                // The day and month parts are padded to two digits, and a two-digit year above 60
                // becomes 19xx, otherwise 20xx. For example, "5-3-61" becomes "05/03/1961" when
                // the format is "dd/MM/yyyy".
                if (strArr[0].Length < 2)
                    strArr[0] = "0" + strArr[0];
                if (strArr[1].Length < 2)
                    strArr[1] = "0" + strArr[1];
                if (strArr[2].Length == 2)
                {
                    int iVal = 0;
                    int.TryParse(strArr[2], out iVal);
                    if (iVal > 60)
                        strArr[2] = "19" + strArr[2];
                    else
                        strArr[2] = "20" + strArr[2];
                }
                // The separator is taken from the fourth character of dateFormat, so the format
                // must have one there, as in "dd/MM/yyyy".
                string sepVal = dateFormat.Substring(2, 1);
                crtDate = strArr[0] + sepVal + strArr[1] + sepVal + strArr[2];
            }

            try
            {
                switch (dateFormat)
                {
                    case "dd/MM/yyyy":
                        provider = new System.Globalization.CultureInfo("en-GB", false);
                        break;

                    case "MM/dd/yyyy":
                        provider = new System.Globalization.CultureInfo("en-US", false);
                        break;

                    case "dd MMM yyyy":
                        provider = new System.Globalization.CultureInfo("en-US", false);
                        break;

                    case "dd.MM.yyyy":
                        provider = new System.Globalization.CultureInfo("fi-FI", false);
                        break;
                }


                if (withTime)
                {
                    dateFormat += " HH:mm";
                }
                // A format outside the four cases leaves provider null, which means the current
                // culture is used. If parsing fails, the method returns 01/01/0001.
                result = DateTime.ParseExact(crtDate, dateFormat, provider);

            }
            catch
            {
            }
            return result;
        }


        #endregion

        #region Get System Text

        /// <summary>
        /// Get CDATA system text by text id
        /// </summary>
        /// <param name="textId">the text code</param>
        /// <returns></returns>
        public static string GetSystemText(int textId)
        {
            string language = Globalization.GlobalizationInfo.Current.UICulture.Name;

            return GetSystemText(textId, language);
        }

        public static string GetSystemText(int textId, string culture)
        {
            SqlConnection Conn = new SqlConnection();
            SqlCommand Cmd = new SqlCommand();
            SqlParameter pText;
            string result = "";

            try
            {
                Conn.ConnectionString = GetConnectionString();

                // This looks up the text for the requested culture and falls back to the en-GB row
                // when that culture has no entry.
                Cmd.CommandText = "IF EXISTS" + "\r\n"
                                + "(" + "\r\n"
                                + "    SELECT  TOP 1 fldId" + "\r\n"
                                + "    FROM    tblSystemText" + "\r\n"
                                + "    WHERE   fldTextCode = @textId" + "\r\n"
                                + "                AND fldCulture = @culture" + "\r\n"
                                + ")" + "\r\n"
                                + "    SELECT  @txt = fldText" + "\r\n"
                                + "    FROM    tblSystemText" + "\r\n"
                                + "    WHERE   fldTextCode = @textId" + "\r\n"
                                + "                AND fldCulture = @culture" + "\r\n"
                                + "ELSE" + "\r\n"
                                + "    SELECT  @txt = fldText" + "\r\n"
                                + "    FROM    tblSystemText" + "\r\n"
                                + "    WHERE   fldTextCode = @textId" + "\r\n"
                                + "                AND fldCulture = N'en-GB'";
                Cmd.CommandType = System.Data.CommandType.Text;
                Cmd.Parameters.AddWithValue("@textId", textId);
                Cmd.Parameters.AddWithValue("@culture", culture);

                Cmd.Parameters["@textId"].SqlDbType = System.Data.SqlDbType.Int;
                Cmd.Parameters["@culture"].SqlDbType = System.Data.SqlDbType.NVarChar;
                Cmd.Parameters["@culture"].Size = 10;

                pText = new SqlParameter("@txt", System.Data.SqlDbType.NVarChar, 500);
                pText.Direction = System.Data.ParameterDirection.Output;
                Cmd.Parameters.Add(pText);

                Cmd.Connection = Conn;
                Conn.Open();
                Cmd.ExecuteNonQuery();
                // When neither the requested culture nor en-GB has the text, @txt stays DBNull,
                // which becomes "" here. Any exception also leaves the result as "".
                result = NVL(Cmd.Parameters["@txt"].Value.ToString(), "");
            }
            catch { }
            finally { Conn.Close(); }

            return result;
        }

        /// <summary>
        /// Obtains an array of texts from the database given the code appointed to those texts
        /// </summary>
        /// <param name="pageCode">the code of the texts to obtain</param>
        /// <returns>an array of Strings</returns> 
        public static string[] GetPageText(int pageCode)
        {
            AuthenticatedUser currentUser = WorkflowEngineHttpModule.Engine.GetCurrentUser();
            string culture = GlobalizationInfo.Current.UICulture.Name;
            return GetPageText(pageCode, culture);
        }

        public static string[] GetPageText(int pageCode, string culture)
        {
            StringBuilder result = new StringBuilder();
            SqlDataReader Reader = null;

            try
            {
                SqlParameter PageCode = new SqlParameter("@pageCode", System.Data.SqlDbType.Int);
                SqlParameter paramLang = new SqlParameter("@culture", System.Data.SqlDbType.NVarChar, 10);

                PageCode.Value = pageCode;
                paramLang.Value = culture;

                Reader = GetDataReader("spAdmin_GetPageText", new SqlParameter[] { PageCode, paramLang });
                while (Reader.Read())
                {
                    result.AppendFormat("{0};", Reader["systemText"]);
                }
                // This drops the trailing ';'. If no rows were read, Remove(-1) throws, that is
                // swallowed, and the result is a single empty string.
                result.Remove(result.Length - 1, 1);
            }
            catch { }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }
            // A text that itself contains ';' would be split into extra elements.
            return result.ToString().Split(';');
        }

        public static string GetSystemButton(int textId)
        {
            AuthenticatedUser currentUser = WorkflowEngineHttpModule.Engine.GetCurrentUser();
            string culture = GlobalizationInfo.Current.UICulture.Name;
            return GetSystemButton(textId, culture);
        }

        public static string GetSystemButton(int textId, string culture)
        {
            SqlConnection Conn = new SqlConnection();
            SqlCommand Cmd = new SqlCommand();
            SqlParameter pText;
            string result = string.Empty;

            try
            {
                Conn.ConnectionString = GetConnectionString();
                // The UNION adds the en-GB text only when no row exists for the requested culture,
                // so @txt receives the localized text if there is one.
                Cmd.CommandText = @"
SELECT	@txt = fldText
FROM	(
			SELECT	fldText
			FROM	tblSystemButtons
			WHERE	fldCode = @textId
						AND fldCulture = @culture
			UNION
			SELECT	fldText
			FROM	tblSystemButtons
			WHERE	fldCode = @textId
						AND fldCulture = 'en-GB'
						AND fldCode NOT IN
							(
								SELECT	fldCode
								FROM	tblSystemButtons
								WHERE	fldCode = @textId
											AND fldCulture = @culture
							)
		) Texts
";
                Cmd.CommandType = System.Data.CommandType.Text;
                Cmd.Parameters.AddWithValue("@textId", textId);
                Cmd.Parameters.AddWithValue("@culture", culture);
                Cmd.Parameters["@TextId"].SqlDbType = System.Data.SqlDbType.Int;
                Cmd.Parameters["@culture"].SqlDbType = System.Data.SqlDbType.NVarChar;
                Cmd.Parameters["@culture"].Size = 10;

                pText = new SqlParameter("@txt", System.Data.SqlDbType.NVarChar, 50);
                pText.Direction = System.Data.ParameterDirection.Output;
                Cmd.Parameters.Add(pText);

                Cmd.Connection = Conn;
                Conn.Open();
                Cmd.ExecuteNonQuery();
                result = NVL(Cmd.Parameters["@txt"].Value.ToString(), "");
            }
            catch { }
            finally { Conn.Close(); }

            return result;
        }


        public static string GetMsg(int textId)
        {
            string language = Globalization.GlobalizationInfo.Current.UICulture.Name;
            return GetMsg(textId, language);
        }

        public static string GetMsg(int textId, string culture)
        {
            SqlConnection Conn = new SqlConnection();
            SqlCommand Cmd = new SqlCommand();
            SqlParameter pText;
            string result = string.Empty;

            try
            {
                Conn.ConnectionString = GetConnectionString();
                // This works the same way as the button lookup but reads from VIEWMsg, and its
                // output is limited to 150 characters.
                Cmd.CommandText = @"                
SELECT	@txt = fldMsgText
FROM    (
            SELECT  fldMsgText
            FROM	VIEWMsg
            WHERE	fldMsgCode = @textId
			            AND fldCulture = @culture
            UNION ALL
            SELECT	fldMsgText
            FROM	VIEWMsg
            WHERE	fldMsgCode = @textId
			            AND fldCulture = 'en-GB'
			            AND fldMsgCode NOT IN
				            (
					            SELECT	fldMsgCode
					            FROM	VIEWMsg
					            WHERE	fldMsgCode = @textId
								            AND fldCulture = @culture
				            )
        ) Texts
";
            Cmd.CommandType = System.Data.CommandType.Text;
            Cmd.Parameters.AddWithValue("@textId", textId);
            Cmd.Parameters.AddWithValue("@culture", culture);

            pText = new SqlParameter("@txt", System.Data.SqlDbType.NVarChar, 150);
            pText.Direction = System.Data.ParameterDirection.Output;
            Cmd.Parameters.Add(pText);

            Cmd.Connection = Conn;
            Conn.Open();
            Cmd.ExecuteNonQuery();
            Conn.Close();
            result = NVL(Cmd.Parameters["@txt"].Value.ToString(), "");

        }
        catch
        {
            if (Conn.State == System.Data.ConnectionState.Open)
                Conn.Close();
        }

        return result;
    }


    public static void GetGlobalPageTexts(string[] texts, string[] buttons, string[] messages,
    int languageCode, string pageName)
    {
        SqlParameter[] retParams = new SqlParameter[4];

        retParams[0] = new SqlParameter("@textIds", System.Data.DbType.String);

        // A null array is sent as an empty string instead of XML, but FillArrayTexts still reads
        // from it.
        if (texts != null)
            retParams[0].Value = BuildXmlString("systemText", texts);
        else
            retParams[0].Value = string.Empty;

        retParams[1] = new SqlParameter("@buttonIds", System.Data.DbType.String);

        if (buttons != null)
            retParams[1].Value = BuildXmlString("systemButtons", buttons);
        else
            retParams[1].Value = string.Empty;

        retParams[2] = new SqlParameter("@messageIds", System.Data.DbType.String);

        if (messages != null)
            retParams[2].Value = BuildXmlString("systemMessage", messages);
        else
            retParams[2].Value = string.Empty;

        retParams[3] = new SqlParameter("@languageCode", System.Data.DbType.Int32);
        retParams[3].Value = languageCode;

        FillArrayTexts("SPGetPageTexts", texts, buttons, messages, retParams, pageName);
    }

    public static void GetGlobalPageTexts(string[] texts, string[] buttons, string[] messages,
    string culture, string pageName)
    {
        SqlParameter[] retParams = new SqlParameter[4];

        retParams[0] = new SqlParameter("@textIds", System.Data.DbType.String);

        if (texts != null)
            retParams[0].Value = BuildXmlString("systemText", texts);
        else
            retParams[0].Value = string.Empty;

        retParams[1] = new SqlParameter("@buttonIds", System.Data.DbType.String);

        if (buttons != null)
            retParams[1].Value = BuildXmlString("systemButtons", buttons);
        else
            retParams[1].Value = string.Empty;

        retParams[2] = new SqlParameter("@messageIds", System.Data.DbType.String);

        if (messages != null)
            retParams[2].Value = BuildXmlString("systemMessage", messages);
        else
            retParams[2].Value = string.Empty;

        retParams[3] = new SqlParameter("@culture", System.Data.DbType.String);
        retParams[3].Value = culture;

        FillArrayTexts("spAdmin_GetPageTexts", texts, buttons, messages, retParams, pageName);
    }

    /// <summary>
    /// Fills three Arrays with the data contained in a reader
    /// </summary>
    /// <param name="sp">the name of the store procedure to execute</param>
    /// <param name="arr1">the first array</param>
    /// <param name="arr2">the second array</param>
    /// <param name="arr3">the third array</param>
    /// <param name="param">array of IDataParameter to be passed to the stored procedure</param>        
    /// <param name="pageName">the Page where the exception was thrown</param>
    private static void FillArrayTexts(string sp, string[] arr1, string[] arr2, string[] arr3,
    SqlParameter[] param, string pageName)
    {
        SqlDataReader Reader = null;
        int i;
        try
        {
            Reader = GetDataReader(sp, param);

            //Read() System Text
            i = 0;
            // Each array is filled in place in result-set order, stopping at the array's length.
            // Extra rows are ignored, and slots without rows keep their old values.
            while (Reader.Read() && i < arr1.Length)
                arr1[i++] = NVL(Reader[0], string.Empty);

            i = 0;

            // Read Button
            Reader.NextResult();
            while (Reader.Read() && i < arr2.Length)
                arr2[i++] = NVL(Reader[0], string.Empty);

            i = 0;

            //Read Messages
            Reader.NextResult();
            while (Reader.Read() && i < arr3.Length)
                arr3[i++] = NVL(Reader[0], string.Empty);
        }
        catch (Exception ex)
        {
            LogError(ex, pageName, "FillPageText");
        }
        finally
        {
            if (Reader != null)
                Reader.Close();
        }
    }

    #endregion

    #region Log Exceptions
    /// <summary>
    /// Writes an entry in the Sequence Log Listener log
    /// </summary>
    /// <param name="ex">the Exception object to be logged</param>
    /// <param name="Page">the Page where the exception was thrown</param>
    /// <param name="Method">the Method where the exception was thrown</param>
    public static void LogError(Exception ex, string Page, string Method)
    {
        try
        {
            // Call the Event Log to write entry
            string strWho = "Sequence Log Listener has encountered an exception. \n";
            strWho += "Exception was thrown from page: " + Page + "\n";
            strWho += "By method: " + Method + "\n";
            strWho += "Description: " + ex.Message + "\n";
            strWho += "Source: " + ex.Source + "\n";
            string strSrcName = WebConfigurationManager.AppSettings["EventSourceName"];
            EventLog.WriteEntry(strSrcName, strWho, EventLogEntryType.Error, 110);
        }
        catch { }
    }

    public static void LogError(string Message)
    {
        try
        {
            // Call the Event Log to write entry
            string strSrcName = WebConfigurationManager.AppSettings["EventSourceName"];
            EventLog.WriteEntry(strSrcName, Message, EventLogEntryType.Error);
        }
        catch { }
    }

    public static void LogWarning(string Message)
    {
        try
        {
            // Call the Event Log to write entry
            string strSrcName = WebConfigurationManager.AppSettings["EventSourceName"];
            EventLog.WriteEntry(strSrcName, Message, EventLogEntryType.Warning);
        }
        catch { }
    }

    #endregion

    #region XML entities helpers
    public static string CleanExpression(string strExp)
    {
        // The '&' has to be replaced first, otherwise the '&' inside the entities added afterwards
        // would be escaped again.
        strExp = strExp.Replace("&", "&#38;");
        strExp = strExp.Replace("'", "&apos;");
        strExp = strExp.Replace("\"", "&quot;");
        strExp = strExp.Replace(">", "&#62;");
        strExp = strExp.Replace("<", "&#60;");
        return strExp;
    }

    public static string CleanEntities(string strExp)
    {
        // "&amp;" is decoded first, so a doubly encoded "&amp;lt;" becomes "&lt;" and then '<' in
        // the same pass. The numeric entities from CleanExpression are not decoded here.
        strExp = strExp.Replace("&amp;", "&");
        strExp = strExp.Replace("&quot;", "\"");
        strExp = strExp.Replace("&gt;", ">");
        strExp = strExp.Replace("&lt;", "<");
        strExp = strExp.Replace("&apos;", "'");
        return strExp;
    }

    public static string SetEntities(string strExp)
    {
        // The '&' is replaced first so that the entities created below are not encoded twice.
        strExp = strExp.Replace("&", "&amp;");
        strExp = strExp.Replace("\"", "&quot;");
        strExp = strExp.Replace(">", "&gt;");
        strExp = strExp.Replace("<", "&lt;");
        strExp = strExp.Replace("'", "&apos;");
        return strExp;
    }

    public static string ClearSqlInjection(string strExp)
    {
        strExp = strExp.Replace("'", "");
        strExp = strExp.Replace("/", "");
        return strExp;
    }

    public static string ClearSqlInjection(string strExp, int Mode)
    {
        // Any Mode other than 1 returns the string unchanged. Mode 1 doubles single quotes for a
        // literal inside SQL quotes.
        if (Mode == 1)
            strExp = strExp.Replace("'", "''");
        return strExp;
    }

    #endregion

    #region Register Client Side Script helpers
    public static string RegisterStartupScript(string JSString)
    {
        StringBuilder ScriptContainer = new StringBuilder("");
        ScriptContainer.Append("<script type=\"text/javascript\">\n");
        ScriptContainer.Append("<!--\n");
        ScriptContainer.Append(JSString + "\n");
        ScriptContainer.Append("-->\n");
        ScriptContainer.Append("</script>");
        return ScriptContainer.ToString();
    }

    public static void RegisterStartupScript(string JSString, Page InPage)
    {
        StringBuilder ScriptContainer = new StringBuilder("");
        ScriptContainer.Append("<script type=\"text/javascript\">\n");
        ScriptContainer.Append("<!--\n");
        ScriptContainer.Append(JSString + "\n");
        ScriptContainer.Append("-->\n");
        ScriptContainer.Append("</script>");

        // All calls share the key "" under typeof(Page), so only the first script registered on a
        // page is emitted.
        InPage.ClientScript.RegisterStartupScript(typeof(Page), "", ScriptContainer.ToString());
    }

    public static void RegisterStartupScript(string ScrName, string JSString, Page InPage)
    {
        StringBuilder ScriptContainer = new StringBuilder("");
        ScriptContainer.Append("<script type=\"text/javascript\">\n");
        ScriptContainer.Append("<!--\n");
        ScriptContainer.Append(JSString + "\n");
        ScriptContainer.Append("//-->\n");
        ScriptContainer.Append("</script>");

        InPage.ClientScript.RegisterStartupScript(typeof(Page), ScrName, ScriptContainer.ToString());
    }

    #endregion

    #region Utility functions

    /// <summary>
    /// Obtains the content of a URL
    /// </summary>
    /// <param name="URL">the web site URL</param>        
    /// <returns>the web site inner HTML</returns>
    public static string GetHTML(string URL)
    {
        HttpWebRequest objRequest = (HttpWebRequest)System.Net.HttpWebRequest.Create(URL);
        HttpWebResponse objResp = (HttpWebResponse)objRequest.GetResponse();
        Stream objStream = objResp.GetResponseStream();
        StreamReader streamReader = new StreamReader(objStream);
        string strXML = NVL(streamReader.ReadToEnd(), "");
        streamReader.Close();
        return strXML;
    }

    /// <summary>
    /// Obtains the XML content of a URL
    /// </summary>
    /// <param name="URL">the web site URL</param>        
    /// <returns>the page content</returns>
    public static string GetXML(string URL)
    {
        HttpWebRequest objRequest = (HttpWebRequest)System.Net.HttpWebRequest.Create(URL);
        objRequest.ContentType = "text/xml";
        objRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
        // The request times out after 10 seconds, and the default network credentials of the
        // process are sent.
        objRequest.Timeout = 10000;

        HttpWebResponse objResp = (HttpWebResponse)objRequest.GetResponse();
        Stream objStream = objResp.GetResponseStream();

        StreamReader streamReader = new StreamReader(objStream);
        string strXML = NVL(streamReader.ReadToEnd(), "");
        streamReader.Close();
        return strXML;

    }

    /// <summary>
    /// Obtains the XML content of a URL using the specified credentials
    /// </summary>
    /// <param name="URL">the web site URL</param>        
    /// <param name="UserName">the user name</param>
    /// <param name="Password">the password</param>
    /// <returns>the web site inner HTML</returns>
    public static string GetXMLCred(string URL, string UserName, string Password)
    {
        HttpWebRequest objRequest = (HttpWebRequest)System.Net.HttpWebRequest.Create(URL);
        objRequest.ContentType = "text/xml";
        // An empty user name falls back to the process's default credentials.
        if (UserName == string.Empty)
            objRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
        else
            objRequest.Credentials = new NetworkCredential(UserName, Password);
        objRequest.Timeout = 10000;
        HttpWebResponse objResp = (HttpWebResponse)objRequest.GetResponse();
        Stream objStream = objResp.GetResponseStream();
        StreamReader streamReader = new StreamReader(objStream);
        string strXML = NVL(streamReader.ReadToEnd(), "");
        streamReader.Close();
        return strXML;
    }

    /// <summary>
    /// Copies the <see cref="ArrayList" /> <c>list</c> into the <see cref="Array" /> <c>array</c>
    /// </summary>
    /// <param name="list">the <see cref="ArrayList" /> to copy</param>
    /// <param name="array">the destination <see cref="Array" /></param>        
    public static void CopyArrayListToArray(ArrayList list, object[] array)
    {
        // The array must have at least list.Count slots, or this throws IndexOutOfRangeException.
        for (int i = 0; i < list.Count; i++)
            array[i] = list[i];
    }
    #endregion

    #region download methods
    /// <summary>
    /// Download a file
    /// </summary>
    /// <param name="FilePath">the desired file path</param>
    public static void DownloadFile(string FilePath)
    {
        FileInfo iFileInfo = new FileInfo(FilePath);
        string iFileName = iFileInfo.Name;
        string iFilePath = FilePath;
        FileStream iFileStream = new FileStream(iFilePath, FileMode.Open, FileAccess.Read);
        byte[] Buffer = new byte[iFileStream.Length];
        int iLength = (int)iFileStream.Length;
        int iBytesRead = 0;
        // The loop reads until the whole length has arrived or Read returns 0, because a single
        // Read can return fewer bytes than requested. Files of 2 GB or more do not fit the int
        // length.
        while (iLength > 0)
        {
            int n = iFileStream.Read(Buffer, iBytesRead, iLength);
            if (n == 0) break;
            iBytesRead += n;
            iLength -= n;
        }
        iFileStream.Close();
        HttpContext.Current.Response.ContentType = "application/x-unknown";
        // The file name is placed unquoted, so a name with spaces or ';' can be cut off by the
        // browser.
        HttpContext.Current.Response.AddHeader("Content-Disposition", "attachment; filename=" + iFileName);
        HttpContext.Current.Response.BinaryWrite(Buffer);
    }

    #endregion

    #region ZIP/UNZIP Methods

    public static void ZipFolder(string SrcFolder, string DestFile, int ZipLevel)
    {
    }

    public static void UnZipToFolder(string SrcFile, string DestFolder)
    {
    }

    #endregion

    #region Get/Set User Credentials
    public static NetworkCredential GetCredentials(int TActID)
    {
        string UserName = string.Empty;
        string Password = string.Empty;
        GetUserPwd(TActID, ref UserName, ref Password);
        // When no user name is stored, the process's default credentials are used instead of a
        // stored account.
        if (UserName == string.Empty)
            return (NetworkCredential)System.Net.CredentialCache.DefaultCredentials;

        string Domain = string.Empty;
        int Pos = UserName.IndexOf(@"\");
        if (Pos > 0)
        {
            Domain = UserName.Substring(0, Pos);
            UserName = UserName.Substring(Pos + 1);
        }
        return new NetworkCredential(UserName, Password, Domain);
    }

    private static void GetUserPwd(int TActID, ref string UserName, ref string Password)
    {
        SqlDataReader Reader = null;
        try
        {
            string sp = "SPGetSetCredentialsForWS";
            SqlParameter pTActID = new SqlParameter("@TActID", System.Data.SqlDbType.Int, 4);
            pTActID.Value = TActID;
            SqlParameter pMode = new SqlParameter("@Mode", System.Data.SqlDbType.Int, 4);
            // Mode 4 selects this procedure's read behaviour, and the reader supplies UserName and
            // Password columns.
            pMode.Value = 4;
            Reader = GetDataReader(sp, System.Data.CommandType.StoredProcedure, new SqlParameter[] { pTActID, pMode });
            if (Reader.Read())
            {
                UserName = Reader["UserName"].ToString();
                try
                {
                    Password = Decrypt(Reader["Password"].ToString());
                }
                catch (Exception ex)
                {
                    // The original exception is wrapped in a new one with its message appended, so
                    // the inner stack trace is lost.
                    throw new Exception("Error decrypting the password.\n " + ex.Message);
                }
            }
        }
        finally
        {
            if (Reader != null)
                Reader.Close();
        }
    }
    #endregion

    #region General handling

    /// <summary>
    /// Encrypt a string 
    /// </summary>
    /// <param name="textToEncrypt">the text to encrypt</param>
    /// <returns>the encrypted string</returns>
    public static string Encrypt(string textToEncrypt)
    {
        // An empty input skips the cipher and returns "" unchanged. A null input is passed on to
        // Cryptography.
        if (textToEncrypt != string.Empty)
        {
            return Cryptography.Encrypt(textToEncrypt);
        }
        return string.Empty;
    }

    /// <summary>
    /// Decrypt an encrypted string
    /// </summary>
    /// <param name="textToDecrypt">the string to Decrypt</param>
    /// <returns>the decrypted string</returns>
    public static string Decrypt(string textToDecrypt)
    {
        if (textToDecrypt != string.Empty)
        {
            return Cryptography.Decrypt(textToDecrypt);
        }
        return string.Empty;
    }
    #endregion

    #region General Search DataBase
    /// <summary>
    /// Executes the query, and returns the number of rows affected by the execution of the command
    /// </summary>        
    /// <remarks>
    /// For UPDATE, INSERT, and DELETE statements, the return value is the number of rows affected by the command.
    /// For all other types of statements, the return value is -1
    /// </remarks>
    /// <param name="SqlStr">Transact-SQL statement</param>        
    /// <returns>the number of rows affected</returns>
    public static int GetDataNonQuery(string SqlStr)
    {
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandText = SqlStr;
        int Response = 0;

        try
        {
            Conn.Open();
            Response = Cmd.ExecuteNonQuery();
        }
        finally { Conn.Close(); }

        return Response;
    }

    /// <summary>
    /// Executes the query, and returns the number of rows affected by the execution of the command
    /// </summary>        
    /// <remarks>
    /// For UPDATE, INSERT, and DELETE statements, the return value is the number of rows affected by the command.
    /// For all other types of statements, the return value is -1
    /// </remarks>
    /// <param name="SqlStr">Transact-SQL statement</param>        
    /// <returns>the number of rows affected</returns>
    public static int GetDataNonQueryTran(string SqlStr)
    {

        SqlConnection Conn = new SqlConnection(GetConnectionString());
        SqlCommand Cmd = new SqlCommand();

        Cmd.Connection = Conn;

        SqlTransaction Tr = null;
        int Response = 0;
        try
        {
            Conn.Open();
            // The single statement runs inside its own transaction and is rolled back if it
            // throws. "throw ex" resets the stack trace to this method.
            Tr = Conn.BeginTransaction();
            Cmd.Transaction = Tr;
            Cmd.CommandText = SqlStr;
            Response = Cmd.ExecuteNonQuery();
            Tr.Commit();
        }
        catch (Exception ex)
        {
            if (Tr != null)
                Tr.Rollback();
            throw ex;
        }
        finally
        {
            // Parameters are cleared so the SqlParameter instances the caller passed in can be
            // attached to another command afterwards.
            Cmd.Parameters.Clear();
            Conn.Close();
        }

        return Response;
    }

    /// <summary>
    /// Executes the query, and returns the number of rows affected by the execution of the command
    /// </summary>
    /// <remarks>
    /// For UPDATE, INSERT, and DELETE statements, the return value is the number of rows affected by the command.
    /// For all other types of statements, the return value is -1
    /// </remarks>
    /// <param name="SqlStr">Transact-SQL statement</param>
    /// <param name="type">type of command</param>
    /// <param name="prms">an array of parameters</param>        
    /// <returns>the number of rows affected</returns>
    public static int GetDataNonQueryTran(string SqlStr, System.Data.CommandType type, params SqlParameter[] prms)
    {

        SqlConnection Conn = new SqlConnection(GetConnectionString());
        SqlCommand Cmd = new SqlCommand();

        Cmd.Connection = Conn;

        SqlTransaction Tr = null;
        int Response = 0;

        if (prms != null)
            foreach (SqlParameter par in prms)
                Cmd.Parameters.Add(par);

        try
        {
            Conn.Open();
            Tr = Conn.BeginTransaction();
            Cmd.Transaction = Tr;
            Cmd.CommandType = type;
            Cmd.CommandText = SqlStr;
            Response = Cmd.ExecuteNonQuery();
            Tr.Commit();
        }
        catch (Exception ex)
        {
            if (Tr != null)
                Tr.Rollback();
            throw ex;
        }
        finally
        {
            Cmd.Parameters.Clear();
            Conn.Close();
        }

        return Response;
    }

    /// <summary>
    /// Executes the query, and returns the number of rows affected by the execution of the command
    /// </summary>
    /// <remarks>
    /// For UPDATE, INSERT, and DELETE statements, the return value is the number of rows affected by the command.
    /// For all other types of statements, the return value is -1
    /// </remarks>
    /// <param name="SqlStr">Transact-SQL statement</param>
    /// <param name="type">type of command</param>
    /// <param name="Tr"></param>
    /// <returns>the number of rows affected</returns>
    public static int GetDataNonQueryTran(string SqlStr, System.Data.CommandType type, SqlTransaction Tr)
    {

        // This uses the transaction's connection, which must already be open. Neither commit nor
        // close happens here, so the caller decides both.
        SqlConnection Conn = Tr.Connection;
        SqlCommand Cmd = new SqlCommand();

        Cmd.Connection = Conn;

        int Response = 0;
            
        Cmd.Transaction = Tr;
        Cmd.CommandType = type;
        Cmd.CommandText = SqlStr;
        Response = Cmd.ExecuteNonQuery();

        return Response;
    }

    /// <summary>
    /// Executes the query, and returns the number of rows affected by the execution of the command
    /// </summary>
    /// <remarks>
    /// For UPDATE, INSERT, and DELETE statements, the return value is the number of rows affected by the command.
    /// For all other types of statements, the return value is -1
    /// </remarks>
    /// <param name="SqlStr">Transact-SQL statement</param>
    /// <param name="type">type of command</param>
    /// <param name="Tr"></param>
    /// <param name="prms">an array of parameters</param>        
    /// <returns>the number of rows affected</returns>
    public static int GetDataNonQueryTran(string SqlStr, System.Data.CommandType type, SqlTransaction Tr, params SqlParameter[] prms)
    {

        SqlConnection Conn = Tr.Connection;
        SqlCommand Cmd = new SqlCommand();

        Cmd.Connection = Conn;

        int Response = 0;

        if (prms != null)
            foreach (SqlParameter par in prms)
                Cmd.Parameters.Add(par);

        try
        {
            
            Cmd.Transaction = Tr;
            Cmd.CommandType = type;
            Cmd.CommandText = SqlStr;
            Response = Cmd.ExecuteNonQuery();

        }
        finally
        {
            Cmd.Parameters.Clear();
        }

        return Response;
    }

    /// <summary>
    /// Executes the query, and returns the number of rows affected by the execution of the command
    /// </summary>
    /// <remarks>
    /// For UPDATE, INSERT, and DELETE statements, the return value is the number of rows affected by the command.
    /// For all other types of statements, the return value is -1
    /// </remarks>
    /// <param name="SPName">the name of the stored procedure to be called</param>
    /// <param name="prms">an array of parameters</param>        
    /// <returns>the number of rows affected</returns>
    public static int GetDataNonQuery(string SPName, params SqlParameter[] prms)
    {
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandText = SPName;
        Cmd.CommandType = System.Data.CommandType.StoredProcedure;

        int Response = 0;

        if (prms != null)
            foreach (SqlParameter par in prms)
                Cmd.Parameters.Add(par);

        try
        {
            Conn.Open();
            Response = Cmd.ExecuteNonQuery();
        }
        finally
        {
            Cmd.Parameters.Clear();
            Conn.Close();
        }

        return Response;
    }

    /// <summary>
    /// Executes the query, and returns the number of rows affected by the execution of the command
    /// </summary>
    /// <remarks>
    /// For UPDATE, INSERT, and DELETE statements, the return value is the number of rows affected by the command.
    /// For all other types of statements, the return value is -1
    /// </remarks>
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>
    /// <param name="type">the type of statement</param>
    /// <param name="prms">an array of parameters</param>        
    /// <returns>the number of rows affected</returns>
    public static int GetDataNonQuery(string SqlStr, System.Data.CommandType type, params SqlParameter[] prms)
    {
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandText = SqlStr;
        Cmd.CommandType = type;

        int Response = 0;

        if (prms != null)
            foreach (SqlParameter par in prms)
                Cmd.Parameters.Add(par);

        try
        {
            Conn.Open();
            Response = Cmd.ExecuteNonQuery();
        }
        finally
        {
            Cmd.Parameters.Clear();
            Conn.Close();
        }

        return Response;
    }

    /// <summary>
    /// Retrieves a data stream.
    /// </summary>        
    /// <remarks>
    /// When using CommandBehavior.CloseConnection, the connection will be closed when the 
    /// IDataReader is closed. The default CommandBehavior is CloseConnection
    /// </remarks>
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>        
    /// <seealso cref="System.Data.SqlClient.SqlData" />        
    /// <returns>the data reader object</returns>
    public static SqlDataReader GetDataReader(string SqlStr)
    {
        SqlDataReader Reader = null;
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandText = SqlStr;
        try
        {
            Conn.Open();
            // CloseConnection makes the returned reader own the connection, so the caller has to
            // close the reader. The connection is closed here only when no reader was created.
            Reader = Cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
        }
        finally
        {
            if (Reader == null) Conn.Close();
        }
        return Reader;
    }

    /// <summary>
    /// Retrieves a data stream.
    /// </summary>        
    /// <remarks>
    /// When using CommandBehavior.CloseConnection, the connection will be closed when the 
    /// IDataReader is closed. The default CommandBehavior is CloseConnection
    /// </remarks>
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>
    /// <param name="behavior">one of the CommandBehavior values</param>        
    /// <seealso cref="System.Data.SqlClient.SqlData"/>        
    /// <returns>the data reader object</returns>
    public static SqlDataReader GetDataReader(string SqlStr, System.Data.CommandBehavior behavior)
    {
        SqlDataReader Reader = null;
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandText = SqlStr;
        try
        {
            Conn.Open();
            Reader = Cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection | behavior);
        }
        finally
        {
            if (Reader == null) Conn.Close();
        }
        return Reader;
    }

    /// <summary>
    /// Retrieves a data stream.
    /// </summary>        
    /// <remarks>
    /// When using CommandBehavior.CloseConnection, the connection will be closed when the 
    /// IDataReader is closed. The default CommandBehavior is CloseConnection
    /// </remarks>
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>
    /// <param name="cmdType">one of the CommandType values</param>                
    /// <param name="behavior">one of the CommandBehavior values</param>        
    /// <seealso cref="System.Data.SqlClient.SqlData"/>        
    /// <returns>the data reader object</returns>
    public static SqlDataReader GetDataReader(string SqlStr, System.Data.CommandType cmdType, System.Data.CommandBehavior behavior)
    {
        SqlDataReader Reader = null;
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandType = cmdType;
        Cmd.CommandText = SqlStr;
        try
        {
            Conn.Open();
            Reader = Cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection | behavior);
        }
        finally
        {
            if (Reader == null) Conn.Close();
        }
        return Reader;
    }

    /// <summary>
    /// Retrieves a data stream passing a SP name and a parameters array
    /// </summary>        
    /// <remarks>
    /// When using CommandBehavior.CloseConnection, the connection will be closed when the 
    /// IDataReader is closed. The default CommandBehavior is CloseConnection
    /// </remarks>
    /// <param name="SPName">the name of the stored procedure to be called</param>
    /// <param name="prms">array of parameters to be passed to the SP</param>        
    /// <seealso cref="System.Data.SqlClient.SqlData"/>        
    /// <returns>the data reader object</returns>
    public static SqlDataReader GetDataReader(string SPName, params SqlParameter[] prms)
    {
        SqlDataReader Reader = null;
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();
        // Output or return parameters keep the command's parameter collection alive so the caller
        // can read their values after closing the reader. Input-only parameters are cleared so the
        // same SqlParameter objects can be added to another command.
        bool DelParams = true;

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandText = SPName;
        Cmd.CommandType = System.Data.CommandType.StoredProcedure;

        if (prms != null)
            foreach (SqlParameter par in prms)
            {
                Cmd.Parameters.Add(par);
                if (par.Direction != ParameterDirection.Input)
                    DelParams = false;
            }

        try
        {
            Conn.Open();
            Reader = Cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
        }
        finally
        {
            if (DelParams)
                Cmd.Parameters.Clear();
            if (Reader == null) Conn.Close();
        }
        return Reader;
    }

    /// <summary>
    /// Retrieves a data stream.
    /// </summary>        
    /// <remarks>
    /// When using CommandBehavior.CloseConnection, the connection will be closed when the 
    /// IDataReader is closed. The default CommandBehavior is CloseConnection
    /// </remarks>
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>        
    /// <param name="cmdType">one of the CommandType values</param>
    /// <param name="prms">array of parameters to be passed to the SP</param>        
    /// <seealso cref="System.Data.SqlClient.SqlData"/>        
    /// <returns>the data reader object</returns>
    public static SqlDataReader GetDataReader(string SqlStr, System.Data.CommandType cmdType, params SqlParameter[] prms)
    {
        SqlDataReader Reader = null;
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();
        bool DelParams = true;

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandText = SqlStr;
        Cmd.CommandType = cmdType;

        if (prms != null)
            foreach (SqlParameter par in prms)
            {
                Cmd.Parameters.Add(par);
                if (par.Direction != ParameterDirection.Input)
                    DelParams = false;
            }

        try
        {
            Conn.Open();
            Reader = Cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
        }
        finally
        {
            if (DelParams)
                Cmd.Parameters.Clear();
            if (Reader == null) Conn.Close();
        }
        return Reader;
    }

    /// <summary>
    /// Retrieves a data stream.
    /// </summary>        
    /// <remarks>
    /// When using CommandBehavior,the connection will be closed when the 
    /// IDataReader is closed. The default CommandBehavior is the way the function was called
    /// </remarks>
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>        
    /// <param name="cmdType">one of the CommandType values</param>
    /// <param name="Tr">a Transaction Object</param>
    /// <param name="prms">array of parameters to be passed to the SP</param>        
    /// <seealso cref="System.Data.SqlClient.SqlData"/>        
    /// <returns>the data reader object</returns>
    public static SqlDataReader GetDataReaderTran(string SqlStr, System.Data.CommandType cmdType, SqlTransaction Tr, params SqlParameter[] prms)
    {
        SqlDataReader Reader = null;
        SqlConnection Conn = Tr.Connection;
        SqlCommand Cmd = new SqlCommand();
        bool DelParams = true;

        Cmd.Connection = Conn;
        Cmd.CommandText = SqlStr;
        Cmd.CommandType = cmdType;

        if (prms != null)
            foreach (SqlParameter par in prms)
            {
                Cmd.Parameters.Add(par);
                if (par.Direction != ParameterDirection.Input)
                    DelParams = false;
            }

        try
        {
            Cmd.Transaction = Tr;

            // No CloseConnection is used here, because the connection belongs to the caller's
            // transaction and has to stay open after the reader closes.
            Reader = Cmd.ExecuteReader();
        }
        finally
        {
            if (DelParams)
                Cmd.Parameters.Clear();
        }
        return Reader;
    }

    /// <summary>
    /// Returns an in memory Dataset object from an SQL statement
    /// </summary>
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>        
    /// <seealso cref="System.Data.DataSet" />        
    /// <returns>the dataset object</returns>
    public static DataSet GetDataSet(string SqlStr)
    {
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandText = SqlStr;

        SqlDataAdapter DA = new SqlDataAdapter(Cmd);
        DataSet DS = new DataSet();
        try
        {
            DA.Fill(DS);
        }
        finally { Conn.Close(); }

        return DS;
    }

    /// <summary>
    /// Returns an in memory Dataset object from an SQL statement
    /// </summary>
    /// <param name="SPName">the name of the stored procedure to be called</param>
    /// <param name="prms">an array of parameters (<see cref="SqlParameter" /> To be passed to the SP</param>        
    /// <seealso cref="System.Data.DataSet" />        
    /// <returns>the dataset object <seealso cref="System.Data.DataSet" /></returns>
    public static DataSet GetDataSet(string SPName, params SqlParameter[] prms)
    {
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandText = SPName;
        Cmd.CommandType = System.Data.CommandType.StoredProcedure;

        if (prms != null)
            foreach (SqlParameter par in prms)
                Cmd.Parameters.Add(par);
        SqlDataAdapter DA = new SqlDataAdapter(Cmd);
        DataSet DS = new DataSet();
        try
        {
            DA.Fill(DS);
        }
        finally
        {
            Cmd.Parameters.Clear();
            Conn.Close();
        }

        return DS;
    }

    /// <summary>
    /// Returns an in memory Dataset object from an SQL statement
    /// </summary>
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>        
    /// <param name="cmdType">one of the CommandType values</param>
    /// <param name="prms">an array of parameters (<see cref="SqlParameter" />) to be passed to the SP</param>        
    /// <seealso cref="System.Data.DataSet" />        
    /// <returns>the dataset object <seealso cref="System.Data.DataSet" /></returns>
    public static DataSet GetDataSet(string SqlStr, System.Data.CommandType cmdType, params SqlParameter[] prms)
    {
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandText = SqlStr;
        Cmd.CommandType = cmdType;

        if (prms != null)
            foreach (SqlParameter par in prms)
                Cmd.Parameters.Add(par);
        SqlDataAdapter DA = new SqlDataAdapter(Cmd);
        DataSet DS = new DataSet();
        try
        {
            DA.Fill(DS);
        }
        finally
        {
            Cmd.Parameters.Clear();
            Conn.Close();
        }

        return DS;
    }

    /// <summary>
    /// Executes the query, and returns the first column of the first row in  
    /// the result set returned by the query. Extra columns or rows are ignored
    /// </summary>        
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>        
    /// <returns>the first column of the first row in the result set</returns>
    public static object GetDataScalar(string SqlStr)
    {
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandText = SqlStr;
        object Result = null;
        try
        {
            Conn.Open();
            Result = Cmd.ExecuteScalar();
        }
        finally
        {
            Conn.Close();
        }
        return Result;
    }

    /// <summary>
    /// Executes the query, and returns the first column of the first row in  
    /// the result set returned by the query. Extra columns or rows are ignored
    /// </summary>        
    /// <param name="SPName">the name of the stored procedure to be called</param>        
    /// <param name="prms">an array of parameters to be passed to the SP</param>        
    /// <returns>the first column of the first row in the result set</returns>
    public static object GetDataScalar(string SPName, params SqlParameter[] prms)
    {
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandText = SPName;
        Cmd.CommandType = System.Data.CommandType.StoredProcedure;

        object Result = null;

        if (prms != null)
            foreach (SqlParameter par in prms)
                Cmd.Parameters.Add(par);

        try
        {
            Conn.Open();
            Result = Cmd.ExecuteScalar();
        }
        finally
        {
            Cmd.Parameters.Clear();
            Conn.Close();
        }
        return Result;
    }

    /// <summary>
    /// Executes the query, and returns the first column of the first row in  
    /// the result set returned by the query. Extra columns or rows are ignored
    /// </summary>        
    /// <param name="SqlStr">the name of the stored procedure to be called</param>        
    /// <param name="cmdType">type of command 1: text, 4: sp</param>        
    /// <param name="prms">an array of parameters to be passed to the SP</param>        
    /// <returns>the first column of the first row in the result set</returns>
    public static object GetDataScalar(string SqlStr, System.Data.CommandType cmdType, params SqlParameter[] prms)
    {
        SqlConnection Conn = new SqlConnection();
        SqlCommand Cmd = new SqlCommand();

        Conn.ConnectionString = GetConnectionString();
        Cmd.Connection = Conn;
        Cmd.CommandText = SqlStr;
        Cmd.CommandType = cmdType;

        object Result = null;

        if (prms != null)
            foreach (SqlParameter par in prms)
                Cmd.Parameters.Add(par);

        try
        {
            Conn.Open();
            Result = Cmd.ExecuteScalar();
        }
        finally
        {
            Cmd.Parameters.Clear();
            Conn.Close();
        }
        return Result;
    }

    /// <summary>
    /// Execute the query using a transaction, and returns the first column of the first row in  
    /// the result set returned by the query. Extra columns or rows are ignored
    /// </summary>        
    /// <param name="SqlStr">the name of the stored procedure to be called</param>                
    /// <param name="Tr">the transaction object</param>                
    /// <param name="prms">an array of parameters to be passed to the SP</param>        
    /// <returns>the first column of the first row in the result set</returns>
    public static object GetDataScalarTran(string SqlStr, SqlTransaction Tr, params SqlParameter[] prms)
    {
        SqlConnection Conn = Tr.Connection;
        SqlCommand Cmd = new SqlCommand();

        Cmd.Connection = Conn;
        object Result = 0;

        if (prms != null)
            foreach (SqlParameter par in prms)
                Cmd.Parameters.Add(par);

        try
        {
            Cmd.Transaction = Tr;
            Cmd.CommandType = System.Data.CommandType.StoredProcedure;
            Cmd.CommandText = SqlStr;
            Result = Cmd.ExecuteScalar();
        }
        finally
        {
            Cmd.Parameters.Clear();
        }
        return Result;
    }

    /// <summary>
    /// Obtains an <see cref="string"/> array from a StoreProcedure
    /// <b>will no longer exist use <see cref="SelleZo.Sequence.Administration.IAdministrationService.GetSystemMessages"/> instead</b>
    /// </summary>
    /// <param name="messages">array of messages ids to get text for</param>
    /// <param name="languageCode">language code</param>
    /// <param name="pageName">page name</param>
    /// <returns>
    /// <b>will no longer exist use
    /// <see cref="SelleZo.Sequence.Administration.IAdministrationService.GetSystemMessages"/> instead</b>
    /// </returns>
    /// <see cref="SelleZo.Sequence.Administration.IAdministrationService"/>
    /// <example mark="CS">
    /// <code>
    /// <![CDATA[
    /// using(IWorkflowEngine engine = new WorkflowEngine(false))
    /// {
    ///     IAdministrationService serviceAdmin = engine.GetService<IAdministrationService>();
    ///     string[] msgs = serviceAdmin.GetSystemMessages( new string[] {"1015","1016","1017"}, 0);
    /// }
    /// ]]>
    /// </code>
    /// </example>
    public static void GetGlobalSystemMessage(string[] messages, int languageCode, string pageName)
    {
        SqlParameter[] retParams = new SqlParameter[2];

        retParams[0] = new SqlParameter("@messageIds", System.Data.DbType.String);
        retParams[0].Value = BuildXmlString("systemMessage", messages);

        retParams[1] = new SqlParameter("@languageCode", System.Data.DbType.Int32);
        retParams[1].Value = languageCode;

        FillArray("SPGetSystemMessage", messages, retParams, pageName);
    }

    /// <summary>
    /// Obtains an <see cref="string"/> array from a StoreProcedure.
    /// </summary>
    /// <param name="messages">array of messages ids to get text for</param>
    /// <param name="culture">The culture name</param>
    /// <param name="pageName">page name</param>
    /// <see cref="SelleZo.Sequence.Globalization.IGlobalizationService"/>
    /// <example mark="CS">
    /// <code>
    /// <![CDATA[
    /// using(IWorkflowEngine engine = new WorkflowEngine(false))
    /// {
    /// 	IGlobalizationService serviceGlobalization = engine.GetService<IGlobalizationService>();
    /// 	string[] msgs = serviceAdmin.GetSystemMessages(1002, "en-GB");
    /// }
    /// ]]>
    /// </code>
    /// </example>
    public static void GetGlobalSystemMessage(string[] messages, string culture, string pageName)
    {
        SqlParameter[] retParams = new SqlParameter[2];

        retParams[0] = new SqlParameter("@messageIds", System.Data.DbType.String);
        retParams[0].Value = BuildXmlString("systemMessage", messages);

        // Culture name strings are passed in a parameter declared as Int32.
        retParams[1] = new SqlParameter("@Culture", System.Data.DbType.Int32);
        retParams[1].Value = culture;

        FillArray("spAdmin_GetSystemMessage", messages, retParams, pageName);
    }

    /// <summary>
    /// Obtains an <see cref="string"/> array from a StoreProcedure
    /// <b> will be obsolete in version 8.0 use <see cref="GetGlobalSystemText(string[], string, string)"/> instead</b>
    /// </summary>
    /// <param name="buttons">array of buttons ids to get texts for</param>
    /// <param name="languageCode">language code</param>
    /// <param name="pageName">page name</param>
    /// <returns>
    /// <b> will be obsolete in version 8.0 use <see cref="GetGlobalSystemText(string[], string, string)"/> instead</b>
    /// </returns>
    /// <example mark="CS">
    /// <code>
    /// <![CDATA[
    /// string[] system_buttons = null;
    /// Util.GetGlobalSystemButton(system_buttons, 1, "defaultMasterPage");
    /// ]]>
    /// </code>
    /// </example>
    /// <see cref="GetGlobalSystemText(string[], string, string)"/>
    public static void GetGlobalSystemButton(string[] buttons, int languageCode, string pageName)
    {
        SqlParameter[] retParams = new SqlParameter[2];

        retParams[0] = new SqlParameter("@buttonIds", System.Data.DbType.String);
        retParams[0].Value = BuildXmlString("systemButtons", buttons);

        retParams[1] = new SqlParameter("@languageCode", System.Data.DbType.Int32);
        retParams[1].Value = languageCode;

        FillArray("SPGetSystemButton", buttons, retParams, pageName);
    }

    /// <summary>
    /// Obtains an <see cref="string"/> array from a StoreProcedure
    /// </summary> 
    /// <param name="buttons">array of buttons ids to get texts for</param>
    /// <param name="culture">The culture name</param>
    /// <param name="pageName">page name</param>
    /// <returns></returns>
    /// <see cref="GetGlobalSystemText(string[], string, string)"/>
    public static void GetGlobalSystemButton(string[] buttons, string culture, string pageName)
    {
        SqlParameter[] retParams = new SqlParameter[2];

        retParams[0] = new SqlParameter("@buttonIds", System.Data.DbType.String);
        retParams[0].Value = BuildXmlString("systemButtons", buttons);

        retParams[1] = new SqlParameter("@Culture", System.Data.DbType.Int32);
        retParams[1].Value = culture;

        FillArray("spAdmin_GetSystemButton", buttons, retParams, pageName);
    }

    /// <summary>
    /// Obtains an <see cref="string"/> array from a StoreProcedure
    /// <b> will be obsolete in version 8.0 use <see cref="GetGlobalSystemText(string[], string, string)"/> instead</b>
    /// </summary>
    /// <param name="texts">array of texts ids to get texts for</param>
    /// <param name="languageCode">language code</param>
    /// <param name="pageName">page name</param>
    /// <returns>
    /// <b> will be obsolete in version 8.0 use <see cref="GetGlobalSystemText(string[], string, string)"/> instead</b>
    /// </returns>
    /// <example mark="CS">
    /// <code>
    /// <![CDATA[
    /// string[] texts = null;
    /// Util.GetGlobalSystemText( texts, 1, "defaultMasterPage");
    /// ]]>
    /// </code>
    /// </example>
    /// <see cref="GetGlobalSystemText(string[], string, string)"/>
    public static void GetGlobalSystemText(string[] texts, int languageCode, string pageName)
    {
        SqlParameter[] retParams = new SqlParameter[2];

        retParams[0] = new SqlParameter("@textIds", System.Data.DbType.String);
        retParams[0].Value = BuildXmlString("systemText", texts);

        retParams[1] = new SqlParameter("@languageCode", System.Data.DbType.Int32);
        retParams[1].Value = languageCode;

        FillArray("SPGetSystemTextXml", texts, retParams, pageName);
    }

    /// <summary>
    /// Obtains an <see cref="string"/> array from a StoreProcedure
    /// </summary>
    /// <param name="texts">array of texts ids to get texts for</param>
    /// <param name="culture">The culture name</param>
    /// <param name="pageName">page name</param>
    /// <returns>
    /// <see cref="SelleZo.Sequence.Globalization.NET.IGlobalizationServiceInternal.GetSystemText(int, string)"/>
    /// </returns>
    /// <example mark="CS">
    /// <code>
    /// <![CDATA[
    /// string[] texts = null;
    /// Util.GetGlobalSystemText( texts, "en-GB", "defaultMasterPage");
    /// ]]>
    /// </code>
    /// </example>
    /// <see cref="SelleZo.Sequence.Globalization.NET.IGlobalizationServiceInternal.GetSystemText(int, string)"/>
    public static string[] GetGlobalSystemText(string[] texts, string culture, string pageName)
    {
        var admin = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IAdministrationService>();
        return admin.GetGlobalSystemText(texts, culture, pageName);
    }

    private static string BuildXmlString(string xmlRootName, string[] values)
    {
        StringBuilder xmlBuilder = new StringBuilder();
        xmlBuilder.AppendFormat("<{0}>", xmlRootName);
        for (int i = 0; i < values.Length; i++)
        {
            // The values are inserted without XML escaping, so the ids must not contain characters
            // such as '<' or '&'.
            xmlBuilder.AppendFormat("<id>{0}</id>", values[i]);
        }
        xmlBuilder.AppendFormat("</{0}>", xmlRootName);

        return xmlBuilder.ToString();
    }

    /// <summary>
    /// Fills an Array with the data contained in a reader
    /// </summary>
    /// <param name="sp">stored procedure name</param>
    /// <param name="arr">Array to fill</param>
    /// <param name="param">array of parameters</param>
    /// <param name="pageName">page name on which functions is invoked (used to log possible execptions)</param>
    private static void FillArray(string sp, string[] arr, SqlParameter[] param, string pageName)
    {
        SqlDataReader Reader = null;
        int i = 0;

        try
        {
            Reader = GetDataReader(sp, param);
            i = 0;
            // The array is filled in place, in row order, up to its length. Errors are only
            // logged, so any missing slots keep their previous values.
            while (Reader.Read() && i < arr.Length)
                arr[i++] = NVL(Reader[0], string.Empty);
        }
        catch (Exception ex)
        {
            LogError(ex, pageName, "FillPageText");
        }
        finally
        {
            if (Reader != null)
                Reader.Close();
        }
    }

    /// <summary>
    /// Retrieves an XMLtemplate from the WizardSteps table
    /// </summary>
    /// <param name="WizardPath">the wizard for system path</param>
    /// <returns>the XML object containing the step information</returns>
    public static string GetLastPage(string WizardPath)
    {
        int len;
        string sp = "spAdmin_GetLastPage";
        string Response;

        SqlParameter param = new SqlParameter();
        param = new SqlParameter("@num", System.Data.DbType.Int32);
        len = WizardPath.Length;
        // The last two characters of the path are used as the number, so the path must be at least
        // two characters long.
        param.Value = WizardPath.Substring(len - 2, 2);

        Response = (string)GetDataScalar(sp, param);

        return Response;
    }

    /// <summary>
    /// Retrieves a data stream of a given connection string name
    /// </summary>        
    /// <remarks>
    /// The connection will be closed when the IDataReader is closed
    /// </remarks>
    /// <param name="ConnectionString">the connection string name to be used to connect to the db.</param>
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>        
    /// <seealso cref="System.Data.OleDb.OleDbDataReader"/>        
    /// <returns>the data reader object</returns>
    public static OleDbDataReader GetOleDataReader(string ConnectionString, string SqlStr)
    {
        SqlParameter p = new SqlParameter("@ConnName", System.Data.SqlDbType.NVarChar, 50);
        p.Value = ConnectionString;
        // The argument is a connection name. It is resolved to the real connection string through
        // SPConnByName and throws if the name is unknown.
        ConnectionString = GetDataScalar("SPConnByName", p).ToString();

        OleDbDataReader Reader = null;
        OleDbConnection Conn = new OleDbConnection(ConnectionString);
        OleDbCommand Cmd = new OleDbCommand();

        Cmd.Connection = Conn;
        Cmd.CommandText = SqlStr;
        try
        {
            Conn.Open();
            Reader = Cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
        }
        finally
        {
            if (Reader == null) Conn.Close();
        }
        return Reader;
    }

    /// <summary>
    /// Retrieves a data stream of a given connection
    /// </summary>        
    /// <remarks>
    /// The connection will be closed when the IDataReader is closed
    /// </remarks>
    /// <param name="ConnectionString">the connection object to be used</param>
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>        
    /// <param name="behavior">one of the CommandBehavior values</param>
    /// <seealso cref="System.Data.SqlClient.SqlDataReader"/>        
    /// <returns>the data reader object</returns>
    public static OleDbDataReader GetOleDataReader(string ConnectionString, string SqlStr, System.Data.CommandBehavior behavior)
    {
        OleDbDataReader Reader = null;
        OleDbConnection Conn = new OleDbConnection(ConnectionString);
        OleDbCommand Cmd = new OleDbCommand();

        Cmd.Connection = Conn;
        Cmd.CommandText = SqlStr;
        try
        {
            Conn.Open();
            Reader = Cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection | behavior);
        }
        finally
        {
            if (Reader == null) Conn.Close();
        }
        return Reader;
    }

    /// <summary>
    /// Retrieves a data stream.
    /// </summary>        
    /// <remarks>
    /// When using CommandBehavior.CloseConnection, the connection will be closed when the 
    /// IDataReader is closed. The default CommandBehavior is CloseConnection
    /// </remarks>
    /// <param name="ConnectionString">the connection object to be used</param>
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>        
    /// <param name="cmdType">one of the CommandType values</param>
    /// <param name="behavior">one of the CommandBehavior values</param>        
    /// <seealso cref="System.Data.SqlClient.SqlData"/>        
    /// <returns>the data reader object</returns>
    public static OleDbDataReader GetOleDataReader(string ConnectionString, string SqlStr, System.Data.CommandType cmdType, System.Data.CommandBehavior behavior)
    {
        OleDbDataReader Reader = null;
        OleDbConnection Conn = new OleDbConnection(ConnectionString);
        OleDbCommand Cmd = new OleDbCommand();

        Cmd.Connection = Conn;
        Cmd.CommandType = cmdType;
        Cmd.CommandText = SqlStr;
        try
        {
            Conn.Open();
            Reader = Cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection | behavior);
        }
        finally
        {
            if (Reader == null) Conn.Close();
        }
        return Reader;
    }

    /// <summary>
    /// Retrieves a data stream.
    /// </summary>        
    /// <remarks>
    /// When using CommandBehavior.CloseConnection, the connection will be closed when the 
    /// IDataReader is closed. The default CommandBehavior is CloseConnection
    /// </remarks>
    /// <param name="ConnectionString">the connection object to be used</param>
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>        
    /// <param name="cmdType">one of the CommandType values</param>
    /// <param name="behavior">one of the CommandBehavior values</param>        
    /// <seealso cref="System.Data.SqlClient.SqlData"/>        
    /// <returns>the data reader object</returns>
    public static OdbcDataReader GetOdbcDataReader(string ConnectionString, string SqlStr, System.Data.CommandType cmdType, System.Data.CommandBehavior behavior)
    {
        OdbcDataReader Reader = null;
        OdbcConnection Conn = new OdbcConnection(ConnectionString);
        OdbcCommand Cmd = new OdbcCommand();

        Cmd.Connection = Conn;
        Cmd.CommandType = cmdType;
        Cmd.CommandText = SqlStr;
        try
        {
            Conn.Open();
            Reader = Cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection | behavior);
        }
        finally
        {
            if (Reader == null)
                Conn.Close();
        }
        return Reader;
    }

    /// <summary>
    /// Executes the query, and returns the number of rows affected by the execution of the command
    /// </summary>
    /// <remarks>
    /// For UPDATE, INSERT, and DELETE statements, the return value is the number of rows affected by the command.
    /// For all other types of statements, the return value is -1
    /// </remarks>
    /// <param name="ConnStr">connection string name</param>
    /// <param name="SqlStr">Transact-SQL statement or stored procedure to execute</param>
    /// <param name="type">given command is a stored procedure or a string SQL command</param>
    /// <param name="prms">an array of parameters</param>        
    /// <returns>the number of rows affected</returns>
    public static int GetOleDataNonQuery(string ConnStr, string SqlStr, System.Data.CommandType type, params OleDbParameter[] prms)
    {
        SqlParameter pConnName = new SqlParameter("@ConnName", System.Data.SqlDbType.NVarChar, 50);
        pConnName.Value = ConnStr;
        ConnStr = GetDataScalar("SPConnByName", pConnName).ToString();
        OleDbConnection Conn = new OleDbConnection();
        OleDbCommand Cmd = new OleDbCommand();

        Conn.ConnectionString = ConnStr;
        Cmd.Connection = Conn;
        Cmd.CommandText = SqlStr;
        Cmd.CommandType = type;

        int Response = 0;

        if (prms != null)
            foreach (OleDbParameter par in prms)
                Cmd.Parameters.Add(par);

        try
        {
            Conn.Open();
            Response = Cmd.ExecuteNonQuery();
        }
        finally
        {
            Cmd.Parameters.Clear();
            Conn.Close();
        }

        return Response;
    }

    /// <summary>
    /// The caller owns the returned transaction and its open connection. It must commit or roll
    /// back and then close Tr.Connection.
    /// </summary>
    public static SqlTransaction BeginSqlTransaction()
    {
        SqlConnection Conn = new SqlConnection(GetConnectionString());
        Conn.Open();
        return Conn.BeginTransaction();
    }

    #endregion

    #region Active Directory Methods

    /// <summary>
    /// Verify if a user is in Active Directory and in the configured group
    /// </summary>
    /// <param name="UserName">User name</param>
    /// <returns>True if user is in ActiveDirectory and in the configured group</returns>
    public static bool VerifyUserInActiveDirectory(string Domain, string UserName)
    {
        DirectoryEntry group = null;
        string active = WebConfigurationManager.AppSettings["VerifyUserInAD"];
        // The check is skipped and every user is accepted unless the VerifyUserInAD setting is
        // "true" (case and surrounding spaces are ignored). If the setting is absent, this line
        // throws.
        if (active.ToLower().Trim() != "true")
            return true;

        string DomainPath = WebConfigurationManager.AppSettings["LDAP_Domain_Path"];
        string GroupPath = WebConfigurationManager.AppSettings["LDAP_Group_Path"];
        DirectoryEntry entry = new DirectoryEntry(DomainPath);
        if (entry == null)
        {
            LogError(new Exception("Could not connect to active directory"), "Util.cs", "VerifyUserInActiveDirectory");
            return false;
        }

        using (entry)
        using (DirectorySearcher search = new DirectorySearcher(entry))
        {
        // The user name is escaped before it goes into the filter, so characters such as '*' or
        // '(' match literally instead of changing the query.
        search.Filter = String.Format("(&(objectCategory=Person)(objectClass=user)(sAMAccountName={0}))", EscapeLdapFilterValue(UserName));
        using (SearchResultCollection results = search.FindAll())
        foreach (SearchResult result in results)
        {
            if (result == null)
            {
                LogError(new Exception("Could find user in active directory"), "Util.cs", "VerifyUserInActiveDirectory");
                return false;
            }

            ResultPropertyValueCollection groups = result.Properties["memberOf"];
            if (groups == null)
            {
                LogError(new Exception("Could find user in active directory"), "Util.cs", "VerifyUserInActiveDirectory");
                return false;
            }

            string gp = "";
            foreach (object obj in groups)
            {
                gp = obj.ToString();
                // A group matches only on exact string equality with the configured
                // LDAP_Group_Path, with case taken into account.
                if (gp == GroupPath)
                {
                    group = result.GetDirectoryEntry();
                    break;
                }
            }

            // The first search result that is in the group gets its memberships synced and returns
            // true. If no result is in the group, the method logs and returns false.
            if (group != null)
            {
                UpdateGroupMembership(Domain, UserName, group);
                return true;
            }
        }
        }

        LogError(new Exception("Could find user in active directory"), "Util.cs", "VerifyUserInActiveDirectory");
        return false;
    }

    /// <summary>
    /// Escapes the special characters of an LDAP search filter value (RFC 4515)
    /// </summary>
    /// <param name="value">the value to place in the filter</param>
    /// <returns>the escaped value</returns>
    private static string EscapeLdapFilterValue(string value)
    {
        if (value == null)
            return value;

        StringBuilder sb = new StringBuilder(value.Length);
        foreach (char c in value)
        {
            switch (c)
            {
                // The backslash has to be escaped as well, because each escape sequence itself
                // begins with a backslash.
                case '\\': sb.Append("\\5c"); break;
                case '*': sb.Append("\\2a"); break;
                case '(': sb.Append("\\28"); break;
                case ')': sb.Append("\\29"); break;
                case '\0': sb.Append("\\00"); break;
                default: sb.Append(c); break;
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Updates an Active Directory User, based on the specified parameters
    /// </summary>
    /// <param name="Domain">the domain name</param>
    /// <param name="UserName">the user name</param>
    /// <param name="de">the directory entry</param>
    public static void UpdateGroupMembership(string Domain, string UserName, DirectoryEntry de)
    {
        StringBuilder SQL = new StringBuilder();
        try
        {
            // tokenGroups is a computed attribute, so it has to be fetched explicitly with
            // RefreshCache before it can be read from Properties.
            de.RefreshCache(new string[] { "tokenGroups" });

            SqlParameter pUserName = new SqlParameter("@UserName", System.Data.SqlDbType.NVarChar, 250);
            SqlParameter pGroupName = new SqlParameter("@GroupName", System.Data.SqlDbType.NVarChar, 50);
            SqlParameter ptokenGroups = new SqlParameter("@tokenGroups", System.Data.SqlDbType.NVarChar, NVARCHARMAX);

            pUserName.Value = UserName;
            // The Domain argument is matched against tblEmployees.fldGroup, and employees count
            // only when fldIsFromAD = 1.
            pGroupName.Value = Domain;
            ptokenGroups.Value = GetTokenGroupsValue(de);

            //user exists, let's update it
            SQL.Append("UPDATE	tblEmployees\n");
            SQL.Append("SET		tokenGroups = @tokenGroups\n");
            SQL.Append("WHERE	tblEmployees.fldEmpUseName = @UserName\n	");
            SQL.Append("AND tblEmployees.fldGroup = @GroupName\n	");
            SQL.Append("AND tblEmployees.fldIsFromAD = 1\n\n");

            //Update the old memberships
            SQL.Append("UPDATE	tblEmpToOrg\nSET		fldCurrent = 0\n");
            SQL.Append("FROM	tblEmpToOrg\n		INNER JOIN\n		");
            SQL.Append("tblOrganization\n		");
            SQL.Append("ON tblEmpToOrg.fldOrgId = tblOrganization.fldId\n		");
            SQL.Append("INNER JOIN\n		tblEmployees\n		");
            SQL.Append("ON tblEmpToOrg.fldEmpId = tblEmployees.fldEmployeeId\n			");
            // A membership is turned off when the organization's objectSid no longer occurs
            // anywhere in the stored tokenGroups string, so this has to run after tokenGroups has
            // been updated above.
            SQL.Append("AND PATINDEX('%' + tblOrganization.objectSid + '%',tblEmployees.tokenGroups) = 0\n		");
            SQL.Append("WHERE	tblEmployees.fldEmpUseName = @UserName\n	");
            SQL.Append("AND tblEmployees.fldGroup = @GroupName\n	");
            SQL.Append("AND tblEmployees.fldIsFromAD = 1\n	");
            SQL.Append("AND tblOrganization.fldIsADGroup = 1\n	");
            SQL.Append("AND tblEmpToOrg.fldCurrent = 1\n\n");

            SQL.Append("INSERT	tblEmpToOrg(fldOrgID,fldEmpID,fldCurrent)\n	");
            SQL.Append("SELECT	tblOrganization.fldID,tblEmployees.fldEmployeeID,1\n	");
            SQL.Append("FROM	tblEmployees\n			INNER JOIN\n			");
            SQL.Append("tblOrganization\n			");
            SQL.Append("ON PATINDEX('%' + tblOrganization.objectSid + '%',tblEmployees.tokenGroups) >= 1\n			");
            SQL.Append("LEFT JOIN\n			tblEmpToOrg\n			");
            SQL.Append("ON tblEmployees.fldEmployeeID = tblEmpToOrg.fldEmpID\n				");
            SQL.Append("AND tblOrganization.fldID = tblEmpToOrg.fldOrgID\n	");
            SQL.Append("WHERE	tblEmployees.fldEmpUseName = @UserName\n	");
            SQL.Append("AND tblEmployees.fldGroup = @GroupName\n	");
            SQL.Append("AND tblEmployees.fldIsFromAD = 1\n	");
            SQL.Append("AND tblOrganization.fldIsADGroup = 1\n	");
            // The LEFT JOIN with this IS NULL check only inserts organizations that have no row
            // yet for this employee, so running the sync again does not add duplicates.
            SQL.Append("AND tblEmpToOrg.fldID IS NULL\n\n");

            SQL.Append("UPDATE	tblEmpToOrg\n");
            SQL.Append("SET		tblEmpToOrg.fldCurrent = 1\n");
            SQL.Append("FROM	tblEmployees\n			INNER JOIN\n			");
            SQL.Append("tblOrganization\n			");
            SQL.Append("ON PATINDEX('%' + tblOrganization.objectSid + '%',tblEmployees.tokenGroups) >= 1\n			");
            SQL.Append("INNER JOIN\n			tblEmpToOrg\n			");
            SQL.Append("ON tblEmployees.fldEmployeeID = tblEmpToOrg.fldEmpID\n				");
            SQL.Append("AND tblOrganization.fldID = tblEmpToOrg.fldOrgID\n");
            SQL.Append("WHERE	tblEmployees.fldEmpUseName = @UserName\n	");
            SQL.Append("AND tblEmployees.fldGroup = @GroupName\n	");
            SQL.Append("AND tblEmployees.fldIsFromAD = 1\n	");
            SQL.Append("AND tblOrganization.fldIsADGroup = 1\n	");
            // Rows that already exist and were marked not current earlier are turned back on here
            // rather than inserted again.
            SQL.Append("AND tblEmpToOrg.fldCurrent = 0\n");

            GetDataNonQuery(SQL.ToString(), System.Data.CommandType.Text, new SqlParameter[] { pUserName, pGroupName, ptokenGroups });

        }
        catch (Exception ex)
        {
            LogError(ex, "Util.cs", "UpdateGroupMembership");
        }
    }

    /// <summary>
    /// Gets the allocated TokenGroups value of a AD Object as a string
    /// concatenating all the Sids
    /// The Sids are presented in hexadecimal array (byte[])
    /// </summary>
    /// <param name="de">the directory entry</param>
    /// <returns>the allocated TokenGroups</returns>
    private static object GetTokenGroupsValue(DirectoryEntry de)
    {
        StringBuilder retVal = null;
        object oRetVal = null;
        // Depending on how many values there are, the property can arrive as byte[][], as object[]
        // of byte[], or as a single byte[]. Each shape is handled on its own branch.
        if (de.Properties["tokenGroups"].Value is byte[][])
        {
            byte[][] bArrays = (byte[][])de.Properties["tokenGroups"].Value;

            retVal = new StringBuilder();
            foreach (byte[] bArray in bArrays)
            {
                foreach (byte b in bArray)
                {
                    retVal.AppendFormat("{0:X};", b);
                }

                // This replaces the trailing ';' of the SID with the '|' separator. The check
                // relies on the builder being non-empty, which it already is once an earlier SID
                // has been written.
                if (retVal.Length > 0)
                {
                    retVal.Remove(retVal.Length - 1, 1);
                    retVal.Append("|");
                }
            }

            if (retVal.Length > 0)
            {
                // This drops the final '|', so an empty tokenGroups leaves oRetVal null and the
                // column is written as null.
                retVal.Remove(retVal.Length - 1, 1);
                oRetVal = retVal.ToString();
            }
        }
        else if (de.Properties["tokenGroups"].Value is object[])
        {
            object[] bArrays = (object[])de.Properties["tokenGroups"].Value;

            retVal = new StringBuilder();
            foreach (byte[] bArray in bArrays)
            {
                foreach (byte b in bArray)
                {
                    retVal.AppendFormat("{0:X};", b);
                }

                if (retVal.Length > 0)
                {
                    retVal.Remove(retVal.Length - 1, 1);
                    retVal.Append("|");
                }
            }

            if (retVal.Length > 0)
            {
                retVal.Remove(retVal.Length - 1, 1);
                oRetVal = retVal.ToString();
            }
        }
        else
        {
            retVal = new StringBuilder();
            byte[] bArray = (byte[])de.Properties["tokenGroups"].Value;

            foreach (byte b in bArray)
            {
                retVal.AppendFormat("{0:X};", b);
            }

            if (retVal.Length > 0)
            {
                retVal.Remove(retVal.Length - 1, 1);
                oRetVal = retVal.ToString();
            }

        }

        return oRetVal;
    }

    /// <summary>
    /// Throws an alert in the user client
    /// </summary>
    /// <param name="message">text to alert</param>
    public static void AlertUser(string message, Page _page)
    {
        // Quotes are escaped and line breaks removed so the message stays inside a single
        // JavaScript string literal. Backslashes are not escaped.
        string smg = message.Replace("\"", "\\\"").Replace("\n", "").Replace("\r", "");
        // The millisecond is used as the key so that several alerts on the same page are not
        // dropped as duplicates, unless two of them fall in the same millisecond.
        _page.ClientScript.RegisterStartupScript(typeof(Page), DateTime.Now.Millisecond.ToString(), string.Format("<script language=\"javascript\"> alert(\"{0}\"); </script>", smg));
    }

    /// <param name="EmpId">
    /// <param name="UserGMT">GMT-TimeZone
    /// Updates the user's info with the GMT corresponding to his personal zone
    /// if needed. The current implementation is used during logon to track the
    /// difference between the local time and the server time.
    /// </param></param>
    public static void UpdateUserGMT(string EmpId, string UserGMT)
    {
        string SQL = "UPDATE tblEmployees SET fldUserGMT = @UserGMT WHERE fldEmployeeID = @EmpId";

        SqlParameter pEmpId = new SqlParameter("@EmpId", System.Data.SqlDbType.Int);
        // Both values are passed as strings, so they must convert to an int and a float when the
        // command runs.
        SqlParameter pUserGMT = new SqlParameter("@UserGMT", System.Data.SqlDbType.Float);
        pEmpId.Value = EmpId;
        pUserGMT.Value = UserGMT;

        GetDataNonQuery(SQL, System.Data.CommandType.Text, new SqlParameter[] { pEmpId, pUserGMT });
    }
    #endregion
    }
}
