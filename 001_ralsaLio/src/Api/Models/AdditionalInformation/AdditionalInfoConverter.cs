using Newtonsoft.Json.Linq;
using System;

namespace ralsaLio.Api.Models.AdditionalInformation
{

    /// <summary>
    /// Converts an additional informatin by checking data in the JSON to determine
    /// what type of additional information it is.
    /// </summary>
    public class AdditionalInfoConverter : TypeDeterminingJsonConverterBase<IAdditionalInfo>
    {
        /// <summary>
        /// Checks the explicit "__type" name first, then falls back to the Type field; an unknown
        /// or missing type yields null, so the item deserializes to null rather than failing.
        /// </summary>
        protected override IAdditionalInfo Create(Type objectType, JObject jObject)
        {
            // Dto type contains "__type", try to resolve its type
            JToken jToken = jObject["__type"];

            // The match is exact and case-sensitive; any other "__type" value falls through to the
            // Type check.
            if (jToken != null && jToken.Type == JTokenType.String && jToken.Value<string>()
                .Equals(nameof(AgendaRecordLimitWarningInfo), StringComparison.InvariantCulture))
            {
                return new AgendaRecordLimitWarningInfo();
            }

            // __type not found, try to find whether it is warning or info
            jToken = jObject["Type"];

            if (jToken == null || jToken.Type != JTokenType.String)
            {
                return null;
            }


            var infoType = jToken.Value<string>();

            // Only Info and Warning are accepted; a Confirmation type returns null, and the
            // payload is kept untyped as object.
            if (infoType is AdditionalInfoType.Info || infoType is AdditionalInfoType.Warning)
            {
                return new AdditionalInfo<object>();
            }


            return null;
        }
    }
}
