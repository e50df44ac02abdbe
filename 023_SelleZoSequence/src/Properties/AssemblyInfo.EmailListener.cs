using System.Runtime.CompilerServices;

// The e-mail listener activity (SelleZo.Sequence.Jobs.Listeners.Email.Activities, part 009) uses the core's internal TypeUtil.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Jobs.Listeners.Email.Activities")]
