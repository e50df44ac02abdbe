namespace SelleZo.Sequence.Client.Models
{
	/// <summary>
	/// A stage of the workflow in the stage bar; Selected marks the stage the instance is in.
	/// </summary>
	public class StageData
	{
		public string Name { get; set; }

		public bool Selected { get; set; }
	}
}
