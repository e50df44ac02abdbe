namespace SelleZo.Sequence.Web.Services
{
	using System.Linq;
	using System.Xml.Linq;

	/// <summary>
	/// <see cref="System.Xml.XmlNode.Normalize"/> for <see cref="XDocument"/>: adjacent text nodes
	/// (text and CDATA) are merged into one, so documents read from differently split text save
	/// alike.
	/// </summary>
	internal static class XDocumentExtensions
	{
		internal static void Normalize(this XDocument document)
		{
			foreach (var element in document.Descendants().ToList())
			{
				XText previous = null;
				foreach (var node in element.Nodes().ToList())
				{
					var text = node as XText;
					if (text != null && previous != null)
					{
						previous.Value += text.Value;
						text.Remove();
					}
					else
					{
						previous = text != null && !(text is XCData) ? text : null;
					}
				}
			}
		}
	}
}
