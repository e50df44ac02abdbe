/*
 * Fields shared by every breakpoint kind: its id, a linked Guid and a user id.
 */
namespace SelleZo.Sequence.Diagnostics
{
	public abstract class BreakPoint
    {
        public int Id { get; set; }
        public System.Guid LinkId { get; set; }
        public int UserId { get; set; }
    }
}
