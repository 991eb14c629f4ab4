/*
 * Maps sensor entities to UI objects and back. MapToModel localizes selected values and parameter
 * names by building dotted keys for ILocalizeService, falling back to the raw text when a key is
 * missing. It formats frequencies and times with unit suffixes, decodes the base64 preview
 * picture, and turns pipe-delimited parameter strings into SensorParameter objects after resolving
 * [Name] references between them and evaluating the result. MapToEntity writes the editable fields
 * back onto the entity that MapToModel kept in OriginalEntity.
 */
namespace Simplex.Mobile.Services.ModelMapper
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Simplex.Common.Entities;
    using Simplex.Common.Interfaces.Models.Sensor;
    using Senticode.Base.Interfaces;
    using Xamarin.Forms;
    using Simplex.Common.Interfaces.Services.Data;
    using Simplex.Common.Interfaces.Exceptions;
    using Simplex.Mobile.Models;
    using Simplex.Common.Interfaces.Models.Sensor.SensorUIObject;
    using Simplex.Common.Interfaces.Models.Sensor.SensorEntity;

    internal static class SensorEx
    {
        /// <summary>
        /// SensorType and SignalType are localized as spaced words with camel-cased keys, while
        /// FilterType and FilterCharacteristic use only their first word as key; parameters go
        /// through substitution and evaluation before they are localized.
        /// </summary>
        public static SensorObject MapToModel(this ISensor entity, ILocalizeService localizeService)
        {
            return new SensorObject
            {
                Id = entity.Id,
                SensorType = LocalizeValue(localizeService, nameof(ISensorGeneral.SensorType), entity.SensorType, true),
                SignalType = LocalizeValue(localizeService, nameof(ISensorGeneral.SignalType), entity.SignalType, true),
                SignalUnit = entity.SignalUnit,
                SignalName = entity.SignalName,
                IsObsolete = entity.IsObsolete,
                SamplingRate = TransformFrequency(entity.SamplingRate),
                SampleTime = TransformTime(entity.SampleTime),
                FilterType = LocalizeValue(localizeService, nameof(ISensorTMSetup.FilterType), entity.FilterType),
                FilterFRQUpper = TransformFrequency(entity.FilterFRQUpper),
                FilterFRQLower = TransformFrequency(entity.FilterFRQLower),
                TestObjectCommentI = entity.TestObjectCommentI,
                TestObjectCommentII = entity.TestObjectCommentII,
                TestObjectCommentIII = entity.TestObjectCommentIII,
                FilterCharacteristic = LocalizeValue(localizeService, nameof(ISensorTMSetup.FilterCharacteristic), entity.FilterCharacteristic),
                FilterOrder = entity.FilterOrder,
                SensorSupplier = entity.SensorSupplier,
                SensorName = entity.SensorName,
                SensorOrderNo = entity.SensorOrderNo,
                SensorSerialNo = entity.SensorSerialNo,
                SensorLastCalibration = entity.SensorLastCalibration,
                SensorCalInterval = entity.SensorCalInterval,
                SensorRangeUpperUnit = entity.SensorRangeUpperUnit,
                SensorRangeLowerUnit = entity.SensorRangeLowerUnit,
                SensorPreviewPicture = GetPicture(entity.SensorPreviewPicture),
                SensorPreviewPictureByte = GetImageSource(GetPicture(entity.SensorPreviewPicture)),
                TagTEDS = entity.TagTEDS,
                ZalveroId = entity.ZalveroId,
                Parameters = CalculateParameterValues(entity.Parameters).Select(t => GetParameter(localizeService, t)).ToArray(),
                Tags = GetUiTags(entity.Tags),
                OriginalEntity = entity as Common.Entities.Sensor
            };
        }

        /// <summary>
        /// Looks up parameterValues.&lt;parameterName with lowercase first letter&gt;.&lt;key&gt;
        /// and returns the full original value when that key is missing; value must not be null,
        /// since both branches split it.
        /// </summary>
        private static string LocalizeValue(ILocalizeService localizeService, string parameterName, string value, bool isSpacedWord = false)
        {
            string key = value;
            if (isSpacedWord)
            {
                // Example: "low pass" gives parts "Low" and "Pass", joined as "LowPass", then
                // "lowPass"; "Type 1.5" gives "Type1.5", then "type1_5", since dots become
                // underscores.
                key = string.Join("", value.Split(' ').Select(part => FirstCharToUpperCase(part)));
                key = FirstCharToLowerCase(key).Replace(".", "_");
            }
            else
            {
                key = key.Split(' ')[0]; // Only key and number after space both are not localized
            }
            // For parameterName "FilterType" and value "Bessel 4" the key is
            // "parameterValues.filterType.Bessel".
            var localizeResult = localizeService.Localize($"parameterValues.{FirstCharToLowerCase(parameterName)}.{key}");
            if (localizeResult.IsSuccessful)
            {
                return localizeResult.Object;
            }
            return value;
        }

        /// <summary>
        /// Key is parameters.&lt;name with lowercase first letter&gt;; a missing key returns the
        /// name as given.
        /// </summary>
        private static string LocalizeName(ILocalizeService localizeService, string parameterName)
        {
            var localizeResult = localizeService.Localize($"parameters.{FirstCharToLowerCase(parameterName)}");
            if (localizeResult.IsSuccessful)
            {
                return localizeResult.Object;
            }
            return parameterName;
        }

        /// <summary>
        /// Only the first character changes; null, empty or already lowercase input is returned as
        /// it is.
        /// </summary>
        private static string FirstCharToLowerCase(string str)
        {
            if (string.IsNullOrEmpty(str) || char.IsLower(str[0]))
                return str;

            return char.ToLower(str[0]) + str.Substring(1);
        }

        /// <summary>
        /// Digits and other non-letters go through ToUpper unchanged, so "1.5" stays "1.5".
        /// </summary>
        private static string FirstCharToUpperCase(string text)
        {
            if (string.IsNullOrEmpty(text) || char.IsUpper(text[0]))
                return text;

            return char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// Each input is Name|Value|I18nName; blank entries are skipped, and only the first entry
        /// for each Name is kept. Each kept entry comes out as Name|ComputedValue|I18nName in the
        /// order kept, and an entry with fewer than three parts throws.
        /// </summary>
        private static IEnumerable<string> CalculateParameterValues(IEnumerable<string> parameters)
        {
            if (parameters == null)
                return new List<string>();

            // One DataTable serves every Compute call for this sensor.
            var dataTable = new DataTable();
            var names = new List<string>();

            var parameterMap = new Dictionary<string, string>();
            var result = new List<string>();

            foreach (var value in parameters)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(value))
                        continue;

                    var chunks = value.Split('|');
                    // Each new Name adds one item to both parameterMap and names, so names[i]
                    // belongs to the map's i-th entry.
                    if (!parameterMap.ContainsKey(chunks[0]))
                    {
                        parameterMap.Add(chunks[0], chunks[1]);
                        names.Add(chunks[2]);
                    }
                }
                catch { throw; }
            }

            // Values are resolved against the raw map, not against values already computed in
            // earlier passes.
            for (var i = 0; i < parameterMap.Count; i++)
            {
                result.Add(GetCalculatedParameterText(parameterMap, dataTable, names[i], i));
            }

            return result;
        }

        /// <summary>
        /// Replaces each [Other] in a value with that parameter's value in parentheses, then
        /// evaluates the result. For example, "[A]*2" with A = "3" becomes "(3)*2", which evaluates
        /// to "6". A reference to itself, to an unknown name or to a parameter whose references
        /// lead round in a circle brings back the raw value, which also stops endless substitution.
        /// </summary>
        private static string GetCalculatedParameterText(Dictionary<string, string> parameterValueMap, DataTable dataTable, string i18nName, int index)
        {
            // ElementAt walks the dictionary to position index, which pairs it with names[index].
            var keyValuePair = parameterValueMap.ElementAt(index);
            var paramName = keyValuePair.Key;
            var paramValue = keyValuePair.Value;
            // Each pass looks only at the first '[' and the first ']'; substitution stops once no
            // '[' comes before a ']'.
            var firstOpenBracketIndex = paramValue.IndexOf('[');
            var firstClosingBracketIndex = paramValue.IndexOf(']');
            while (firstOpenBracketIndex > -1 && firstClosingBracketIndex > -1 && firstOpenBracketIndex < firstClosingBracketIndex)
            {
                var keyFromOpenBracketToClosingBracket = paramValue.Substring(firstOpenBracketIndex + 1, firstClosingBracketIndex - (firstOpenBracketIndex + 1));
                // Any bad reference drops every substitution made so far, keeps the raw value, and
                // so skips Compute.
                if (keyFromOpenBracketToClosingBracket == paramName || !parameterValueMap.ContainsKey(keyFromOpenBracketToClosingBracket)
                    || IsInCircle(parameterValueMap, keyFromOpenBracketToClosingBracket, new HashSet<string>()))
                {
                    paramValue = keyValuePair.Value;
                    break;
                }
                var paramValueFromTable = parameterValueMap[keyFromOpenBracketToClosingBracket];
                // Every occurrence of this reference is replaced at once; references inside the
                // inserted value are resolved on later passes, which end because cycles were ruled
                // out above.
                paramValue = paramValue.Replace($"[{keyFromOpenBracketToClosingBracket}]", $"({paramValueFromTable})");
                firstOpenBracketIndex = paramValue.IndexOf('[');
                firstClosingBracketIndex = paramValue.IndexOf(']');
            }
            // Only changed text is evaluated, so a plain "10" stays as written; Compute throws if
            // the substituted text is not a valid DataTable expression.
            if (paramValue != keyValuePair.Value)
                paramValue = dataTable.Compute(paramValue, "").ToString();

            // A unit is recognised only when there are exactly two space-separated parts, e.g.
            // "-40…120 °F" gives "-40…120" and "°F".
            var values = paramValue.Split(' ');
            var convertedValue = values[0];
            var unitName = values.Length == 2 ? values[1] : string.Empty;
            // Only MeasureRange in °F is converted, and both ends are treated as Celsius values.
            if (MeasureRangeRequiresConversionToFahrenheit(paramName, unitName))
                paramValue = ConvertMeasureRangeToFahrenheit(convertedValue, unitName);

            // Keeps the three-part shape so GetParameter can split it again.
            return paramName + "|" + paramValue + "|" + i18nName;
        }

        /// <summary>
        /// True when following the [Other] references from this parameter comes back to one
        /// already on the way, e.g. B = "[C]" and C = "[B]".
        /// </summary>
        private static bool IsInCircle(Dictionary<string, string> parameterValueMap, string name, HashSet<string> way)
        {
            // HashSet.Add returns false when name is already on the current path, which closes the
            // circle.
            if (!way.Add(name))
                return true;

            // The regex captures the text between each '[' and the next ']'; only names found in
            // the map are followed, since an unknown name cannot lead back.
            var inCircle = Regex.Matches(parameterValueMap[name], @"\[([^\]]*)\]")
                                .Any(m => parameterValueMap.ContainsKey(m.Groups[1].Value) && IsInCircle(parameterValueMap, m.Groups[1].Value, way));
            // Removing name on the way back keeps way to the current path, so two branches that
            // reach the same parameter without a loop are not taken for a circle.
            way.Remove(name);

            return inCircle;
        }

        private static bool MeasureRangeRequiresConversionToFahrenheit(string paramName, string unit)
        {
            return paramName == "MeasureRange" && unit == "°F";
        }

        private static string ConvertMeasureRangeToFahrenheit(string value, string unit)
        {
            // Splitting on both '.' and '…' with empty parts dropped reads "-40...120" and
            // "-40…120" alike as "-40" and "120".
            string[] temperatureRange = value.Split(new[] {'.', '…'}, StringSplitOptions.RemoveEmptyEntries);

            // Worked example: -40 gives -40 * 1.8 + 32 = -40 and 120 gives 248, so the result is
            // "-40...248 °F".
            double minimumTemperature = ConvertCelsiusToFahrenheit(int.Parse(temperatureRange[0]));
            double maximumTemperature = ConvertCelsiusToFahrenheit(int.Parse(temperatureRange[1]));

            // The output always joins the ends with three dots, whichever separator came in.
            return $"{minimumTemperature}...{maximumTemperature} {unit}";
        }

        private static double ConvertCelsiusToFahrenheit(int temperatureInCelsius) =>
            temperatureInCelsius * 1.8d + 32d;

        private static string TransformFrequency(string origin)
        {
            if (string.IsNullOrWhiteSpace(origin))
                return origin;

            // Parses with the invariant culture, so '.' is the decimal point; text that does not
            // parse is returned unchanged.
            if (double.TryParse(origin, NumberStyles.Any, CultureInfo.InvariantCulture, out double number))
            {
                // Examples: "50" gives "50 Hz", "2500" gives "2.5 kHz", "1000000" gives "1 MHz";
                // the scaled number is formatted with the current culture.
                return number switch
                {
                    var n when (n >= 1000000.0d) => $"{n / 1000000.0d} MHz",
                    var n when (n >= 1000.0d) => $"{n / 1000.0d} kHz",
                    _ => $"{number} Hz"
                };
            }

            return origin;
        }

        private static string TransformTime(string origin)
        {
            if (string.IsNullOrWhiteSpace(origin))
                return origin;

            // Input is in seconds; text that does not parse is returned unchanged.
            if (double.TryParse(origin, NumberStyles.Any, CultureInfo.InvariantCulture, out double number))
            {
                // Examples: "0.25" gives "250 ms", "2" gives "2 s" using the original text, and
                // "0" or any negative value falls into the ns branch, so "0" gives "0 ns".
                return number switch
                {
                    var n when (n < 0.000001d) => $"{n * 1000.0d * 1000.0d * 1000.0d} ns",
                    var n when (n < 0.001d) => $"{n * 1000.0d * 1000.0d} µs",
                    var n when (n < 1.0d) => $"{n * 1000.0d} ms",
                    _ => $"{origin} s"
                };
            }

            return origin;
        }

        /// <summary>
        /// Changes and returns the same entity object held in OriginalEntity, copying back only the
        /// signal name, the three comments, tags and TagTEDS; the model must come from MapToModel
        /// on a Common.Entities.Sensor, or orig is null and the first assignment throws.
        /// </summary>
        public static Common.Entities.Sensor MapToEntity(this SensorObject model)
        {
            var orig = model.OriginalEntity;

            orig.SignalName = model.SignalName;
            orig.TestObjectCommentI = model.TestObjectCommentI;
            orig.TestObjectCommentII = model.TestObjectCommentII;
            orig.TestObjectCommentIII = model.TestObjectCommentIII;
            orig.Tags = GetDbTags(model.Tags);
            orig.TagTEDS = model.TagTEDS;

            return orig;
        }

        private static List<string> GetUiTags(string tags)
        {
            // Empty parts from leading, trailing or doubled commas are removed, so "a,,b," gives
            // ["a", "b"]; spaces around tags are kept.
            var res = string.IsNullOrEmpty(tags) ? new List<string>() : tags.Split(',').ToList();

            res.RemoveAll(string.IsNullOrEmpty);

            return res;
        }

        private static string GetDbTags(List<string> tags)
        {
            // A null or empty list becomes an empty string, which GetUiTags reads back as no tags.
            return (tags != null && tags.Any()) ? string.Join(",", tags) : string.Empty;
        }

        private static ISensorParameter GetParameter(ILocalizeService localizeService, string entityParameter)
        {
            if (string.IsNullOrEmpty(entityParameter))
                return null;

            // "|<>|" counts as a single separator, so "Name|<>|Value|Label" splits the same way as
            // "Name|Value|Label".
            var chunks = entityParameter.Replace("|<>|", "|").Split('|');

            // Fewer than three parts raises SensorParseException.
            if (chunks.Length < 3)
                throw new SensorParseException();

            string signal = chunks[0];
            // The parameter name also serves as the middle segment of the value key, and the value
            // is looked up by its first word only.
            var localizedValue = LocalizeValue(localizeService, chunks[0], chunks[1]);
            var localizeName = LocalizeName(localizeService, chunks[0]);

            return new SensorParameter
            {
                Signal = signal,
                SignalNameI18N = localizeName,
                SensingElement = localizedValue
            };
        }

        private static string GetPicture(string picture)
        {
            // Keeps what follows the first comma, e.g. the payload after "data:image/png;base64,";
            // with no comma, IndexOf gives -1 and the whole string is kept.
            return !string.IsNullOrEmpty(picture)
                ? picture.Substring(picture.IndexOf(",", StringComparison.Ordinal) + 1)
                : string.Empty;
        }

        private static ImageSource GetImageSource(string sensorPreviewPicture)
        {
            try
            {
                var imageAsBytes = string.IsNullOrEmpty(sensorPreviewPicture)
                    ? new byte[] {}
                    : Convert.FromBase64String(sensorPreviewPicture);

                // Empty input gives null rather than an empty image; the factory lambda opens a
                // new stream over the same bytes each time the image is loaded.
                return imageAsBytes.Any()
                    ? ImageSource.FromStream(() =>
                        new MemoryStream(imageAsBytes))
                    : null;
            }
            catch (Exception)
            {
                // Invalid base64 makes FromBase64String throw, which also ends in null.
                return null;
            }
        }
    }
}
