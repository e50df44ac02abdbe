/*
 * Supplies TagInfo sets for markup autocompletion: the top-level tags, or the tags looked up by
 * tag name, path and load index.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Forms.Design.Intellisense
{
    public interface IAspAutoCompleteService
    {
        IEnumerable<TagInfo> GetTopLevelTagInfo();
        IEnumerable<TagInfo> GetTagInfoByTagName(string tagName, string[] path, int loadIndex);
    }
}
