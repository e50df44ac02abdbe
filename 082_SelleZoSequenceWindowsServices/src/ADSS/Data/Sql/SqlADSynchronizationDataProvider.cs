/*
 * Loads directory sync settings and writes Active Directory and Azure AD objects into SQL Server
 * tables of employees, organizations and groups, either one object at a time or in bulk.
 * GetADFiltersAndProperties supplies the filters and attribute definitions the other methods use.
 * HandleUser, HandleOrganization and HandleGroup each turn one DirectoryEntry into one
 * parameterized T-SQL batch, with an update block placed before an insert block, and run it
 * through ExecuteTextQuery. When a filter deletes and tombstones are off, each handled object is
 * recorded first, so ExecuteDeleteQuery can remove what a run did not see. The bulk path fills
 * helper DataTables, bulk-copies them and then calls merge procedures.
 */
namespace SelleZo.Sequence.WindowsServices.ADSS.Data.Sql
{
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Data.Sql;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.Services.Client;
    using System.Data.SqlClient;
    using System.DirectoryServices;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using Microsoft.Azure.ActiveDirectory.GraphClient;
    using Action = SelleZo.Sequence.WindowsServices.ADSS.Action;

    /// <summary>
    /// Represents database context that supplies data from Microsoft SQL Server for ADSynchronizationService.
    /// </summary>
    public sealed class SqlADSynchronizationDataProvider : ADSynchronizationDataProvider
    {
        /// <summary>
        /// NVARCHAR(MAX) row size
        /// </summary>
        public const int NVARCHARMAX = 1073741823;

        /// <summary>
        /// We're using this constant to check if the exception or any of its errors
        /// is a SqlException with this error number. If this is true this makes us
        /// confident that we're really dealing with a Timeout exception.
        /// </summary>
        public const int TimeoutExpired = -2;

        #region Select methods

        /// <summary>
        /// Gets the Active Directory filters and properties.
        /// </summary>
        /// <param name="filters">The list of Active Directory filters.</param>
        /// <param name="properties">The list of Active Directory properties.</param>
        public override void GetADFiltersAndProperties(IList<ADFilter> filters, IList<ADProperty> properties)
        {
            // Create command
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                "spADSS_GetADSettings");

            // Commands in this class take their timeout from the database configuration, apart
            // from UpdateState, which keeps the provider default. A sync batch that runs longer
            // than this setting fails with a timeout, and CheckedIfSqlTimeoutException recognizes
            // that error.
            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

