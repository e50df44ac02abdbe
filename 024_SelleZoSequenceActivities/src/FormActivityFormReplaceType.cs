namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// How FormActivity.ReplaceForm gets the activity's new form: a new empty form, a duplicate of
	/// the given form, or the given form itself.
	/// </summary>
	public enum FormActivityFormReplaceType
	{
		NewForm,
		Duplicate,
		UseExisting,
	}
}
