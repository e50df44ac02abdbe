/*
 * Holds one role assignment record: a user, a title and a group-manager flag.
 */
namespace SelleZo.Sequence.Obs {
    public class RoleAssignment {
        public int TitleId { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public bool IsGroupManager { get; set; }
        public int UserId { get; set; }
    }
}
