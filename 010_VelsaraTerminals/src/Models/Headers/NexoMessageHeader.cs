/*
 * Header object for JSON requests. Every property except MessageCategory returns a fixed constant,
 * and MessageCategory is set in the constructor by mapping the enum value to its text.
 */
using Velsara.Terminals.Enums.Sunmi;
using System;

namespace Velsara.Terminals.Models.Headers
{
  internal class NexoMessageHeader
  {
    private const string ProtocolVersionConst = "3.1";
    private const string SaleIdConst = "ECR";
    private const string MessageClassConst = "Service";
    private const string PoiIdConst = "Terminal";
    private const string ServiceIdConst = "0";
    private const string MessageTypeConst = "Request";

    public string SaleID => SaleIdConst;

    public string MessageClass => MessageClassConst;

    public string POIID => PoiIdConst;

    public string ProtocolVersion => ProtocolVersionConst;

    public string ServiceID => ServiceIdConst;
    public string MessageType => MessageTypeConst;

    /// <summary>
    /// It has a public setter, so unlike the constant properties it can be changed after
    /// construction.
    /// </summary>
    public string MessageCategory { get; set; }

    public NexoMessageHeader(SunmiMessageCategoryEnum sunmiMessageCategoryEnum)
    {
      MessageCategory = GetMessageCategory(sunmiMessageCategoryEnum);
    }

    /// <summary>
    /// Only Payment and Diagnosis are mapped; any other enum value throws, so building the header
    /// fails.
    /// </summary>
    public string GetMessageCategory(SunmiMessageCategoryEnum sunmiMessageCategoryEnum)
    {
      switch (sunmiMessageCategoryEnum)
      {
        case SunmiMessageCategoryEnum.Payment:
          return "Payment";
        case SunmiMessageCategoryEnum.Diagnosis:
          return "Diagnosis";
      }

      throw new Exception($"{nameof(SunmiMessageCategoryEnum)}.{sunmiMessageCategoryEnum} is not implemented.");
    }
  }
}
