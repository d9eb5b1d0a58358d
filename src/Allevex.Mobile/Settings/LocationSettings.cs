/*
 * Fixed location tuning values: accuracy limits in metres and a sampling interval.
 */
namespace Allevex.Mobile.Settings
{
    public static class LocationSettings
    {
        public static readonly int AccuracyMeters = 50;
        public static readonly int MaximumAcceptableAccuracyMeters = 80;
        public static readonly int IntervalMinutes = 3;
        /// <summary>
        /// Static fields initialize in textual order, so IntervalMinutes is already 3 here, giving
        /// 3 × 60 = 180.
        /// </summary>
        public static readonly int IntervalSeconds = IntervalMinutes * 60;
    }
}
