/*
 * Builds the option lists that combo boxes bind to, each entry pairing a value (an int code, enum
 * member, bool, order object, culture or terminal) with its display text. Most members build a new
 * collection on every call, so each caller gets its own copy. StockItemOrders,
 * WarehouseDivisionOrders and EetComboListItems instead store their result in static fields on
 * first read and return the same instance afterwards, so their display text is whatever the
 * resources gave at that first read. The EET list depends on the active company's payer type, read
 * on every access, and a separate cache is kept for each payer type.
 */
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Constants;
using ralsaLio.Converters;
using ralsaLio.Eet;
using ralsaLio.Models;
using ralsaLio.Models.Orders;
using ralsaLio.Models.Orders.StockItems;
using ralsaLio.Models.Orders.WarehouseDivisions;
using ralsaLio.Models.QueryParams;
using ralsaLio.PaymentTerminals;
using ralsaLio.Resources;
using Velsara.Terminals.Enums;
using Velsara.Common.Extensions;
using Velsara.Common.Util;

namespace ralsaLio.Utils
{
    public static class Lists
    {
        /// <summary>
        /// Holds a deferred Select query over a fixed list of order objects, not a materialized
        /// list, so each enumeration reuses the same order instances but wraps them in new
        /// ComboListItem objects.
        /// </summary>
        private static IEnumerable<ComboListItem> stockItemOrders;
        private static IEnumerable<ComboListItem> warehouseDivisionOrders;
        /// <summary>
        /// Each of these two caches is a real List returned as the same instance on every read, so
        /// changes a caller makes to it persist for later readers.
        /// </summary>
        private static List<ComboListItem> vatPayerEetComboListItems;
        private static List<ComboListItem> notVatPayerEetComboListItems;

        /// <summary>
        /// Keys are rate codes paired with resource names; the zero-rate entry has key 0 but is
        /// listed last, so list order does not follow key order.
        /// </summary>
        public static IEnumerable<ComboListItem> VatRates()
            => new List<ComboListItem>
            {
                new ComboListItem(1, Strings.NameForHighVatRateItem),
                new ComboListItem(2, Strings.NameForLowVatRateItem),
                new ComboListItem(3, Strings.NameForThirdVatRateItem),
                new ComboListItem(0, Strings.NameForZeroVatRateItem)
            };

        public static IEnumerable<ComboListItem> SearchTypes()
            => new List<ComboListItem>
            {
                new ComboListItem(SearchType.All, Strings.All),
                new ComboListItem(SearchType.Ean, Strings.Ean),
                new ComboListItem(SearchType.Plu, Strings.Plu),
                new ComboListItem(SearchType.Code, Strings.Code),
                new ComboListItem(SearchType.Name, Strings.Name),
                new ComboListItem(SearchType.Price, Strings.Price)
            };

        /// <summary>
        /// Each entry uses the same number as key and as text, for example key 42 is shown as "42";
        /// only these five widths are offered.
        /// </summary>
        public static IEnumerable<ComboListItem> NumberOfCharsPrintedOnRow()
            => new List<ComboListItem>
            {
                new ComboListItem(32, 32.ToString()),
                new ComboListItem(36, 36.ToString()),
                new ComboListItem(42, 42.ToString()),
                new ComboListItem(48, 48.ToString()),
                new ComboListItem(76, 76.ToString()),
            };

        /// <summary>
        /// Maps the yes/no choice to 1 and 0, with Yes listed first.
        /// </summary>
        public static IEnumerable<ComboListItem> PayerTypes()
            => new List<ComboListItem>
            {
                new ComboListItem(1, Strings.Yes),
                new ComboListItem(0, Strings.No)
            };

        /// <summary>
        /// Returns a List rather than IEnumerable; true means prices include VAT and false means
        /// they exclude it.
        /// </summary>
        public static List<ComboListItem> UnitPriceTypes()
            => new List<ComboListItem>
            {
                new ComboListItem(true, Strings.WithVat),
                new ComboListItem(false, Strings.WithoutVat)
            };

