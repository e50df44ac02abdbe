/*
 * Lets an activity expose its Form and build a FormDataSource from caller-supplied arguments.
 */
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Activities
{
	public interface IFormActivity
	{
		Form Form { get; }
		FormDataSource GetFormDataSource(params object[] args);
	}
}
