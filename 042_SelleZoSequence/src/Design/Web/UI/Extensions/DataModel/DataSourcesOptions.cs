/*
 * Typed wrapper over a modal dialog's query string for the data source dialogs. Each property
 * reads and writes one short key in the inherited QueryString. String properties remove their key
 * when set to null or empty, and flags are stored as "1" or left out.
 * DefiningAssociationKeysWizard builds an instance from the request's URL query to read the same
 * values back.
 */
using System;
using System.Collections.Generic;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel {
	[Serializable]
	public class DataSourcesOptions : ShowModalDialogOptions
	{
		/// <summary>
		/// Sizes the dialog to 780 by 540 pixels with no scrolling or status bar; the query is
		/// handed to the base, which the properties then read through QueryString.
		/// </summary>
		public DataSourcesOptions(Control owner, string query) : base(owner, query)
		{
			this.Width = Unit.Pixel(780);
			this.Height = Unit.Pixel(540);
			this.Scrollable = false;
			this.ShowStatusBar = false;
			this.ShowStatusBar = false;
		}

		public const string QueryNameKey = "q";

		/// <summary>
		/// Setting null or empty removes "q" instead of storing an empty value, so an unset name
		/// and a cleared one look the same when read back.
		/// </summary>
		public string QueryName
		{
			get { return QueryString[QueryNameKey]; ; }
			set
			{
				if (!String.IsNullOrEmpty(value)) 
				{
					QueryString[QueryNameKey] = value;
				} else {
					QueryString.Remove(QueryNameKey);
				}
			}
		}

		public const string EntityTypeNameKey = "et";

		public string EntityTypeName
		{
			get { return QueryString[DataSourcesOptions.EntityTypeNameKey]; ; }
			set
			{
				if (!String.IsNullOrEmpty(value))
				{
					QueryString[DataSourcesOptions.EntityTypeNameKey] = value;
				}
				else
				{
					QueryString.Remove(DataSourcesOptions.EntityTypeNameKey);
				}
			}
		}

		public const string PropertyNameKey = "p";

		public string PropertyName
		{
			get { return QueryString[PropertyNameKey]; }
			set
			{
				if (!String.IsNullOrEmpty(value))
				{
					QueryString[PropertyNameKey] = value;
				}
				else
				{
					QueryString.Remove(PropertyNameKey);
				}
			}
		}

		public const string ReferencePathKey = "rp";

		public string ReferencePath
		{
			get { return QueryString[ReferencePathKey]; }
			set
			{
				if (!String.IsNullOrEmpty(value))
				{
					QueryString[ReferencePathKey] = value;
				}
				else
				{
					QueryString.Remove(ReferencePathKey);
				}
			}
		}

		public const string IsNewKey = "isnew";

		/// <summary>
		/// The flag is true only when the stored value is exactly "1"; setting false removes the
		/// key, so any other value, such as "true", reads as false.
		/// </summary>
		public bool IsNew
		{
			get { return QueryString[IsNewKey] == "1"; ; }
			set
			{
				if (value)
				{
					QueryString[IsNewKey] = "1";
				}
				else
				{
					QueryString.Remove(IsNewKey);
				}
			}
		}

		public const string IsNewQueryOnlyKey = "isnewqueryonly";

		public bool IsNewQueryOnly
		{
			get { return QueryString[DataSourcesOptions.IsNewQueryOnlyKey] == "1"; ; }
			set
			{
				if (value)
				{
					QueryString[DataSourcesOptions.IsNewQueryOnlyKey] = "1";
				}
				else
				{
					QueryString.Remove(DataSourcesOptions.IsNewQueryOnlyKey);
				}
			}
		}

		public const string IsReadOnlyNewKey = "isread";

		/// <summary>
		/// Uses IsReadOnlyNewKey ("isread") with the same "1"-or-absent encoding as the other
		/// flags.
		/// </summary>
		public bool IsReadOnly
		{
			get { return QueryString[IsReadOnlyNewKey] == "1"; ; }
			set
			{
				if (value)
				{
					QueryString[IsReadOnlyNewKey] = "1";
				}
				else
				{
					QueryString.Remove(IsReadOnlyNewKey);
				}
			}
		}

		public const string IsExternalNewKey = "isext";

		public bool IsExternal
		{
			get { return QueryString[IsExternalNewKey] == "1"; ; }
			set
			{
				if (value)
				{
					QueryString[IsExternalNewKey] = "1";
				}
				else
				{
					QueryString.Remove(IsExternalNewKey);
				}
			}
		}

		public const string EntityModelClientNameKey = "cn";

		/// <summary>
		/// Same rule as the other strings: an empty name removes "cn" from the query string.
		/// </summary>
		public string EntityModelClientName
		{
			get { return QueryString[DataSourcesOptions.EntityModelClientNameKey]; }
			set
			{
				if (!String.IsNullOrEmpty(value))
				{
					QueryString[DataSourcesOptions.EntityModelClientNameKey] = value;
				}
				else
				{
					QueryString.Remove(DataSourcesOptions.EntityModelClientNameKey);
				}
			}
		}
	}
}
