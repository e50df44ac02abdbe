using System.Runtime.CompilerServices;

// Part 078 (SelleZo.Sequence.Web) puts its own security context stores in place: it derives from
// SecurityContextStore and overrides its internal members.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Web")]
