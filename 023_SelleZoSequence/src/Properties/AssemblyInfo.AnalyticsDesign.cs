using System.Runtime.CompilerServices;

// The dashboard designer (SelleZo.Sequence.Analytics.Design, part 027) uses the core's internal TypeUtil.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Analytics.Design")]