            // Execute Reader
            using (IDataReader dr = Provider.ExecuteReader(cmd))
            {
                // The first result set holds one row per configured filter, and each row becomes
                // an ADFilter. The row is appended to the caller's list, which is not cleared
                // first, so calling this twice with the same list adds every filter a second time.
                while (dr.Read())
                {
                    int fldId = dr.Get<int>("fldId");
                    string fldLDAPPath = dr.Get<string>("fldLDAPPath");
                    string fldFilter = dr.Get<string>("fldFilter");
                    bool fldInsert = dr.Get<bool>("fldInsert");
                    bool fldUpdate = dr.Get<bool>("fldUpdate");
                    bool fldDelete = dr.Get<bool>("fldDelete");
                    DateTime fldLastSyncTime = dr.Get<DateTime>("fldLastSyncTime");
                    Guid fldADDomainId = dr.Get<Guid>("fldADDomainId");
                    string fldDomainName = dr.Get<string>("fldDomainName");
                    string fldUserName = dr.Get<string>("fldUserName");
                    string fldPassword = dr.Get<string>("fldPassword");
                    bool fldUseSsl = dr.Get<bool>("fldUseSsl");
                    bool fldSynchronizeGroupManagers = dr.Get<bool>("fldSynchronizeGroupManagers");
                    bool fldIsAzureDomain = dr.Get<bool>("fldIsAzureDomain");
                    // The Azure client id column may be NULL for on-premises domains, so it is
                    // read as a nullable Guid instead of failing on DBNull.
                    Guid? fldAzureClientId = dr.GetNullable<Guid>("fldAzureClientId");
                    // The identification type is stored as a byte. A NULL byte gives a null enum
                    // value; any other byte is cast straight to AzureIdentificationType, so a
                    // stored 1 becomes (AzureIdentificationType)1 whether or not the enum defines
                    // that value.
                    AzureIdentificationType? fldAzureIdentificationType = dr.GetNullable<byte>("fldAzureIdentificationType").HasValue ? (AzureIdentificationType?)dr.GetNullable<byte>("fldAzureIdentificationType").GetValueOrDefault() : null;
                    string fldAzureIdentification = dr.Get<string>("fldAzureIdentification");
                    string fldAzureUserFilter = dr.Get<string>("fldAzureUserFilter");
                    string fldAzureGroupFilter = dr.Get<string>("fldAzureGroupFilter");
                    bool fldAzureUsersOnly = dr.Get<bool>("fldAzureUsersOnly");
                    // The parent group id is read as Guid? so that a missing value stays null
                    // instead of becoming Guid.Empty.
                    Guid? fldAzureParentGroupId = dr.Get<Guid?>("fldAzureParentGroupId");
                    // The fourth constructor argument is always null here. All other values go in,
                    // in the order they were read from the row.
                    ADFilter filter = new ADFilter(fldId, fldLDAPPath, fldFilter, null,
                        fldInsert, fldUpdate, fldDelete, fldLastSyncTime,
                        fldADDomainId, fldDomainName, fldUserName, fldPassword, fldUseSsl, fldSynchronizeGroupManagers, fldIsAzureDomain, fldAzureClientId, fldAzureIdentificationType, fldAzureIdentification, fldAzureUserFilter, fldAzureGroupFilter, fldAzureUsersOnly, fldAzureParentGroupId);
                    // Filters are appended in the order the procedure returns them, and callers
                    // walk them in that order.
                    filters.Add(filter);
                }

                // Property definitions arrive as a second result set. If the procedure returns
                // only one result set, the properties list is left as the caller passed it.
                if (dr.NextResult())
                {
                    while (dr.Read())
                    {
                        string fldPropName = dr.Get<string>("fldPropName");
                        // fldClassType decides where a property is used. User-class properties
                        // feed HandleUser, and organization-class properties feed both
                        // HandleOrganization and HandleGroup, because those methods filter on
                        // ADClassType.
                        ADClassType fldClassType = dr.Get<ADClassType>("fldClassType");
                        bool fldMultiValued = dr.Get<bool>("fldMultiValued");
                        string fldPropADSyntax = dr.Get<string>("fldPropADSyntax");
                        // fldPropSQLType must be one of the type strings CreateDbParameter
                        // recognizes, such as nvarchar(250), bit or uniqueidentifier. Any other
                        // string makes the handlers throw NotSupportedException for that property.
                        string fldPropSQLType = dr.Get<string>("fldPropSQLType");

                        ADProperty property = new ADProperty(fldPropName, fldClassType, fldMultiValued,
                            fldPropADSyntax, fldPropSQLType);
                        // One ADProperty is created per row, so a duplicate row in the result set
                        // gives a duplicate parameter later.
                        properties.Add(property);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the temporary tables for the specfied AD filter.
        /// </summary>
        /// <param name="filterId">The AD Filter id.</param>
        public override void DeleteTemporaryTables(int filterId)
        {
            // Create command
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                "spADSS_DeleteTemporaryTables");

            // This is the same configured timeout as the other procedure calls; only the filter id
            // is sent.
            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

            // The filter id is the only argument, so the procedure is scoped by filter.
            // ExecuteDeleteQuery also empties tblTempADUsers and tblTempADOrganization for one
            // filter at the end of its own batch.
            cmd.AddInParameter("@adFilterId", DbType.Int32, filterId);
            Provider.ExecuteNonQuery(cmd);
        }

        #endregion

        #region Update methods

        /// <summary>
        /// Updates the last sync at.
        /// </summary>
        /// <param name="filterId">The filter unique identifier as integer.</param>
        /// <param name="lastSyncAt">Date and time when the last synchronization completed.</param>
        public override void UpdateLastSyncAt(int filterId, DateTime lastSyncAt)
        {
            // Records when a filter last finished. GetADFiltersAndProperties reads the value back
            // as fldLastSyncTime.
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                "spADSS_UpdateLastSyncTime");

            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

            cmd.AddInParameter("@Id", DbType.Int32, filterId);
            // lastSyncAt is sent as DbType.DateTime, so no offset is stored with it.
            // FindConflictsBeforeMerging and UpdateState send DateTimeOffset values instead.
            cmd.AddInParameter("@lastSyncAt", DbType.DateTime, lastSyncAt);

            Provider.ExecuteNonQuery(cmd);
        }

        #endregion

        #region Handle methods

        /// <summary>
        /// Handles the user.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <param name="de">The de.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="domain">The domain.</param>
        /// <param name="uniqueKey">The unique key.</param>
        /// <param name="apostrophe">The apostrophe.</param>
        public override void HandleUser(List<ADProperty> properties, DirectoryEntry de,
            ADFilter filter, string domain, UniqueKeyProperty uniqueKey, string apostrophe)
        {
            // Only user-class properties feed this batch. Organization-class properties go to
            // HandleOrganization and HandleGroup instead.
            IEnumerable<ADProperty> userProperties = properties.Where(property => property.ClassType == ADClassType.User);
            // lstNames collects every parameter the batch refers to. That is one per user property
            // except thumbnailPhoto, then @domain, @isActive, @ADFilterID and the location, and
            // finally five image parameters when a photo survives the size checks.
            List<DbParameter> lstNames = new List<DbParameter>();

            // builderInsert gets the INSERT column list and builderValues the matching VALUES
            // list, both built in the same loop order so that column and value line up.
            // builderUpdate gets the UPDATE SET list. The insert text is appended after the update
            // text at the end.
            StringBuilder builderInsert = new StringBuilder();
            StringBuilder builderValues = new StringBuilder();
            StringBuilder builderUpdate = new StringBuilder();
            // image stays null unless a thumbnailPhoto property is configured and yields a usable
            // picture. Everything photo-related below tests it.
            ObsImage image = null;
            // The location stays null until the distinguishedName property is seen and the
            // location pattern matches it.
            string adObjectLocation = null;

            // @currUserId is declared once at the top because both blocks assign it: the update
            // block in its SELECT and the insert block from SCOPE_IDENTITY. Declaring it inside
            // each block would declare the same variable twice in one batch.
            builderUpdate.Append("DECLARE @currUserId int\n\n");

            // Generate insert query
            if (filter.Insert)
            {
                // The existence test depends on the unique key. objectGUID matches by @objectGUID;
                // otherwise domain plus sAMAccountName identifies the employee. Either way those
                // parameters exist only if user properties with those names are configured.
                if (uniqueKey == UniqueKeyProperty.objectGuid)
                {
                    builderInsert.Append("IF NOT EXISTS\n" +
                        "(\n" +
                        "	SELECT	objectGUID\n" +
                        "	FROM	tblEmployees\n" +
                        "	WHERE	objectGUID = @objectGUID\n" +
                        ")\n	");
                }
                else
                {
                    builderInsert.Append("IF NOT EXISTS\n" +
                        "(\n" +
                        "	SELECT	objectGUID\n" +
                        "	FROM	tblEmployees\n" +
                        "	WHERE	fldGroup = @domain AND fldEmpUseName = @sAMAccountName\n" +
                        ")\n	");
                }

                // The insert block opens its own transaction. It is ended by the COMMIT or by the
                // IERROR label, both appended after all insert statements further down.
                builderInsert.Append("BEGIN\n		BEGIN TRAN\n		INSERT	INTO tblEmployees(");
                // The VALUES list starts here and is filled in the property loop, one placeholder
                // for each column added to builderInsert.
                builderValues.Append("VALUES	(");
            }

            // Generate update query
            if (filter.Update)
            {
                // The update condition also requires the stored whenChanged to be older than
                // @whenChanged. An employee already synchronized at or after the directory's
                // change time is therefore skipped here, and the NOT EXISTS test of the insert
                // block is false for it too, so neither block touches it.
                if (uniqueKey == UniqueKeyProperty.objectGuid)
                {
                    builderUpdate.Append("IF EXISTS\n" +
                        "(\n" +
                        "	SELECT	objectGUID\n" +
                        "	FROM	tblEmployees\n" +
                        "	WHERE	objectGUID = @objectGUID AND whenChanged < @whenChanged\n" +
                        ")\n	");
                }
                else
                {
                    builderUpdate.Append("IF EXISTS\n" +
                        "(\n" +
                        "	SELECT	objectGUID\n" +
                        "	FROM	tblEmployees\n" +
                        "	WHERE	fldGroup = @domain AND fldEmpUseName = @sAMAccountName AND whenChanged < @whenChanged\n" +
                        ")\n	");
                }

                // @oldDistinguishedName and @oldIsActive hold the row as it was before the UPDATE.
                // The statements after the UPDATE compare them with the new values to tell a move
                // or an activation change from an ordinary edit.
                builderUpdate.Append("BEGIN\n		BEGIN TRAN\n" +
                    "		DECLARE @oldDistinguishedName nvarchar(500)\n		");

                builderUpdate.Append("DECLARE @oldIsActive bit\n		\n		");

                // The old values and the employee id are read in one SELECT with the same key test
                // as the IF EXISTS above, so exactly the row that passed the test is read.
                builderUpdate.Append("SELECT	@currUserId = fldEmployeeID,@oldDistinguishedName = distinguishedName,@oldIsActive = fldActive\n		");

                if (uniqueKey == UniqueKeyProperty.objectGuid)
                {
                    builderUpdate.Append("FROM	tblEmployees\n		WHERE	objectGUID = @objectGUID\n		\n		");
                }
                else
                {
                    builderUpdate.Append("FROM	tblEmployees\n		WHERE	fldGroup = @domain AND fldEmpUseName = @sAMAccountName\n		\n		");
                }

                // The SET list is left open here. Each property adds 'column = @param,', and the
                // fixed fldGroup, fldActive and fldADFilterID assignments close it, which is why
                // every property entry may end in a comma.
                builderUpdate.Append("UPDATE	tblEmployees\n		SET		");
            }

            // \W matches any non-word character, and replacing it with '_' gives the same
            // parameter name CreateDbParameter builds. For a property named 'a-b' the SQL refers
            // to @a_b, while the bracketed column keeps the name [a-b].
            Regex regex = new Regex(@"\W");

            foreach (ADProperty property in userProperties)
            {
                // The photo is not bound as a property parameter. It becomes an ObsImage, and its
                // fields are sent through the separate @image parameters added further down.
                if (property.PropertyName == "thumbnailPhoto")
                {
                    // The file name is the account name plus .png, for example 'u1.png'. This line
                    // needs sAMAccountName on the entry, because Value.ToString() is called on it.
                    image = CreateImageFromProperty(property, de, de.Properties["sAMAccountName"].Value.ToString() + ".png");

                    // Resize image if the maximum size is too high.
                    if (image != null && image.ContentLength > 102400)
                    {
                        // Images above 102400 bytes are shrunk to 40 by 40 pixels. A 150000-byte
                        // photo is resized and then kept only if the result is 102400 bytes or
                        // less.
                        image.Resize(new Size(40, 40));
                    }

                    // Null image if its size is still bigger than expected.
                    if (image != null && image.ContentLength > 102400)
                    {
                        // A photo that is still too large after resizing is dropped. No image
                        // parameters or image statements are then generated for this user, and the
                        // trace records who was affected.
                        image = null;
                        DiagnosticUtility.Runtime.TraceInformationData(
                            $@"User's picture size exceeds 100KB. The picture will not be synchronized for this user.
Username: {de.Properties["sAMAccountName"].Value}
objectGUID: {de.Guid}
distinguishedName: {de.Properties["distinguishedName"].Value}
Domain: {domain}");
                    }
                }
                else
                {
                    // Parameters are created for every non-photo property, whether Insert or
                    // Update is on, because the existence tests in both blocks read @objectGUID,
                    // @sAMAccountName and @whenChanged from them.
                    lstNames.Add(CreateDbParameter(property, de, apostrophe));
                    DiagnosticUtility.Runtime.TraceInformationData($"SQL Parameter has been created for '{property.PropertyName}' property of the user object.");

                    // Four attributes are written to employee columns with other names; any other
                    // attribute is written to a column named after itself. The VALUES placeholder
                    // below is added the same way in every case.
                    switch (property.PropertyName)
                    {
                        case "givenName":
                            if (filter.Update)
                            {
                                builderUpdate.AppendFormat("fldEmpName = @{0},\n				", property.PropertyName);
                            }

                            if (filter.Insert)
                            {
                                builderInsert.Append("fldEmpName,");
                            }

                            break;
                        case "sn":
                            if (filter.Update)
                            {
                                builderUpdate.AppendFormat("fldEmpLastName = @{0},\n				", property.PropertyName);
                            }

                            if (filter.Insert)
                            {
                                builderInsert.Append("fldEmpLastName,");
                            }

                            break;
                        case "sAMAccountName":

                            if (filter.Update)
                            {
                                builderUpdate.AppendFormat("fldEmpUseName = @{0},\n				", property.PropertyName);
                            }

                            if (filter.Insert)
                            {
                                builderInsert.Append("fldEmpUseName,");
                            }

                            break;
                        case "mail":
                            if (filter.Update)
                            {
                                builderUpdate.AppendFormat("fldEmail = @{0},\n				", property.PropertyName);
                            }

                            if (filter.Insert)
                            {
                                builderInsert.Append("fldEmail,");
                            }

                            break;
                        default:
                            if (property.PropertyName == "distinguishedName")
                            {
                                // The DN is cast to string, so a distinguishedName property must
                                // hold a single string value.
                                string distinguishedName = (string)de.Properties[property.PropertyName].Value;

                                // The location is the part of the distinguished name that
                                // regExAdObjectLocation matches. It becomes
                                // @userLocationDistinguishedName, which picks the organization the
                                // user is attached to.
                                Match adObjectLocationMatch = this.regExAdObjectLocation.Match(distinguishedName);

                                if (adObjectLocationMatch.Success)
                                {
                                    adObjectLocation = adObjectLocationMatch.Value;
                                }
                                else
                                {
                                    // When nothing matches, adObjectLocation stays null and the
                                    // location parameter is bound with a null value. The error
                                    // trace names the user and states that they will not enter the
                                    // organizational structure.
                                    DiagnosticUtility.Runtime.TraceErrorData(
                                        $@"Failed to calculate user's location. The user will not be added to organizational structure.
Username: {de.Properties["sAMAccountName"].Value}
objectGUID: {de.Guid}
distinguishedName: {distinguishedName}
Domain: {domain}");
                                }
                            }

                            if (filter.Update)
                            {
                                // Bracketing the column name allows attribute names with
                                // characters such as '-' as column names. The parameter reference
                                // uses the underscore form, so it matches CreateDbParameter.
                                builderUpdate.AppendFormat("[{0}] = @{1},\n				", property.PropertyName, regex.Replace(property.PropertyName, @"_"));
                            }

                            if (filter.Insert)
                            {
                                builderInsert.AppendFormat("[{0}],", property.PropertyName);
                            }

                            break;
                    }

                    if (filter.Insert)
                    {
                        // Values are appended in the same loop pass and order as the column names
                        // in builderInsert, which keeps each VALUES entry next to its column.
                        builderValues.AppendFormat("@{0},", regex.Replace(property.PropertyName, @"_"));
                    }
                }
            }

            int enabled;

            // The 0x0002 bit of userAccountControl is treated as a disabled account: if set,
            // enabled is 0; if clear, enabled is 1. For example, 514 & 2 == 2 gives 0, while 512
            // gives 1. The cast needs the attribute to be present and to hold an int.
            if ((((int)de.Properties["userAccountControl"].Value) & 0x0002) == 0x0002)
            {
                enabled = 0;
            }
            else
            {
                enabled = 1;
            }

            // These four parameters do not come from AD properties. They carry the domain, the
            // activity flag, the filter id and the computed location, which both blocks share.
            SqlParameter prmDomain = new SqlParameter("@domain", SqlDbType.NVarChar, 50);
            SqlParameter prmActive = new SqlParameter("@isActive", SqlDbType.Bit, 1);
            SqlParameter prmADFilterID = new SqlParameter("@ADFilterID", SqlDbType.Int, 4);
            SqlParameter prmAdObjectLocation = new SqlParameter("@userLocationDistinguishedName", SqlDbType.NVarChar, 500);

            prmDomain.Value = domain;
            prmActive.Value = enabled;
            prmADFilterID.Value = filter.Id;
            // adObjectLocation may still be null here if the DN did not match the location pattern
            // or no distinguishedName property is configured.
            prmAdObjectLocation.Value = adObjectLocation;

            lstNames.Add(prmDomain);
            lstNames.Add(prmActive);
            lstNames.Add(prmADFilterID);
            lstNames.Add(prmAdObjectLocation);

            // Image parameters are added only when a photo survived the size checks. The image
            // statements in both blocks are generated under the same condition, so every
            // referenced image parameter exists.
            if (image != null)
            {
                SqlParameter prmImageId = new SqlParameter("@imageId", SqlDbType.UniqueIdentifier);
                SqlParameter prmImageName = new SqlParameter("@imageName", SqlDbType.NVarChar, 255);
                SqlParameter prmImageContentType = new SqlParameter("@imageContentType", SqlDbType.NVarChar, 255);
                SqlParameter prmImageContentLength = new SqlParameter("@imageContentLength", SqlDbType.Int);
                // The varbinary size equals the content length, so the parameter holds the whole
                // image.
                SqlParameter prmImageContent = new SqlParameter("@imageContent", SqlDbType.VarBinary, image.ContentLength);

                prmImageId.Value = image.Id;
                prmImageName.Value = image.Name;
                prmImageContentType.Value = image.ContentType;
                prmImageContentLength.Value = image.ContentLength;
                prmImageContent.Value = image.Content;

                lstNames.Add(prmImageId);
                lstNames.Add(prmImageName);
                lstNames.Add(prmImageContentType);
                lstNames.Add(prmImageContentLength);
                lstNames.Add(prmImageContent);
            }

            if (filter.Insert)
            {
                // The column list is closed with the fixed columns. The VALUES below set
                // fldIsFromAD to 1 and fldGlobalAdmin to 0 for every inserted employee.
                builderInsert.Append("fldGroup,fldActive,fldIsFromAD,fldADFilterID,fldGlobalAdmin)\n		");

                builderValues.Append("@Domain,@IsActive,1,@ADFilterID,0)\n		\n		");

                // The finished VALUES clause is appended right after the column list, giving one
                // complete INSERT statement.
                builderInsert.Append(builderValues.ToString());

                builderValues = null;

                // Each statement is followed by an @@ERROR test that jumps to IERROR, where the
                // transaction is rolled back. A failure in any later step therefore also removes
                // the employee row inserted first.
                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                // SCOPE_IDENTITY returns the identity created by the employee INSERT in this
                // batch's scope. The preference, calendar, membership and image rows below are
                // keyed by it.
                builderInsert.Append("SET @currUserId = SCOPE_IDENTITY()\n		\n		");

                // Each new employee gets a preferences row with start page 1 and a calendar row
                // with no organization. Both are written as literals.
                builderInsert.Append("INSERT	tblEmployeePreferences(fldEmployeeId,fldStartPageId)\n		");
                builderInsert.Append("VALUES	(@currUserId, 1)\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                builderInsert.Append("INSERT	tblCalendarEmpOrg(fldEmployeeId,fldOrgId)\n		");
                builderInsert.AppendFormat("VALUES	(@currUserId,NULL)\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                // Only enabled accounts are attached to their organization on insert. A disabled
                // employee is stored but has no tblEmpToOrg row until an update reactivates it.
                if (enabled != 0)
                {
                    builderInsert.Append("INSERT	tblEmpToOrg(fldOrgID, fldEmpID, fldCurrent, fldOperator)\n			");
                    builderInsert.Append("SELECT	tblOrganization.fldID, @currUserId, @IsActive,\n					");
                    // fldOperator is NULL when the organization's managedBy holds the '0' marker,
                    // 1 when the user's DN (the @distinguishedName parameter) equals managedBy,
                    // and 0 otherwise.
                    builderInsert.Append("CASE WHEN tblADOrganization.managedBy = N'0' THEN CAST(NULL AS bit) ELSE CASE WHEN @distinguishedName = tblADOrganization.managedBy THEN CAST(1 AS bit) ELSE CAST(0 AS bit) END END AS fldOperator\n			");
                    builderInsert.Append("FROM	tblOrganization\n							");
                    builderInsert.Append("INNER JOIN\n							");
                    builderInsert.Append("tblADOrganization\n							");
                    builderInsert.Append("ON tblOrganization.objectGUID = tblADOrganization.objectGUID\n					");
                    // The organization is chosen by a distinguishedName equal to the user's
                    // computed location, and joined to tblADOrganization by objectGUID to get
                    // managedBy. Without a match no membership row is inserted, and this is not
                    // treated as an error.
                    builderInsert.Append("WHERE	tblOrganization.distinguishedName = @userLocationDistinguishedName\n		");

                    builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");
                }

                if (image != null)
                {
                    // The new photo row uses @imageId as its key and @currUserId as its owner.
                    builderInsert.Append("INSERT	INTO tblEmployeeImages (fldId, fldEmployeeId, fldFileName, fldContentType, fldContentLength, fldContent)\n		");
                    builderInsert.Append("VALUES	(@imageId, @currUserId, @imageName, @imageContentType, @imageContentLength, @imageContent)\n		\n		");

                    builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");
                }

                // COMMIT followed by RETURN ends the whole batch on success, so the IERROR label
                // below is reached only through a GOTO.
                builderInsert.Append("COMMIT TRAN\n		RETURN\n		\n		");

                builderInsert.Append("IERROR:\n			ROLLBACK TRAN\n		RETURN\n	END\n");
            }

            if (filter.Update)
            {
                // Closes the SET list. The domain, the activity and the filter id are rewritten on
                // every update.
                builderUpdate.Append("fldGroup = @Domain,\n				fldActive = @IsActive,\n				fldADFilterID = @ADFilterID\n		");

                // The UPDATE uses the same key as the IF EXISTS and the SELECT above, so it
                // changes the row whose old values were captured.
                if (uniqueKey == UniqueKeyProperty.objectGuid)
                {
                    builderUpdate.Append("WHERE	objectGUID = @objectGUID\n		\n		");
                }
                else
                {
                    builderUpdate.Append("WHERE	fldGroup = @Domain AND fldEmpUseName = @sAMAccountName\n		\n		");
                }

                // A failed UPDATE jumps to UERROR and rolls back, so the membership changes below
                // never run on a half-updated row.
                builderUpdate.Append("IF @@ERROR <> 0 GOTO UERROR\n		\n		");

                // Update user's parent on active directory change
                builderUpdate.Append("IF @oldDistinguishedName <> @distinguishedName\n			BEGIN\n				");
                // On a move, the user's current memberships in AD organizations other than the new
                // location are removed. Group memberships (fldIsADGroup = 1) and organizations not
                // from AD are kept.
                builderUpdate.Append("DELETE	tblEmpToOrg\n				");
                builderUpdate.Append("FROM		tblEmpToOrg\n							");
                builderUpdate.Append("INNER JOIN\n							");
                builderUpdate.Append("tblOrganization\n							");
                builderUpdate.Append("ON tblEmpToOrg.fldOrgId = tblOrganization.fldId\n					");
                builderUpdate.Append("WHERE	fldEmpID = @currUserId AND fldCurrent = 1 AND tblOrganization.distinguishedName <> @userLocationDistinguishedName\n					");
                builderUpdate.Append("AND tblOrganization.fldIsFromAd = 1 AND tblOrganization.fldIsADGroup = 0\n				");

                builderUpdate.Append("IF @@ERROR <> 0 GOTO UERROR\n				\n				");

                // After a move, if the user is active and not yet in the new location's
                // organization, a membership is inserted. If the user is inactive, every
                // membership row of the user is deleted instead.
                builderUpdate.Append("IF NOT EXISTS\n				(\n					");
                builderUpdate.Append("SELECT	TOP 1 tblEmpToOrg.fldID\n					");
                builderUpdate.Append("FROM		tblEmpToOrg\n						");
                builderUpdate.Append("INNER JOIN\n						");
                builderUpdate.Append("tblOrganization\n						");
                builderUpdate.Append("ON tblEmpToOrg.fldOrgId = tblOrganization.fldId\n					");
                builderUpdate.Append("WHERE	tblOrganization.distinguishedName = @userLocationDistinguishedName AND tblEmpToOrg.fldEmpId = @currUserId\n					");
                builderUpdate.Append("AND tblOrganization.fldIsADGroup = 0\n				");

                // Both conditions must hold, so an active user who is already in the new location
                // gets no duplicate row.
                builderUpdate.Append(") AND @IsActive = 1\n					");
                builderUpdate.Append("INSERT	tblEmpToOrg(fldOrgID, fldEmpID, fldCurrent, fldOperator)\n					");
                builderUpdate.Append("SELECT	tblOrganization.fldID, @currUserId, @IsActive,\n							");
                builderUpdate.Append("CASE WHEN tblADOrganization.managedBy = N'0' THEN CAST(NULL AS bit) ELSE CASE WHEN @distinguishedName = tblADOrganization.managedBy THEN CAST(1 AS bit) ELSE CAST(0 AS bit) END END AS fldOperator\n					");
                builderUpdate.Append("FROM	tblOrganization\n							");
                builderUpdate.Append("INNER JOIN\n							");
                builderUpdate.Append("tblADOrganization\n							");
                builderUpdate.Append("ON tblOrganization.objectGUID = tblADOrganization.objectGUID\n							");
                builderUpdate.Append("WHERE	tblOrganization.distinguishedName = @userLocationDistinguishedName\n					");
                builderUpdate.Append("AND tblOrganization.fldIsADGroup = 0\n				");

                // This ELSE belongs to the IF NOT EXISTS ... AND @IsActive = 1 test. It fires when
                // the user is inactive, and also, unless @IsActive = 0 is false, when a matching
                // membership already exists.
                builderUpdate.Append("ELSE IF @IsActive = 0\n					");
                builderUpdate.Append("DELETE	tblEmpToOrg\n					");
                builderUpdate.Append("FROM		tblEmpToOrg\n					");
                builderUpdate.Append("WHERE		fldEmpID = @currUserId\n				\n				");

                builderUpdate.Append("IF @@ERROR <> 0 GOTO UERROR\n			END\n		");

                // Update user's activity on change
                builderUpdate.Append("ELSE IF @oldIsActive <> @IsActive\n			BEGIN\n				");

                // Reached only when the DN did not change but the activity did. Deactivation
                // removes all of the user's memberships, and reactivation adds the location
                // organization back.
                builderUpdate.Append("IF @IsActive = 0\n					");
                builderUpdate.Append("DELETE	tblEmpToOrg\n					");
                builderUpdate.Append("FROM		tblEmpToOrg\n					");
                builderUpdate.Append("WHERE		fldEmpID = @currUserId\n				\n				");

                builderUpdate.Append("ELSE\n					");
                builderUpdate.Append("INSERT	tblEmpToOrg(fldOrgID, fldEmpID, fldCurrent, fldOperator)\n					");
                builderUpdate.Append("SELECT	tblOrganization.fldID, @currUserId, @IsActive,\n							");
                builderUpdate.Append("CASE WHEN tblADOrganization.managedBy = N'0' THEN CAST(NULL AS bit) ELSE CASE WHEN @distinguishedName = tblADOrganization.managedBy THEN CAST(1 AS bit) ELSE CAST(0 AS bit) END END AS fldOperator\n					");
                builderUpdate.Append("FROM	tblOrganization\n								");
                builderUpdate.Append("INNER JOIN\n							");
                builderUpdate.Append("tblADOrganization\n							");
                builderUpdate.Append("ON tblOrganization.objectGUID = tblADOrganization.objectGUID\n							");
                builderUpdate.Append("WHERE	tblOrganization.distinguishedName = @userLocationDistinguishedName\n					");
                builderUpdate.Append("AND tblOrganization.fldIsADGroup = 0\n				\n				");

                builderUpdate.Append("IF @@ERROR <> 0 GOTO UERROR\n			END\n			\n		");

                // When SynchronizeManagers feature is turned on update user's operation rights.
                if (filter.SynchronizeGroupManages)
                {
                    // Only with group-manager sync on, and only when neither the DN nor the
                    // activity changed, is the operator flag of the user's location membership
                    // recomputed from the current managedBy. This ELSE IF continues the same
                    // chain, so at most one of the three branches runs.
                    builderUpdate.Append("ELSE IF @IsActive = 1\n			BEGIN\n				");

                    builderUpdate.Append("UPDATE    tblEmptoOrg\n				");
                    // The CASE is the same operator rule as on insert: '0' in managedBy gives
                    // NULL, a DN equal to managedBy gives 1, anything else gives 0.
                    builderUpdate.Append("SET       fldOperator = CASE WHEN tblADOrganization.managedBy = N'0' THEN CAST(NULL AS bit) ELSE CASE WHEN @distinguishedName = tblADOrganization.managedBy THEN CAST(1 AS bit) ELSE CAST(0 AS bit) END END\n				");
                    builderUpdate.Append("FROM      tblEmptoOrg\n						");
                    builderUpdate.Append("INNER JOIN\n							");
                    builderUpdate.Append("tblOrganization\n							");
                    builderUpdate.Append("ON tblEmptoOrg.fldOrgId = tblOrganization.fldId\n							");
                    builderUpdate.Append("INNER JOIN\n							");
                    builderUpdate.Append("tblADOrganization\n							");
                    builderUpdate.Append("ON tblOrganization.objectGUID = tblADOrganization.objectGUID\n							");
                    builderUpdate.Append("WHERE	tblOrganization.distinguishedName = @userLocationDistinguishedName\n					");
                    builderUpdate.Append("AND tblOrganization.fldIsADGroup = 0\n					");
                    builderUpdate.Append("AND fldEmpID = @currUserId\n				\n				");

                    builderUpdate.Append("IF @@ERROR <> 0 GOTO UERROR\n			END\n			\n		");
                }

                // When imported user has a profile picture in Active Directory update it in database.
                // This inserts or updates a person image in database by fldEmployeeId column which is filled with user id
                if (image != null)
                {
                    // The photo is upserted by employee id. An existing row gets its name, type,
                    // length and content replaced but keeps its fldId; otherwise a new row is
                    // inserted with @imageId.
                    builderUpdate.Append("IF EXISTS\n		(\n			");
                    builderUpdate.Append("SELECT	TOP 1 fldEmployeeId\n			FROM	tblEmployeeImages\n			");
                    builderUpdate.Append("WHERE	fldEmployeeId = @currUserId\n		)\n			");

                    builderUpdate.Append("UPDATE	tblEmployeeImages\n			");
                    builderUpdate.Append("SET		fldFileName = @imageName,\n					");
                    builderUpdate.Append("fldContentType = @imageContentType,\n					");
                    builderUpdate.Append("fldContentLength = @imageContentLength,\n					");
                    builderUpdate.Append("fldContent = @imageContent\n			");
                    builderUpdate.Append("WHERE	fldEmployeeId = @currUserId\n		ELSE\n			");
                    builderUpdate.Append("INSERT	INTO tblEmployeeImages (fldId, fldEmployeeId, fldFileName, fldContentType, fldContentLength, fldContent)\n			");
                    builderUpdate.Append("VALUES	(@imageId, @currUserId, @imageName, @imageContentType, @imageContentLength, @imageContent)\n		\n		");

                    builderUpdate.Append("IF @@ERROR <> 0 GOTO UERROR\n		\n		");
                }

                // The update block RETURNs both on commit and after UERROR. The insert block
                // appended after it is therefore never reached for a row that matched the update
                // test.
                builderUpdate.Append("COMMIT TRAN\n		RETURN\n		\n		");

                builderUpdate.Append("UERROR:\n			ROLLBACK TRAN\n		RETURN\n	END\n");
            }

            // The update text comes first and the insert text follows, in one batch. If neither
            // Insert nor Update is set, both builders hold only the DECLARE, and the check before
            // execution skips running it.
            builderUpdate.Append(builderInsert.ToString());

            DiagnosticUtility.Runtime.TraceInformationData("INSERT and UPDATE queries of user object has been generated.");

            // The insert text has been copied into builderUpdate, so only builderUpdate is used
            // from here on.
            builderInsert = null;

            try
            {
                // With deletion on and tombstones off, the GUID is recorded before the batch runs.
                // A user whose batch later fails still counts as seen, so ExecuteDeleteQuery does
                // not deactivate them.
                if (filter.Delete && !UseTombstonesToDetectDeletedObjects)
                {
                    this.AddTemporaryADUser(filter.Id, de.Guid);

                    DiagnosticUtility.Runtime.TraceInformationData("User object has been added to the current synchonized users list.");
                }

                if (filter.Insert || filter.Update)
                {
                    // lstNames is a List, so the IEnumerable overload runs. It copies each
                    // parameter onto a new text command and executes the whole batch once.
                    this.ExecuteTextQuery(builderUpdate.ToString(), lstNames);

                    DiagnosticUtility.Runtime.TraceInformationData("INSERT and UPDATE queries of user object has been successfully executed.");
                }

                DiagnosticUtility.Runtime.TraceInformationData(
                    $@"User object has been handled successfully.
Username: {de.Properties["sAMAccountName"].Value}
objectGUID: {de.Guid}
distinguishedName: {de.Properties["distinguishedName"].Value}
Domain: {domain}");
            }
            catch (Exception e)
            {
                // A UNIQUE KEY violation is recognized only by the text of the message. Both
                // branches trace the object's identity, the stack trace and the full batch;
                // neither rethrows, so HandleUser returns normally after a failed object.
                if (e is SqlException && e.Message.IndexOf("UNIQUE KEY") != -1)
                {
                    string errorData = "SelleZo Sequence Active Directory Synchronization Service.\n" +
                        e.Message + "\n" + "User object\nUsername: " + de.Properties["sAMAccountName"].Value +
                        "\nobjectGUID: " + de.Guid + "\ndistinguishedName: " + de.Properties["distinguishedName"].Value +
                        "\nDomain: " + domain + "\n" + e.StackTrace + "\n" + builderUpdate.ToString();
                    DiagnosticUtility.Runtime.TraceErrorData(errorData);
                }
                else
                {
                    string errorData = "SelleZo Sequence Active Directory Synchronization Service.\n" +
                        e.Message + "\n" + "User object\nUsername: " + de.Properties["sAMAccountName"].Value +
                        "\nobjectGUID: " + de.Guid + "\ndistinguishedName: " + de.Properties["distinguishedName"].Value +
                         "\nDomain: " + domain + "\n" + e.StackTrace + "\n" + builderUpdate.ToString();
                    DiagnosticUtility.Runtime.TraceErrorData(errorData);
                }
            }
            finally
            {
                // The builder references are dropped on every path; the generated SQL is not kept.
                builderInsert = null;
                builderUpdate = null;
                builderValues = null;
            }
        }

        /// <summary>
        /// Handles the organization unit or Domain.
        /// </summary>
        /// <param name="properties">The list of properties.</param>
        /// <param name="de">Active Directory object value as directory entry.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="uniqueKey">The unique key.</param>
        /// <param name="apostrophe">The apostrophe.</param>
        public override void HandleOrganization(List<ADProperty> properties,
            DirectoryEntry de, ADFilter filter, UniqueKeyProperty uniqueKey, string apostrophe)
        {
            // HandleOrganization uses the organization-class properties. Each one becomes a
            // parameter, a SET entry and an insert column.
            IEnumerable<ADProperty> organizationProperties = properties.Where(property => property.ClassType == ADClassType.Organization);
            int organizationPropertyCount = organizationProperties.Count();

            if (organizationProperties == null)
            {
                throw new NullReferenceException($@"Failed to get the selected properties for Active Directory's Domain or OrganizationUnit object.
The domain or organization with name '{de.Properties["name"].Value}' was not updated!");
            }

            // Same three-builder scheme as HandleUser: column list, matching VALUES list, and an
            // update block placed before the insert block.
            StringBuilder builderInsert = new StringBuilder();
            StringBuilder builderValues = new StringBuilder();
            StringBuilder builderUpdate = new StringBuilder();

            // Every call first records the object in tblADOrganization, before and outside the
            // guarded update and insert blocks and outside their transactions. This needs name,
            // whenChanged, objectGUID and distinguishedName among the organization properties.
            builderUpdate.Append("INSERT    INTO tblADOrganization(fldName, fldAdFilterId, whenChanged, objectGUID, distinguishedName, managedBy)");
            builderUpdate.Append("VALUES    (@name, @ADFilterID, @whenChanged, @objectGUID, @distinguishedName, @managedBy)\n\n");

            List<DbParameter> parameters = new List<DbParameter>();

            // Generate insert query
            if (filter.Insert)
            {
                // Domains and organizational units are matched only by objectGUID, whichever
                // unique key users are matched by.
                builderInsert.Append("IF NOT EXISTS\n" +
                    "(\n" +
                    "	SELECT	objectGUID\n" +
                    "	FROM	tblOrganization\n" +
                    "	WHERE	objectGUID = @objectGUID\n" +
                    ")\n	");

                builderInsert.Append("BEGIN\n		BEGIN TRAN\n		INSERT	INTO tblOrganization(");
                builderValues.Append("VALUES	(");
            }

            // Generate update query
            if (filter.Update)
            {
                // As for users, the update runs only when the stored whenChanged is older than the
                // directory's. Its RETURN keeps the insert block from running afterwards.
                builderUpdate.Append("IF EXISTS\n" +
                    "(\n" +
                    "	SELECT	objectGUID\n" +
                    "	FROM	tblOrganization\n" +
                    "	WHERE	objectGUID = @objectGUID AND whenChanged < @whenChanged\n" +
                    ")\n		");

                // @oldDistinguishedName is compared with the new DN after the UPDATE to detect a
                // move.
                builderUpdate.Append("BEGIN\n		BEGIN TRAN\n		DECLARE @oldDistinguishedName nvarchar(500)\n		\n		");

                // @currOrgId names the row being updated. @NewParentID is filled only when the
                // distinguished name has changed.
                builderUpdate.Append("DECLARE @currOrgId int\n		DECLARE @NewParentID int\n		\n		");

                builderUpdate.Append("SELECT	@currOrgId = fldID,@oldDistinguishedName = distinguishedName\n		");
                builderUpdate.Append("FROM	tblOrganization\n		WHERE	objectGUID = @objectGUID\n		\n		");

                // The SET list stays open for the property entries and is closed by the
                // fldADFilterID assignment further down.
                builderUpdate.Append("UPDATE	tblOrganization\n		SET		");
            }

            // The same non-word-to-underscore rule as CreateDbParameter keeps SQL placeholders and
            // parameter names identical.
            Regex regex = new Regex(@"\W");
            int count = 0;

            foreach (ADProperty property in organizationProperties)
            {
                // Parameters are built for every organization property before the try block, so a
                // property with an unsupported SQL type throws out of this method instead of being
                // traced.
                parameters.Add(CreateDbParameter(property, de, apostrophe));
                DiagnosticUtility.Runtime.TraceInformationData($"SQL Parameter has been created for '{property.PropertyName}' property of the Domain or OrganizationUnit object.");

                switch (property.PropertyName)
                {
                    case "name":
                        if (filter.Update)
                        {
                            // The name attribute is written to fldName; every other attribute goes
                            // to a bracketed column with its own name.
                            builderUpdate.AppendFormat("fldName = @{0},\n				", property.PropertyName);
                        }

                        if (filter.Insert)
                        {
                            builderInsert.Append("fldName,");
                        }

                        break;
                    default:
                        if (filter.Update)
                        {
                            builderUpdate.AppendFormat("[{0}] = @{1},\n				", property.PropertyName, regex.Replace(property.PropertyName, @"_"));
                        }

                        if (filter.Insert)
                        {
                            builderInsert.AppendFormat("[{0}],", property.PropertyName);
                        }

                        break;
                }

                if (filter.Insert)
                {
                    builderValues.AppendFormat("@{0},", regex.Replace(property.PropertyName, @"_"));
                }

                count++;
            }

            // The filter id ties the organization to the filter that imported it.
            // ExecuteDeleteQuery and the delete methods select rows by it.
            var prmADFilterID = new SqlParameter("@ADFilterID", SqlDbType.Int, 4) { Value = filter.Id };

            // managedBy carries the real attribute value only with group-manager sync on;
            // otherwise the literal '0' is stored. The employee statements in HandleUser and the
            // bulk MERGE read that '0' as an unknown operator and produce a NULL fldOperator.
            var prmManagedBy = new SqlParameter("@managedBy", SqlDbType.NVarChar, 500);

            if (filter.SynchronizeGroupManages)
            {
                prmManagedBy.Value = de.Properties["managedBy"].Value;
            }
            else
            {
                prmManagedBy.Value = "0";
            }

            // @ADFilterID and @managedBy follow the property parameters. The helper INSERT at the
            // top of the batch uses both.
            parameters.Add(prmADFilterID);
            parameters.Add(prmManagedBy);

            if (filter.Insert)
            {
                // Imported organizations get fldDepartment 1, fldIcon 5 and fldIsFromAD 1 as
                // literals, appended to the VALUES in the same order as the columns.
                builderInsert.Append("fldDepartment, fldIcon, fldIsFromAD, fldADFilterID)\n		");

                builderValues.Append("1,5,1,@ADFilterID)\n		\n		");

                builderInsert.Append(builderValues.ToString());

                builderValues = null;

                // @currentOrgId keeps the new identity for the calendar row. It is read right
                // after the INSERT, before any other identity-generating statement in this scope.
                builderInsert.Append(
                    "IF @@ERROR <> 0 GOTO IERROR\n		\n		" +
                    "DECLARE @currentOrgId int\n		" +
                    "SET @currentOrgId = SCOPE_IDENTITY()\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                // Each new organization gets a calendar row with no employee, the mirror of the
                // employee calendar row in HandleUser.
                builderInsert.Append("INSERT	tblCalendarEmpOrg(fldEmployeeId, fldOrgId)\n		");
                builderInsert.AppendFormat("VALUES	(NULL, @currentOrgId)\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                // This places the new row in the tree. Its parent is the existing organization
                // with the longest distinguished name that is a suffix of its own, with ties going
                // to the highest id. For 'OU=EU,OU=Sales,DC=x,DC=y', a row 'OU=Sales,DC=x,DC=y'
                // beats 'DC=x,DC=y'. With id 12 and a parent numbered 'a5' at level 2, the row
                // gets fldNumber 'a12', fldParent 'a5' and level 3.
                builderInsert.Append("UPDATE	O1\n		");
                builderInsert.Append("SET		O1.fldNumber = 'a' + CAST(O1.fldID AS varchar),\n				");
                builderInsert.Append("O1.fldParent = CASE WHEN O2.fldNumber IS NULL THEN 'a' ELSE O2.fldNumber END,\n				");
                builderInsert.Append("O1.fldLevel = CASE WHEN O2.fldLevel IS NULL THEN 1 ELSE (O2.fldLevel + 1) END,\n				");
                // fldPathCode is the parent's code followed by the row's own id as four bytes.
                // Without a parent, the fixed varbinary value in the CASE is used as the prefix
                // instead.
                builderInsert.Append("O1.fldPathCode = CASE WHEN O2.fldPathCode IS NULL THEN CONVERT(varbinary(4),8) ELSE O2.fldPathCode END + CONVERT(varbinary(4),O1.fldID),\n				");
                builderInsert.Append("O1.fldChildren = 0\n		");
                builderInsert.Append("FROM	tblOrganization O1\n				LEFT JOIN\n				");
                builderInsert.Append("(\n					");
                builderInsert.Append("SELECT	TOP 1 O2.fldID,O2.fldNumber,O2.fldLevel,O2.fldPathCode,O1.distinguishedName,LEN(O2.distinguishedName) AS Length\n					");
                builderInsert.Append("FROM	tblOrganization O1\n							");
                builderInsert.Append("INNER JOIN\n							tblOrganization O2\n							");
                // RIGHT(child DN, LEN(candidate DN)) = candidate DN is the suffix test. The fldID
                // inequality keeps a row from being its own parent.
                builderInsert.Append("ON RIGHT(O1.distinguishedName,LEN(O2.distinguishedName)) = O2.distinguishedName\n								");
                builderInsert.Append("AND O1.fldID <> O2.fldID\n					");
                builderInsert.Append("WHERE	O1.objectGUID = @objectGUID\n					");
                // Ordering by length first makes the closest enclosing container win, and TOP 1
                // keeps only that one.
                builderInsert.Append("ORDER	BY Length DESC, O2.fldId DESC\n				) O2\n				");
                builderInsert.Append("ON O1.distinguishedName = O2.distinguishedName\n		");
                // Without any suffix match, the LEFT JOIN yields NULLs and the row becomes top
                // level: parent 'a', level 1.
                builderInsert.Append("WHERE	O1.objectGUID = @objectGUID\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                // The parent found above is flagged as having children. The new row itself was set
                // to fldChildren = 0.
                builderInsert.Append("UPDATE	O1\n		");
                builderInsert.Append("SET		O1.fldChildren = 1\n		");
                builderInsert.Append("FROM	tblOrganization O1\n				INNER JOIN\n				");
                builderInsert.Append("tblOrganization O2\n				");
                builderInsert.Append("ON O1.fldNumber = O2.fldParent\n		");
                builderInsert.Append("WHERE	O2.objectGUID = @objectGUID\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                builderInsert.Append("DECLARE @OrgID int\n		DECLARE @ParentID int\n		\n		");

                // @OrgID and @ParentID are read back by joining fldParent to fldNumber, so they
                // depend on the numbering written just above. With no parent row the inner join
                // finds nothing and both stay NULL.
                builderInsert.Append("SELECT	@OrgID = O1.fldID,@ParentID = O2.fldID\n		");
                builderInsert.Append("FROM	tblOrganization O1\n				");
                builderInsert.Append("INNER JOIN\n				tblOrganization O2\n				");
                builderInsert.Append("ON O1.fldParent = O2.fldNumber\n		");
                builderInsert.Append("WHERE	O1.objectGUID = @objectGUID\n		\n		");

                // tblOrgToOrg is kept as an ancestor table. The new organization inherits every
                // ancestor link of its parent and gets a link to itself. If parent 5 has (1,5) and
                // (5,5), the new id 12 receives (1,12), (5,12) and (12,12); the NOT IN test skips
                // links that already exist.
                builderInsert.Append("INSERT	INTO tblOrgToOrg(fldParentOrgID,fldSonOrgID)\n			");
                builderInsert.Append("SELECT	fldParentOrgID,@OrgID\n			");
                builderInsert.Append("FROM	tblOrgToOrg\n			");
                builderInsert.Append("WHERE	(fldSonOrgID = @ParentID)\n				");
                builderInsert.Append("AND fldParentOrgID NOT IN\n					(\n						");
                builderInsert.Append("SELECT	fldParentOrgID\n						");
                builderInsert.Append("FROM	tblOrgToOrg\n						");
                builderInsert.Append("WHERE	fldSonOrgId = @OrgID\n					)\n			");
                builderInsert.Append("UNION\n			SELECT	@OrgID,@OrgID\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n				\n				");

                // Adds the fldPath and fldNumberPath update. That text reuses @OrgID, declared
                // above, and jumps to the IERROR label written at the end of this block.
                this.UpdateOrganizationPathOnInsert(builderInsert);

                // Employees stored before their organization existed are attached now. Each
                // employee whose location, as computed by fnADSS_ExtractADObjectLocation from
                // their DN, equals the new organization's DN, and who has no current membership
                // there, gets one.
                builderInsert.Append("INSERT	tblEmpToOrg(fldOrgID,fldEmpID,fldCurrent)\n					");
                builderInsert.Append("SELECT	tblOrganization.fldID,tblEmployees.fldEmployeeID,1\n					");
                builderInsert.Append("FROM	tblEmployees\n							");
                builderInsert.Append("INNER JOIN\n							");
                builderInsert.Append("tblOrganization\n							");
                builderInsert.Append("ON [dbo].[fnADSS_ExtractADObjectLocation](tblEmployees.distinguishedName) = tblOrganization.distinguishedName\n							");
                builderInsert.Append("LEFT JOIN\n							tblEmpToOrg\n							");
                builderInsert.Append("ON tblEmployees.fldEmployeeID = tblEmpToOrg.fldEmpID\n								");
                builderInsert.Append("AND tblOrganization.fldID = tblEmpToOrg.fldOrgID\n								");
                builderInsert.Append("AND tblEmpToOrg.fldCurrent = 1\n					");
                builderInsert.Append("WHERE	tblOrganization.objectGUID = @objectGUID\n						");
                builderInsert.Append("AND tblEmpToOrg.fldID IS NULL\n				");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                // Workflow permissions on the parent that are marked fldEntireOrg are copied to
                // the new organization, with the table's triggers disabled around this INSERT. The
                // IERROR path also runs ENABLE TRIGGER ALL.
                builderInsert.Append("ALTER TABLE tblTemplateWorkFlowsPerm DISABLE TRIGGER ALL\n		\n		");

                builderInsert.Append("INSERT	INTO tblTemplateWorkFlowsPerm(fldItemID,fldOrgID,fldUserId,fldPermCode,fldTAct,fldPublicMode,fldEntireOrg,fldCascadeType)\n			");
                builderInsert.Append("SELECT	fldItemID,@OrgID,fldUserId,fldPermCode,fldTAct,fldPublicMode,\n						");
                builderInsert.Append("fldEntireOrg,fldCascadeType\n			");
                builderInsert.Append("FROM	tblTemplateWorkFlowsPerm\n			");
                builderInsert.Append("WHERE	fldOrgID = @ParentID AND fldEntireOrg = 1\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                builderInsert.Append("ALTER TABLE tblTemplateWorkFlowsPerm ENABLE TRIGGER ALL\n		\n		");

                // Activity permissions marked fldEntireOrg on the parent are copied the same way,
                // without disabling triggers.
                builderInsert.Append("INSERT	INTO tblTemplateActivitiesPerm(fldItemID,fldTWfId,fldOrgID,fldUserId,fldPermCode,fldPublicMode,fldTAct,fldTActRole,fldEntireOrg,fldCascadeType)\n			");
                builderInsert.Append("SELECT	fldItemID,fldTWfId,@OrgID,fldUserId,fldPermCode,fldPublicMode,fldTAct,fldTActRole,fldEntireOrg,fldCascadeType\n			");
                builderInsert.Append("FROM	tblTemplateActivitiesPerm\n			");
                builderInsert.Append("WHERE	fldOrgID = @ParentID AND fldEntireOrg = 1\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                builderInsert.Append("DECLARE @ChildOrgID int\n		\n		");

                // The cursor finds existing children of the parent whose DN ends with the new
                // organization's DN, meaning units imported earlier that belong beneath it. Each
                // is moved under the new organization with spADSS_MoveGroupInOrgAD. For example,
                // 'OU=Team,OU=EU,...' hanging under Sales moves below a newly inserted EU.
                builderInsert.Append("DECLARE SubTree CURSOR FAST_FORWARD FOR\n			");
                builderInsert.Append("SELECT	O1.fldID\n			FROM	tblOrganization O1\n					");
                builderInsert.Append("INNER JOIN\n					tblOrganization O2\n					");
                builderInsert.Append("ON O1.fldParent = O2.fldNumber\n					INNER JOIN\n					tblOrganization O3\n					");
                builderInsert.Append("ON RIGHT(O1.distinguishedName,LEN(O3.distinguishedName)) = O3.distinguishedName\n						");
                builderInsert.Append("AND O1.fldID <> O3.fldID\n			WHERE	O2.fldID = @ParentID AND O1.fldID <> 0 AND O3.fldID = @OrgID\n		");

                builderInsert.Append("OPEN SubTree\n		\n		");

                builderInsert.Append("FETCH NEXT FROM SubTree INTO @ChildOrgID\n		\n		");

                builderInsert.Append("WHILE @@FETCH_STATUS = 0\n			BEGIN\n				");

                // Moves one child under the new organization. An error jumps straight to IERROR
                // from inside the loop.
                builderInsert.Append("EXEC spADSS_MoveGroupInOrgAD @ChildOrgID,@OrgID\n				\n				");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n				\n				");

                builderInsert.Append("FETCH NEXT FROM SubTree INTO @ChildOrgID\n			END\n		\n		");

                // The cursor is closed and deallocated before the commit on the success path.
                builderInsert.Append("CLOSE SubTree\n		DEALLOCATE SubTree\n		\n		");

                builderInsert.Append("COMMIT TRAN\n		RETURN\n		\n		");

                // The rollback undoes every insert of this block, including the permission copies
                // and the subtree moves.
                builderInsert.Append("IERROR:\n			ROLLBACK TRAN\n			");

                builderInsert.Append("ALTER TABLE tblTemplateWorkFlowsPerm ENABLE TRIGGER ALL\n			");

                builderInsert.Append("RETURN\n	END\n");
            }

            if (filter.Update)
            {
                // Closes the SET list with the filter id, so the property entries above may all
                // end in commas.
                builderUpdate.Append("fldADFilterID = @ADFilterID\n		");

                builderUpdate.Append("WHERE	objectGUID = @objectGUID\n		\n		");

                // A failed UPDATE jumps to UERROR, which rolls back and returns before the move
                // logic.
                builderUpdate.Append("IF @@ERROR <> 0 GOTO UERROR\n		\n		");

                // Update organization path based on active directory path
                builderUpdate.Append("IF @oldDistinguishedName <> @distinguishedName\n			BEGIN\n				");

                // When the DN has changed, the new parent is chosen by the same longest-suffix
                // rule as on insert, now against the already updated DN.
                builderUpdate.Append("SELECT	TOP 1 @NewParentID = O2.fldID\n				");
                builderUpdate.Append("FROM	tblOrganization O1\n						INNER JOIN\n						");
                builderUpdate.Append("tblOrganization O2\n						");
                builderUpdate.Append("ON RIGHT(O1.distinguishedName,LEN(O2.distinguishedName)) = O2.distinguishedName\n							");
                builderUpdate.Append("AND O1.fldID <> O2.fldID\n				");
                builderUpdate.Append("WHERE	O1.objectGUID = @objectGUID\n				");
                builderUpdate.Append("ORDER	BY LEN(O2.distinguishedName) DESC, O2.fldId DESC\n				\n				");

                // Without any suffix match the row is moved under the organization with id 8, the
                // fixed fallback used in this batch.
                builderUpdate.Append("IF @NewParentID IS NULL\n					");
                builderUpdate.Append("SET @NewParentID = 8\n				\n				");

                // The move itself is done by spADSS_MoveGroupInOrgAD, with the current id and the
                // new parent id.
                builderUpdate.Append("EXEC spADSS_MoveGroupInOrgAD @CurrOrgID,@NewParentID\n				\n				");

                // Employees currently in this organization or in any of its descendants
                // (tblOrgToOrg rows with this id as ancestor) get the old DN text replaced by the
                // new one. When OU=EU is renamed to OU=Europe, 'CN=U1,OU=EU,DC=x' becomes
                // 'CN=U1,OU=Europe,DC=x'.
                builderUpdate.Append("UPDATE	tblEmployees\n				");
                builderUpdate.Append("SET		distinguishedName = REPLACE(distinguishedName, @oldDistinguishedName, @distinguishedName)\n				");
                builderUpdate.Append("FROM	tblEmployees\n						INNER JOIN\n						");
                builderUpdate.Append("(\n							SELECT	fldEmpId, fldOrgId\n							");
                builderUpdate.Append("FROM	tblEmpToOrg\n							WHERE	fldCurrent = 1\n						");
                builderUpdate.Append(") EmpToOrg\n						");
                builderUpdate.Append("ON tblEmployees.fldEmployeeId = EmpToOrg.fldEmpId\n						");
                builderUpdate.Append("INNER JOIN\n						(\n							SELECT	fldSonOrgID\n							");
                builderUpdate.Append("FROM	tblOrgToOrg\n							WHERE	fldParentOrgID = @CurrOrgID\n						");
                builderUpdate.Append(") OrgToOrg\n						");
                builderUpdate.Append("ON EmpToOrg.fldOrgId = OrgToOrg.fldSonOrgID\n				\n				");

                builderUpdate.Append("IF @@ERROR <> 0 GOTO UERROR\n			END\n		\n		");

                // The update block RETURNs on commit and on rollback, so the appended insert block
                // runs only when the object was not found.
                builderUpdate.Append("COMMIT TRAN\n		RETURN\n		\n		");

                builderUpdate.Append("UERROR:\n			ROLLBACK TRAN\n		RETURN\n	END\n");
            }

            // As in HandleUser, the update block comes first and the insert block is appended;
            // both follow the unconditional helper-table INSERT.
            builderUpdate.Append(builderInsert.ToString());

            DiagnosticUtility.Runtime.TraceInformationData("INSERT and UPDATE queries of Domain or OrganizationUnit object has been generated.");

            builderInsert = null;

            try
            {
                // Passing false records the object as a domain or unit rather than a group. It is
                // recorded before the batch runs, so it counts as seen even if the batch fails.
                if (filter.Delete && !UseTombstonesToDetectDeletedObjects)
                {
                    this.AddTemporaryADOrganization(filter.Id, de.Guid, false);

                    DiagnosticUtility.Runtime.TraceInformationData("Domain or OrganizationUnit object has been added to the current synchonized Domain and OrganizationUnits list.");
                }

                if (filter.Insert || filter.Update)
                {
                    // parameters is a List here, so the IEnumerable overload of ExecuteTextQuery
                    // is used.
                    this.ExecuteTextQuery(builderUpdate.ToString(), parameters);

                    DiagnosticUtility.Runtime.TraceInformationData("INSERT and UPDATE queries of Domain or OrganizationUnit object has been successfully executed.");
                }

                DiagnosticUtility.Runtime.TraceInformationData(
                    $@"Domain or OrganizationUnit object has been handled successfully.
Name: {de.Properties["name"].Value}
objectGUID: {de.Guid}
distinguishedName: {de.Properties["distinguishedName"].Value}");
            }
            catch (Exception e)
            {
                // Failures are traced with the object's name, GUID, DN, the stack trace and the
                // full batch, and are not rethrown.
                string errorData = "SelleZo Sequence Active Directory Synchronization Service.\n" +
                        e.Message + "\n" + "OU or Domain object\nName: " + de.Properties["name"].Value +
                        "\nobjectGUID: " + de.Guid + "\ndistinguishedName: " + de.Properties["distinguishedName"].Value +
                         "\n" + e.StackTrace + "\n" + builderUpdate.ToString();
                DiagnosticUtility.Runtime.TraceErrorData(errorData);
            }
            finally
            {
                builderInsert = null;
                builderUpdate = null;
                builderValues = null;
            }
        }

        /// <summary>
        /// Updates the organization path on insert.
        /// </summary>
        /// <param name="builderInsert">The SQL builder for insert command.</param>
        private void UpdateOrganizationPathOnInsert(StringBuilder builderInsert)
        {
            // Appends SQL that sets the new organization's fldPath and fldNumberPath from its
            // parent's. With parent path 'Root/Sales', number path 'a1,a5', name 'EU' and number
            // 'a12', the row gets 'Root/Sales/EU' and 'a1,a5,a12'. The text reuses the caller's
            // @OrgID and @objectGUID variables and jumps to the caller's IERROR label, so it only
            // works inside an insert block that defines them.
            builderInsert.Append("DECLARE @parentNumber nvarchar(50)\n		\n		");
            builderInsert.Append("SELECT	@OrgID = fldID, @parentNumber = fldParent\n		");
            builderInsert.Append("FROM		tblOrganization\n		");
            builderInsert.Append("WHERE	objectGUID = @objectGUID\n		\n		");

            // The update goes through a derived table on tblOrganization holding only the new row,
            // joined to its parent by fldNumber. If no parent row has that number, nothing is
            // updated.
            builderInsert.Append("UPDATE	Organization\n				");
            builderInsert.Append("SET		Organization.fldPath = Parent.fldPath + N'/' + Organization.fldName,\n				");
            builderInsert.Append("		Organization.fldNumberPath = Parent.fldNumberPath + N',' + Organization.fldNumber\n				");
            builderInsert.Append("FROM	(\n						");
            builderInsert.Append("SELECT	fldParent, fldName, fldPath, fldNumber, fldNumberPath\n						");
            builderInsert.Append("FROM	tblOrganization\n						");
            builderInsert.Append("WHERE	fldId = @orgId\n					");
            builderInsert.Append(") Organization\n					");
            builderInsert.Append("INNER JOIN\n					");
            builderInsert.Append("(\n						");
            builderInsert.Append("SELECT	fldPath, fldNumber, fldNumberPath\n						");
            builderInsert.Append("FROM	tblOrganization\n						");
            builderInsert.Append("WHERE	fldNumber = @parentNumber\n					");
            builderInsert.Append(") Parent\n					");
            builderInsert.Append("ON Organization.fldParent = Parent.fldNumber\n					\n					");

            builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n				\n				");
        }

        /// <summary>
        /// Handles the group.
        /// </summary>
        /// <param name="properties">The list of properties.</param>
        /// <param name="de">Active Directory object value as directory entry.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="uniqueKey">The unique key.</param>
        /// <param name="apostrophe">The apostrophe.</param>
        public override void HandleGroup(List<ADProperty> properties, DirectoryEntry de,
            ADFilter filter, UniqueKeyProperty uniqueKey, string apostrophe)
        {
            // Groups are built from the organization-class properties, the same set
            // HandleOrganization uses.
            IEnumerable<ADProperty> organizationProperties = properties.Where(property => property.ClassType == ADClassType.Organization);
            int organizationPropertyCount = organizationProperties.Count();
            // The array has a fixed size: one slot per organization property, then @ADFilterID at
            // index count and @managedBy at count + 1. Five properties give seven slots: indexes 0
            // to 4, 5 and 6.
            DbParameter[] parameters = new SqlParameter[organizationProperties.Count() + 2];

            StringBuilder builderInsert = new StringBuilder();
            StringBuilder builderValues = new StringBuilder();
            StringBuilder builderUpdate = new StringBuilder();

            // Each group is recorded in tblADGroups unconditionally, as HandleOrganization does
            // for tblADOrganization, outside the guarded blocks.
            builderUpdate.Append("INSERT    INTO tblADGroups(fldName, fldAdFilterId, whenChanged, objectGUID, distinguishedName, managedBy)");
            builderUpdate.Append("VALUES    (@name, @ADFilterID, @whenChanged, @objectGUID, @distinguishedName, @managedBy)\n\n");

            // The member attribute is split on '|' and each part is stored in tblTempGroupMembers
            // with the group's GUID. HandleBulkGroupMembershipUpdate later builds memberships from
            // these rows, and ClearGroupMembershipHelper empties the table. A member parameter
            // must be among the properties.
            builderUpdate.Append("IF @member IS NOT NULL\n	");
            builderUpdate.Append("INSERT	INTO tblTempGroupMembers(fldParentObjectGUID, fldSonDistinguishedName)\n		");
            builderUpdate.Append("SELECT	@objectGUID, [part]\n		");
            builderUpdate.Append("FROM	dbo.fnRT_SplitStringWithIndex(@member, N'|')\n\n");

            // Generate insert query
            if (filter.Insert)
            {
                // A group is stored in tblOrganization like a unit, so its existence test checks
                // that table by objectGUID.
                builderInsert.Append("IF NOT EXISTS\n" +
                    "(\n" +
                    "	SELECT	objectGUID\n" +
                    "	FROM	tblOrganization\n" +
                    "	WHERE	objectGUID = @objectGUID\n" +
                    ")\n	");

                builderInsert.Append("BEGIN\n		BEGIN TRAN\n		INSERT	INTO tblOrganization(");
                builderValues.Append("VALUES	(");
            }

            // Generate update query
            if (filter.Update)
            {
                // Unlike the unit update, this test has no whenChanged condition, so every
                // existing group is updated on each run.
                builderUpdate.Append("IF EXISTS\n" +
                    "(\n" +
                    "	SELECT	objectGUID\n" +
                    "	FROM	tblOrganization\n" +
                    "	WHERE	objectGUID = @objectGUID\n" +
                    ")\n		");

                builderUpdate.Append("BEGIN\n		BEGIN TRAN\n		DECLARE @oldDistinguishedName nvarchar(500)\n		\n		");

                builderUpdate.Append("DECLARE @currOrgId int\n		DECLARE @NewParentID int\n		\n		");

                // The group's id and old DN are captured before the UPDATE, for the move check
                // below.
                builderUpdate.Append("SELECT	@currOrgId = fldID,@oldDistinguishedName = distinguishedName\n		");
                builderUpdate.Append("FROM	tblOrganization\n		WHERE	objectGUID = @objectGUID\n		\n		");

                builderUpdate.Append("UPDATE	tblOrganization\n		SET		");
            }

            Regex regex = new Regex(@"\W");
            int count = 0;

            foreach (ADProperty property in organizationProperties)
            {
                // Slots are filled in the order of the filtered sequence, which matches the order
                // of the SET and insert entries built in the same pass.
                parameters[count] = CreateDbParameter(property, de, apostrophe);
                DiagnosticUtility.Runtime.TraceInformationData($"SQL Parameter has been created for '{property.PropertyName}' property of the Group object.");

                switch (property.PropertyName)
                {
                    case "name":
                        if (filter.Update)
                        {
                            builderUpdate.AppendFormat("fldName = @{0},\n				", property.PropertyName);
                        }

                        if (filter.Insert)
                        {
                            builderInsert.Append("fldName,");
                        }

                        break;
                    default:
                        if (filter.Update)
                        {
                            builderUpdate.AppendFormat("[{0}] = @{1},\n				", property.PropertyName, regex.Replace(property.PropertyName, @"_"));
                        }

                        if (filter.Insert)
                        {
                            builderInsert.AppendFormat("[{0}],", property.PropertyName);
                        }

                        break;
                }

                if (filter.Insert)
                {
                    builderValues.AppendFormat("@{0},", regex.Replace(property.PropertyName, @"_"));
                }

                count++;
            }

            // @ADFilterID takes the slot right after the properties. The index comes from
            // organizationPropertyCount, not from the running count.
            parameters[organizationPropertyCount] = new SqlParameter("@ADFilterID", SqlDbType.Int, 4) { Value = filter.Id };
            count++;

            var prmManagedBy = new SqlParameter("@managedBy", SqlDbType.NVarChar, 500);

            // Same managedBy rule as HandleOrganization: the real value with group-manager sync
            // on, otherwise the '0' marker.
            if (filter.SynchronizeGroupManages)
            {
                prmManagedBy.Value = de.Properties["managedBy"].Value;
            }
            else
            {
                prmManagedBy.Value = "0";
            }

            parameters[organizationPropertyCount + 1] = prmManagedBy;

            if (filter.Insert)
            {
                // fldIsADGroup = 1 separates groups from units in tblOrganization.
                // ExecuteDeleteQuery, DeleteGroup and DeleteOrganizationUnit all select by this
                // flag.
                builderInsert.Append("fldDepartment, fldIcon, fldIsFromAD, fldIsADGroup, fldADFilterID)\n		");

                builderValues.Append("1,5,1,1,@ADFilterID)\n		\n		");

                builderInsert.Append(builderValues.ToString());

                builderValues = null;

                // @currentOrgId holds the new identity for the calendar row, read right after the
                // INSERT.
                builderInsert.Append(
                    "IF @@ERROR <> 0 GOTO IERROR\n		\n		" +
                    "DECLARE @currentOrgId int\n		" +
                    "SET @currentOrgId = SCOPE_IDENTITY()\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                builderInsert.Append("INSERT	tblCalendarEmpOrg(fldEmployeeId, fldOrgId)\n		");
                builderInsert.AppendFormat("VALUES	(NULL, @currentOrgId)\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                // Groups get their tree position by the same longest-DN-suffix rule as units, here
                // written with nvarchar literals.
                builderInsert.Append("UPDATE	O1\n		");
                builderInsert.Append("SET		O1.fldNumber = N'a' + CAST(O1.fldID AS nvarchar),\n				");
                builderInsert.Append("O1.fldParent = CASE WHEN O2.fldNumber IS NULL THEN N'a' ELSE O2.fldNumber END,\n				");
                builderInsert.Append("O1.fldLevel = CASE WHEN O2.fldLevel IS NULL THEN 1 ELSE (O2.fldLevel + 1) END,\n				");
                builderInsert.Append("O1.fldPathCode = CASE WHEN O2.fldPathCode IS NULL THEN CONVERT(varbinary(4),8) ELSE O2.fldPathCode END + CONVERT(varbinary(4),O1.fldID),\n				");
                builderInsert.Append("O1.fldChildren = 0\n		");
                builderInsert.Append("FROM	tblOrganization O1\n				LEFT JOIN\n				");
                builderInsert.Append("(\n					");
                builderInsert.Append("SELECT	TOP 1 O2.fldID,O2.fldNumber,O2.fldLevel,O2.fldPathCode,O1.distinguishedName,LEN(O2.distinguishedName) AS Length\n					");
                builderInsert.Append("FROM	tblOrganization O1\n							");
                builderInsert.Append("INNER JOIN\n							tblOrganization O2\n							");
                builderInsert.Append("ON RIGHT(O1.distinguishedName,LEN(O2.distinguishedName)) = O2.distinguishedName\n								");
                builderInsert.Append("AND O1.fldID <> O2.fldID\n					");
                builderInsert.Append("WHERE	O1.objectGUID = @objectGUID\n					");
                builderInsert.Append("ORDER	BY Length DESC, O2.fldId DESC\n				) O2\n				");
                builderInsert.Append("ON O1.distinguishedName = O2.distinguishedName\n		");
                builderInsert.Append("WHERE	O1.objectGUID = @objectGUID\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                builderInsert.Append("UPDATE	O1\n		");
                builderInsert.Append("SET		O1.fldChildren = 1\n		");
                builderInsert.Append("FROM	tblOrganization O1\n				INNER JOIN\n				");
                builderInsert.Append("tblOrganization O2\n				");
                builderInsert.Append("ON O1.fldNumber = O2.fldParent\n		");
                builderInsert.Append("WHERE	O2.objectGUID = @objectGUID\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                builderInsert.Append("DECLARE @OrgID int\n		DECLARE @ParentID int\n		\n		");

                builderInsert.Append("SELECT	@OrgID = O1.fldID,@ParentID = O2.fldID\n		");
                builderInsert.Append("FROM	tblOrganization O1\n				");
                builderInsert.Append("INNER JOIN\n				tblOrganization O2\n				");
                builderInsert.Append("ON O1.fldParent = O2.fldNumber\n		");
                builderInsert.Append("WHERE	O1.objectGUID = @objectGUID\n		\n		");

                // The group inherits its parent's ancestor links plus a link to itself, exactly as
                // units do.
                builderInsert.Append("INSERT	INTO tblOrgToOrg(fldParentOrgID,fldSonOrgID)\n			");
                builderInsert.Append("SELECT	fldParentOrgID,@OrgID\n			");
                builderInsert.Append("FROM	tblOrgToOrg\n			");
                builderInsert.Append("WHERE	(fldSonOrgID = @ParentID)\n				");
                builderInsert.Append("AND fldParentOrgID NOT IN\n					(\n						");
                builderInsert.Append("SELECT	fldParentOrgID\n						");
                builderInsert.Append("FROM	tblOrgToOrg\n						");
                builderInsert.Append("WHERE	fldSonOrgId = @OrgID\n					)\n			");
                builderInsert.Append("UNION\n			SELECT	@OrgID,@OrgID\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                // Path columns are set as for units. Unlike units, this block attaches no
                // employees and moves no subtree.
                this.UpdateOrganizationPathOnInsert(builderInsert);

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                // Workflow permissions marked fldEntireOrg are copied from the parent with
                // triggers disabled. The IERROR path enables them again.
                builderInsert.Append("ALTER TABLE tblTemplateWorkFlowsPerm DISABLE TRIGGER ALL\n		\n		");

                builderInsert.Append("INSERT	INTO tblTemplateWorkFlowsPerm(fldItemID,fldOrgID,fldUserId,fldPermCode,fldTAct,fldPublicMode,fldEntireOrg,fldCascadeType)\n			");
                builderInsert.Append("SELECT	fldItemID,@OrgID,fldUserId,fldPermCode,fldTAct,fldPublicMode,\n						");
                builderInsert.Append("fldEntireOrg,fldCascadeType\n			");
                builderInsert.Append("FROM	tblTemplateWorkFlowsPerm\n			");
                builderInsert.Append("WHERE	fldOrgID = @ParentID AND fldEntireOrg = 1\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                builderInsert.Append("ALTER TABLE tblTemplateWorkFlowsPerm ENABLE TRIGGER ALL\n		\n		");

                // Activity permissions marked fldEntireOrg are copied from the parent as well.
                builderInsert.Append("INSERT	INTO tblTemplateActivitiesPerm(fldItemID,fldTWfId,fldOrgID,fldUserId,fldPermCode,fldPublicMode,fldTAct,fldTActRole,fldEntireOrg,fldCascadeType)\n			");
                builderInsert.Append("SELECT	fldItemID,fldTWfId,@OrgID,fldUserId,fldPermCode,fldPublicMode,fldTAct,fldTActRole,fldEntireOrg,fldCascadeType\n			");
                builderInsert.Append("FROM	tblTemplateActivitiesPerm\n			");
                builderInsert.Append("WHERE	fldOrgID = @ParentID AND fldEntireOrg = 1\n		\n		");

                builderInsert.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                // COMMIT and RETURN end the batch; IERROR is only a jump target.
                builderInsert.Append("COMMIT TRAN\n		RETURN\n		\n		");

                builderInsert.Append("IERROR:\n			ROLLBACK TRAN\n			");

                builderInsert.Append("ALTER TABLE tblTemplateWorkFlowsPerm ENABLE TRIGGER ALL\n			");

                builderInsert.Append("RETURN\n	END\n");
            }

            if (filter.Update)
            {
                // Closes the group's SET list with the filter id.
                builderUpdate.Append("fldADFilterID = @ADFilterID\n		");

                builderUpdate.Append("WHERE	objectGUID = @objectGUID\n		\n		");

                builderUpdate.Append("IF @@ERROR <> 0 GOTO UERROR\n		\n		");

                // Update organization path based on active directory path
                builderUpdate.Append("IF @oldDistinguishedName <> @distinguishedName\n			BEGIN\n				");

                // A moved group gets a new parent by the longest-suffix rule, or id 8 if nothing
                // matches. Unlike units, no employee DNs are rewritten afterwards.
                builderUpdate.Append("SELECT	TOP 1 @NewParentID = O2.fldID\n				");
                builderUpdate.Append("FROM	tblOrganization O1\n						INNER JOIN\n						");
                builderUpdate.Append("tblOrganization O2\n						");
                builderUpdate.Append("ON RIGHT(O1.distinguishedName,LEN(O2.distinguishedName)) = O2.distinguishedName\n							");
                builderUpdate.Append("AND O1.fldID <> O2.fldID\n				");
                builderUpdate.Append("WHERE	O1.objectGUID = @objectGUID\n				");
                builderUpdate.Append("ORDER	BY LEN(O2.distinguishedName) DESC, O2.fldId DESC\n				\n				");

                builderUpdate.Append("IF @NewParentID IS NULL\n					");
                builderUpdate.Append("SET @NewParentID = 8\n				\n				");

                // The move runs through the same procedure as for units.
                builderUpdate.Append("EXEC spADSS_MoveGroupInOrgAD @CurrOrgID,@NewParentID\n				\n				");

                builderUpdate.Append("IF @@ERROR <> 0 GOTO UERROR\n			END\n		\n		");

                // Commit and return end the batch before the insert block is reached.
                builderUpdate.Append("COMMIT TRAN\n		RETURN\n		\n		");

                builderUpdate.Append("UERROR:\n			ROLLBACK TRAN\n		RETURN\n	END\n");
            }

            // Update block first, then insert block, after the tblADGroups and member-list inserts
            // that run every time.
            builderUpdate.Append(builderInsert.ToString());

            DiagnosticUtility.Runtime.TraceInformationData("INSERT and UPDATE queries of Group object has been generated.");

            builderInsert = null;

            try
            {
                if (filter.Delete && !UseTombstonesToDetectDeletedObjects)
                {
                    // true records the object as a group for the deletion check.
                    this.AddTemporaryADOrganization(filter.Id, de.Guid, true);

                    DiagnosticUtility.Runtime.TraceInformationData("Group object has been added to the current synchonized Domain and OrganizationUnits list.");
                }

                if (filter.Insert || filter.Update)
                {
                    // parameters is a DbParameter[], so the call binds to the params overload of
                    // ExecuteTextQuery.
                    this.ExecuteTextQuery(builderUpdate.ToString(), parameters);

                    DiagnosticUtility.Runtime.TraceInformationData("INSERT and UPDATE queries of Group object has been successfully executed.");
                }

                DiagnosticUtility.Runtime.TraceInformationData(
                    $@"Group object has been handled successfully.
Name: {de.Properties["name"].Value}
objectGUID: {de.Guid}
distinguishedName: {de.Properties["distinguishedName"].Value}");
            }
            catch (Exception e)
            {
                // As for units, the failure is traced with identity, stack trace and batch text,
                // and not rethrown.
                string errorData = "SelleZo Sequence Active Directory Synchronization Service.\n" +
                        e.Message + "\n" + "Group object\nName: " + de.Properties["name"].Value +
                        "\nobjectGUID: " + de.Guid + "\ndistinguishedName: " + de.Properties["distinguishedName"].Value +
                         "\n" + e.StackTrace + "\n" + builderUpdate.ToString();
                DiagnosticUtility.Runtime.TraceErrorData(errorData);
            }
            finally
            {
                builderInsert = null;
                builderUpdate = null;
                builderValues = null;
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Creates the database parameter.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="de">The de.</param>
        /// <param name="apostrophe">The apostrophe.</param>
        protected override DbParameter CreateDbParameter(ADProperty property, DirectoryEntry de, string apostrophe)
        {
            DiagnosticUtility.Runtime.TraceInformationData($"Creating Sql parameter for property '{property.PropertyName}'");

            Regex regex = new Regex(@"\W");
            // The parameter name is '@' plus the attribute name with each non-word character
            // turned into '_'. The Handle methods write the same names into their SQL.
            string paramName = "@" + (regex.Replace(property.PropertyName, @"_"));

            DbType dbType;
            int size;

            // The configured SQL type string sets DbType and size, and the size later drives
            // truncation in FixPropertyValue. Any other string, including other lengths such as
            // nvarchar(50), throws NotSupportedException, and the exception leaves the calling
            // Handle method because parameters are built before its try block.
            switch (property.PropertySQLType)
            {
                case "nvarchar(500)":
                    dbType = DbType.String;
                    size = 500;
                    break;
                case "nvarchar(250)":
                    dbType = DbType.String;
                    size = 250;
                    break;
                case "nvarchar(100)":
                    dbType = DbType.String;
                    size = 100;
                    break;
                case "bit":
                    dbType = DbType.Boolean;
                    // bit, uniqueidentifier, int and datetime use their fixed storage sizes;
                    // truncation in FixPropertyValue applies only to string and binary types.
                    size = 1;
                    break;
                case "uniqueidentifier":
                    dbType = DbType.Guid;
                    size = 16;
                    break;
                case "int":
                    dbType = DbType.Int32;
                    size = 4;
                    break;
                case "datetime":
                    dbType = DbType.DateTime;
                    size = 8;
                    break;
                case "varbinary(100)":
                    dbType = DbType.Binary;
                    size = 100;
                    break;
                // nvarchar(max) takes NVARCHARMAX as its size, so in practice the string
                // truncation never applies to it.
                case "nvarchar(max)":
                    dbType = DbType.String;
                    size = SqlADSynchronizationDataProvider.NVARCHARMAX;
                    break;
                default:
                    throw new NotSupportedException($"Sql type '{property.PropertySQLType}' is not currently supported.");
            }

            // tokenGroups is a constructed attribute that is not loaded by default, so it is
            // fetched into the cache explicitly before it is read.
            if (property.PropertyName == "tokenGroups")
            {
                de.RefreshCache(new[] { property.PropertyName });
            }

            object propValue;

            // A missing attribute is not an error. The value becomes DBNull, or an empty string
            // for givenName and sn.
            if (de.Properties.Contains(property.PropertyName))
            {
                propValue = GetPropertyValue(property, de, apostrophe);
                // After GetPropertyValue converts the raw attribute, FixPropertyValue cuts the
                // result to the parameter size.
                propValue = FixPropertyValue(property, propValue, dbType, size);
            }
            else
            {
                propValue = FixPropertyValue(property, null, dbType, size);
            }

            DiagnosticUtility.Runtime.TraceInformationData($"The value of the property '{property.PropertyName}' was retrieved.");

            // The parameter is built with the Size from the switch, so the provider sees the same
            // limit the value was cut to.
            return new SqlParameter()
            {
                ParameterName = paramName,
                DbType = dbType,
                Size = size,
                Value = propValue
            };
        }

        /// <summary>
        /// Fixes the property value.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="prmValue">The PRM value.</param>
        /// <param name="prmType">Type of the PRM.</param>
        /// <param name="prmSize">Size of the PRM.</param>
        private object FixPropertyValue(ADProperty property, object prmValue, DbType prmType, int prmSize)
        {
            // Null becomes DBNull so the column is written as NULL. givenName and sn become empty
            // strings instead, so the employee's first and last name are never NULL.
            if (prmValue == null)
            {
                if (property.PropertyName != "givenName" && property.PropertyName != "sn")
                {
                    prmValue = DBNull.Value;
                }
                else
                {
                    prmValue = string.Empty;
                }
            }
            else
            {
                // Strings longer than the size are cut to the first prmSize characters: a
                // 130-character value for nvarchar(100) keeps characters 0 to 99.
                if (prmType == DbType.String && prmValue.ToString().Length > prmSize)
                {
                    prmValue = prmValue.ToString().Substring(0, prmSize);
                }

                // Binary values are cut the same way, copying the first prmSize bytes into a new
                // array; 120 bytes for varbinary(100) become 100. A string value with a Binary
                // type would fail the cast.
                if (prmType == DbType.Binary && ((byte[])prmValue).Length > prmSize)
                {
                    byte[] tempPrmValue = (byte[])prmValue;
                    byte[] result = new byte[prmSize];

                    for (int index = 0; index < prmSize; index++)
                    {
                        result[index] = tempPrmValue[index];
                    }

                    prmValue = result;
                }
            }

            return prmValue;
        }

        /// <summary>
        /// Fixes the property value.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="propertyValue">The property value.</param>
        private object FixPropertyValue(ADProperty property, object propertyValue)
        {
            // This variant is used when filling DataRows for bulk copy. It only handles null and
            // does not cut values to any column size.
            if (propertyValue == null)
            {
                if (property.PropertyName == "givenName" || property.PropertyName == "sn")
                {
                    propertyValue = string.Empty;
                }
                else
                {
                    propertyValue = DBNull.Value;
                }
            }

            return propertyValue;
        }

        /// <summary>
        /// Adds the instances to group to group.
        /// </summary>
        /// <param name="builder">The string builder</param>
        /// <param name="action">The action.</param>
        private void AddInstancesToGroupToGroup(StringBuilder builder, Action action)
        {
            // Links this group to other groups by text search. A group whose DN occurs anywhere in
            // this group's member text becomes its son, and a group whose member text contains
            // this group's DN becomes its parent.
            builder.Append("INSERT	tblADGroupToGroup(fldParentGroupId,fldSonGroupId,fldADFilterId)\n			");
            builder.Append("SELECT	Org1.fldId,Org2.fldId,@ADFilterID AS fldADFilterId\n			");
            builder.Append("FROM	tblOrganization Org1\n				INNER JOIN\n				");
            builder.Append("tblOrganization Org2\n				ON PATINDEX(N'%' + Org2.distinguishedName + N'%',Org1.member) >= 1\n			");
            builder.Append("WHERE	Org1.objectGUID = @objectGUID AND Org1.fldIsADGroup = 1\n				");
            // Both sides must be AD groups, so units whose DN appears in member text are not
            // linked.
            builder.Append("AND Org2.fldIsADGroup = 1\n			UNION\n			");
            builder.Append("SELECT	Org2.fldId,Org1.fldId,@ADFilterID AS fldADFilterId\n			");
            builder.Append("FROM	tblOrganization Org1\n				INNER JOIN\n				");
            builder.Append("tblOrganization Org2\n				ON PATINDEX(N'%' + Org1.distinguishedName + N'%',Org2.member) >= 1\n			");
            builder.Append("WHERE	Org1.objectGUID = @objectGUID AND Org1.fldIsADGroup = 1\n				");
            builder.Append("AND Org2.fldIsADGroup = 1\n		\n		");

            // The error jump follows the action, so the batch that includes this text must define
            // IERROR, UERROR or DERROR1 accordingly.
            this.AddIfError(builder, action);

            // Adds indirect links downward. For each son of this group, that son's sons become
            // sons of this group, skipping links back to itself and pairs already stored for the
            // same filter.
            builder.Append("INSERT	tblADGroupToGroup(fldParentGroupId,fldSonGroupId,fldADFilterId)\n			");
            builder.Append("SELECT	ADGroupToGroup.fldParentGroupId,ADGroupToGroup.fldSonGroupId,ADGroupToGroup.fldADFilterId\n			");
            builder.Append("FROM\n			(\n				");
            builder.Append("SELECT	DISTINCT tblOrganization.fldId AS fldParentGroupId,Group2.fldSonGroupId,@ADFilterID AS fldADFilterId\n				");
            builder.Append("FROM	tblOrganization\n					INNER JOIN\n					");
            builder.Append("tblADGroupToGroup Group1\n					ON tblOrganization.fldId = Group1.fldParentGroupId\n					");
            builder.Append("INNER JOIN\n					tblADGroupToGroup Group2\n					");
            builder.Append("ON Group1.fldSonGroupId = Group2.fldParentGroupId\n					");
            builder.Append("AND Group2.fldSonGroupId <> tblOrganization.fldId\n				");
            builder.Append("WHERE	tblOrganization.objectGUID = @objectGUID\n			) ADGroupToGroup\n			");
            builder.Append("LEFT JOIN\n				tblADGroupToGroup\n				");
            builder.Append("ON ADGroupToGroup.fldParentGroupId = tblADGroupToGroup.fldParentGroupId\n					");
            builder.Append("AND ADGroupToGroup.fldSonGroupId = tblADGroupToGroup.fldSonGroupId\n					");
            builder.Append("AND ADGroupToGroup.fldADFilterId = tblADGroupToGroup.fldADFilterId\n			");
            // The LEFT JOIN with IS NULL inserts only pairs not already present for that filter,
            // so rerunning this adds no duplicates.
            builder.Append("WHERE	tblADGroupToGroup.fldParentGroupId IS NULL\n		\n		");

            this.AddIfError(builder, action);

            // Adds indirect links through this group in both directions. If A contains B, B
            // contains this group C, and C contains D, the first part adds (B, D) and the second
            // adds (A, C).
            builder.Append("INSERT	tblADGroupToGroup(fldParentGroupId,fldSonGroupId,fldADFilterId)\n			");
            builder.Append("SELECT	ADGroupToGroup.fldParentGroupId,ADGroupToGroup.fldSonGroupId,ADGroupToGroup.fldADFilterId\n			");
            builder.Append("FROM\n			(\n				");
            builder.Append("SELECT	Group1.fldParentGroupId,Group2.fldSonGroupId,@ADFilterID AS fldADFilterId\n				");
            builder.Append("FROM	tblOrganization\n					INNER JOIN\n					");
            builder.Append("tblADGroupToGroup Group1\n					ON tblOrganization.fldId = Group1.fldSonGroupId\n					");
            builder.Append("INNER JOIN\n					tblADGroupToGroup Group2\n					");
            builder.Append("ON Group1.fldSonGroupId = Group2.fldParentGroupId\n					");
            builder.Append("AND Group2.fldSonGroupId <> tblOrganization.fldId\n				");
            builder.Append("WHERE	tblOrganization.objectGUID = @objectGUID\n				UNION\n				");
            builder.Append("SELECT	Group2.fldParentGroupId,Group1.fldSonGroupId,@ADFilterID AS fldADFilterId\n				");
            builder.Append("FROM	tblOrganization\n					INNER JOIN\n					");
            builder.Append("tblADGroupToGroup Group1\n					ON tblOrganization.fldId = Group1.fldSonGroupId\n					");
            builder.Append("INNER JOIN\n					tblADGroupToGroup Group2\n					");
            builder.Append("ON Group1.fldParentGroupId = Group2.fldSonGroupId\n					");
            builder.Append("AND Group2.fldSonGroupId <> tblOrganization.fldId\n				");
            builder.Append("WHERE	tblOrganization.objectGUID = @objectGUID\n			) ADGroupToGroup\n			");
            builder.Append("LEFT JOIN\n				tblADGroupToGroup\n				");
            builder.Append("ON ADGroupToGroup.fldParentGroupId = tblADGroupToGroup.fldParentGroupId\n					");
            builder.Append("AND ADGroupToGroup.fldSonGroupId = tblADGroupToGroup.fldSonGroupId\n					");
            builder.Append("AND ADGroupToGroup.fldADFilterId = tblADGroupToGroup.fldADFilterId\n			");
            builder.Append("WHERE	tblADGroupToGroup.fldParentGroupId IS NULL\n			");
            // A pair whose parent and son are the same group is never inserted.
            builder.Append("AND ADGroupToGroup.fldSonGroupId <> ADGroupToGroup.fldParentGroupId\n		\n		");
        }

        /// <summary>
        /// Adds if error.
        /// </summary>
        /// <param name="builder">The string builder</param>
        /// <param name="action">The action.</param>
        private void AddIfError(StringBuilder builder, Action action)
        {
            // Maps an action to the error label its batch defines: Insert to IERROR, Update to
            // UERROR, Delete to DERROR1. Any other action appends nothing, so the preceding
            // statement's failure goes unchecked.
            switch (action)
            {
                default:
                    break;
                case Action.Insert:
                    builder.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

                    break;
                case Action.Update:
                    builder.Append("IF @@ERROR <> 0 GOTO UERROR\n		\n		");

                    break;
                case Action.Delete:
                    // DERROR1 is the label of the group phase in ExecuteDeleteQuery, the one shown
                    // batch that passes Action.Delete.
                    builder.Append("IF @@ERROR <> 0 GOTO DERROR1\n\n");

                    break;
            }
        }

        /// <summary>
        /// Removes the instances from group to group.
        /// </summary>
        /// <param name="builder">The string builder</param>
        private void RemoveInstancesFromGroupToGroup(StringBuilder builder)
        {
            // Deletes every group-to-group link in which the group @objectGUID is parent or son.
            // It also deletes indirect pairs passing through it, from one of its parents to one of
            // its sons, where that parent's member text does not contain the son's DN and some
            // other group is also a parent of that son.
            builder.Append("DELETE	tblADGroupToGroup\n		");
            builder.Append("FROM	tblADGroupToGroup\n				INNER JOIN\n				");
            builder.Append("(\n					SELECT	ADGroupToGroup1.fldParentGroupId,ADGroupToGroup2.fldSonGroupId,Org1.fldADFilterId\n					");
            builder.Append("FROM	tblADGroupToGroup ADGroupToGroup1\n							");
            builder.Append("INNER JOIN\n							tblOrganization Org1\n							");
            builder.Append("ON ADGroupToGroup1.fldSonGroupId = Org1.fldId\n							");
            builder.Append("INNER JOIN\n							tblADGroupToGroup ADGroupToGroup2\n							");
            builder.Append("ON Org1.fldId = ADGroupToGroup2.fldParentGroupId\n							");
            builder.Append("INNER JOIN\n							tblOrganization Org2\n							");
            builder.Append("ON ADGroupToGroup2.fldSonGroupId = Org2.fldId\n							");
            builder.Append("INNER JOIN\n							tblOrganization Org3\n							");
            builder.Append("ON ADGroupToGroup1.fldParentGroupId = Org3.fldId\n								");
            builder.Append("AND (PATINDEX('%' + Org2.distinguishedName + '%',Org3.member) = 0)\n							");
            builder.Append("LEFT JOIN\n							tblOrganization Org4\n							");
            builder.Append("ON Org4.fldId <> Org1.fldId\n								");
            builder.Append("AND (PATINDEX(N'%' + Org2.distinguishedName + N'%',Org3.member) = 0)\n							");
            builder.Append("INNER JOIN\n							tblADGroupToGroup ADGroupToGroup4\n							");
            builder.Append("ON ADGroupToGroup4.fldParentGroupId = Org4.fldId\n								");
            builder.Append("AND ADGroupToGroup4.fldSonGroupId = ADGroupToGroup2.fldSonGroupId\n						");
            builder.Append("WHERE	Org1.objectGUID = @objectGUID\n					");
            // The UNION parts select tblADGroupToGroup.* next to a three-column first part, so the
            // table must have exactly the parent id, son id and filter id columns, in that order.
            builder.Append("UNION\n					SELECT	tblADGroupToGroup.*\n					");
            builder.Append("FROM	tblADGroupToGroup\n							");
            builder.Append("INNER JOIN\n							tblOrganization\n							");
            builder.Append("ON tblADGroupToGroup.fldParentGroupId = tblOrganization.fldId\n					");
            builder.Append("WHERE	tblOrganization.objectGUID = @objectGUID\n					");
            builder.Append("UNION\n					SELECT	tblADGroupToGroup.*\n					");
            builder.Append("FROM	tblADGroupToGroup\n							");
            builder.Append("INNER JOIN\n							tblOrganization\n							");
            builder.Append("ON tblADGroupToGroup.fldSonGroupId = tblOrganization.fldId\n					");
            builder.Append("WHERE	tblOrganization.objectGUID = @objectGUID\n				) GroupToGroup\n				");
            // Rows are removed only on an exact match of parent, son and filter id.
            builder.Append("ON tblADGroupToGroup.fldParentGroupId = GroupToGroup.fldParentGroupId\n					");
            builder.Append("AND tblADGroupToGroup.fldSonGroupId = GroupToGroup.fldSonGroupId\n					");
            builder.Append("AND tblADGroupToGroup.fldADFilterId = GroupToGroup.fldADFilterId\n					");
        }

        /// <summary>
        /// Adds the users to ad group.
        /// </summary>
        /// <param name="builder">The string builder</param>
        /// <param name="action">The action.</param>
        /// <param name="IsGroup">if set to <c>true</c> the synchronization object is group or not.</param>
        /// <param name="uniqueKey">The unique key.</param>
        private void AddUsersToADGroup(StringBuilder builder, Action action, bool IsGroup, UniqueKeyProperty uniqueKey)
        {
            // For a group, this adds as current members the employees whose DN appears in its
            // member text and the employees current in its subgroups, unless they are already
            // members. The second INSERT then pushes this group's current members up to each of
            // its parents.
            if (IsGroup)
            {
                builder.Append("INSERT	tblEmpToOrg(fldOrgID,fldEmpID,fldCurrent)\n			");
                // Direct members copy fldActive into fldCurrent, while members inherited from
                // subgroups are inserted with 1.
                builder.Append("SELECT	tblOrganization.fldID,tblEmployees.fldEmployeeID,tblEmployees.fldActive\n			");
                builder.Append("FROM	tblEmployees\n					INNER JOIN\n					");
                builder.Append("tblOrganization\n					");
                // PATINDEX with '%' on both sides is a substring search, so the employee's DN only
                // needs to appear somewhere in the member text.
                builder.Append("ON PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',tblOrganization.member) >= 1\n					");
                builder.Append("LEFT JOIN\n					tblEmpToOrg\n					");
                builder.Append("ON tblEmployees.fldEmployeeID = tblEmpToOrg.fldEmpID\n						");
                builder.Append("AND tblOrganization.fldID = tblEmpToOrg.fldOrgID\n						");
                builder.Append("AND tblEmpToOrg.fldCurrent = 1\n			");
                builder.Append("WHERE	tblOrganization.objectGUID = @objectGUID\n				");
                builder.Append("AND tblEmpToOrg.fldID IS NULL\n			UNION\n			");
                builder.Append("SELECT	tblOrganization.fldID,EmpToOrg1.fldEmpID,1\n			");
                builder.Append("FROM	tblOrganization\n					INNER JOIN\n					");
                builder.Append("tblADGroupToGroup\n					");
                builder.Append("ON tblOrganization.fldId = tblADGroupToGroup.fldParentGroupId\n					");
                builder.Append("INNER JOIN\n					tblEmpToOrg EmpToOrg1\n					");
                builder.Append("ON tblADGroupToGroup.fldSonGroupId = EmpToOrg1.fldOrgId\n						");
                builder.Append("AND EmpToOrg1.fldCurrent = 1\n					");
                builder.Append("LEFT JOIN\n					tblEmpToOrg EmpToOrg2\n					");
                builder.Append("ON EmpToOrg2.fldEmpId = EmpToOrg1.fldEmpId\n						");
                builder.Append("AND EmpToOrg2.fldOrgId = tblOrganization.fldId\n						");
                builder.Append("AND EmpToOrg2.fldCurrent = 1\n			");
                builder.Append("WHERE	tblOrganization.objectGUID = @objectGUID\n				");
                builder.Append("AND EmpToOrg2.fldID IS NULL\n		\n		");

                this.AddIfError(builder, action);

                builder.Append("INSERT	tblEmpToOrg(fldOrgID,fldEmpID,fldCurrent)\n			");
                builder.Append("SELECT	tblADGroupToGroup.fldParentGroupId,EmpToOrg1.fldEmpID,1\n			");
                builder.Append("FROM	tblOrganization\n					INNER JOIN\n					");
                builder.Append("tblADGroupToGroup\n					");
                builder.Append("ON tblOrganization.fldId = tblADGroupToGroup.fldSonGroupId\n					");
                builder.Append("INNER JOIN\n					tblEmpToOrg EmpToOrg1\n					");
                builder.Append("ON tblOrganization.fldId = EmpToOrg1.fldOrgId\n						");
                builder.Append("AND EmpToOrg1.fldCurrent = 1\n					");
                builder.Append("LEFT JOIN\n					tblEmpToOrg EmpToOrg2\n					");
                builder.Append("ON EmpToOrg2.fldEmpId = EmpToOrg1.fldEmpId\n						");
                builder.Append("AND EmpToOrg2.fldOrgId = tblADGroupToGroup.fldParentGroupId\n						");
                builder.Append("AND EmpToOrg2.fldCurrent = 1\n			");
                builder.Append("WHERE	tblOrganization.objectGUID = @objectGUID\n				");
                builder.Append("AND EmpToOrg2.fldID IS NULL\n		\n		");
            }
            else
            {
                // For a single user, the same statements are limited to that employee, found by
                // objectGUID or by domain and account name depending on the unique key.
                builder.Append("INSERT	tblEmpToOrg(fldOrgID,fldEmpID,fldCurrent)\n			");
                builder.Append("SELECT	tblOrganization.fldID,tblEmployees.fldEmployeeID,tblEmployees.fldActive\n			");
                builder.Append("FROM	tblEmployees\n					INNER JOIN\n					");
                builder.Append("tblOrganization\n					");
                builder.Append("ON PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',tblOrganization.member) >= 1\n					");
                builder.Append("LEFT JOIN\n					tblEmpToOrg\n					");
                builder.Append("ON tblEmployees.fldEmployeeID = tblEmpToOrg.fldEmpID\n						");
                builder.Append("AND tblOrganization.fldID = tblEmpToOrg.fldOrgID\n						");
                builder.Append("AND tblEmpToOrg.fldCurrent = 1\n			");

                if (uniqueKey == UniqueKeyProperty.objectGuid)
                {
                    builder.Append("WHERE	tblEmployees.objectGUID = @objectGUID\n			");
                }
                else
                {
                    builder.Append("WHERE	tblEmployees.fldGroup = @Domain AND fldEmpUseName = @sAMAccountName\n			");
                }

                builder.Append("AND tblEmpToOrg.fldID IS NULL\n			UNION\n			");
                builder.Append("SELECT	tblOrganization.fldID,EmpToOrg1.fldEmpID,1\n			");
                builder.Append("FROM	tblOrganization\n					INNER JOIN\n					");
                builder.Append("tblADGroupToGroup\n					");
                builder.Append("ON tblOrganization.fldId = tblADGroupToGroup.fldParentGroupId\n					");
                builder.Append("INNER JOIN\n					tblEmpToOrg EmpToOrg1\n					");
                builder.Append("ON tblADGroupToGroup.fldSonGroupId = EmpToOrg1.fldOrgId\n						");
                builder.Append("AND EmpToOrg1.fldCurrent = 1\n					");
                // Joining tblEmployees here lets the unique-key filter below restrict the
                // inherited memberships to this one user.
                builder.Append("INNER JOIN\n					tblEmployees\n					");
                builder.Append("ON EmpToOrg1.fldEmpId = tblEmployees.fldEmployeeId\n						");
                builder.Append("AND EmpToOrg1.fldCurrent = 1\n					");
                builder.Append("LEFT JOIN\n					tblEmpToOrg EmpToOrg2\n					");
                builder.Append("ON EmpToOrg2.fldEmpId = EmpToOrg1.fldEmpId\n						");
                builder.Append("AND EmpToOrg2.fldOrgId = tblOrganization.fldId\n						");
                builder.Append("AND EmpToOrg2.fldCurrent = 1\n			");

                if (uniqueKey == UniqueKeyProperty.objectGuid)
                {
                    builder.Append("WHERE	tblEmployees.objectGUID = @objectGUID\n			");
                }
                else
                {
                    builder.Append("WHERE	tblEmployees.fldGroup = @Domain AND fldEmpUseName = @sAMAccountName\n			");
                }

                builder.Append("AND EmpToOrg2.fldID IS NULL\n		\n		");

                this.AddIfError(builder, action);

                // The user's memberships in a group are then pushed up to that group's parents,
                // again only for this employee.
                builder.Append("INSERT	tblEmpToOrg(fldOrgID,fldEmpID,fldCurrent)\n			");
                builder.Append("SELECT	tblADGroupToGroup.fldParentGroupId,EmpToOrg1.fldEmpID,1\n			");
                builder.Append("FROM	tblOrganization\n					INNER JOIN\n					");
                builder.Append("tblADGroupToGroup\n					");
                builder.Append("ON tblOrganization.fldId = tblADGroupToGroup.fldSonGroupId\n					");
                builder.Append("INNER JOIN\n					tblEmpToOrg EmpToOrg1\n					");
                builder.Append("ON tblOrganization.fldId = EmpToOrg1.fldOrgId\n						");
                builder.Append("AND EmpToOrg1.fldCurrent = 1\n					");
                builder.Append("INNER JOIN\n					tblEmployees\n					");
                builder.Append("ON EmpToOrg1.fldEmpId = tblEmployees.fldEmployeeId\n						");
                builder.Append("AND EmpToOrg1.fldCurrent = 1\n					");
                builder.Append("LEFT JOIN\n					tblEmpToOrg EmpToOrg2\n					");
                builder.Append("ON EmpToOrg2.fldEmpId = EmpToOrg1.fldEmpId\n						");
                builder.Append("AND EmpToOrg2.fldOrgId = tblADGroupToGroup.fldParentGroupId\n						");
                builder.Append("AND EmpToOrg2.fldCurrent = 1\n			");

                if (uniqueKey == UniqueKeyProperty.objectGuid)
                {
                    builder.Append("WHERE	tblEmployees.objectGUID = @objectGUID\n			");
                }
                else
                {
                    builder.Append("WHERE	tblEmployees.fldGroup = @Domain AND fldEmpUseName = @sAMAccountName\n			");
                }

                builder.Append("AND EmpToOrg2.fldID IS NULL\n		\n		");
            }
        }

        /// <summary>
        /// Removes the users from ad group.
        /// </summary>
        /// <param name="builder">The string builder</param>
        /// <param name="action">The action.</param>
        /// <param name="IsGroup">if set to <c>true</c> the synchronization object is group or not.</param>
        /// <param name="uniqueKey">The unique key.</param>
        private void RemoveUsersFromADGroup(StringBuilder builder, Action action, bool IsGroup, UniqueKeyProperty uniqueKey)
        {
            if (IsGroup)
            {
                /*
				 * On update or insert remove employees not belonging to the active directory organization structure.
				 * tblOrganization.member represents who are the users members of this organization.
				 */
                if (action != Action.Delete)
                {
                    // Removes current members of this group whose DN no longer appears in its
                    // member text. Employees are kept if they are current in a direct subgroup
                    // that has its own subgroup and their DN is in the member text of either.
                    builder.Append("DELETE	tblEmpToOrg\n		");
                    builder.Append("FROM	tblEmpToOrg\n				INNER JOIN\n				");
                    builder.Append("tblOrganization\n				");
                    builder.Append("ON tblEmpToOrg.fldOrgId = tblOrganization.fldId\n				");
                    builder.Append("INNER JOIN\n				tblEmployees\n				");
                    builder.Append("ON tblEmpToOrg.fldEmpId = tblEmployees.fldEmployeeId\n					");
                    builder.Append("AND PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',tblOrganization.member) = 0\n				");
                    builder.Append("LEFT JOIN\n				(\n					");
                    builder.Append("SELECT	tblEmpToOrg.fldEmpID\n					");
                    builder.Append("FROM	tblOrganization Org1\n							");
                    builder.Append("INNER JOIN\n							tblADGroupToGroup ADGroupToGroup1\n							");
                    builder.Append("ON Org1.fldId = ADGroupToGroup1.fldParentGroupId\n							");
                    builder.Append("INNER JOIN\n							tblEmpToOrg\n							");
                    builder.Append("ON ADGroupToGroup1.fldSonGroupId = tblEmpToOrg.fldOrgId\n							");
                    builder.Append("INNER JOIN\n							tblADGroupToGroup ADGroupToGroup2\n							");
                    builder.Append("ON ADGroupToGroup1.fldSonGroupId = ADGroupToGroup2.fldParentGroupId\n							");
                    builder.Append("INNER JOIN\n							tblOrganization Org2\n							");
                    builder.Append("ON Org2.fldId = ADGroupToGroup2.fldParentGroupId\n							");
                    builder.Append("INNER JOIN\n							tblOrganization Org3\n							");
                    builder.Append("ON Org3.fldId = ADGroupToGroup2.fldSonGroupId\n							");
                    builder.Append("INNER JOIN\n							tblEmployees\n							");
                    builder.Append("ON tblEmpToOrg.fldEmpId = tblEmployees.fldEmployeeId\n								");
                    builder.Append("AND (PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',Org2.member) > 0\n									");
                    builder.Append("OR PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',Org3.member) > 0)\n					");
                    builder.Append("WHERE	Org1.objectGUID = @objectGUID\n					");
                    builder.Append("AND tblEmpToOrg.fldCurrent = 1\n				) EmpsOfSubGroups\n				");
                    builder.Append("ON tblEmployees.fldEmployeeId = EmpsOfSubGroups.fldEmpId\n		");
                    builder.Append("WHERE	tblOrganization.objectGUID = @objectGUID\n			");
                    builder.Append("AND tblEmpToOrg.fldCurrent = 1\n			");
                    builder.Append("AND EmpsOfSubGroups.fldEmpId IS NULL\n		\n		");

                    // On update or insert the jump target is UERROR or IERROR, following the
                    // action passed in.
                    this.AddIfError(builder, action);
                }
                else
                {
                    /*
					 * On delete remove every employee who doesn't belong to any other organizations.
					 */
                    builder.Append("DELETE	tblEmpToOrg\n		");
                    // On delete, current members named in the group's member text are removed,
                    // unless they are also current in one of its subgroups.
                    builder.Append("FROM	tblEmpToOrg\n				INNER JOIN\n				");
                    builder.Append("tblOrganization\n				");
                    builder.Append("ON tblEmpToOrg.fldOrgId = tblOrganization.fldId\n				");
                    builder.Append("INNER JOIN\n				tblEmployees\n				");
                    builder.Append("ON tblEmpToOrg.fldEmpId = tblEmployees.fldEmployeeId\n					");
                    builder.Append("AND PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',tblOrganization.member) >= 1\n				");
                    builder.Append("LEFT JOIN\n				(\n					");
                    builder.Append("SELECT	tblEmpToOrg.fldEmpID\n					");
                    builder.Append("FROM	tblOrganization\n							");
                    builder.Append("INNER JOIN\n							tblADGroupToGroup\n							");
                    builder.Append("ON tblOrganization.fldId = tblADGroupToGroup.fldParentGroupId\n							");
                    builder.Append("INNER JOIN\n							tblEmpToOrg\n							");
                    builder.Append("ON tblADGroupToGroup.fldSonGroupId = tblEmpToOrg.fldOrgId\n					");
                    builder.Append("WHERE	tblOrganization.objectGUID = @objectGUID\n					");
                    builder.Append("AND tblEmpToOrg.fldCurrent = 1\n				) EmpsOfSubGroups\n				");
                    builder.Append("ON tblEmployees.fldEmployeeId = EmpsOfSubGroups.fldEmpId\n		");
                    builder.Append("WHERE	tblOrganization.objectGUID = @objectGUID\n			");
                    builder.Append("AND tblEmpToOrg.fldCurrent = 1\n			");
                    builder.Append("AND EmpsOfSubGroups.fldEmpId IS NULL\n		\n		");

                    this.AddIfError(builder, action);
                }

                // Then removes memberships in the parents of this group for employees not named in
                // the parent's member text. An employee is kept if they are current in a sibling
                // group (another son of the same parent) whose member text names them.
                builder.Append("DELETE	tblEmpToOrg\n		");
                builder.Append("FROM	tblEmpToOrg\n				INNER JOIN\n				");
                builder.Append("tblADGroupToGroup\n				");
                builder.Append("ON tblEmpToOrg.fldOrgId = tblADGroupToGroup.fldParentGroupId\n				");
                builder.Append("INNER JOIN\n				tblOrganization Org1\n				");
                builder.Append("ON tblADGroupToGroup.fldParentGroupId = Org1.fldId\n				");
                builder.Append("INNER JOIN\n				tblOrganization Org2\n				");
                builder.Append("ON tblADGroupToGroup.fldSonGroupId = Org2.fldId\n				");
                builder.Append("INNER JOIN\n				tblEmployees\n				");
                builder.Append("ON tblEmpToOrg.fldEmpId = tblEmployees.fldEmployeeId\n					");
                builder.Append("AND PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',Org1.member) = 0\n				");
                builder.Append("LEFT JOIN\n				(\n					");
                builder.Append("SELECT	tblEmpToOrg.fldEmpID,tblEmpToOrg.fldOrgID\n					");
                builder.Append("FROM	tblOrganization Org1\n							");
                builder.Append("INNER JOIN\n							tblADGroupToGroup ADGroupToGroup1\n							");
                builder.Append("ON Org1.fldId = ADGroupToGroup1.fldSonGroupId\n							");
                builder.Append("INNER JOIN\n							tblADGroupToGroup ADGroupToGroup2\n							");
                builder.Append("ON ADGroupToGroup1.fldParentGroupId = ADGroupToGroup2.fldParentGroupId\n							");
                builder.Append("INNER JOIN\n							tblEmpToOrg\n							");
                builder.Append("ON ADGroupToGroup2.fldSonGroupId = tblEmpToOrg.fldOrgId\n							");
                builder.Append("INNER JOIN\n							tblOrganization Org2\n							");
                builder.Append("ON Org2.fldId = ADGroupToGroup2.fldSonGroupId\n								");
                builder.Append("AND Org2.fldId <> Org1.fldId\n							");
                builder.Append("INNER JOIN\n							tblEmployees\n							");
                builder.Append("ON tblEmpToOrg.fldEmpId = tblEmployees.fldEmployeeId\n								");
                builder.Append("AND PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',Org2.member) > 0\n					");
                builder.Append("WHERE	Org1.objectGUID = @objectGUID\n						");
                builder.Append("AND tblEmpToOrg.fldCurrent = 1\n				) EmpsOfSubGroups\n				");
                builder.Append("ON tblEmployees.fldEmployeeId = EmpsOfSubGroups.fldEmpId\n		");
                builder.Append("WHERE	Org2.objectGUID = @objectGUID\n			");
                builder.Append("AND tblEmpToOrg.fldCurrent = 1\n			");
                builder.Append("AND EmpsOfSubGroups.fldEmpId IS NULL\n		\n		");
            }
            else
            {
                // For a single user, the same removals are limited to that employee and to
                // memberships in AD groups (fldIsADGroup = 1), so unit memberships are not
                // touched.
                if (action != Action.Delete)
                {
                    builder.Append("DELETE	tblEmpToOrg\n		");
                    builder.Append("FROM	tblEmpToOrg\n				INNER JOIN\n				");
                    builder.Append("tblOrganization\n				");
                    builder.Append("ON tblEmpToOrg.fldOrgId = tblOrganization.fldId\n				");
                    builder.Append("INNER JOIN\n				tblEmployees\n				");
                    builder.Append("ON tblEmpToOrg.fldEmpId = tblEmployees.fldEmployeeId\n					");
                    builder.Append("AND PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',tblOrganization.member) = 0\n				");
                    builder.Append("LEFT JOIN\n				(\n					");
                    builder.Append("SELECT	tblEmpToOrg.fldEmpID\n					");
                    builder.Append("FROM	tblOrganization Org1\n							");
                    builder.Append("INNER JOIN\n							tblADGroupToGroup ADGroupToGroup1\n							");
                    builder.Append("ON Org1.fldId = ADGroupToGroup1.fldParentGroupId\n							");
                    builder.Append("INNER JOIN\n							tblEmpToOrg\n							");
                    builder.Append("ON ADGroupToGroup1.fldSonGroupId = tblEmpToOrg.fldOrgId\n							");
                    builder.Append("INNER JOIN\n							tblADGroupToGroup ADGroupToGroup2\n							");
                    builder.Append("ON ADGroupToGroup1.fldSonGroupId = ADGroupToGroup2.fldParentGroupId\n							");
                    builder.Append("INNER JOIN\n							tblOrganization Org2\n							");
                    builder.Append("ON Org2.fldId = ADGroupToGroup2.fldParentGroupId\n							");
                    builder.Append("INNER JOIN\n							tblOrganization Org3\n							");
                    builder.Append("ON Org3.fldId = ADGroupToGroup2.fldSonGroupId\n							");
                    builder.Append("INNER JOIN\n							tblEmployees\n							");
                    builder.Append("ON tblEmpToOrg.fldEmpId = tblEmployees.fldEmployeeId\n								");
                    builder.Append("AND (PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',Org2.member) > 0\n									");
                    builder.Append("OR PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',Org3.member) > 0)\n					");
                    builder.Append("WHERE	Org1.objectGUID = @objectGUID\n					");
                    builder.Append("AND tblEmpToOrg.fldCurrent = 1\n				) EmpsOfSubGroups\n				");
                    builder.Append("ON tblEmployees.fldEmployeeId = EmpsOfSubGroups.fldEmpId\n		");

                    if (uniqueKey == UniqueKeyProperty.objectGuid)
                    {
                        builder.Append("WHERE	tblEmployees.objectGUID = @objectGUID\n			");
                    }
                    else
                    {
                        builder.Append("WHERE	tblEmployees.fldGroup = @Domain AND fldEmpUseName = @sAMAccountName\n			");
                    }

                    builder.Append("AND tblOrganization.fldIsADGroup = 1\n			");
                    builder.Append("AND tblEmpToOrg.fldCurrent = 1\n			");
                    builder.Append("AND EmpsOfSubGroups.fldEmpId IS NULL\n		\n		");

                    this.AddIfError(builder, action);
                }
                else
                {
                    builder.Append("DELETE	tblEmpToOrg\n		");
                    builder.Append("FROM	tblEmpToOrg\n				INNER JOIN\n				");
                    builder.Append("tblOrganization\n				");
                    builder.Append("ON tblEmpToOrg.fldOrgId = tblOrganization.fldId\n				");
                    builder.Append("INNER JOIN\n				tblEmployees\n				");
                    builder.Append("ON tblEmpToOrg.fldEmpId = tblEmployees.fldEmployeeId\n					");
                    builder.Append("AND PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',tblOrganization.member) >= 1\n				");
                    builder.Append("LEFT JOIN\n				(\n					");
                    builder.Append("SELECT	tblEmpToOrg.fldEmpID\n					");
                    builder.Append("FROM	tblOrganization\n							");
                    builder.Append("INNER JOIN\n							tblADGroupToGroup\n							");
                    builder.Append("ON tblOrganization.fldId = tblADGroupToGroup.fldParentGroupId\n							");
                    builder.Append("INNER JOIN\n							tblEmpToOrg\n							");
                    builder.Append("ON tblADGroupToGroup.fldSonGroupId = tblEmpToOrg.fldOrgId\n					");
                    builder.Append("WHERE	tblOrganization.objectGUID = @objectGUID\n					");
                    builder.Append("AND tblEmpToOrg.fldCurrent = 1\n				) EmpsOfSubGroups\n				");
                    builder.Append("ON tblEmployees.fldEmployeeId = EmpsOfSubGroups.fldEmpId\n		");

                    if (uniqueKey == UniqueKeyProperty.objectGuid)
                    {
                        builder.Append("WHERE	tblEmployees.objectGUID = @objectGUID\n			");
                    }
                    else
                    {
                        builder.Append("WHERE	tblEmployees.fldGroup = @Domain AND fldEmpUseName = @sAMAccountName\n			");
                    }

                    builder.Append("AND tblOrganization.fldIsADGroup = 1\n			");
                    builder.Append("AND tblEmpToOrg.fldCurrent = 1\n			");
                    builder.Append("AND EmpsOfSubGroups.fldEmpId IS NULL\n		\n		");

                    this.AddIfError(builder, action);
                }

                // The removal from parent groups is also limited to this employee, with both the
                // parent and the son being AD groups.
                builder.Append("DELETE	tblEmpToOrg\n		");
                builder.Append("FROM	tblEmpToOrg\n				INNER JOIN\n				");
                builder.Append("tblADGroupToGroup\n				");
                builder.Append("ON tblEmpToOrg.fldOrgId = tblADGroupToGroup.fldParentGroupId\n				");
                builder.Append("INNER JOIN\n				tblOrganization Org1\n				");
                builder.Append("ON tblADGroupToGroup.fldParentGroupId = Org1.fldId\n				");
                builder.Append("INNER JOIN\n				tblOrganization Org2\n				");
                builder.Append("ON tblADGroupToGroup.fldSonGroupId = Org2.fldId\n				");
                builder.Append("INNER JOIN\n				tblEmployees\n				");
                builder.Append("ON tblEmpToOrg.fldEmpId = tblEmployees.fldEmployeeId\n					");
                builder.Append("AND PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',Org1.member) = 0\n				");
                builder.Append("LEFT JOIN\n				(\n					");
                builder.Append("SELECT	tblEmpToOrg.fldEmpID,tblEmpToOrg.fldOrgID\n					");
                builder.Append("FROM	tblOrganization Org1\n							");
                builder.Append("INNER JOIN\n							tblADGroupToGroup ADGroupToGroup1\n							");
                builder.Append("ON Org1.fldId = ADGroupToGroup1.fldSonGroupId\n							");
                builder.Append("INNER JOIN\n							tblADGroupToGroup ADGroupToGroup2\n							");
                builder.Append("ON ADGroupToGroup1.fldParentGroupId = ADGroupToGroup2.fldParentGroupId\n							");
                builder.Append("INNER JOIN\n							tblEmpToOrg\n							");
                builder.Append("ON ADGroupToGroup2.fldSonGroupId = tblEmpToOrg.fldOrgId\n							");
                builder.Append("INNER JOIN\n							tblOrganization Org2\n							");
                builder.Append("ON Org2.fldId = ADGroupToGroup2.fldSonGroupId\n								");
                builder.Append("AND Org2.fldId <> Org1.fldId\n							");
                builder.Append("INNER JOIN\n							tblEmployees\n							");
                builder.Append("ON tblEmpToOrg.fldEmpId = tblEmployees.fldEmployeeId\n								");
                builder.Append("AND PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',Org2.member) > 0\n					");

                if (uniqueKey == UniqueKeyProperty.objectGuid)
                {
                    builder.Append("WHERE	tblEmployees.objectGUID = @objectGUID\n			");
                }
                else
                {
                    builder.Append("WHERE	tblEmployees.fldGroup = @Domain AND fldEmpUseName = @sAMAccountName\n			");
                }

                builder.Append("AND Org1.fldIsADGroup = 1\n			");
                builder.Append("AND Org2.fldIsADGroup = 1\n			");
                builder.Append("AND tblEmpToOrg.fldCurrent = 1\n				) EmpsOfSubGroups\n				");
                builder.Append("ON tblEmployees.fldEmployeeId = EmpsOfSubGroups.fldEmpId\n		");

                if (uniqueKey == UniqueKeyProperty.objectGuid)
                {
                    builder.Append("WHERE	tblEmployees.objectGUID = @objectGUID\n			");
                }
                else
                {
                    builder.Append("WHERE	tblEmployees.fldGroup = @Domain AND fldEmpUseName = @sAMAccountName\n			");
                }

                builder.Append("AND tblEmpToOrg.fldCurrent = 1\n			");
                builder.Append("AND EmpsOfSubGroups.fldEmpId IS NULL\n		\n		");
            }
        }

        /// <summary>
        /// Adds the temporary AD user.
        /// </summary>
        /// <param name="filterId">The filter unique idnetifier as integer.</param>
        /// <param name="objectGuid">The AD object unique id.</param>
        private void AddTemporaryADUser(int filterId, Guid objectGuid)
        {
            // Create command.
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                "spADSS_TemporaryAddADUser");

            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

            // Called once per handled user when deletion is by comparison rather than tombstones.
            // ExecuteDeleteQuery deactivates employees of the filter that are missing from
            // tblTempADUsers, matching by objectGUID and filter id.
            cmd.AddInParameter("@objectGuid", DbType.Guid, objectGuid);
            cmd.AddInParameter("@adFilterId", DbType.Int32, filterId);

            // Execute Non Query.
            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Adds the temporary AD organization.
        /// </summary>
        /// <param name="filterId">The filter unique idnetifier as integer.</param>
        /// <param name="objectGuid">The AD object unique id.</param>
        /// <param name="isADGroup">if set to<c>true</c> the synchonized object is group.</param>
        private void AddTemporaryADOrganization(int filterId, Guid objectGuid, bool isADGroup)
        {
            // Create command
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                "spADSS_TemporaryAddADOrganization");

            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

            cmd.AddInParameter("@objectGuid", DbType.Guid, objectGuid);
            cmd.AddInParameter("@adFilterId", DbType.Int32, filterId);
            // isADGroup is true from HandleGroup and false from HandleOrganization.
            cmd.AddInParameter("@isADGroup", DbType.Boolean, isADGroup);

            // Execute Non Query
            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Executes text query.
        /// </summary>
        /// <param name="commandText">The command text.</param>
        /// <param name="prms">The parameters.</param>
        private void ExecuteTextQuery(string commandText, params DbParameter[] prms)
        {
            // Create command
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.Text, commandText);

            // This is the same configured timeout as the procedure calls, applied to the generated
            // text batch.
            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

            // Each source parameter is added again to the new command through the provider's
            // helpers, according to its direction. All four ParameterDirection values are covered,
            // and Output parameters are added without a value.
            foreach (DbParameter param in prms)
            {
                switch (param.Direction)
                {
                    case ParameterDirection.Input:
                        cmd.AddInParameter(param.ParameterName, param.DbType, param.Size, param.Value);

                        break;
                    case ParameterDirection.Output:
                        cmd.AddOutParameter(param.ParameterName, param.DbType, param.Size);

                        break;
                    case ParameterDirection.InputOutput:
                    case ParameterDirection.ReturnValue:
                        // InputOutput and ReturnValue keep their direction, source column and
                        // source version as well as their value.
                        cmd.AddParameter(param.ParameterName, param.DbType, param.Size, param.Direction,
                            param.SourceColumn, param.SourceVersion, param.Value);

                        break;
                }
            }

            // Execute Non Query
            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Executes text query.
        /// </summary>
        /// <param name="commandText">The command text.</param>
        /// <param name="prms">The parameters.</param>
        private void ExecuteTextQuery(string commandText, IEnumerable<DbParameter> prms)
        {
            // Create command
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.Text, commandText);

            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

            // Same copying as the params overload, for callers that collect parameters in a List.
            foreach (DbParameter param in prms)
            {
                switch (param.Direction)
                {
                    case ParameterDirection.Input:
                        cmd.AddInParameter(param.ParameterName, param.DbType, param.Size, param.Value);
                        break;
                    case ParameterDirection.Output:
                        cmd.AddOutParameter(param.ParameterName, param.DbType, param.Size);
                        break;
                    case ParameterDirection.InputOutput:
                    case ParameterDirection.ReturnValue:
                        cmd.AddParameter(param.ParameterName, param.DbType, param.Size, param.Direction,
                            param.SourceColumn, param.SourceVersion, param.Value);
                        break;
                }
            }

            // Execute Non Query
            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Executes the delete query.
        /// </summary>
        /// <param name="filterId">The filter unique idnetifier as integer.</param>
        /// <param name="uniqueKey">The unique key property.</param>
        public override void ExecuteDeleteQuery(int filterId, UniqueKeyProperty uniqueKey)
        {
            // Builds one batch with three separate transactions: users, then units, then groups.
            // Each phase has its own labels (DERROR2/DGROUP2, DERROR/DGROUP, DERROR1/TRUN) because
            // T-SQL labels must be unique within a batch, and a rollback in one phase still lets
            // the next phase run.
            StringBuilder builder = new StringBuilder();

            builder.Append("BEGIN TRAN\n\n");

            // Employees of this filter that are active, came from AD (objectGUID set) and were not
            // recorded in tblTempADUsers during this run lose their current memberships first, and
            // are then marked inactive. The order matters: the second statement changes fldActive,
            // which the first one filters on.
            builder.Append("DELETE	tblEmpToOrg\nFROM	tblEmpToOrg\n		");
            builder.Append("INNER JOIN\ntblEmployees\n		");
            builder.Append("ON tblEmpToOrg.fldEmpId = tblEmployees.fldEmployeeId\n		");
            builder.Append("LEFT JOIN\n		tblTempADUsers\n		");
            builder.Append("ON tblEmployees.objectGUID = tblTempADUsers.objectGUID\n			");
            builder.Append("AND tblEmployees.fldADFilterID = tblTempADUsers.fldADFilterID\n");
            builder.Append("WHERE	tblEmployees.fldADFilterID = @ADFilterID\n			");
            builder.Append("AND tblEmployees.fldActive = 1\n			");
            builder.Append("AND tblEmployees.objectGUID IS NOT NULL\n			");
            builder.Append("AND tblEmpToOrg.fldCurrent = 1\n			");
            builder.Append("AND tblTempADUsers.objectGUID IS NULL\n\n");

            builder.Append("IF @@ERROR <> 0 GOTO DERROR2\n\n");

            // Deactivation uses the same match as the delete above, so exactly the employees who
            // just lost their memberships are set inactive.
            builder.Append("UPDATE	tblEmployees\nSET		fldActive = 0\nFROM	tblEmployees\n		");
            builder.Append("LEFT JOIN\n		tblTempADUsers\n		");
            builder.Append("ON tblEmployees.objectGUID = tblTempADUsers.objectGUID\n			");
            builder.Append("AND tblEmployees.fldADFilterID = tblTempADUsers.fldADFilterID\n");
            builder.Append("WHERE	tblEmployees.fldADFilterID = @ADFilterID\n			");
            builder.Append("AND tblEmployees.fldActive = 1\n			");
            builder.Append("AND tblEmployees.objectGUID IS NOT NULL\n			");
            builder.Append("AND tblTempADUsers.objectGUID IS NULL\n\n");

            builder.Append("IF @@ERROR <> 0 GOTO DERROR2\n\n");

            // On success control jumps past the rollback to DGROUP2, so the cleanup below runs on
            // both paths.
            builder.Append("COMMIT TRAN\nGOTO DGROUP2\n\n");

            builder.Append("DERROR2:\n	ROLLBACK TRAN\n\nDGROUP2:\n\n");

            // After DGROUP2, the filter's seen-users list is cleared whether the user phase
            // committed or rolled back.
            builder.Append("DELETE\nFROM	tblTempADUsers\nWHERE	fldADFilterID = @ADFilterID\n\n");

            builder.Append("BEGIN TRAN\n\n");

            // Units (fldIsADGroup = 0) of this filter that are not in tblTempADOrganization are
            // deleted outright.
            builder.Append("DELETE	tblOrganization\nFROM	tblOrganization\n		");
            builder.Append("LEFT JOIN\n		tblTempADOrganization\n		");
            builder.Append("ON tblOrganization.objectGUID = tblTempADOrganization.objectGUID\n			");
            builder.Append("AND tblOrganization.fldADFilterID = tblTempADOrganization.fldADFilterID\n");
            builder.Append("WHERE	tblOrganization.fldADFilterID = @ADFilterID\n			");
            builder.Append("AND tblOrganization.objectGUID IS NOT NULL\n			");
            builder.Append("AND tblOrganization.fldIsADGroup = 0\n			");
            builder.Append("AND tblTempADOrganization.objectGUID IS NULL\n\n");

            builder.Append("IF @@ERROR <> 0 GOTO DERROR\n\n");

            // Levels are then repaired top-down. For each level from 1 to the maximum, a row whose
            // level differs from its parent's level plus one is corrected. A row at level 3 whose
            // parent is at level 1 becomes 2, and its children at level 4 are corrected to 3 when
            // the loop reaches 4.
            builder.Append("DECLARE	@CurrLevel int\nDECLARE @MaxLevel int\n\n");

            builder.Append("SET @CurrLevel = 1\n\n");

            // @MaxLevel is read once, before the loop, so the loop runs at most that many passes.
            builder.Append("SELECT	@MaxLevel = MAX(fldLevel)\n");
            builder.Append("FROM	tblOrganization\n\n");

            builder.Append("WHILE @CurrLevel <= @MaxLevel\n	BEGIN\n		");
            builder.Append("UPDATE	Org1\n		");
            builder.Append("SET		Org1.fldLevel = Org2.fldLevel + 1\n		");
            builder.Append("FROM	tblOrganization Org1\n				INNER JOIN\n				");
            builder.Append("tblOrganization Org2\n				");
            builder.Append("ON Org1.fldParent = Org2.fldNumber\n					");
            builder.Append("AND Org1.fldLevel <> Org2.fldLevel + 1\n		");
            builder.Append("WHERE	Org1.fldLevel = @CurrLevel\n		\n		");
            builder.Append("IF @@ERROR <> 0 GOTO DERROR\n		\n		");
            builder.Append("SET @CurrLevel = @CurrLevel + 1\n	END\n\n");

            // The unit phase commits and skips its rollback label. Groups are handled next in a
            // fresh transaction.
            builder.Append("COMMIT TRAN\nGOTO DGROUP\n\n");

            builder.Append("DERROR:\n	ROLLBACK TRAN\n\nDGROUP:\n	");

            builder.Append("BEGIN TRAN\n\n");

            builder.Append("DECLARE @objectGUID uniqueidentifier\n");
            // Each unseen group of this filter is processed through a cursor that fills
            // @objectGUID, the variable the helper SQL expects. Its memberships and group links
            // are removed one group at a time, before all unseen groups are deleted together.
            builder.Append("DECLARE cur CURSOR FAST_FORWARD FOR\n	");
            builder.Append("SELECT	tblOrganization.objectGUID\n	FROM	tblOrganization\n			");
            builder.Append("LEFT JOIN\n			tblTempADOrganization\n			");
            builder.Append("ON tblOrganization.objectGUID = tblTempADOrganization.objectGUID\n				");
            builder.Append("AND tblOrganization.fldADFilterID = tblTempADOrganization.fldADFilterID\n	");
            builder.Append("WHERE	tblOrganization.fldADFilterID = @ADFilterID\n		");
            builder.Append("AND tblOrganization.objectGUID IS NOT NULL\n		");
            builder.Append("AND tblOrganization.fldIsADGroup = 1\n		");
            builder.Append("AND tblTempADOrganization.objectGUID IS NULL\n");

            builder.Append("OPEN cur\n\nFETCH NEXT FROM cur INTO @objectGUID\n");

            builder.Append("WHILE (@@FETCH_STATUS = 0)\n	BEGIN\n		");

            // Action.Delete makes the helper use its delete-specific removal and jump to DERROR1
            // on error.
            this.RemoveUsersFromADGroup(builder, Action.Delete, true, uniqueKey);

            builder.Append("IF @@ERROR <> 0 GOTO DERROR1\n		\n		");

            // Group links through the group are removed only after its memberships, inside the
            // same cursor pass.
            this.RemoveInstancesFromGroupToGroup(builder);

            builder.Append("IF @@ERROR <> 0 GOTO DERROR1\n		\n		");

            builder.Append("FETCH NEXT FROM cur INTO @objectGUID\n	END\n\n");

            // The deletion uses the same unseen-group test as the cursor, so every group it
            // deletes had its links and memberships cleaned in the loop.
            builder.Append("DELETE	tblOrganization\nFROM	tblOrganization\n		");
            builder.Append("LEFT JOIN\n		tblTempADOrganization\n		");
            builder.Append("ON tblOrganization.objectGUID = tblTempADOrganization.objectGUID\n			");
            builder.Append("AND tblOrganization.fldADFilterID = tblTempADOrganization.fldADFilterID\n");
            builder.Append("WHERE	tblOrganization.fldADFilterID = @ADFilterID\n			");
            builder.Append("AND tblOrganization.objectGUID IS NOT NULL\n			");
            builder.Append("AND tblOrganization.fldIsADGroup = 1\n			");
            builder.Append("AND tblTempADOrganization.objectGUID IS NULL\n\n");

            builder.Append("IF @@ERROR <> 0 GOTO DERROR1\n\n");

            // The cursor is closed and deallocated on both the commit and the rollback path. After
            // TRUN, the filter's seen-organizations list is cleared.
            builder.Append("COMMIT TRAN\nCLOSE cur\nDEALLOCATE cur\nGOTO TRUN\n\n");

            builder.Append("DERROR1:\n	ROLLBACK TRAN\n	CLOSE cur\n	DEALLOCATE cur\n\nTRUN:\n	");

            builder.Append("DELETE\n	FROM	tblTempADOrganization\n	WHERE	fldADFilterID = @ADFilterID\n\n");

            // This is the only parameter; every other value in the batch is a literal or is read
            // from the tables.
            var prmADFilterID = new SqlParameter("@ADFilterID", SqlDbType.Int, 4) { Value = filterId };

            DiagnosticUtility.Runtime.TraceInformationData("DELETE query has been generated.");

            // A failure here is not caught, so it reaches the caller of ExecuteDeleteQuery.
            this.ExecuteTextQuery(builder.ToString(), prmADFilterID);
        }

        /// <summary>
        /// Handle bulk group membership update.
        /// </summary>
        public override void HandleBulkGroupMembershipUpdate()
        {
            StringBuilder builder = new StringBuilder();

            // Rebuilds all group membership from scratch in one transaction. Both AD helper tables
            // are truncated, so rows of every filter are replaced, not only those of one filter.
            builder.Append("BEGIN TRAN\nTRUNCATE TABLE tblADGroupToGroup\n\n");
            builder.Append("TRUNCATE TABLE tblADEmployeeToGroup\n\n");

            // @cursorError carries a failure out of the loop, so the cursor can be released before
            // jumping to IERROR.
            builder.Append("DECLARE @orgId int\nDECLARE @cursorError int\nSET @cursorError = 0\n\n");

            // Direct group-in-group links come from tblTempGroupMembers, which HandleGroup fills:
            // a member whose DN equals a stored organization's DN becomes that group's son. Every
            // bulk row gets filter id 0.
            builder.Append("INSERT	INTO tblADGroupToGroup(fldParentGroupId, fldSonGroupId, fldADFilterId)\n	");
            builder.Append("SELECT	Org1.fldId, Org2.fldId, 0\n	");
            builder.Append("FROM	tblOrganization Org1\n			INNER JOIN\n			");
            builder.Append("tblTempGroupMembers\n			");
            builder.Append("ON Org1.objectGUID = tblTempGroupMembers.fldParentObjectGUID\n			");
            builder.Append("INNER JOIN\n			tblOrganization Org2\n			");
            builder.Append("ON tblTempGroupMembers.fldSonDistinguishedName = Org2.distinguishedName\n\n");

            builder.Append("IF @@ERROR <> 0 GOTO IERROR\n\n");

            // Groups are visited in order of tree level, and for each one indirect links are added
            // downward and through it, the same way AddInstancesToGroupToGroup does.
            builder.Append("DECLARE group_cursor CURSOR FAST_FORWARD FOR\n	");
            builder.Append("SELECT	tblOrganization.fldId\n	");
            builder.Append("FROM	tblOrganization\n	");
            builder.Append("WHERE	fldIsAdGroup = 1\n	");
            builder.Append("ORDER	BY fldLevel\n");
            builder.Append("OPEN group_cursor\n\n");

            builder.Append("FETCH NEXT FROM group_cursor INTO @orgId\n\n");

            builder.Append("WHILE @@FETCH_STATUS = 0\n	BEGIN\n		");
            builder.Append("INSERT	tblADGroupToGroup(fldParentGroupId, fldSonGroupId, fldADFilterId)\n			");
            builder.Append("SELECT	ADGroupToGroup.fldParentGroupId, ADGroupToGroup.fldSonGroupId, ADGroupToGroup.fldADFilterId\n			");
            builder.Append("FROM	(\n						");
            builder.Append("SELECT	DISTINCT Group1.fldParentGroupId, Group2.fldSonGroupId, 0 AS fldADFilterId\n						");
            builder.Append("FROM	tblADGroupToGroup Group1\n								");
            builder.Append("INNER JOIN\n								");
            builder.Append("tblADGroupToGroup Group2\n								");
            builder.Append("ON Group1.fldSonGroupId = Group2.fldParentGroupId\n									");
            builder.Append("AND Group2.fldSonGroupId <> Group1.fldParentGroupId\n						");
            builder.Append("WHERE	Group1.fldParentGroupId = @orgId\n					");
            builder.Append(") ADGroupToGroup\n					");
            builder.Append("LEFT JOIN\n					");
            builder.Append("tblADGroupToGroup\n					");
            builder.Append("ON ADGroupToGroup.fldParentGroupId = tblADGroupToGroup.fldParentGroupId\n						");
            builder.Append("AND ADGroupToGroup.fldSonGroupId = tblADGroupToGroup.fldSonGroupId\n						");
            builder.Append("AND ADGroupToGroup.fldADFilterId = tblADGroupToGroup.fldADFilterId\n			");
            builder.Append("WHERE	tblADGroupToGroup.fldParentGroupId IS NULL\n		\n		");

            // A failure inside the loop sets @cursorError and jumps to CLOSECURSOR, so the cursor
            // is released before the IERROR jump below.
            builder.Append("IF @@ERROR <> 0 BEGIN SET @cursorError = 1 GOTO CLOSECURSOR END\n		\n		");

            builder.Append("INSERT	tblADGroupToGroup(fldParentGroupId, fldSonGroupId, fldADFilterId)\n			");
            builder.Append("SELECT	ADGroupToGroup.fldParentGroupId, ADGroupToGroup.fldSonGroupId, ADGroupToGroup.fldADFilterId\n			");
            builder.Append("FROM	(\n						");
            builder.Append("SELECT	Group1.fldParentGroupId, Group2.fldSonGroupId, 0 AS fldADFilterId\n						");
            builder.Append("FROM	tblADGroupToGroup Group1\n								");
            builder.Append("INNER JOIN\n								");
            builder.Append("tblADGroupToGroup Group2\n								");
            builder.Append("ON Group1.fldSonGroupId = Group2.fldParentGroupId\n									");
            builder.Append("AND Group2.fldSonGroupId <> Group1.fldSonGroupId\n						");
            builder.Append("WHERE Group1.fldSonGroupId = @orgId\n						");
            builder.Append("UNION\n						");
            builder.Append("SELECT	Group2.fldParentGroupId, Group1.fldSonGroupId, 0 AS fldADFilterId\n						");
            builder.Append("FROM	tblADGroupToGroup Group1\n								");
            builder.Append("INNER JOIN\n								");
            builder.Append("tblADGroupToGroup Group2\n								");
            builder.Append("ON Group1.fldParentGroupId = Group2.fldSonGroupId\n									");
            builder.Append("AND Group2.fldSonGroupId <> Group1.fldSonGroupId\n						");
            builder.Append("WHERE	Group1.fldSonGroupId = @orgId\n					");
            builder.Append(") ADGroupToGroup\n					");
            builder.Append("LEFT JOIN\n					");
            builder.Append("tblADGroupToGroup\n					");
            builder.Append("ON ADGroupToGroup.fldParentGroupId = tblADGroupToGroup.fldParentGroupId\n						");
            builder.Append("AND ADGroupToGroup.fldSonGroupId = tblADGroupToGroup.fldSonGroupId\n						");
            builder.Append("AND ADGroupToGroup.fldADFilterId = tblADGroupToGroup.fldADFilterId\n			");
            builder.Append("WHERE	tblADGroupToGroup.fldParentGroupId IS NULL\n				");
            builder.Append("AND ADGroupToGroup.fldSonGroupId <> ADGroupToGroup.fldParentGroupId\n		\n		");

            builder.Append("IF @@ERROR <> 0 BEGIN SET @cursorError = 1 GOTO CLOSECURSOR END\n		\n		");
            builder.Append("FETCH NEXT FROM group_cursor INTO @orgId\n	");
            builder.Append("END\n\n");

            builder.Append("CLOSECURSOR:\n	CLOSE group_cursor\n	DEALLOCATE group_cursor\n\n");

            // Only after the cursor is gone does a loop failure reach the rollback.
            builder.Append("IF @cursorError <> 0 GOTO IERROR\n\n");

            // Direct employee memberships are active employees whose DN equals a member DN
            // recorded for a group.
            builder.Append("INSERT	tblADEmployeeToGroup(fldOrgId, fldEmpId, fldUserDistinguishedName)\n		");
            builder.Append("SELECT	DISTINCT tblOrganization.fldId, tblEmployees.fldEmployeeId, tblEmployees.distinguishedName\n			");
            builder.Append("FROM	tblOrganization\n					");
            builder.Append("INNER JOIN\n					");
            builder.Append("tblTempGroupMembers\n					");
            builder.Append("ON tblOrganization.objectGUID = tblTempGroupMembers.fldParentObjectGUID\n					");
            builder.Append("INNER JOIN\n					");
            builder.Append("tblEmployees\n					");
            builder.Append("ON tblEmployees.distinguishedName = tblTempGroupMembers.fldSonDistinguishedName\n			");
            builder.Append("WHERE	tblOrganization.fldIsAdGroup = 1\n				");
            builder.Append("AND tblEmployees.fldActive = 1\n		\n		");

            builder.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");

            // Employees of a son group are added to each parent group listed in tblADGroupToGroup,
            // unless they are already there.
            builder.Append("INSERT	tblADEmployeeToGroup(fldOrgId, fldEmpId, fldUserDistinguishedName)\n		");
            builder.Append("SELECT	DISTINCT tblADGroupToGroup.fldParentGroupId, EmpToOrg1.fldEmpId, EmpToOrg1.fldUserDistinguishedName\n			");
            builder.Append("FROM	tblADGroupToGroup\n					");
            builder.Append("INNER JOIN\n					");
            builder.Append("tblADEmployeeToGroup EmpToOrg1\n					");
            builder.Append("ON tblADGroupToGroup.fldSonGroupId = EmpToOrg1.fldOrgId\n					");
            builder.Append("LEFT JOIN\n					");
            builder.Append("tblADEmployeeToGroup EmpToOrg2\n					");
            builder.Append("ON EmpToOrg2.fldEmpId = EmpToOrg1.fldEmpId\n						");
            builder.Append("AND EmpToOrg2.fldOrgId = tblADGroupToGroup.fldParentGroupId\n			");
            builder.Append("WHERE	EmpToOrg2.fldEmpId IS NULL\n		\n		");

            builder.Append("IF @@ERROR <> 0 GOTO IERROR\n		\n		");
            // The MERGE makes the view's rows match the computed set. Missing pairs are inserted
            // as current, with a NULL operator stored as 0; rows whose operator differs are
            // updated; rows in the view with no computed pair are deleted. A NULL computed
            // operator (managedBy '0') never satisfies <>, so such matched rows keep their flag.
            builder.Append(@"
MERGE vwADSS_GroupEmployeeActvieDirectoryRelationship AS [tblEmpToOrg]
USING   (
            SELECT  [fldOrgId], [fldEmpId],
                        CASE
                            WHEN [tblADGroups].[managedBy] = N'0' THEN CAST(NULL AS bit)
                            ELSE
                                CASE
                                    WHEN [tblADEmployeeToGroup].[fldUserDistinguishedName] = [tblADGroups].[managedBy] THEN CAST(1 AS bit)
                                    ELSE CAST(0 AS bit)
                                END
                        END AS[fldOperator]
            FROM    [tblADEmployeeToGroup]
                    INNER JOIN
                    [tblOrganization]
                    ON [tblADEmployeeToGroup].[fldOrgId] = [tblOrganization].[fldId]
                    INNER JOIN
                    [tblADGroups]
                    ON[tblOrganization].[objectGUID] = [tblADGroups].[objectGUID]
        ) [tblADEmpToGroup]([fldOrgId], [fldEmpId], [fldOperator])
ON ([tblEmpToOrg].[fldOrgId] = [tblADEmpToGroup].[fldOrgId]
    AND [tblEmpToOrg].[fldEmpId] = [tblADEmpToGroup].[fldEmpId])
WHEN NOT MATCHED BY TARGET THEN
    INSERT  ([fldOrgId], [fldEmpId], [fldCurrent], [fldOperator])
    VALUES  ([tblADEmpToGroup].[fldOrgId], [tblADEmpToGroup].[fldEmpId], 1, ISNULL([tblADEmpToGroup].[fldOperator], 0))
WHEN MATCHED AND [tblEmpToOrg].[fldOperator] <> [tblADEmpToGroup].[fldOperator] THEN
	UPDATE
	SET		[tblEmpToOrg].[fldOperator] = [tblADEmpToGroup].[fldOperator]
WHEN NOT MATCHED BY SOURCE THEN
    DELETE;

IF @@ERROR <> 0 GOTO IERROR

        ");
            builder.Append("COMMIT TRAN\nRETURN\n\n");

            // Every failure jumps here, and the rollback also restores the two truncated tables.
            builder.Append("IERROR:\n	ROLLBACK TRAN\nRETURN\n\n");
            try
            {
                DiagnosticUtility.Runtime.TraceInformationData("Bulk query has been generated.");

                // Called with no parameters, so the params overload receives an empty array.
                // Errors are traced with the full batch and not rethrown.
                this.ExecuteTextQuery(builder.ToString());
            }
            catch (Exception e)
            {
                string errorData = "SelleZo Sequence Active Directory Synchronization Service.\n" +
                    e.Message + "\n" + e.StackTrace + "\n" + builder.ToString();
                DiagnosticUtility.Runtime.TraceErrorData(errorData);
            }
            finally
            {
                builder = null;
            }
        }

        /// <summary>
        /// Clear group membership helper table.
        /// </summary>
        public override void ClearGroupMembershipHelper()
        {
            try
            {
                // Empties the member list HandleGroup fills. A failure is only traced, and the
                // method returns either way.
                ExecuteTextQuery("TRUNCATE TABLE tblTempGroupMembers");

                return;
            }
            catch (Exception e)
            {
                string errorData = "SelleZo Sequence Active Directory Synchronization Service.\n" +
                   e.Message + "\n" + e.StackTrace + "\n";
                DiagnosticUtility.Runtime.TraceErrorData(errorData);
            }
        }

        /// <summary>
        /// Generates the delete user query.
        /// </summary>
        /// <param name="queryBuilder">The query builder.</param>
        internal void GenerateDeleteUserQuery(StringBuilder queryBuilder)
        {
            // Appends a transaction that removes every membership of @currUserId and marks the
            // employee inactive. The caller must declare and fill @currUserId first; when it is
            // NULL, no active employee matched and an empty transaction is committed.
            queryBuilder.Append("BEGIN TRAN\n\n");

            queryBuilder.Append("IF @currUserId IS NOT NULL\n	BEGIN\n		");
            queryBuilder.Append("DELETE	tblEmpToOrg\n		FROM	tblEmpToOrg\n		");
            queryBuilder.Append("WHERE	fldEmpId = @currUserId\n		\n		");

            queryBuilder.Append("IF @@ERROR <> 0 GOTO DERROR\n		\n		");

            queryBuilder.Append("UPDATE	tblEmployees\n		");
            queryBuilder.Append("SET		fldActive = 0\n		FROM	tblEmployees\n		");
            queryBuilder.Append("WHERE	fldEmployeeId = @currUserId\n		\n		");

            queryBuilder.Append("IF @@ERROR <> 0 GOTO DERROR\n	END\n\n");

            queryBuilder.Append("COMMIT TRAN\nRETURN\n\n");

            queryBuilder.Append("DERROR:\n	ROLLBACK TRAN\n");
        }

        /// <summary>
        /// Deletes the user.
        /// </summary>
        /// <param name="objectGuid">The object unique identifier.</param>
        /// <param name="filterId">The filter identifier.</param>
        internal override void DeleteUser(Guid objectGuid, int filterId)
        {
            DbParameter prmObjectGuid = new SqlParameter("@objectGuid", SqlDbType.UniqueIdentifier);
            DbParameter prmFilterId = new SqlParameter("@filterId", SqlDbType.Int);

            StringBuilder queryBuilder = new StringBuilder();

            // NOLOCK reads the employee id without waiting on locks. Only an active employee of
            // this filter is found, so deleting an already inactive user changes nothing.
            queryBuilder.Append("DECLARE @currUserId int\n\n");
            queryBuilder.Append("SELECT	@currUserId = fldEmployeeId\n");
            queryBuilder.Append("FROM	tblEmployees WITH(NOLOCK)\n");
            queryBuilder.Append("WHERE	objectGuid = @objectGuid\n	");
            queryBuilder.Append("AND fldActive = 1\n	");
            queryBuilder.Append("AND fldADFilterId = @filterId\n\n");

            prmObjectGuid.Value = objectGuid;
            prmFilterId.Value = filterId;

            this.GenerateDeleteUserQuery(queryBuilder);
            // The GUID and filter id are bound to @objectGuid and @filterId, the names used in the
            // lookup above.
            this.ExecuteTextQuery(queryBuilder.ToString(), prmObjectGuid, prmFilterId);
        }

        /// <summary>
        /// Deletes the user.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="username">The sAMAccountName as username.</param>
        /// <param name="filterId">The filter identifier.</param>
        internal override void DeleteUser(string domain, string username, int filterId)
        {
            DbParameter[] prms = new DbParameter[3];

            StringBuilder queryBuilder = new StringBuilder();

            // Same lookup by domain and account name instead of GUID, followed by the same delete
            // text.
            queryBuilder.Append("DECLARE @currUserId int\n\n");
            queryBuilder.Append("SELECT	@currUserId = fldEmployeeId\n");
            queryBuilder.Append("FROM	tblEmployees WITH(NOLOCK)\n");
            queryBuilder.Append("WHERE	fldGroup = @domain\n	");
            queryBuilder.Append("AND fldEmpUseName = @username\n	");
            queryBuilder.Append("AND fldActive = 1\n	");
            queryBuilder.Append("AND fldADFilterId = @filterId\n\n");

            this.GenerateDeleteUserQuery(queryBuilder);

            // @domain and @username are bound to fldGroup and fldEmpUseName, with sizes of 50 and
            // 100 characters.
            prms[0] = new SqlParameter("@domain", SqlDbType.NVarChar, 50);
            prms[1] = new SqlParameter("@username", SqlDbType.NVarChar, 100);
            prms[2] = new SqlParameter("@filterId", SqlDbType.Int);

            prms[0].Value = domain;
            prms[1].Value = username;
            prms[2].Value = filterId;

            DiagnosticUtility.Runtime.TraceInformationData("DELETE query of user object has been generated.");

            this.ExecuteTextQuery(queryBuilder.ToString(), prms);

            DiagnosticUtility.Runtime.TraceInformationData("DELETE query of user object has been successfully executed.");
        }

        /// <summary>
        /// Deletes the organization unit or domain.
        /// </summary>
        /// <param name="objectGuid">The object unique identifier.</param>
        /// <param name="filterId">The filter identifier.</param>
        internal override void DeleteOrganizationUnit(Guid objectGuid, int filterId)
        {
            DbParameter prmObjectGuid = new SqlParameter("@objectGuid", SqlDbType.UniqueIdentifier);
            DbParameter prmFilterId = new SqlParameter("@filterId", SqlDbType.Int);

            StringBuilder queryBuilder = new StringBuilder();

            // Deletes one unit (not a group) of the filter and repairs fldLevel across the whole
            // table with the same level-by-level loop as ExecuteDeleteQuery. No other table is
            // touched by this batch.
            queryBuilder.Append("BEGIN TRAN\n\n");

            queryBuilder.Append("DECLARE @currOrgId int\n\n");
            queryBuilder.Append("SELECT	@currOrgId = fldId\n");
            queryBuilder.Append("FROM	tblOrganization WITH(NOLOCK)\n");
            queryBuilder.Append("WHERE	objectGuid = @objectGuid\n	");
            queryBuilder.Append("AND fldIsADGroup = 0\n	");
            queryBuilder.Append("AND fldADFilterId = @filterId\n\n");
            queryBuilder.Append("IF @currOrgId IS NOT NULL\n	BEGIN\n		");
            queryBuilder.Append("DELETE	tblOrganization\n		FROM	tblOrganization\n		");
            queryBuilder.Append("WHERE	fldId = @currOrgId\n		\n		");

            queryBuilder.Append("IF @@ERROR <> 0 GOTO DERROR\n		\n		");

            queryBuilder.Append("DECLARE	@CurrLevel int\n		DECLARE @MaxLevel int\n		\n		");

            queryBuilder.Append("SET @CurrLevel = 1\n		\n		");

            queryBuilder.Append("SELECT	@MaxLevel = MAX(fldLevel)\n		");
            queryBuilder.Append("FROM	tblOrganization\n		\n		");

            queryBuilder.Append("WHILE @CurrLevel <= @MaxLevel\n		BEGIN\n			");
            queryBuilder.Append("UPDATE	Org1\n			");
            queryBuilder.Append("SET		Org1.fldLevel = Org2.fldLevel + 1\n			");
            queryBuilder.Append("FROM	tblOrganization Org1\n					INNER JOIN\n					");
            queryBuilder.Append("tblOrganization Org2\n					");
            queryBuilder.Append("ON Org1.fldParent = Org2.fldNumber\n						");
            queryBuilder.Append("AND Org1.fldLevel <> Org2.fldLevel + 1\n			");
            queryBuilder.Append("WHERE	Org1.fldLevel = @CurrLevel\n			\n			");

            queryBuilder.Append("IF @@ERROR <> 0 GOTO DERROR\n		\n		");

            // The two ENDs close the WHILE and the IF @currOrgId block; an unknown unit commits an
            // empty transaction.
            queryBuilder.Append("SET @CurrLevel = @CurrLevel + 1\n	END\n	END\n\n");

            queryBuilder.Append("COMMIT TRAN\nRETURN\n\n");

            queryBuilder.Append("DERROR:\n	ROLLBACK TRAN\n\n");

            prmObjectGuid.Value = objectGuid;
            prmFilterId.Value = filterId;

            DiagnosticUtility.Runtime.TraceInformationData("DELETE query of Domain or OrganizationUnit object has been generated.");

            this.ExecuteTextQuery(queryBuilder.ToString(), prmObjectGuid, prmFilterId);

            DiagnosticUtility.Runtime.TraceInformationData("DELETE query of Domain or OrganizationUnit object has been successfully executed.");
        }

        /// <summary>
        /// Deletes the group.
        /// </summary>
        /// <param name="objectGuid">The object unique identifier.</param>
        /// <param name="filterId">The filter identifier.</param>
        internal override void DeleteGroup(Guid objectGuid, int filterId)
        {
            DbParameter prmObjectGuid = new SqlParameter("@objectGuid", SqlDbType.UniqueIdentifier);
            DbParameter prmFilterId = new SqlParameter("@filterId", SqlDbType.Int);

            StringBuilder queryBuilder = new StringBuilder();

            queryBuilder.Append("BEGIN TRAN\n\n");

            queryBuilder.Append("DECLARE @currOrgId int\n\n");
            queryBuilder.Append("SELECT	@currOrgId = fldId\n");
            queryBuilder.Append("FROM	tblOrganization WITH(NOLOCK)\n");
            queryBuilder.Append("WHERE	objectGuid = @objectGuid\n	");
            queryBuilder.Append("AND fldIsADGroup = 1\n	");
            queryBuilder.Append("AND fldADFilterId = @filterId\n\n");
            queryBuilder.Append("IF @currOrgId IS NOT NULL\n	BEGIN\n		");
            // Removes memberships named in the group's member text, unless the employee is current
            // in one of its subgroups. Then all group links through the group are removed, then
            // the group row itself, all in one transaction.
            queryBuilder.Append("DELETE	tblEmpToOrg\n		");
            queryBuilder.Append("FROM	tblEmpToOrg\n				INNER JOIN\n				");
            queryBuilder.Append("tblOrganization\n				");
            queryBuilder.Append("ON tblEmpToOrg.fldOrgId = tblOrganization.fldId\n				");
            queryBuilder.Append("INNER JOIN\n				tblEmployees\n				");
            queryBuilder.Append("ON tblEmpToOrg.fldEmpId = tblEmployees.fldEmployeeId\n					");
            queryBuilder.Append("AND PATINDEX(N'%' + tblEmployees.distinguishedName + N'%',tblOrganization.member) >= 1\n				");
            queryBuilder.Append("LEFT JOIN\n				(\n					");
            queryBuilder.Append("SELECT	tblEmpToOrg.fldEmpID\n					");
            queryBuilder.Append("FROM	tblADGroupToGroup\n							");
            queryBuilder.Append("INNER JOIN\n							tblEmpToOrg\n							");
            queryBuilder.Append("ON tblADGroupToGroup.fldSonGroupId = tblEmpToOrg.fldOrgId\n					");
            queryBuilder.Append("WHERE	tblADGroupToGroup.fldParentGroupId = @currOrgId\n					");
            queryBuilder.Append("AND tblEmpToOrg.fldCurrent = 1\n				) EmpsOfSubGroups\n				");
            queryBuilder.Append("ON tblEmployees.fldEmployeeId = EmpsOfSubGroups.fldEmpId\n		");
            queryBuilder.Append("WHERE	tblOrganization.fldId = @currOrgId\n			");
            queryBuilder.Append("AND tblEmpToOrg.fldCurrent = 1\n			");
            queryBuilder.Append("AND EmpsOfSubGroups.fldEmpId IS NULL\n		\n		");

            queryBuilder.Append("IF @@ERROR <> 0 GOTO DERROR\n		\n		");

            // Removes links where the group is parent or son, plus pass-through pairs whose top
            // group's member text does not name the bottom group, matching the rule in
            // RemoveInstancesFromGroupToGroup with @currOrgId in place of the GUID.
            queryBuilder.Append("DELETE	tblADGroupToGroup\n		");
            queryBuilder.Append("FROM	tblADGroupToGroup\n				INNER JOIN\n				");
            queryBuilder.Append("(\n					SELECT	ADGroupToGroup1.fldParentGroupId,ADGroupToGroup2.fldSonGroupId,Org1.fldADFilterId\n					");
            queryBuilder.Append("FROM	tblADGroupToGroup ADGroupToGroup1\n							");
            queryBuilder.Append("INNER JOIN\n							tblOrganization Org1\n							");
            queryBuilder.Append("ON ADGroupToGroup1.fldSonGroupId = Org1.fldId\n							");
            queryBuilder.Append("INNER JOIN\n							tblADGroupToGroup ADGroupToGroup2\n							");
            queryBuilder.Append("ON Org1.fldId = ADGroupToGroup2.fldParentGroupId\n							");
            queryBuilder.Append("INNER JOIN\n							tblOrganization Org2\n							");
            queryBuilder.Append("ON ADGroupToGroup2.fldSonGroupId = Org2.fldId\n							");
            queryBuilder.Append("INNER JOIN\n							tblOrganization Org3\n							");
            queryBuilder.Append("ON ADGroupToGroup1.fldParentGroupId = Org3.fldId\n								");
            queryBuilder.Append("AND (PATINDEX('%' + Org2.distinguishedName + '%',Org3.member) = 0)\n							");
            queryBuilder.Append("LEFT JOIN\n							tblOrganization Org4\n							");
            queryBuilder.Append("ON Org4.fldId <> Org1.fldId\n								");
            queryBuilder.Append("AND (PATINDEX(N'%' + Org2.distinguishedName + N'%',Org3.member) = 0)\n							");
            queryBuilder.Append("INNER JOIN\n							tblADGroupToGroup ADGroupToGroup4\n							");
            queryBuilder.Append("ON ADGroupToGroup4.fldParentGroupId = Org4.fldId\n								");
            queryBuilder.Append("AND ADGroupToGroup4.fldSonGroupId = ADGroupToGroup2.fldSonGroupId\n						");
            queryBuilder.Append("WHERE	Org1.fldId = @currOrgId\n					");
            queryBuilder.Append("UNION\n					SELECT	tblADGroupToGroup.*\n					");
            queryBuilder.Append("FROM	tblADGroupToGroup\n							");
            queryBuilder.Append("INNER JOIN\n							tblOrganization\n							");
            queryBuilder.Append("ON tblADGroupToGroup.fldParentGroupId = tblOrganization.fldId\n					");
            queryBuilder.Append("WHERE	tblOrganization.fldId = @currOrgId\n					");
            queryBuilder.Append("UNION\n					SELECT	tblADGroupToGroup.*\n					");
            queryBuilder.Append("FROM	tblADGroupToGroup\n							");
            queryBuilder.Append("INNER JOIN\n							tblOrganization\n							");
            queryBuilder.Append("ON tblADGroupToGroup.fldSonGroupId = tblOrganization.fldId\n					");
            queryBuilder.Append("WHERE	tblOrganization.fldId = @currOrgId\n				) GroupToGroup\n				");
            queryBuilder.Append("ON tblADGroupToGroup.fldParentGroupId = GroupToGroup.fldParentGroupId\n					");
            queryBuilder.Append("AND tblADGroupToGroup.fldSonGroupId = GroupToGroup.fldSonGroupId\n					");
            queryBuilder.Append("AND tblADGroupToGroup.fldADFilterId = GroupToGroup.fldADFilterId\n		\n		");

            queryBuilder.Append("IF @@ERROR <> 0 GOTO DERROR\n		\n		");

            // The organization row is deleted last, after nothing else in the batch refers to its
            // id any more.
            queryBuilder.Append("DELETE	tblOrganization\n		FROM	tblOrganization\n		");
            queryBuilder.Append("WHERE	fldId = @currOrgId\n		\n		");

            queryBuilder.Append("IF @@ERROR <> 0 GOTO DERROR\n	END\n\n");

            queryBuilder.Append("COMMIT TRAN\nRETURN\n\n");

            queryBuilder.Append("DERROR:\n	ROLLBACK TRAN\n");

            prmObjectGuid.Value = objectGuid;
            prmFilterId.Value = filterId;

            DiagnosticUtility.Runtime.TraceInformationData("DELETE query of group object has been generated.");

            this.ExecuteTextQuery(queryBuilder.ToString(), prmObjectGuid, prmFilterId);

            DiagnosticUtility.Runtime.TraceInformationData("DELETE query of group object has been successfully executed.");
        }

        /// <summary>
        /// Create image from directory entry property.
        /// </summary>
        /// <param name="property">The AD property.</param>
        /// <param name="de">Active Directory object value as directory entry.</param>
        /// <param name="imageName">Image name.</param>
        /// <returns>
        /// The newly generated <see cref="ObsImage"/> or null otherwise.
        /// </returns>
        private ObsImage CreateImageFromProperty(ADProperty property, DirectoryEntry de, string imageName)
        {
            ObsImage image = null;

            // Only attributes with OctetString syntax whose value is a byte array give an image.
            // The bytes are labelled image/png, ConvertToPng is called, and every other case
            // returns null.
            if (property.PropertyADSyntax == "OctetString")
            {
                if (de.Properties[property.PropertyName].Value is byte[])
                {
                    var byteValue = (byte[])de.Properties[property.PropertyName].Value;

                    if (byteValue != null)
                    {
                        image = new ObsImage(imageName, "image/png", byteValue.Length, byteValue);
                        image.ConvertToPng();
                    }
                }
            }

            return image;
        }

        /// <summary>
        /// Create image from stream.
        /// </summary>
        /// <param name="property">The AD property.</param>
        /// <param name="stream">The stream that contains image.</param>
        /// <param name="imageName">Image name.</param>
        /// <returns>
        /// The newly generated <see cref="ObsImage"/> or null otherwise.
        /// </returns>
        private ObsImage CreateImageFromProperty(ADProperty property, Stream stream, string imageName)
        {
            ObsImage image = null;
            List<byte> response = new List<byte>();

            if (property.PropertyADSyntax == "OctetString")
            {
                byte[] tempResponse = new byte[100];
                int totalRead = 0;
                int bytesRead = 0;

                // Reads the stream in 100-byte chunks until Read returns 0, keeping only the bytes
                // actually read in each pass, so a final short read of 37 bytes adds 37, not 100.
                while ((bytesRead = stream.Read(tempResponse, 0, 100)) != 0)
                {
                    response.AddRange(tempResponse.Take(bytesRead));
                    totalRead += bytesRead;
                }

                byte[] byteValue = response.ToArray();

                // An empty stream still produces an image of length 0 when the syntax is
                // OctetString.
                image = new ObsImage(imageName, "image/png", byteValue.Length, byteValue);
                image.ConvertToPng();
            }

            return image;
        }

        /// <summary>
        /// Create image from DataServiceStreamResponse.
        /// </summary>
        /// <param name="property">The AD property.</param>
        /// <param name="response">The DataServiceStreamResponse that contains the Stream with image.</param>
        /// <param name="imageName">Image name.</param>
        /// <returns>
        /// The newly generated <see cref="ObsImage"/> or null otherwise.
        /// </returns>
        private ObsImage CreateImageFromProperty(ADProperty property, DataServiceStreamResponse response, string imageName)
        {
            ObsImage image = null;
            List<byte> result = new List<byte>();

            if (property.PropertyADSyntax == "OctetString")
            {
                // The download is used only when Content-Length is present and parses to a
                // positive number. The buffer is sized to that length and read until it is full or
                // the stream ends.
                if (response.Headers.ContainsKey("Content-Length"))
                {
                    long bufferSize = 0;
                    long.TryParse(response.Headers["Content-Length"], out bufferSize);

                    if (bufferSize > 0)
                    {
                        int totalRead = 0;
                        var tempResponse = new byte[bufferSize];

                        using (var stream = response.Stream)
                        {
                            int bytesRead;

                            // ReadAsync(...).Result blocks for each chunk, so this method runs
                            // synchronously even though it calls an async API.
                            while (totalRead < bufferSize && (bytesRead = stream.ReadAsync(tempResponse, totalRead, (int)bufferSize - totalRead).Result) > 0)
                            {
                                totalRead += bytesRead;
                            }

                            // A short read leaves image null, so a truncated download is never
                            // stored.
                            if (totalRead == bufferSize)
                            {
                                // With a Content-Type header the bytes keep that type and are not
                                // converted. Without one they are labelled PNG and converted.
                                if (response.Headers.ContainsKey("Content-Type"))
                                {
                                    image = new ObsImage(imageName, response.Headers["Content-Type"], tempResponse.Length, tempResponse);
                                }
                                else
                                {
                                    image = new ObsImage(imageName, "image/png", tempResponse.Length, tempResponse);
                                    image.ConvertToPng();
                                }
                            }
                        }
                    }
                }
            }

            return image;
        }

        /// <summary>
        /// Gets the bulk copy column mappings.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="properties">The properties.</param>
        private IEnumerable<SqlBulkCopyColumnMapping> GetBulkCopyColumnMappings(string tableName, IEnumerable<ADProperty> properties)
        {
            List<SqlBulkCopyColumnMapping> mappings = new List<SqlBulkCopyColumnMapping>();

            foreach (ADProperty property in properties)
            {
                // User photos are not a column of their own. FillDataRow puts them into
                // fldFileName, fldContentType, fldContentLength and fldContent, which are mapped
                // below for the user table.
                if (property.ClassType == ADClassType.User && property.PropertyName == "thumbnailPhoto")
                {
                    continue;
                }

                // Source and destination names are the same, so each DataTable column must carry
                // the SqlColumnName of its property.
                mappings.Add(new SqlBulkCopyColumnMapping(property.SqlColumnName, property.SqlColumnName));
            }

            // 'tblADUsers' is the name GenerateHelperDataTables gives the first table.
            // Organization and group tables get managedBy instead of the user columns.
            if (tableName == "tblADUsers")
            {
                mappings.Add(new SqlBulkCopyColumnMapping("fldGroup", "fldGroup"));
                mappings.Add(new SqlBulkCopyColumnMapping("fldActive", "fldActive"));
                mappings.Add(new SqlBulkCopyColumnMapping("fldFileName", "fldFileName"));
                mappings.Add(new SqlBulkCopyColumnMapping("fldContentType", "fldContentType"));
                mappings.Add(new SqlBulkCopyColumnMapping("fldContentLength", "fldContentLength"));
                mappings.Add(new SqlBulkCopyColumnMapping("fldContent", "fldContent"));
            }
            else
            {
                mappings.Add(new SqlBulkCopyColumnMapping("managedBy", "managedBy"));
            }

            // Every helper table gets the filter id mapping, whatever its type.
            mappings.Add(new SqlBulkCopyColumnMapping("fldAdFilterId", "fldAdFilterId"));

            return mappings;
        }

        /// <summary>
        /// Generates the helper data tables.
        /// </summary>
        internal override DataSet GenerateHelperDataTables()
        {
            // The procedure must return at least three result sets, in the order users,
            // organizations, groups. The names assigned below are the ones BulkCopyTable and
            // GetBulkCopyColumnMappings use.
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spADSS_GetSchemaOfHelperTables");

            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

            DataSet data = Provider.ExecuteDataSet(cmd);

            data.Tables[0].TableName = "tblADUsers";
            data.Tables[1].TableName = "tblADOrganization";
            data.Tables[2].TableName = "tblADGroups";

            return data;
        }

        /// <summary>
        /// Clears the helper tables.
        /// </summary>
        internal override void ClearHelperTables()
        {
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spADSS_ClearHelperTables");

            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Fills the data row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="de">The de.</param>
        internal override void FillDataRow(DataRow row, IEnumerable<ADProperty> properties, DirectoryEntry de)
        {
            // Only attributes present on the entry are written. Absent ones leave the row's column
            // at whatever value it already holds.
            foreach (ADProperty property in properties)
            {
                if (de.Properties.Contains(property.PropertyName))
                {
                    if (property.PropertyName == "thumbnailPhoto" && property.ClassType == ADClassType.User)
                    {
                        // The user photo follows the same rules as in HandleUser: shrink above
                        // 102400 bytes, drop if still too large.
                        ObsImage image = this.CreateImageFromProperty(property, de, de.Properties["sAMAccountName"].Value.ToString() + ".png");

                        // Resize image if the maximum size is too high.
                        if (image != null && image.ContentLength > 102400)
                        {
                            image.Resize(new Size(40, 40));
                        }

                        // Null image if its size is still bigger than expected.
                        if (image != null && image.ContentLength > 102400)
                        {
                            image = null;
                            DiagnosticUtility.Runtime.TraceInformationData(
                                $@"User's picture size exceeds 100KB. The picture will not be synchronized for this user.
Username: {de.Properties["sAMAccountName"].Value}
objectGUID: {de.Guid}
distinguishedName: {de.Properties["distinguishedName"].Value}");
                        }

                        if (image != null)
                        {
                            row["fldFileName"] = image.Name;
                            row["fldContentType"] = image.ContentType;
                            row["fldContentLength"] = image.ContentLength;
                            row["fldContent"] = image.Content;
                        }
                    }
                    else
                    {
                        // Values use the apostrophe "'" and the two-argument FixPropertyValue, so
                        // they are not cut to a size here. Nulls become DBNull, or empty strings
                        // for givenName and sn.
                        object value = GetPropertyValue(property, de, "'");
                        row[property.SqlColumnName] = FixPropertyValue(property, value);
                    }
                }
            }

            // fldActive is set only for entries that have userAccountControl, so units and groups
            // leave it untouched. The 0x0002 bit gives false.
            if (de.Properties.Contains("userAccountControl"))
            {
                bool visibility;

                if ((((int)de.Properties["userAccountControl"].Value) & 0x0002) == 0x0002)
                {
                    visibility = false;
                }
                else
                {
                    visibility = true;
                }

                row["fldActive"] = visibility;
            }
        }

        /// <summary>
        /// Fills the data row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="tenantId">The Tenant Id.</param>
        /// <param name="directoryObject">The GraphClient directory object.</param>
        internal override void FillDataRow(DataRow row, IEnumerable<ADProperty> properties, Guid tenantId, IDirectoryObject directoryObject)
        {
            // The object is checked as a user, a group and a tenant, and only the matching parts
            // fill the row.
            IUser azureUser = directoryObject as IUser;
            IGroup azureGroup = directoryObject as IGroup;

            // ObjectId is parsed as a GUID, so an id that is not a GUID makes the Guid constructor
            // throw FormatException out of this method.
            row["objectGUID"] = new Guid(directoryObject.ObjectId);

            // The tenant itself uses its object id as its distinguished name. Every other object
            // gets '<objectId>, <tenantId>'.
            if (directoryObject is ITenantDetail)
            {
                row["fldName"] = (directoryObject as ITenantDetail).DisplayName;
                row["distinguishedName"] = directoryObject.ObjectId;
            }
            else
            {
                row["distinguishedName"] = $"{directoryObject.ObjectId}, {tenantId}";
            }

            if (azureUser != null)
            {
                // The account name is the UPN part before '@' with trailing '#', 'E', 'X' and 'T'
                // characters trimmed. TrimEnd removes any run of these characters, not only the
                // literal '#EXT#'. The result is used only to name the photo file.
                string samName = azureUser.UserPrincipalName.Split('@')[0].TrimEnd("#EXT#".ToCharArray());

                Regex emailAddressRegex = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))(\w+)(\]?)$");

                // The nickname is trimmed the same way and its '_' characters are replaced by '@'.
                // If the result does not match the address pattern above, it is discarded.
                string emailAddr = azureUser.MailNickname?.TrimEnd("#EXT#".ToCharArray()).Replace("_", "@");

                if (emailAddr != null && !emailAddressRegex.IsMatch(emailAddr))
                {
                    DiagnosticUtility.Runtime.TraceInformationData($"MailNickName '{ emailAddr }' is not a valid e-mail address.");
                    emailAddr = null;
                }

                row["objectSid"] = azureUser.OnPremisesSecurityIdentifier;
                row["fldEmpName"] = azureUser.GivenName;
                row["fldEmpLastName"] = azureUser.Surname;
                // fldEmpUseName holds the full UPN, not the trimmed account name.
                row["fldEmpUseName"] = azureUser.UserPrincipalName;
                // Mail is preferred, then the first of OtherMails, then the address derived from
                // the nickname, which may be null.
                row["fldEmail"] = azureUser.Mail ?? ((azureUser.OtherMails.Count > 0) ? azureUser.OtherMails[0] : emailAddr);
                // AccountEnabled is written straight to fldActive; on-premises entries use the
                // userAccountControl bit instead.
                row["fldActive"] = azureUser.AccountEnabled;

                // A photo is fetched only when a thumbnailPhoto property is configured, and the
                // size limits match the on-premises path.
                ADProperty thumbnailProperty = properties.FirstOrDefault(p => p.PropertyName == "thumbnailPhoto");

                if (thumbnailProperty != null)
                {
                    try
                    {
                        // The download blocks on Result. The empty catch swallows any failure in
                        // download, conversion or resizing, leaving the image columns unset.
                        DataServiceStreamResponse streamResponse = azureUser.ThumbnailPhoto.DownloadAsync().Result;
                        ObsImage image = null;
                        image = this.CreateImageFromProperty(thumbnailProperty, streamResponse, samName + ".png");

                        // Resize image if the maximum size is too high.
                        if (image != null && image.ContentLength > 102400)
                        {
                            image.Resize(new Size(40, 40));
                        }

                        // Null image if its size is still bigger than expected.
                        if (image != null && image.ContentLength > 102400)
                        {
                            image = null;
                            DiagnosticUtility.Runtime.TraceInformationData(
                                $@"User's picture size exceeds 100KB. The picture will not be synchronized for this user.
Username: {azureUser.UserPrincipalName}
objectGUID: {(azureUser as IDirectoryObject).ObjectId}");
                        }

                        if (image != null)
                        {
                            row["fldFileName"] = image.Name;
                            row["fldContentType"] = image.ContentType;
                            row["fldContentLength"] = image.ContentLength;
                            row["fldContent"] = image.Content;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // A group contributes only its security identifier and display name.
            if (azureGroup != null)
            {
                row["objectSid"] = azureGroup.OnPremisesSecurityIdentifier;
                row["fldName"] = azureGroup.DisplayName;
            }
        }

        /// <summary>
        /// Bulk copy table from memory to the database.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="table">The table.</param>
        /// <param name="properties">The properties.</param>
        internal override void BulkCopyTable(string tableName, DataTable table, IEnumerable<ADProperty> properties)
        {
            // The cast requires Provider to be a SqlDataProvider; any other provider type raises
            // InvalidCastException.
            var mappings = this.GetBulkCopyColumnMappings(tableName, properties);

            ((SqlDataProvider)Provider).BulkCopyTable(tableName, table, mappings);
        }

        /// <summary>
        /// Merges the data in employees table.
        /// </summary>
        internal override void MergeEmployees(UniqueKeyProperty uniqueKey)
        {
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spADSS_MergeEmployees");
            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
            // The unique key is sent by its enum name, so UniqueKeyProperty.objectGuid becomes
            // "objectGuid", within 20 characters.
            cmd.AddInParameter("adUniqueKey", DbType.String, 20, uniqueKey.ToString());

            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Merges the data in the organizations table.
        /// </summary>
        internal override void MergeOrganizations()
        {
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spADSS_MergeOrganizations");
            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;

            Provider.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// This will allow to go through the exception
        /// and all its errors to see if any of them is a Sql error
        /// with the timeout erorr number.
        /// </summary>
        /// <param name="ex">The timeout exception</param>
        /// <returns>
        ///   <c>true</c> if exeption.
        /// </returns>
        internal override bool CheckedIfSqlTimeoutException(Exception ex)
        {
            bool retVal = false;
            SqlException sqlEx = ex as SqlException;
            // Only SqlException counts. Any other exception type, including one that wraps a
            // SqlException as its inner exception, returns false.
            if (sqlEx != null)
            {
                // -2 is the number this class treats as a timeout, as the constant's own comment
                // states.
                if (sqlEx.Number == TimeoutExpired)
                {
                    retVal = true;
                }
                else
                {
                    // Number reflects only the first error, so the whole Errors collection is
                    // scanned for the timeout number as well.
                    foreach (SqlError error in sqlEx.Errors)
                    {
                        if (error.Number == TimeoutExpired)
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }

            return retVal;
        }

        internal override void UpdateState(ServiceState state, DateTimeOffset? date)
        {
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spADSS_UpdateState");
            // The state is sent as a byte. This command sets no timeout, so it uses the provider's
            // default.
            cmd.AddInParameter("state", DbType.Byte, 8, (byte)state);
            cmd.AddInParameter("date", DbType.DateTimeOffset, date);
            Provider.ExecuteNonQuery(cmd);
        }

        internal override int FindConflictsBeforeMerging(UniqueKeyProperty uniqueKey, DateTimeOffset lastSyncAt)
        {
            // Runs with the configured timeout. The unique key name and the last sync time decide
            // what the procedure compares.
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spADSS_FindConflictsBeforeMerging");
            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
            cmd.AddInParameter("adUniqueKey", DbType.String, 20, uniqueKey.ToString());
            cmd.AddInParameter("syncTime", DbType.DateTimeOffset, lastSyncAt);
            // conflicts is an output parameter; its value is read after the command has run.
            cmd.AddOutParameter("conflicts", DbType.Int32);
            Provider.ExecuteNonQuery(cmd);
            // The count is read from the command's parameter collection by name and returned as an
            // int.
            return ((IDataParameter)cmd.Parameters["conflicts"]).GetValue<int>();
        }

        internal override void ClearOldConflictingRows(int numberOfCyclesToStore)
        {
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spADSS_ClearOldConflictingRows");
            cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
            // numberOfCyclesToStore is passed to the procedure unchanged.
            cmd.AddInParameter("@numberOfCyclesToStore", DbType.Int32, numberOfCyclesToStore);
            Provider.ExecuteNonQuery(cmd);
        }
        #endregion
    }
}
