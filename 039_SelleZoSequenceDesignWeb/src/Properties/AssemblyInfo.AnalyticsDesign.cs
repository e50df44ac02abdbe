using System.Runtime.CompilerServices;

// The dashboard designer (SelleZo.Sequence.Analytics.Design, part 027) uses the designer's resources (DesignRs).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Analytics.Design")]
