using System.Runtime.CompilerServices;

// The SAP connector's designer (075) edits the connector's connections, consumers and function definitions.
[assembly: InternalsVisibleTo("SelleZo.Sequence.SAPConnector.Design")]
