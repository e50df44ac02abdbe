using System.Runtime.CompilerServices;

// The designer's web UI (SelleZo.Sequence.Design, part 039) lists the consumers of the web service consumer table (WebServiceConsumerSystemDefinitionObject.TableDataSourceGuid).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Design")]
