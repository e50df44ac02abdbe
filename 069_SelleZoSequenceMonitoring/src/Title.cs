using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;


namespace SelleZo.Sequence.Monitoring
{
	///<summary>
	/// Title text of an item in a specific language
	///</summary>
	[Serializable()]
	public class Title: Base<Title>
	{
		private string text;

		private Int32 language;

		/// <summary>
		/// Internal so that titles are only created through TitleList.Add, which enforces one title
		/// per language.
		/// </summary>
		internal Title(string text, Int32 language)
		{
			Text = text;
			LanguageId=language;
		}

		///<summary>
		///Title text
		///</summary>
		public string Text
		{
			get
			{
				return text;
			}
			internal set
			{
				// The change is raised before the new value is stored, so handlers still see the
				// old text.
				OnChange(null);
				text = value;
			}
		}

		///<summary>
		///Language of the title
		///</summary>
		public Int32 LanguageId
		{
			get
			{
				return language;
			}
			set
			{
				// Setting the language directly bypasses the duplicate check done by
				// TitleList.SetLanguage and UpdateTitle.
				OnChange(null);
				language = value;
			}
		}

		/// <summary>
		/// Titles order by language id only, so list.Min() in GetTitleByLanguage returns the title
		/// with the lowest language id.
		/// </summary>
		public override int CompareTo(Title title)
		{
			return LanguageId.CompareTo(title.LanguageId);
		}
	}

	///<summary>
	///Collection of Titles in different languages
	///</summary>
	[Serializable()]
	public class TitleList: BaseList<Title>
	{
		/// <summary>
		/// Holds the language searched for by FindByLanguage, because the Predicate passed to
		/// list.Find takes no extra argument.
		/// </summary>
		private int lang;

		internal TitleList(string xmlString)
		{
			LoadList(xmlString);
		}

		///<summary>
		///Adds a Title for a language that is not yet present in the collection
		///</summary>
		///<param name="text">Text of Title</param>
		///<param name="language">Language of Title</param>
		///<returns>True or False if the insertion was successfull</returns>
		public bool Add(string text, int language)
		{
			// Adds only when the language is absent; a duplicate language leaves the list
			// unchanged and returns false.
			if (!CheckIfExist(language))
			{
				Title title = new Title(text, language);
				// Forwards the title's own changes to the list so editing a title also marks the
				// list as changed.
				title.OnChanged += new EventHandler<EventArgs>(ChangeProp);
				OnChange(null);
				list.Add(title);
				return true;
			}

			return false;
		}

		public override Title this[int language]
		{
			// Returns null when no title has that language, so callers must check before using the
			// result.
			get { lang = language; return list.Find(FindByLanguage);}
		}

		///<summary>
		///Gets a Title by its language
		///</summary>
		///<param name="language"> Language of Title</param>
		///<returns>Title of specific Item</returns>
		public Title GetTitleByLanguage(int language)
		{
			if (Count > 0)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].LanguageId == language)
					{
						return list[i];
					}
				}

				// Falls back to the title with the lowest language id when the requested language
				// is missing; null is returned only when the list is empty.
				return list.Min();
			}

			return null;
		}
		///<summary>
		///Updates the text and language of the Title, unless another Title already has the new language
		///</summary>
		///<param name="prevLanguage">Original language of the Title</param>
		///<param name="newLanguage">Updated Title language</param>
		///<param name="text">Updated Title text</param>
		///<returns>True or False if the operation was successfull</returns> 
		public bool UpdateTitle(int prevLanguage, int newLanguage, string text)
		{
			// The previous language is excluded, so keeping the same language counts as no
			// conflict.
			if (!CheckIfExist(newLanguage, prevLanguage))
			{
				// If prevLanguage is not in the list, the indexer returns null and this line
				// throws NullReferenceException.
				this[prevLanguage].Text = text;
				// The language is changed after the text because the indexer looks the title up by
				// prevLanguage.
				this[prevLanguage].LanguageId = newLanguage;
				return true;
			}

			return false;
		}

		public bool SetLanguage(int prevLanguage, int newLanguage)
		{
			if (!CheckIfExist(newLanguage, prevLanguage))
			{
				this[prevLanguage].LanguageId = newLanguage;
				return true;
			}

			return false;
		}

		///<summary>
		///Check if a Title is already present in the collection, based on the id of language
		///</summary>
		///<param name="idLanguage">Title language</param>
		///<param name="prevLanguage">Language that is not counted</param>
		///<returns>True or False if item is already present</returns> 
		private bool CheckIfExist(int idLanguage, int prevLanguage)
		{
			// Passing -1 as prevLanguage excludes nothing when no language should be skipped.
			return list.Exists(title => title.LanguageId == idLanguage && title.LanguageId != prevLanguage);
		}

		private bool CheckIfExist(int idLanguage)
		{
			return CheckIfExist(idLanguage, -1);
		}

		//Loads all titles
		private void LoadList(string xmlTitle)
		{
			XmlDocument docTitle = new XmlDocument();
			// Expects a root element whose children each hold a Language and a Text element; a
			// missing child makes SelectSingleNode return null and this throws.
			docTitle.LoadXml(xmlTitle);
			XmlNode root = docTitle.FirstChild;

			for (int i = 0; i < root.ChildNodes.Count; i++)
			{
				int lang;
				// An unparsable language becomes 0, and later titles with an already loaded
				// language are dropped by Add.
				Int32.TryParse(root.ChildNodes[i].SelectSingleNode("Language").InnerText, out lang);

				this.Add(root.ChildNodes[i].SelectSingleNode("Text").InnerText, lang);
			}
		}

		private bool FindByLanguage(Title title)
		{
			return title.LanguageId == lang;
		}

		internal string CreateXmlString()
		{
			// The order of these names must match the order of values added to each field list
			// below.
			string[] titleAtt = new[] { "Text", "Language" };
			List<List<string>> titleVal = new List<List<string>>();

			for (int i = 0; i < list.Count; i++)
			{
				List<string> field = new List<string>();
				field.Add(list[i].Text);
				field.Add(list[i].LanguageId.ToString());
				titleVal.Add(field);
			}

			return Util.CreateXml("Titles", "Title", titleAtt, titleVal);
		}
	}
}
