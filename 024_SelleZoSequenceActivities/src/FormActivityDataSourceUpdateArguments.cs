/*
 * Update arguments that carry the form data plus a read-only SetCompleted flag, which stays false
 * unless the two-argument constructor passes true.
 */
using SelleZo.Sequence.Activities.Locale;
using SelleZo.Sequence.Activities.Utility;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Activities
{
	public class FormActivityDataSourceUpdateArguments : FormDataSourceUpdateArguments
	{
		private bool setCompleted;

		public FormActivityDataSourceUpdateArguments(FormInstance data)
			: this(data, false)
		{
		}

		public FormActivityDataSourceUpdateArguments(FormInstance data, bool setCompleted)
			: base(data)
		{
	 		this.setCompleted = setCompleted;
		}

		public bool SetCompleted
		{
			get { return this.setCompleted; }
		}
	}
}
