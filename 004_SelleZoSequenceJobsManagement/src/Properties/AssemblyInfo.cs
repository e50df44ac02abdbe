using System.Runtime.CompilerServices;

// The jobs designer (063) adds the management endpoint behaviour to the clients it makes.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Jobs.Design")]
