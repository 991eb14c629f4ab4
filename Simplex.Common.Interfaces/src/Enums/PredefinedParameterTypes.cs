/*
 * Groups fixed string keys for sensor parameter kinds as constants. Callers then compare against
 * one shared spelling instead of repeating literals.
 */
namespace Simplex.Common.Interfaces.Enums
{
    public class PredefinedParameterTypes
    {
        /// <summary>
        /// Each constant's value equals its own name, so nameof on a constant and its value give
        /// the same string.
        /// </summary>
        public const string SamplingRate = "SamplingRate";
        public const string SamplingTime = "SamplingTime";
        public const string FilterType = "FilterType";
        public const string FilterCharacteristic = "FilterCharacteristic";
        public const string FilterOrder = "FilterOrder";
        public const string FilterFrqUpper = "FilterFrqUpper";
        public const string FilterFrqLower = "FilterFrqLower";
        /// <summary>
        /// This value matches the spelling of EditOptions.LookUpTable, so ToString on that enum
        /// member yields this same key.
        /// </summary>
        public const string LookUpTable = "LookUpTable";
        public const string Regular = "Regular";
        public const string Offset = "Offset";
        public const string Sensitivity = "Sensitivity";
        public const string KFactor = "KFactor";
        public const string MeasureRangeEl = "MeasureRangeEl";
        public const string MeasureRange = "MeasureRange";
    }
}
