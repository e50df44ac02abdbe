/*
 * Base class for providers that store directory data in a database. Initialize builds the
 * underlying DataProvider from configuration and must run before Provider is used, while the
 * abstract members leave the storage work to subclasses. GetPropertyValue turns one attribute of a
 * DirectoryEntry into a column-ready value, picking a conversion by the attribute's directory
 * syntax and joining multiple values with '|'. Group membership is read in ranged blocks through
 * GetGroupMembers. Each interface is implemented explicitly and forwards to an internal abstract
 * method, so a subclass writes one implementation that serves every interface.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.DirectoryServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Azure.ActiveDirectory.GraphClient;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.WindowsServices.ADSS.Providers;

namespace SelleZo.Sequence.WindowsServices.ADSS.Data
{
	public abstract class ADSynchronizationDataProvider : IADSynchronizationDataProvider, IDataProvider, IADSynchronizationDataProviderEx, IADBulkSynchronizationDataProvider, IAzureADBulkSynchronizationDataProvider, IADSynchronizationServiceStateDataProvider
	{
		/// <summary>
		/// Null until Initialize runs, so a subclass that reads Provider before then gets null.
		/// </summary>
		private DataProvider provider;

		/// <summary>
		/// Matches the part of a distinguished name after its first CN or OU component, which is
		/// the parent path: for "CN=Ann,OU=Sales,DC=corp,DC=local" the match is
		/// "OU=Sales,DC=corp,DC=local", because the lookbehind keeps the leading component out of
		/// the match.
		/// </summary>
		protected readonly Regex regExAdObjectLocation = new Regex(@"(?<=^(CN|OU)\s*=\s*.+\s*,)(\s*OU\s*=.+|\s*CN\s*=.+|\s*DC\s*=.+)");
		/// <summary>
		/// Matches a whole string that starts with DC= and contains a later ", DC=" component, such
		/// as "DC=corp,DC=local"; a string starting with OU or CN fails the anchor.
		/// </summary>
		protected readonly Regex regExDomain = new Regex(@"^DC\s*=.+,\s*DC\s*=\s*.+$");

		protected DataProvider Provider
		{
			get { return provider; }
		}

		/// <summary>
		/// Each call builds a new DataProvider from config through DataProviderFactory and replaces
		/// the previous one.
		/// </summary>
		public void Initialize(NameValueCollection config)
		{
			provider = DataProviderFactory.Create(config);
		}

        /// <summary>
        /// Forwards to the public Initialize, so both routes set the same provider.
        /// </summary>
        void IDataProvider.Initialize(NameValueCollection config)
        {
            this.Initialize(config);
        }

		/// <summary>
		/// Returns null when de lacks the attribute. objectGUID and group member lists are handled
		/// specially, every other attribute is converted by its AD syntax, and an unknown syntax
		/// throws NotSupportedException. Multi-valued attributes come back as one string with the
		/// values joined by '|'. Single-valued ones mostly keep a typed value: the ADSI object, a
		/// DateTime, a Guid or a byte[]. At the end, apostrophe replaces single quotes in name
		/// values.
		/// </summary>
		protected virtual object GetPropertyValue(ADProperty property, DirectoryEntry de, string apostrophe)
		{
			object propertyValue = null;
			StringBuilder propertyValueBuilder = null;

			if (!de.Properties.Contains(property.PropertyName))
			{
				return null;
			}

			if (property.PropertyName == "objectGUID")
			{
				// Takes the entry's Guid instead of the raw bytes, so the result is a Guid rather
				// than the hex text the byte formatting below would produce.
				propertyValue = de.Guid;
			}
			else if (de.SchemaClassName == "group" && property.PropertyName == "member")
			{
				// Membership can be larger than one read returns, so it is fetched range by range
				// rather than from de.Properties.
				propertyValue = GetGroupMembers(property, de);
			}
			else
			{
				switch (property.PropertyADSyntax)
				{
					case "AccessPointDN":
					case "CaseExactString":
					case "CaseIgnoreString":
					case "DirectoryString":
					case "DN":
					case "IA5String":
					case "NumericString":
					case "OID":
					case "PresentationAddress":
					case "PrintableString":
					case "Boolean":
					case "INTEGER":

						// A multi-valued attribute's Value is a collection when it holds several
						// values and the bare value when it holds one, so both shapes are handled:
						// "a","b","c" becomes "a|b|c" and a lone "a" stays "a".
						if (property.IsMultiValued)
						{
							if (de.Properties[property.PropertyName].Value is System.Collections.ICollection)
							{
								var data = (System.Collections.ICollection)de.Properties[property.PropertyName].Value;

								propertyValueBuilder = new StringBuilder();

								foreach (var value in data)
								{
									propertyValueBuilder.AppendFormat("{0}|", value);
								}

								if (propertyValueBuilder.Length > 0)
								{
									// Drops the trailing '|' left by the loop, turning "a|b|" into
									// "a|b"; an empty collection yields an empty string.
									propertyValueBuilder.Remove(propertyValueBuilder.Length - 1, 1);
								}
								propertyValue = propertyValueBuilder.ToString();
							}
							else
							{
								propertyValue = de.Properties[property.PropertyName].Value.ToString();
							}
						}
						else
						{
							// Single-valued attributes keep the type ADSI returned, such as a
							// string, bool or int.
							propertyValue = de.Properties[property.PropertyName].Value;
						}

						break;

					case "OctetString":
					case "SID":

						// Binary values are written as uppercase hex bytes without zero padding,
						// separated by ';', and successive values are separated by '|'. For
						// example, bytes 0x0A,0x01 give "A;1", and a second value of 0xFF,0x00
						// makes it "A;1|FF;0".
						if (de.Properties[property.PropertyName].Value is byte[][])
						{
							var data = (byte[][])de.Properties[property.PropertyName].Value;

							propertyValueBuilder = new StringBuilder();

							foreach (var item in data)
							{
								foreach (var value in item)
								{
									propertyValueBuilder.AppendFormat("{0:X};", value);
								}

								// Swaps this value's trailing ';' for '|'. An empty value leaves
								// the builder unchanged, because it removes and then re-adds the
								// same '|'.
								if (propertyValueBuilder.Length > 0)
								{
									propertyValueBuilder.Remove(propertyValueBuilder.Length - 1, 1);
									propertyValueBuilder.Append("|");
								}
							}

							if (propertyValueBuilder.Length > 0)
							{
								propertyValueBuilder.Remove(propertyValueBuilder.Length - 1, 1);
							}
							propertyValue = propertyValueBuilder.ToString();
						}
						else if (de.Properties[property.PropertyName].Value is object[])
						{
							var data = (object[])de.Properties[property.PropertyName].Value;

							propertyValueBuilder = new StringBuilder();

							foreach (byte[] item in data)
							{
								foreach (var value in item)
								{
									propertyValueBuilder.AppendFormat("{0:X};", value);
								}

								if (propertyValueBuilder.Length > 0)
								{
									propertyValueBuilder.Remove(propertyValueBuilder.Length - 1, 1);
									propertyValueBuilder.Append("|");
								}
							}

							if (propertyValueBuilder.Length > 0)
							{
								propertyValueBuilder.Remove(propertyValueBuilder.Length - 1, 1);
							}
							propertyValue = propertyValueBuilder.ToString();
						}
						else
						{
							propertyValueBuilder = new StringBuilder();

							var data = (byte[])de.Properties[property.PropertyName].Value;

							foreach (var value in data)
							{
								propertyValueBuilder.AppendFormat("{0:X};", value);
							}

							if (propertyValueBuilder.Length > 0)
							{
								propertyValueBuilder.Remove(propertyValueBuilder.Length - 1, 1);
							}
							propertyValue = propertyValueBuilder.ToString();
						}
						break;

					case "GeneralizedTime":
					case "UTCTime":

						// Multi-valued times are formatted as "yyyy-MM-dd HH:mm:ss" and joined
						// with '|', while a single-valued attribute keeps the DateTime itself.
						if (property.IsMultiValued)
						{
							if (de.Properties[property.PropertyName].Value is System.Collections.ICollection)
							{
								var data = (System.Collections.ICollection)de.Properties[property.PropertyName].Value;

								propertyValueBuilder = new StringBuilder();

								foreach (DateTime date in data)
								{
									propertyValueBuilder.AppendFormat("{0:yyyy-MM-dd HH:mm:ss}|", date);
								}

								if (propertyValueBuilder.Length > 0)
								{
									propertyValueBuilder.Remove(propertyValueBuilder.Length - 1, 1);
								}
								propertyValue = propertyValueBuilder.ToString();
							}
							else
							{
								DateTime date = (DateTime)de.Properties[property.PropertyName].Value;
								propertyValue = date.ToString("yyyy-MM-dd HH:mm:ss");
							}
						}
						else
						{
							propertyValue = (DateTime)de.Properties[property.PropertyName].Value;
						}

						break;

					// Only the binary half of each value is kept and read as a Guid, which needs
					// exactly 16 bytes or the Guid constructor throws. Null entries are skipped
					// and the DN half is dropped.
					case "DNWithBinary":
					case "ORName":

						if (property.IsMultiValued)
						{
							if (de.Properties[property.PropertyName].Value is System.Collections.ICollection)
							{
								var data = (System.Collections.ICollection)de.Properties[property.PropertyName].Value;

								propertyValueBuilder = new StringBuilder();

								foreach (ActiveDs.IADsDNWithBinary item in data)
								{
									if (item != null)
									{
										var guid = new Guid((byte[])item.BinaryValue);

										propertyValueBuilder.AppendFormat("{0}|", guid);
									}
								}

								if (propertyValueBuilder.Length > 0)
								{
									propertyValueBuilder.Remove(propertyValueBuilder.Length - 1, 1);
								}
								propertyValue = propertyValueBuilder.ToString();
							}
							else
							{
								var data = (ActiveDs.IADsDNWithBinary)de.Properties[property.PropertyName].Value;

								if (data != null)
								{
									var guid = new Guid((byte[])data.BinaryValue);
									propertyValue = guid.ToString();
								}
							}
						}
						else
						{
							var data = (ActiveDs.IADsDNWithBinary)de.Properties[property.PropertyName].Value;

							if (data != null)
							{
								// The single-valued case keeps a Guid object, while the
								// multi-valued branches above return its string form.
								propertyValue = new Guid((byte[])data.BinaryValue);
							}
						}

						break;

					// Keeps only the string half of each value and drops the DN; null entries are
					// skipped.
					case "DNWithString":

						if (property.IsMultiValued)
						{
							if (de.Properties[property.PropertyName].Value is System.Collections.ICollection)
							{
								var data = (System.Collections.ICollection)de.Properties[property.PropertyName].Value;

								propertyValueBuilder = new StringBuilder();

								foreach (ActiveDs.IADsDNWithString item in data)
								{
									if (item != null)
									{
										propertyValueBuilder.AppendFormat("{0}|", item.StringValue);
									}
								}

								if (propertyValueBuilder.Length > 0)
								{
									propertyValueBuilder.Remove(propertyValueBuilder.Length - 1, 1);
								}
								propertyValue = propertyValueBuilder.ToString();
							}
							else
							{
								var data = (ActiveDs.IADsDNWithString)de.Properties[property.PropertyName].Value;

								if (data != null)
								{
									propertyValue = data.StringValue;
								}
							}
						}
						else
						{
							var data = (ActiveDs.IADsDNWithString)de.Properties[property.PropertyName].Value;

							if (data != null)
							{
								propertyValue = data.StringValue;
							}
						}

						break;

					// Large integers, including Interval attributes, are read as Windows file
					// times and converted to UTC dates.
					case "INTEGER8":
					case "Interval":

						if (property.IsMultiValued)
						{
							if (de.Properties[property.PropertyName].Value is System.Collections.ICollection)
							{
								var data = (System.Collections.ICollection)de.Properties[property.PropertyName].Value;

								propertyValueBuilder = new StringBuilder();

								foreach (ActiveDs.IADsLargeInteger item in data)
								{
									if (item != null)
									{
										// Joins the two 32-bit halves. Casting LowPart to uint
										// stops a negative low half from being sign-extended, so
										// HighPart 1 and LowPart -1 give 4294967296 + 4294967295 =
										// 8589934591.
										var fileTime = ((long)item.HighPart << 32) + (uint)item.LowPart;

										// Values outside 0..DateTime.MaxValue.Ticks, such as
										// negatives or Int64.MaxValue, are skipped and add nothing
										// to the joined string.
										if (fileTime >= DateTime.MinValue.Ticks &&
											fileTime <= DateTime.MaxValue.Ticks)
										{
											var date = DateTime.FromFileTimeUtc(fileTime);
											propertyValueBuilder.AppendFormat("{0:yyyy-MM-dd HH:mm:ss}|", date);
										}
									}
								}

								if (propertyValueBuilder.Length > 0)
								{
									propertyValueBuilder.Remove(propertyValueBuilder.Length - 1, 1);
								}
								propertyValue = propertyValueBuilder.ToString();
							}
							else
							{
								var data = (ActiveDs.IADsLargeInteger)de.Properties[property.PropertyName].Value;

								if (data != null)
								{
									var fileTime = ((long)data.HighPart << 32) + (uint)data.LowPart;

									// In this branch an out-of-range value leaves the result null.
									if (fileTime >= DateTime.MinValue.Ticks &&
									   fileTime <= DateTime.MaxValue.Ticks)
									{
										var date = DateTime.FromFileTimeUtc(fileTime);
										propertyValue = date.ToString("yyyy-MM-dd HH:mm:ss");
									}
								}
							}
						}
						else
						{
							var data = (ActiveDs.IADsLargeInteger)de.Properties[property.PropertyName].Value;

							if (data != null)
							{
								var fileTime = ((long)data.HighPart << 32) + (uint)data.LowPart;

								if (fileTime >= DateTime.MinValue.Ticks &&
								   fileTime <= DateTime.MaxValue.Ticks)
								{
									propertyValue = DateTime.FromFileTimeUtc(fileTime);
								}
							}
						}

						break;

					// Security descriptors are first converted to raw binary through
					// ADsSecurityUtility. In the collection branch each descriptor becomes hex
					// bytes joined by ';', and the descriptors are joined by '|'.
					case "ObjectSecurityDescriptor":

						if (property.IsMultiValued)
						{
							if (de.Properties[property.PropertyName].Value is System.Collections.ICollection)
							{
								var data = (System.Collections.ICollection)de.Properties[property.PropertyName].Value;

								propertyValueBuilder = new StringBuilder();

								foreach (ActiveDs.IADsSecurityDescriptor item in data)
								{
									if (item != null)
									{
										var securityUtility = new ActiveDs.ADsSecurityUtilityClass();

										var bytes = (byte[])securityUtility.ConvertSecurityDescriptor(item, (int)ActiveDs.ADS_SD_FORMAT_ENUM.ADS_SD_FORMAT_IID, (int)ActiveDs.ADS_SD_FORMAT_ENUM.ADS_SD_FORMAT_RAW);

										for (int i = 0; i < bytes.Length; i++)
										{
											var value = bytes[i];
											propertyValueBuilder.AppendFormat("{0:X};", value);
										}

										// Turns this descriptor's trailing ';' into the '|' that
										// separates it from the next one.
										if (propertyValueBuilder.Length > 0)
										{
											propertyValueBuilder.Remove(propertyValueBuilder.Length - 1, 1);
											propertyValueBuilder.Append("|");
										}
									}
								}

								if (propertyValueBuilder.Length > 0)
								{
									propertyValueBuilder.Remove(propertyValueBuilder.Length - 1, 1);
								}
								propertyValue = propertyValueBuilder.ToString();
							}
							else
							{
								var data = (ActiveDs.IADsSecurityDescriptor)de.Properties[property.PropertyName].Value;

								if (data != null)
								{
									var securityUtility = new ActiveDs.ADsSecurityUtilityClass();

									var bytes = (byte[])securityUtility.ConvertSecurityDescriptor(data, (int)ActiveDs.ADS_SD_FORMAT_ENUM.ADS_SD_FORMAT_IID, (int)ActiveDs.ADS_SD_FORMAT_ENUM.ADS_SD_FORMAT_RAW);

									propertyValueBuilder = new StringBuilder();

									for (int i = 0; i < bytes.Length; i++)
									{
										var value = bytes[i];
										propertyValueBuilder.AppendFormat("{0};", value);
									}

									if (propertyValueBuilder.Length > 0)
									{
										propertyValueBuilder.Remove(propertyValueBuilder.Length - 1, 1);
									}
									propertyValue = propertyValueBuilder.ToString();
								}
							}
						}
						else
						{
							var data = (ActiveDs.IADsSecurityDescriptor)de.Properties[property.PropertyName].Value;

							if (data != null)
							{
								var securityUtility = new ActiveDs.ADsSecurityUtilityClass();

								// A single-valued descriptor is returned as the raw byte array
								// itself, not as text.
								propertyValue = (byte[])securityUtility.ConvertSecurityDescriptor(data, (int)ActiveDs.ADS_SD_FORMAT_ENUM.ADS_SD_FORMAT_IID, (int)ActiveDs.ADS_SD_FORMAT_ENUM.ADS_SD_FORMAT_RAW);
							}
						}

						break;

					default:
						// Any syntax not listed above fails the whole read instead of returning
						// null.
						throw new NotSupportedException(string.Format("Active Directory syntax '{0}' is not currently supported.", property.PropertyADSyntax));
				}
			}

			// Quotes are replaced only in organization names and in user given names and surnames,
			// and the value becomes a string: with apostrophe "''", a name "A'B" becomes "A''B".
			if (propertyValue != null)
			{
				if ((property.ClassType == ADClassType.Organization && property.PropertyName == "name") ||
				    (property.ClassType == ADClassType.User &&
				     (property.PropertyName == "givenName" || property.PropertyName == "sn")))
				{
					propertyValue = propertyValue.ToString().Replace("'", apostrophe);
				}
			}

			return propertyValue;
		}

		/// <summary>
		/// Reads a group's member attribute through ranged retrieval and returns all member DNs
		/// joined by '|'. It asks for fixed blocks of 1000 as long as the server answers under the
		/// exact range name requested. At the first mismatch it switches to open-ended
		/// "member;range=N-*" requests, and it stops when one of those is answered under its own
		/// name. For 1500 members: 0-999 returns 1000 DNs; 1000-1999 comes back as "1000-*", which
		/// does not match the name asked for; the next pass asks for "1000-*", appends the last 500
		/// and ends.
		/// </summary>
		protected virtual object GetGroupMembers(ADProperty property, DirectoryEntry de)
		{
			// The search is rooted at the group entry, and each pass reads only the requested
			// range attribute from the first match.
			var deSearcher = new DirectorySearcher(de);

			// Each fixed request spans maxValue values, from lower to lower + 999.
			uint maxValue = 1000;
			uint currentLowerLimitNumberValue = 0;
			uint currentUpperLimitNumberValue = currentLowerLimitNumberValue + (maxValue - 1);

			// rangeTrieval is false during fixed blocks and true once requests become open-ended.
			// membersToRetrieved is set only when an open-ended request is answered under its own
			// name, and that ends the loop.
			var rangeTrieval = false;
			var membersToRetrieved = false;

			string currentMemberAttribute;
			var propValueMember = new StringBuilder();

			deSearcher.Filter = "(|(objectClass=user)(objectClass=group))";

			do
			{
				if (!rangeTrieval)
				{
					currentMemberAttribute = string.Format("member;range={0}-{1}", currentLowerLimitNumberValue, currentUpperLimitNumberValue);
				}
				else
				{
					currentMemberAttribute = string.Format("member;range={0}-*", currentLowerLimitNumberValue);
				}

				// Cleared on each pass so the searcher loads just the current range attribute.
				deSearcher.PropertiesToLoad.Clear();
				deSearcher.PropertiesToLoad.Add(currentMemberAttribute);

				var memberDE = deSearcher.FindOne();

				if (memberDE.Properties.Contains(currentMemberAttribute))
				{
					foreach (var item in memberDE.Properties[currentMemberAttribute])
					{
						propValueMember.AppendFormat("{0}|", item);
					}

					// Only the final, open-ended block strips the trailing '|'; fixed blocks leave
					// it in place as the separator before the next block.
					if (rangeTrieval)
					{
						if (propValueMember.Length > 0)
						{
							propValueMember.Remove(propValueMember.Length - 1, 1);
						}

						membersToRetrieved = true;
					}
				}
				else
				{
					// The server may answer the open-ended request with a block no larger than
					// its range limit, e.g. "member;range=0-499"; that block is taken and the next
					// pass asks for the rest from its end.
					foreach (string returnedMemberAttribute in memberDE.Properties.PropertyNames)
					{
						if (rangeTrieval && returnedMemberAttribute.StartsWith("member;range=", StringComparison.OrdinalIgnoreCase))
						{
							foreach (var item in memberDE.Properties[returnedMemberAttribute])
							{
								propValueMember.AppendFormat("{0}|", item);
							}

							// Parses the number after '-' as the last index received, so
							// "member;range=0-499" sets the next start to 500.
							currentLowerLimitNumberValue = uint.Parse(returnedMemberAttribute.Substring(returnedMemberAttribute.IndexOf('-') + 1)) + 1;
						}
					}

					// On the first mismatch the foreach above adds nothing, because rangeTrieval
					// was still false, so that response's values are fetched again by the next
					// open-ended request.
					rangeTrieval = true;
				}

				// Advances the fixed window by one block, so 0-999 becomes 1000-1999.
				if (!rangeTrieval)
				{
					currentLowerLimitNumberValue = currentUpperLimitNumberValue + 1;
					currentUpperLimitNumberValue = currentLowerLimitNumberValue + (maxValue - 1);
				}
			} while (!membersToRetrieved);

			return propValueMember.ToString();
		}

		public bool UseTombstonesToDetectDeletedObjects { get; set; }

		#region IADSynchronizationDataProviderEx Members

		/// <summary>
		/// Explicit interface members forward to the internal abstract methods below, so a subclass
		/// implements each operation once and it is reached through every interface that declares
		/// it.
		/// </summary>
		void IADSynchronizationDataProviderEx.DeleteUser(Guid objectGuid, int filterId)
		{
			DeleteUser(objectGuid, filterId);
		}

		void IADSynchronizationDataProviderEx.DeleteUser(string domain, string username, int filterId)
		{
			DeleteUser(domain, username, filterId);
		}

		void IADSynchronizationDataProviderEx.DeleteOrganizationUnit(Guid objectGuid, int filterId)
		{
			DeleteOrganizationUnit(objectGuid, filterId);
		}

		void IADSynchronizationDataProviderEx.DeleteGroup(Guid objectGuid, int filterId)
		{
			DeleteGroup(objectGuid, filterId);
		}

		#endregion

		#region IADBulkSynchronizationDataProvider Members

		/// <summary>
		/// Bulk-synchronization members forward the same way to their internal abstract
		/// counterparts.
		/// </summary>
		DataSet IADBulkSynchronizationDataProvider.GenerateHelperDataTables()
		{
			return GenerateHelperDataTables();
		}

		void IADBulkSynchronizationDataProvider.ClearHelperTables()
		{
			ClearHelperTables();
		}

		void IADBulkSynchronizationDataProvider.FillDataRow(DataRow row, IEnumerable<ADProperty> properties, DirectoryEntry de)
		{
			FillDataRow(row, properties, de);
		}

		void IADBulkSynchronizationDataProvider.BulkCopyTable(string tableName, DataTable table, IEnumerable<ADProperty> properties)
		{
			BulkCopyTable(tableName, table, properties);
		}

		void IADBulkSynchronizationDataProvider.MergeEmployees(UniqueKeyProperty uniqueKey)
		{
			MergeEmployees(uniqueKey);
		}

		void IADBulkSynchronizationDataProvider.MergeOrganizations()
		{
			MergeOrganizations();
		}

		bool IADBulkSynchronizationDataProvider.CheckedIfSqlTimeoutException(Exception ex)
		{
			return CheckedIfSqlTimeoutException(ex);
		}

		int IADBulkSynchronizationDataProvider.FindConflictsBeforeMerging(UniqueKeyProperty uniqueKey, DateTimeOffset lastSyncAt)
		{
			return FindConflictsBeforeMerging(uniqueKey, lastSyncAt);
		}

		void IADBulkSynchronizationDataProvider.ClearOldConflictingRows(int numberOfCyclesToStore)
		{
			ClearOldConflictingRows(numberOfCyclesToStore);
		}

		#endregion

		#region IAzureADBulkSynchronizationDataProvider Members

		/// <summary>
		/// Azure overload of FillDataRow, told apart from the DirectoryEntry one by its tenantId
		/// and IDirectoryObject parameters.
		/// </summary>
		void IAzureADBulkSynchronizationDataProvider.FillDataRow(DataRow row, IEnumerable<ADProperty> properties, Guid tenantId, IDirectoryObject directoryObject)
		{
			FillDataRow(row, properties, tenantId, directoryObject);
		}

		#endregion

		#region IADSynchronizationServiceStateDataProvider Members

		void IADSynchronizationServiceStateDataProvider.UpdateState(ServiceState state, DateTimeOffset? date)
		{
			UpdateState(state, date);
		}

		#endregion

		public abstract void GetADFiltersAndProperties(IList<ADFilter> filters, IList<ADProperty> properties);

		public abstract void DeleteTemporaryTables(int filterId);

		public abstract void UpdateLastSyncAt(int filterId, DateTime lastSyncAt);

		public abstract void HandleUser(List<ADProperty> properties, DirectoryEntry de, ADFilter filter, string domain, UniqueKeyProperty uniqueKey, string apostrophe);

		public abstract void HandleGroup(List<ADProperty> properties, DirectoryEntry de, ADFilter filter, UniqueKeyProperty uniqueKey, string apostrophe);

		public abstract void HandleOrganization(List<ADProperty> properties, DirectoryEntry de, ADFilter filter, UniqueKeyProperty uniqueKey, string apostrophe);

		public abstract void ExecuteDeleteQuery(int filterId, UniqueKeyProperty uniqueKey);

		public abstract void HandleBulkGroupMembershipUpdate();

		public abstract void ClearGroupMembershipHelper();

		/// <summary>
		/// Receives the same apostrophe argument that GetPropertyValue uses for quote replacement.
		/// </summary>
		protected abstract DbParameter CreateDbParameter(ADProperty property, DirectoryEntry de, string apostrophe);

		/// <summary>
		/// Internal abstract targets of the explicit interface members above, implemented by
		/// subclasses.
		/// </summary>
		internal abstract void DeleteUser(Guid objectGuid, int filterId);

		internal abstract void DeleteUser(string domain, string username, int filterId);

		internal abstract void DeleteOrganizationUnit(Guid objectGuid, int filterId);

		internal abstract void DeleteGroup(Guid objectGuid, int filterId);

		internal abstract DataSet GenerateHelperDataTables();

		internal abstract void ClearHelperTables();

		internal abstract void FillDataRow(DataRow row, IEnumerable<ADProperty> properties, DirectoryEntry de);

		internal abstract void BulkCopyTable(string tableName, DataTable table, IEnumerable<ADProperty> properties);

		internal abstract void MergeEmployees(UniqueKeyProperty uniqueKey);

		internal abstract void MergeOrganizations();

		internal abstract bool CheckedIfSqlTimeoutException(Exception ex);

		internal abstract int FindConflictsBeforeMerging(UniqueKeyProperty uniqueKey, DateTimeOffset lastSyncAt);

		internal abstract void ClearOldConflictingRows(int numberOfCyclesToStore);

		internal abstract void FillDataRow(DataRow row, IEnumerable<ADProperty> properties, Guid tenantId, IDirectoryObject directoryObject);

		internal abstract void UpdateState(ServiceState state, DateTimeOffset? date);
	}
}
