/*
 * Groups the grid rows of one period under a title and keeps the period's start, its end from
 * GetEndOfPeriod, and the sum of the rows' amounts. The title format depends on the period type.
 * TotalAmount is summed once in the constructor, so rows added or removed later do not change it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ralsaLio.Constants;
using ralsaLio.Models.GridRows;
using ralsaLio.Utils;
using ralsaLio.Utils.Extensions;

namespace ralsaLio.Models
{
    public class GridRowGroup : RangeSupportObservableCollection<GridRowBase>
    {
        public string Title { get; set; }
        public decimal TotalAmount { get; set; }
        public DateTime StartOfPeriod { get; set; }
        public DateTime EndOfPeriod { get; set; }

        public GridRowGroup(PeriodType periodType, IEnumerable<GridRowBase> collection, DateTime startOfPeriod,
            bool splitLongTitles = false) :
            base(collection)
        {
            Title = GetGroupTitle(startOfPeriod, periodType, splitLongTitles);
            StartOfPeriod = startOfPeriod;
            EndOfPeriod = startOfPeriod.GetEndOfPeriod(periodType);
            // The collection is read here and again by the base constructor, so it is enumerated
            // twice.
            TotalAmount = collection.Sum(r => r.GetAmountForTotalAmountCalculation());
        }

        private string GetGroupTitle(DateTime dt, PeriodType periodType, bool splitLongTitles)
        {
            switch (periodType)
            {
                case PeriodType.Yearly:
                    return $"{dt:yyyy}";
                case PeriodType.Quarterly:
                    // Gives the quarter number, the word kvartál and the four-digit year.
                    return $"{dt.GetQuarterNumber()}. kvartál {dt:yyyy}";
                case PeriodType.Monthly:
                    // The month name follows the current culture.
                    return dt.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
                case PeriodType.Weekly:
                    // Covers the week that contains dt; with splitLongTitles, the end date moves
                    // to a new line.
                    var separator = splitLongTitles ? Environment.NewLine : " ";
                    return $"{dt.StartOfWeek():dd. MM. yyyy} -{separator}{dt.EndOfWeek():dd. MM. yyyy}";
                case PeriodType.Daily:
                    return $"{dt:dd. MMMM yyyy}";
                // Any other period type gets an empty title.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty string rather than the default type name.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }
    }
}