        /// <summary>
        /// Keys run 1 to 6 in the order listed.
        /// </summary>
        public static IEnumerable<ComboListItem> StockItemTypes()
            => new List<ComboListItem>
            {
                new ComboListItem(1, Strings.Card),
                new ComboListItem(2, Strings.TextType),
                new ComboListItem(3, Strings.Service),
                new ComboListItem(4, Strings.Complet),
                new ComboListItem(5, Strings.Product),
                new ComboListItem(6, Strings.Suite),
            };
        /// <summary>
        /// Unlike the other lists, the texts come from the print library's resource class rather
        /// than the app's Strings.
        /// </summary>
        public static IEnumerable<ComboListItem> PeriodTypes()
            => new List<ComboListItem>
            {
                new ComboListItem(PeriodType.Daily, Velsara.Print.Resources.FormattedStrings.PeriodDaily),
                new ComboListItem(PeriodType.Weekly, Velsara.Print.Resources.FormattedStrings.PeriodWeekly),
                new ComboListItem(PeriodType.Monthly, Velsara.Print.Resources.FormattedStrings.PeriodMonthly),
                new ComboListItem(PeriodType.Quarterly, Velsara.Print.Resources.FormattedStrings.PeriodQuarterly),
                new ComboListItem(PeriodType.Yearly, Velsara.Print.Resources.FormattedStrings.PeriodYearly)
            };

        /// <summary>
        /// Each text joins the field name, a space and an arrow, so NameAsc shows the Name text
        /// followed by ArrowUp and NameDesc the same text with ArrowDown.
        /// </summary>
        public static IEnumerable<ComboListItem> DocumentOrderTypes()
            => new List<ComboListItem>
            {
                new ComboListItem(DocumentOrderType.NameAsc, $"{Strings.Name} {Strings.ArrowUp}"),
                new ComboListItem(DocumentOrderType.NameDesc, $"{Strings.Name} {Strings.ArrowDown}"),
                new ComboListItem(DocumentOrderType.QuantityAsc, $"{Strings.Quantity} {Strings.ArrowUp}"),
                new ComboListItem(DocumentOrderType.QuantityDesc, $"{Strings.Quantity} {Strings.ArrowDown}"),
                new ComboListItem(DocumentOrderType.PriceAsc, $"{Strings.Price} {Strings.ArrowUp}"),
                new ComboListItem(DocumentOrderType.PriceDesc, $"{Strings.Price} {Strings.ArrowDown}"),
            };

        /// <summary>
        /// The key of each entry is the order object itself and the text is its FullName, so a
        /// selected item's value can be used directly as the order.
        /// </summary>
        public static IEnumerable<ComboListItem> StockItemOrders
        {
            get
            {
                // Built only on the first read; later reads return the stored query.
                if (stockItemOrders == null)
                {
                    stockItemOrders = new List<IOrder<StockItemSimple, StockItemSimpleQueryParamsBase>>
                    {
                        new AscNameStockItemOrder(),
                        new DescNameStockItemOrder(),
                        new AscQuantityStockItemOrder(),
                        new DescQuantityStockItemOrder(),
                        new AscUnitPriceStockItemOrder(),
                        new UnitPriceDescStockItemOrder(),
                        new AscCodeStockItemOrder(),
                        new DescCodeStockItemOrder(),
                        new AscWarehouseCodeStockItemOrder(),
                        new DescWarehouseCodeStockItemOrder()
                    }.Select(o => new ComboListItem(o, o.FullName));
                }

                return stockItemOrders;
            }
        }

        /// <summary>
        /// Same pattern as StockItemOrders, with the four warehouse division orders.
        /// </summary>
        public static IEnumerable<ComboListItem> WarehouseDivisionOrders
        {
            get
            {
                if (warehouseDivisionOrders == null)
                {
                    warehouseDivisionOrders = new List<IOrder<WarehouseDivisionSimple, WarehouseDivisionQueryParams>>
                    {
                        new AscNameWarehouseDivisionOrder(),
                        new DescNameWarehouseDivisionOrder(),
                        new AscAllowNegativeStockQuantityWarehouseDivisionOrder(),
                        new DescAllowNegativeStockQuantityWarehouseDivisionOrder()
                    }.Select(o => new ComboListItem(o, o.FullName));
                }

                return warehouseDivisionOrders;
            }
        }

