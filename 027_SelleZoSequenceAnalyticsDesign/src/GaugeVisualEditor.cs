/*
 * Holds the fixed catalogue of gauge shapes offered in the gauge editor. Each shape is built once
 * into a static list. A GaugeTypeOption pairs a frame shape name and its angle, pivot and radius
 * settings with the offsets of its picture in a background image. The list order matters, because
 * the editor form refers to options by their position.
 */
namespace SelleZo.Sequence.Analytics.Design
{
    using System.Collections.Generic;

    internal sealed class GaugeVisualEditor
    {
        /// <summary>
        /// The same static list instance is returned on every call. Callers index into it, so
        /// reordering the entries changes which option each stored index points to.
        /// </summary>
        internal static IList<GaugeTypeOption> GuageOptions
        {
            get { return gaugeTypeOptions; }
        }

        /// <summary>
        /// Filled once, when the type is initialised, by InitializeGaugeTypeOptions.
        /// </summary>
        private static readonly IList<GaugeTypeOption> gaugeTypeOptions = InitializeGaugeTypeOptions();

        private static IList<GaugeTypeOption> InitializeGaugeTypeOptions()
        {
            // All six FrameShape values are distinct, which lets the form look an option up by
            // FrameShape with SingleOrDefault. The Y offset is always -92px. The X offset steps by
            // -44px per entry: 0, -44, -88, -132, -176, -220.
            return new List<GaugeTypeOption>
            {
                new GaugeTypeOption
                {
                    // This is a half-circle frame: it starts at 90 and sweeps 180. The full circle
                    // below sweeps 320 from 20, and each quarter shape sweeps 90 from its own
                    // start.
                    FrameShape = "CustomSemiCircularN1",
                    BackgroundPositionY = "-92px",
                    BackgroundPositionX = "0px",
                    StartAngle = 90,
                    SweepAngle = 180,
                    PivotX = 50,
                    PivotY = 75,
                    Radius = 54
                },
                new GaugeTypeOption
                {
                    FrameShape = "CustomCircular2",
                    BackgroundPositionY = "-92px",
                    BackgroundPositionX = "-44px",
                    StartAngle = 20,
                    SweepAngle = 320,
                    PivotY = 50,
                    PivotX = 50,
                    Radius = 37
                },
                new GaugeTypeOption
                {
                    FrameShape = "CustomQuarterCircularNE1",
                    BackgroundPositionX = "-88px",
                    BackgroundPositionY = "-92px",
                    StartAngle = 180,
                    SweepAngle = 90,
                    PivotX = 25,
                    PivotY = 75,
                    Radius = 54
                },
                new GaugeTypeOption
                {
                    FrameShape = "CustomQuarterCircularNW1",
                    BackgroundPositionX = "-132px",
                    BackgroundPositionY = "-92px",
                    StartAngle = 90,
                    SweepAngle = 90,
                    PivotY = 75,
                    PivotX = 75,
                    Radius = 54
                },
                new GaugeTypeOption
                {
                    FrameShape = "CustomQuarterCircularSW1",
                    BackgroundPositionX = "-176px",
                    BackgroundPositionY = "-92px",
                    StartAngle = 0,
                    SweepAngle = 90,
                    PivotX = 75,
                    PivotY = 25,
                    Radius = 54
                },
                new GaugeTypeOption
                {
                    FrameShape = "CustomQuarterCircularSE1",
                    BackgroundPositionX = "-220px",
                    BackgroundPositionY = "-92px",
                    StartAngle = 270,
                    SweepAngle = 90,
                    PivotY = 25,
                    PivotX = 25,
                    Radius = 54
                }
            };
        }
    }

    /// <summary>
    /// A plain settings holder. The editor form copies the angle, pivot, radius and FrameShape
    /// values onto the gauge visual, and uses the two background positions only for the picker's
    /// CSS.
    /// </summary>
    internal sealed class GaugeTypeOption
    {
        public string FrameShape { get; set; }

        public string BackgroundPositionX { get; set; }

        public string BackgroundPositionY { get; set; }

        public int StartAngle { get; set; }

        public int SweepAngle { get; set; }

        public int PivotX { get; set; }

        public int PivotY { get; set; }

        public int Radius { get; set; }
    }
}
