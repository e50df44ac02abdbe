using System.Runtime.CompilerServices;

// The workflow designer (028) builds container toolbox items and diagram elements from this part's
// internal diagram element templates (DiagramElementTemplateBuilderInfo, DiagramElementTemplateBuilder).
[assembly: InternalsVisibleTo("SelleZo.Sequence.AppStudio")]