        /// <summary>
        /// Although a property like the cached lists above, this builds a new list on every read.
        /// </summary>
        public static IEnumerable<ComboListItem> InitTypes
        {
            get
            {
                return new List<ComboListItem>
                {
                    new ComboListItem(InitTypeEnum.Package, Strings.Package),
                    new ComboListItem(InitTypeEnum.MServer, Strings.MServer),
                    new ComboListItem(InitTypeEnum.MPohoda, Strings.Mph),
                    new ComboListItem(InitTypeEnum.Backup, Strings.Backup2)
                };
            }
        }

        /// <summary>
        /// Returns a fixed-size array rather than a List.
        /// </summary>
        public static IEnumerable<ComboListItem> UnitIdentificationTypes()
            => new[]
            {
                new ComboListItem(UnitIdentificationType.IdentificationNumber, Strings.IdentificationNumber),
                new ComboListItem(UnitIdentificationType.Key, Strings.Key)
            };

        public static IEnumerable<ComboListItem> PrintFormats()
            => new[]
            {
                new ComboListItem(PrintFormat.A4, Strings.A4),
                new ComboListItem(PrintFormat.Paragon, Strings.Paragon)
            };

        /// <summary>
        /// One entry per supported payment terminal, with text from the converter's ConvertBack;
        /// ToList takes a snapshot of the supported terminals at call time.
        /// </summary>
        public static IEnumerable<ComboListItem> TerminalTypes()
        {
            var converter = new PaymentTerminalConverter();
            return PaymentTerminalHelper.SupportedPaymentTerminals.Select(t => new ComboListItem(t, converter.ConvertBack(t))).ToList();
        }

        public static IEnumerable<ComboListItem> PrintReportTypes()
            => new List<ComboListItem>
            {
                new ComboListItem(PrintReportType.SalesReport, Strings.SalesReport),
                new ComboListItem(PrintReportType.ItemsReport, Strings.ItemsReport),
            };

        /// <summary>
        /// The keys are CultureInfo objects from CultureInfoHelper rather than culture names.
        /// </summary>
        public static IEnumerable<ComboListItem> CultureInfoList()
            => new List<ComboListItem>
            {
                new ComboListItem(CultureInfoHelper.CzechCultureInfo, Strings.CzechLanguage),
                new ComboListItem(CultureInfoHelper.EnglishCultureInfo, Strings.EnglishLanguage),
            };

        public static IEnumerable<ComboListItem> IssueSlipPrintInfoList()
            => new List<ComboListItem>
            {
                new ComboListItem(IssueSlipReportType.Standard, Strings.IssueSlip),
                new ComboListItem(IssueSlipReportType.BillOfDelivery, Strings.BillOfDelivery),
            };

        /// <summary>
        /// Chooses a cache by the active company's payer type on every read, so switching companies
        /// between reads returns the matching list; each cache is filled by the ??= pattern only
        /// the first time its payer type is seen, and both can exist at once.
        /// </summary>
        public static List<ComboListItem> EetComboListItems
        {
            get
            {
                if (CompanyCacheProvider.ActiveCompany.PayerType == PayerType.VatPayer)
                {
                    return vatPayerEetComboListItems ?? (vatPayerEetComboListItems = GetSupportedEetItemTypesAsComboListItems(EetItemTypeHelper.VatPayerUnsupportedEetItemTypes));
                }

                return notVatPayerEetComboListItems ?? (notVatPayerEetComboListItems = GetSupportedEetItemTypesAsComboListItems(EetItemTypeHelper.NotVatPayerUnsupportedEetItemTypes));
            }
        }

        /// <summary>
        /// Walks every EetItemType value in the order EnumHelper.GetEnumValuesAsList yields it,
        /// skips those found in the given array and labels the rest with EetItemConverter.Convert;
        /// an empty array keeps every value.
        /// </summary>
        private static List<ComboListItem> GetSupportedEetItemTypesAsComboListItems(EetItemType[] unsupportedEetItemTypes)
        {
            var supportedEetItemTypes = new List<ComboListItem>();
            var eetItemConverter = new EetItemConverter();

            foreach (var eetItemType in EnumHelper.GetEnumValuesAsList<EetItemType>())
            {
                if (!eetItemType.In(unsupportedEetItemTypes))
                {
                    supportedEetItemTypes.Add(new ComboListItem(eetItemType, eetItemConverter.Convert(eetItemType)));
                }
            }

            return supportedEetItemTypes;
        }
    }
}
