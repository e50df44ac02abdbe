// The solution deployment (SelleZo.Sequence.Deployment) upgrades a hot operation solution's data model.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SelleZo.Sequence.Deployment")]
