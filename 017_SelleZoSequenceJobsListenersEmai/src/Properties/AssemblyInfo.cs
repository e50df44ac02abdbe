using System.Runtime.CompilerServices;

// The e-mail listener's design (016) checks a Graph mailbox through the wrapper.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Jobs.Listeners.Email.Design")]
