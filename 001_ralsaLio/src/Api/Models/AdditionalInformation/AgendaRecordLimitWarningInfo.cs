namespace ralsaLio.Api.Models.AdditionalInformation
{
    /// <summary>
    /// Represents warning, that limit of record for agendas was exceeded
    /// </summary>
    public class AgendaRecordLimitWarningInfo : AdditionalInfo<AgendaRecordCountDto>
    {
        /// <inheritdoc cref="AdditionalInfo{T}"/>
        public override string Type => AdditionalInfoType.Warning;
    }
}
