using System.ComponentModel;

namespace SelleZo.Sequence.Data.Modeling;
using ComponentModel;
/// <summary>
/// Values are explicit and persisted numbers may depend on them; add new kinds at the end.
/// </summary>
public enum EntityTypeKind
{
	/// <summary>
	/// Description gives the display text, and BasicUIBrowsable marks the kinds offered in the
	/// basic designer.
	/// </summary>
	[Description("Text (String)")]
	[BasicUIBrowsable(true)]
	String = 0,
	[Description("True/False (Boolean)")]
	[BasicUIBrowsable(true)]
	Boolean = 1,
	Char = 2,
	/// <summary>
	/// Browsable(false) hides the unsigned and signed-byte kinds from property grids.
	/// </summary>
	[Browsable(false)]
	SByte = 3,
	Byte = 4,
	Int16 = 5,
	[Browsable(false)]
	UInt16 = 6,
	[Description("Whole Number (Int32)")]
	[BasicUIBrowsable(true)]
	Int32 = 7,
	[Browsable(false)]
	UInt32 = 8,
	[Description("Whole Number (Int64)")]
	[BasicUIBrowsable(true)]
	Int64 = 9,
	[Browsable(false)]
	UInt64 = 10,
	Single = 11,
	[Description("Double")]
	[BasicUIBrowsable(true)]
	Double = 12,
	Decimal = 13,
	[BasicUIBrowsable(true)]
	Date = 14,
	[BasicUIBrowsable(true)]
	[Description("Date and Time (Datetime)")]
	DateTime = 15,
	/// <summary>
	/// Labelled as Double in the UI, even though Decimal is a separate kind.
	/// </summary>
	[BasicUIBrowsable(true)]
	[Description("Currency (Double)")]
	Currency = 16,
	[BasicUIBrowsable(true)]
	[Description("Phone Number")]
	PhoneNumber = 17,
	[Description("Multiline Text (String)")]
	[BasicUIBrowsable(true)]
	MultilineText = 18,
	[BasicUIBrowsable(true)]
	[Description("Email")]
	EmailAddress = 19,
	[BasicUIBrowsable(true)]
	Password = 20,
	[BasicUIBrowsable(true)]
	[Description("Hyperlink")]
	Url = 21,
	[BasicUIBrowsable(true)]
	Guid = 22,
	Binary = 23,
	[BasicUIBrowsable(true)]
	Attachment = 24,
	/// <summary>
	/// Association with Query
	/// </summary> 
	[Browsable(false)]
	Query = 25,
	[BasicUIBrowsable(true)]
	[Description("List (Data Source Based)")]
	List = 26,
	[BasicUIBrowsable(true)]
	Time = 27,
	Xml = 28,
	/// <summary>
	/// The designer's table and form pages name these kinds too (an association to another
	/// entity, long and rich text, links, the string encodings, offsets and spans of time).
	/// </summary>
	[Browsable(false)]
	EntityReference = 29,
	[Browsable(false)]
	Text = 30,
	[Browsable(false)]
	RichText = 31,
	[Browsable(false)]
	WebLink = 32,
	[Browsable(false)]
	Custom = 33,
	[Browsable(false)]
	Name = 34,
	[Browsable(false)]
	Memo = 35,
	[Browsable(false)]
	DateTimeOffset = 36,
	[Browsable(false)]
	None = 37,
	[Browsable(false)]
	Utf8String = 38,
	[Browsable(false)]
	AnsiString = 39,
	[Browsable(false)]
	AnsiChars = 40,
	[Browsable(false)]
	TimeSpan = 41,
	[Browsable(false)]
	Unknown = 42,
	/// <summary>
	/// The data model designer (042) names an object and a set (an association to many) too.
	/// </summary>
	[Browsable(false)]
	Object = 43,
	[Browsable(false)]
	Set = 44,
	// The form UI generation's (048) kinds: formatted memo, ANSI text, enumerations by their
	// underlying type, a yes/no enumeration, a hyperlink and an association's value.
	[Browsable(false)]
	MemoFormatted = 45,
	[Browsable(false)]
	AnsiText = 46,
	[Browsable(false)]
	EnumByte = 47,
	[Browsable(false)]
	EnumInt16 = 48,
	[Browsable(false)]
	EnumInt32 = 49,
	[Browsable(false)]
	EnumInt64 = 50,
	[Browsable(false)]
	EnumBoolean = 51,
	[Browsable(false)]
	HyperLink = 52,
	[Browsable(false)]
	Value = 53
}
