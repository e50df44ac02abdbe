/*
 * Five definition kinds stored as a byte, numbered 0 to 4.
 */
using SelleZo.Sequence.SAPConnector.Utility;
using System.Web;

namespace SelleZo.Sequence.SAPConnector.Models
{
	enum DefinitionType : byte { Function, Table, IDoc, Query, BWCube }
}
