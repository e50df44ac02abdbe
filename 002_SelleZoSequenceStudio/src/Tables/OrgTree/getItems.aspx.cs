/*
 * Answers a combo box's XML request with a flat XML list of id/name pairs. Page_Load checks the
 * XSRF token, parses the posted XML body, and takes either the plain or the filtered branch. Each
 * branch builds parameters for its stored procedure, checks the table and column names against
 * fixed lists, and writes every record as two elements under root. Failures inside the query are
 * logged and leave root empty; the document is closed in both cases.
 */
namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Xml;
    using BasePages;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// comboBox的数据来源页面
    /// </summary>
    public class getItems : ObsSecuredPage
    {
        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Validation runs before anything is parsed or written to the response.
            SelleZo.Sequence.Web.Security.XsrfProtectionTokenValidator.Validate(Context);

            // 产生XML流
            XmlTextWriter xWriter = new XmlTextWriter(Response.Output);
            Response.ContentType = "text/xml";
            Response.Charset = "UTF-8";
            // WriteStartDocument(true) marks the declaration standalone; root stays open until
            // WriteEndDocument at the end closes it.
            xWriter.WriteStartDocument(true);
            xWriter.WriteStartElement("root");

            // 通过ajax控件中传入的XML流Request.InputStream获得传过来的参数：表名TableName
            XmlDocument xDoc = new XmlDocument();
            // The request body is the XML document; the reader is disposed as soon as the document
            // is loaded.
            using (var reader = XmlReaderUtil.CreateSafeXmlReader(Request.InputStream))
            {
                xDoc.Load(reader);
            }

            // SelectSingleNode returns null when its element is absent, and reading InnerText then
            // throws outside the try blocks, so a request missing any element this page reads
            // fails before any query runs.
            string mComboBoxSQLTable = xDoc.SelectSingleNode("//TableName").InnerText;

            // 1.ddlFilterFalse
            // isFiltered为假：表示不使用过滤(默认情况：isFiltered=False)
            if (xDoc.SelectSingleNode("//isFiltered").InnerText == "False")
            {
                #region 变量IFF对应的值作SQL查询

                // [         Perform the required query.         ]
                string mComboBoxSQLProc = "GetDataForCombo";
                // This branch runs only when isFiltered is exactly "False" (the comparison is
                // case-sensitive); "false" or any other value takes the filtered branch.
                string mComboBoxSQLKey = xDoc.SelectSingleNode("//ColumnName").InnerText;
                string mComboBoxSQLValue = xDoc.SelectSingleNode("//ColumnValue").InnerText;

                // Every "@!amp!@" in the search text is turned back into "&".
                string mComboBoxSQLSearchKey = xDoc.SelectSingleNode("//SearchValue").InnerText.Replace("@!amp!@", "&");

                // An empty ColumnName defaults to "fldid", which passes the case-insensitive fldId
                // check below.
                if (mComboBoxSQLKey == string.Empty)
                {
                    mComboBoxSQLKey = "fldid";
                }

                // PageSize and PageNum are assigned as strings to Int parameters, so they are
                // converted when the command runs; text that is not a number fails there, inside
                // the try, and is only logged. The NVarChar parameters are sized 50.
                SqlParameter[] sqlParams = new SqlParameter[6];
                sqlParams[0] = new SqlParameter("@PageSize", SqlDbType.Int, 4);
                sqlParams[1] = new SqlParameter("@PageNum", SqlDbType.Int, 4);
                sqlParams[2] = new SqlParameter("@TableName", SqlDbType.NVarChar, 50);
                sqlParams[3] = new SqlParameter("@ColumnName", SqlDbType.NVarChar, 50);
                sqlParams[4] = new SqlParameter("@ColumnValue", SqlDbType.NVarChar, 50);
                sqlParams[5] = new SqlParameter("@SearchValue", SqlDbType.NVarChar, 50);
                sqlParams[0].Value = xDoc.SelectSingleNode("//PageSize").InnerText;
                sqlParams[1].Value = xDoc.SelectSingleNode("//PageNum").InnerText;
                sqlParams[2].Value = mComboBoxSQLTable;
                sqlParams[3].Value = mComboBoxSQLKey;
                sqlParams[4].Value = mComboBoxSQLValue;
                sqlParams[5].Value = mComboBoxSQLSearchKey;

                try
                {
                    // The names are checked against fixed lists before the query and inside the
                    // try, so a rejected name is logged like any other error and the client gets
                    // an empty root.
                    if (!mComboBoxSQLTable.Equals("viewComboEmpNew", StringComparison.OrdinalIgnoreCase)
                        && !mComboBoxSQLTable.Equals("ViewEmpA", StringComparison.OrdinalIgnoreCase)
                        && !mComboBoxSQLTable.Equals("ViewEmp", StringComparison.OrdinalIgnoreCase)
                        && !mComboBoxSQLTable.Equals("viewDepts", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new System.InvalidOperationException("TableName is invalid. Must be one of the following: viewComboEmpNew, ViewEmpA, ViewEmp, viewDepts.");
                    }

                    if (!mComboBoxSQLKey.Equals("fldId", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new System.InvalidOperationException("ColumnName is invalid. Must be fldId.");
                    }

                    if (!mComboBoxSQLValue.Equals("Employee_Name", StringComparison.OrdinalIgnoreCase)
                        && !mComboBoxSQLValue.Equals("fldName", StringComparison.OrdinalIgnoreCase)
                        && !mComboBoxSQLValue.Equals("EmpName", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new System.InvalidOperationException("ColumnName is invalid. Must be one of the following: Employee_Name, fldName, EmpName.");
                    }

                    // Columns 0 and 1 of each record are written as two sibling elements named
                    // after the key and value columns, with no wrapper per record. For example, a
                    // record (7, Sales) with ColumnValue fldName and the default key gives
                    // <fldid>7</fldid><fldName>Sales</fldName>.
                    using (SqlDataReader objSQLRecSet = Util.GetDataReader(mComboBoxSQLProc, sqlParams))
                    {
                        // 将结果集循环赋给组合框控件
                        while (objSQLRecSet.Read())
                        {
                            xWriter.WriteElementString(mComboBoxSQLKey, objSQLRecSet[0].ToString());
                            xWriter.WriteElementString(mComboBoxSQLValue, objSQLRecSet[1].ToString());
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Util.LogError(ex, "getItems.aspx", "Page_Load");
                }

                #endregion
            }
            else
            {
                // 2.ddlFilterTrue
                // isFiltered为真：表示使用过滤（isFiltered=True）
                string mComboBoxSQLKey = xDoc.SelectSingleNode("//ColumnName").InnerText;
                string mComboBoxSQLValue = xDoc.SelectSingleNode("//ColumnValue").InnerText;

                string mComboBoxSQLSearchKey = xDoc.SelectSingleNode("//SearchValue").InnerText.Replace("@!amp!@", "&");

                if (mComboBoxSQLKey == string.Empty)
                {
                    mComboBoxSQLKey = "fldid";
                }

                #region 变量IFT对应的值作SQL查询

                // [         Perform the required query.         ]
                string mComboBoxSQLProc = "GetDataForFilteredCombo";

                // Filtered branch: it uses the same name checks and output shape, but
                // GetDataForFilteredCombo also receives the posted FilterValue and FilterColumn.
                SqlParameter[] sqlParams = new SqlParameter[7];
                sqlParams[0] = new SqlParameter("@FilterValue", SqlDbType.NVarChar, 50);
                // The second slot carries the FilterColumn text.
                sqlParams[1] = new SqlParameter("@FilteredColumn", SqlDbType.NVarChar, 50);
                sqlParams[2] = new SqlParameter("@ColOrder", SqlDbType.Int, 4);
                sqlParams[3] = new SqlParameter("@TableName", SqlDbType.NVarChar, 50);
                sqlParams[4] = new SqlParameter("@PageSize", SqlDbType.Int, 4);
                sqlParams[5] = new SqlParameter("@PageNum", SqlDbType.Int, 4);
                sqlParams[6] = new SqlParameter("@searchValue", SqlDbType.NVarChar, 50);
                sqlParams[0].Value = xDoc.SelectSingleNode("//FilterValue").InnerText;
                sqlParams[1].Value = xDoc.SelectSingleNode("//FilterColumn").InnerText;
                sqlParams[2].Value = mComboBoxSQLValue;
                sqlParams[3].Value = mComboBoxSQLTable;
                sqlParams[4].Value = xDoc.SelectSingleNode("//PageSize").InnerText;
                sqlParams[5].Value = xDoc.SelectSingleNode("//PageNum").InnerText;
                sqlParams[6].Value = mComboBoxSQLSearchKey;

                try
                {
                    if (!mComboBoxSQLTable.Equals("viewComboEmpNew", StringComparison.OrdinalIgnoreCase)
                        && !mComboBoxSQLTable.Equals("ViewEmpA", StringComparison.OrdinalIgnoreCase)
                        && !mComboBoxSQLTable.Equals("ViewEmp", StringComparison.OrdinalIgnoreCase)
                        && !mComboBoxSQLTable.Equals("viewDepts", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new System.InvalidOperationException("TableName is invalid. Must be one of the following: viewComboEmpNew, ViewEmpA, ViewEmp, viewDepts.");
                    }

                    if (!mComboBoxSQLKey.Equals("fldId", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new System.InvalidOperationException("ColumnName is invalid. Must be fldId.");
                    }

                    if (!mComboBoxSQLValue.Equals("Employee_Name", StringComparison.OrdinalIgnoreCase)
                        && !mComboBoxSQLValue.Equals("fldName", StringComparison.OrdinalIgnoreCase)
                        && !mComboBoxSQLValue.Equals("EmpName", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new System.InvalidOperationException("ColumnName is invalid. Must be one of the following: Employee_Name, fldName, EmpName.");
                    }

                    using (SqlDataReader objSQLRecSet = Util.GetDataReader(mComboBoxSQLProc, sqlParams))
                    {
                        // 将结果集循环赋给组合框控件
                        while (objSQLRecSet.Read())
                        {
                            xWriter.WriteElementString(mComboBoxSQLKey, objSQLRecSet[0].ToString());
                            xWriter.WriteElementString(mComboBoxSQLValue, objSQLRecSet[1].ToString());
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Util.LogError(ex, "getItems.aspx", "Page_Load");
                }

                #endregion
            }

            // Closes root and ends the document in both branches, including after a logged
            // failure.
            xWriter.WriteEndDocument();
        }

        #region Web 窗体设计器生成的代码

        /// <summary>
        /// 引发 OnInit 事件。
        /// </summary>
        /// <param name="e">包含事件数据的 <see cref="System.EventArgs"/>。</param>
        protected override void OnInit(System.EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            this.InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
        }

        #endregion
    }
}
