using System;
using System.Collections.Specialized;
using System.Data;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Design.Services.Providers.Sql
{
    /// <summary>
    /// SQL Server store of the designer options (the tables of DesignerOptions.sql): each user's
    /// options for a designer page as the XML the options service writes of itself, and the
    /// options service type registered for each page.
    /// </summary>
    internal sealed class SqlDesignerOptionDataProvider : IDesignerOptionDataProvider
    {
        private const string UpdateDesignerOptionCommand =
            "UPDATE tblDesignerOptions SET fldOptions = @options WHERE fldUserId = @userId AND fldPageName = @pageName; " +
            "IF @@ROWCOUNT = 0 INSERT INTO tblDesignerOptions (fldUserId, fldPageName, fldOptions) VALUES (@userId, @pageName, @options);";

        private const string GetDesignerOptionCommand =
            "SELECT fldOptions FROM tblDesignerOptions WHERE fldUserId = @userId AND fldPageName = @pageName;";

        private const string GetDesignerTypeCommand =
            "SELECT fldDesignerType FROM tblDesignerTypes WHERE fldPageName = @pageName;";

        private DataProvider provider;

        internal SqlDesignerOptionDataProvider()
        {
        }

        private DataProvider Provider
        {
            get { return this.provider; }
        }

        public void Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        public void UpdateDesignerOption(int userId, DesignerOptionServiceBase option)
        {
            Provider.ExecuteNonQuery(CommandType.Text, UpdateDesignerOptionCommand, CreateUpdateParameters(userId, option));
        }

        /// <summary>
        /// The options are written out before the command starts; the command's end is taken in
        /// its callback, which logs a failure, since the callers don't wait for it.
        /// </summary>
        public IAsyncResult UpdateDesignerOptionAsync(int userId, DesignerOptionServiceBase option)
        {
            return Provider.BeginExecuteNonQuery(CommandType.Text, UpdateDesignerOptionCommand, OnUpdateDesignerOptionCompleted, null, CreateUpdateParameters(userId, option));
        }

        /// <summary>
        /// Null while the user has saved no options for the page.
        /// </summary>
        public DesignerOptionServiceBase GetDesignerOption(int userId, string pageName)
        {
            var data = Provider.ExecuteScalar(CommandType.Text, GetDesignerOptionCommand,
                                              Provider.CreateInParameter("@userId", DbType.Int32, userId),
                                              Provider.CreateInParameter("@pageName", DbType.String, pageName)) as string;

            return String.IsNullOrEmpty(data) ? null : DesignerOptionServiceBase.LoadDesignerOption(data);
        }

        /// <summary>
        /// The assembly-qualified name of the page's options service type; null for a page with
        /// none registered.
        /// </summary>
        public string GetDesignerType(string pageName)
        {
            return Provider.ExecuteScalar(CommandType.Text, GetDesignerTypeCommand,
                                          Provider.CreateInParameter("@pageName", DbType.String, pageName)) as string;
        }

        private System.Data.Common.DbParameter[] CreateUpdateParameters(int userId, DesignerOptionServiceBase option)
        {
            return new[]
            {
                Provider.CreateInParameter("@userId", DbType.Int32, userId),
                Provider.CreateInParameter("@pageName", DbType.String, option.PageName),
                Provider.CreateInParameter("@options", DbType.String, option.GetDesignerOptionData())
            };
        }

        private void OnUpdateDesignerOptionCompleted(IAsyncResult asyncResult)
        {
            try
            {
                Provider.EndExecuteNonQuery(asyncResult);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError("SqlDesignerOptionDataProvider/UpdateDesignerOptionAsync", ex);
            }
        }
    }
}
