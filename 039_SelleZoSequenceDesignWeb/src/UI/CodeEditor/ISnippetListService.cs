/*
 * Declares a service that supplies code snippet lists and language info per language name, along
 * with its virtual path and a timestamp.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using SelleZo.Sequence.ComponentModel.Settings;

namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
	public interface ISnippetListService
	{
		SnippetLanguageInfo GetLanguageInfo(string language);
		IDictionary<string, SnippetInfo> GetSnippetList(string language);
		string VirtualPath { get; }
		DateTime Timestamp { get; }
	}
}
