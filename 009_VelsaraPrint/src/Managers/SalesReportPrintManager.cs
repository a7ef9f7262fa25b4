/*
 * Turns a sales report into one printer byte stream. The stream holds printer init and the
 * character set, a bold headline with the cash box ID right-aligned, and the company details. Then
 * come one block per partial period, an optional whole period block, an optional VAT summary and
 * the print time, followed by extra line feeds and an optional paper cut. Each period block shares
 * one layout: a bold date header, a three-column header, one row per payment method and a bold
 * total. Columns are aligned by counting characters against the printer's row width, and the end
 * of the middle column is kept in a field that GetPrintableData computes before any section is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Velsara.Common.Extensions;
using Velsara.Common.Models;

namespace Velsara.Print.Managers
{
    public class SalesReportPrintManager : BasePrintManager<SalesReportBase>
    {
        /// <summary>
        /// Column where the quantity column ends, at two thirds of the row width. The header and
        /// row builders both read it, so their columns line up.
        /// </summary>
        int endPositionOfSecondColumn;

        public override IEnumerable<byte> GetPrintableData(SalesReportBase salesReport)
        {
            var retVal = new List<byte>();

            // Integer division happens first: 48 characters give 16 times 2 = 32, and 32
            // characters give 10 times 2 = 20. This must be set before the section helpers run.
            this.endPositionOfSecondColumn = Printer.NumberOfCharsPrintedOnRow / 3 * 2;

            // Initialization and the character set go first, so all the text that follows is
            // printed with them.
            retVal.AddRange(Printer.PrinterInit);
            retVal.AddRange(Printer.CharSet);
            retVal.AddRange(this.GetHeadline(salesReport));
            retVal.AddRange(this.GetCompanyInfo(salesReport));
            retVal.AddRange(this.GetPartialPeriods(salesReport));
            retVal.AddRange(this.GetWholePeriod(salesReport));
            retVal.AddRange(this.GetVatReport(salesReport));
            retVal.AddRange(this.GetPrintTime(salesReport));

            // Adds the extra feeds after the last section, then a cut only when the printer is set
            // to cut paper.
            for (int i = 0; i < Printer.NumberOfAppendedLines; i++)
            {
                retVal.AddRange(Printer.LineFeed);
            }

            if (Printer.IsPaperCut)
            {
                retVal.AddRange(Printer.CutPaper);
            }

            return retVal;
        }

        private IEnumerable<byte> GetHeadline(SalesReportBase salesReport)
        {
            var retVal = new List<byte>();

            retVal.AddRange(Printer.LineFeed);
            retVal.AddRange(Printer.BoldOn);

            string printCashBox = this.GetLocalizedString("PrintCashBox") + Printer.BlankSpace(1, ' '); // I.D.

            // The 1 counted here matches the extra space added to the padding below.
            int length = salesReport.ReportName.Length + 1 + printCashBox.Length + salesReport.CashBoxName.Length; // delka reportu + mezera + length(PrintCashBox) + id

            int freeSpace = Printer.NumberOfCharsPrintedOnRow - length; // volny prostor uprostred

            retVal.AddRange(Printer.GetBytes(salesReport.ReportName)); // Název reportu

            // Id Pokladny na pravo
            if (salesReport.IsCashBoxNameVisible)
            {
                // Example: a 48-character row, a 20-character name, a 5-character label with its
                // space and a 6-character ID give a length of 32 and free space of 16. Seventeen
                // spaces then put the ID flush with the right edge. When the text is wider than
                // the row, the ID moves to the next line instead.
                retVal.AddRange(freeSpace < 0 ? Printer.LineFeed : Printer.GetBytes(Printer.BlankSpace(freeSpace + 1, ' '))); // do noveho radku nebo na pravo na konec mezera
                retVal.AddRange(Printer.GetBytes(printCashBox + salesReport.CashBoxName)); // I.D. + id
            }
            
            retVal.AddRange(Printer.BoldOff);

            retVal.AddRange(Printer.LineFeed); // Prázdný řádek
            retVal.AddRange(Printer.LineFeed);

            return retVal;
        }

        private IEnumerable<byte> GetCompanyInfo(SalesReportBase salesReport)
        {
            var retVal = new List<byte>();
            
            // Each company field is printed only when it is non-empty, each on its own line. The
            // separator below is printed regardless.
            if (!string.IsNullOrEmpty(salesReport.CompanyName))
            {
                retVal.AddRange(Printer.FormatLongString(salesReport.CompanyName, true)); // Název firmy
                retVal.AddRange(Printer.LineFeed); // Prázdný řádek
            }

            if (!string.IsNullOrEmpty(salesReport.IdentificationNumber))
            {
                retVal.AddRange(Printer.FormatLongString(this.GetLocalizedString("PrintIdentificationNumber") + Printer.BlankSpace(1, ' ') + salesReport.IdentificationNumber, true)); // IČ
                retVal.AddRange(Printer.LineFeed); // Prázdný řádek
            }

            if (!string.IsNullOrEmpty(salesReport.BusinessPremises))
            {
                retVal.AddRange(Printer.FormatLongString(salesReport.BusinessPremises, true)); // Provozovna
                retVal.AddRange(Printer.LineFeed); // Prázdný řádek
            }

            if (!string.IsNullOrEmpty(salesReport.StreetWithNumber))
            {
                retVal.AddRange(Printer.FormatLongString(salesReport.StreetWithNumber, true)); // Street s číslem
                retVal.AddRange(Printer.LineFeed); // Prázdný řádek
            }

            if (!string.IsNullOrEmpty(salesReport.City))
            {
                retVal.AddRange(Printer.FormatLongString(salesReport.City, true)); // Město
                retVal.AddRange(Printer.LineFeed); // Prázdný řádek
            }
            
            retVal.AddRange(Printer.GetBytes(Printer.PrintLine())); // Silný oddělovač řádku => '-'
            retVal.AddRange(Printer.LineFeed); // Prázdný řádek

            return retVal;
        }

        private IEnumerable<byte> GetPartialPeriods(SalesReportBase salesReport)
        {
            var retVal = new List<byte>();

            // Each partial report gets its own date header, column header and payment rows, in
            // list order.
            foreach (var partial in salesReport.PartialReports)
            {
                retVal.AddRange(this.GetPeriodHeader(partial.StartOfPartialPeriod, partial.EndOfPartialPeriod, false));
                retVal.AddRange(this.GetPaymentMethodsHeader());

                retVal.AddRange(this.GetPaymentMethods(partial));
            }

            return retVal;
        }

        private IEnumerable<byte> GetPeriodHeader(DateTime startOfPeriod, DateTime endOfPeriod, bool isWholePeriod)
        {
            var retVal = new List<byte>();

            retVal.AddRange(Printer.BoldOn);
            retVal.AddRange(Printer.FormatLongString(isWholePeriod ? this.GetLocalizedString("WholePeriodSale") : this.GetLocalizedString("PrintDate"), true)); // Interval
            retVal.AddRange(Printer.LineFeed);
            // DateTime inequality also compares the time, so two different times on the same day
            // still print as a range.
            retVal.AddRange(startOfPeriod != endOfPeriod ?
                Printer.FormatLongString(string.Format(this.GetLocalizedString("FromToDate"), startOfPeriod.ToString("dd.MM.yyyy"), endOfPeriod.ToString("dd.MM.yyyy")), true) // Rozsah od - do (pokud se liší)
                : Printer.FormatLongString(string.Format("{0:dd.MM.yyyy}", startOfPeriod), true)); // Od - Datum od
            retVal.AddRange(Printer.LineFeed);
            retVal.AddRange(Printer.BoldOff);
            retVal.AddRange(Printer.GetBytes(Printer.PrintLine())); // Silný oddělovač řádku => '-'
            retVal.AddRange(Printer.LineFeed); // Prázdný řádek

            return retVal;
        }

        private IEnumerable<byte> GetPaymentMethodsHeader()
        {
            var retVal = new List<byte>();
            string paymentMethodHeader = this.GetLocalizedString("PaymentMethod"); // Platební způsob
            string quantityAndPriceHeader =this.GetLocalizedString("ForeignCurrencyAndTicket"); // Počet / Cena
            string totalHeader = this.GetLocalizedString("Total"); // Celkem

            // The padding makes the middle header end at endPositionOfSecondColumn and the total
            // header end at the row edge. On a 48-character row with headers of 14, 10 and 5
            // characters, 8 spaces go before the middle header and 11 before the last.
            retVal.AddRange(Printer.GetBytes(paymentMethodHeader + Printer.BlankSpace(this.endPositionOfSecondColumn - paymentMethodHeader.Length - quantityAndPriceHeader.Length, ' ')
                + quantityAndPriceHeader + Printer.BlankSpace(Printer.NumberOfCharsPrintedOnRow - this.endPositionOfSecondColumn - totalHeader.Length, ' ') + totalHeader));
            retVal.AddRange(Printer.LineFeed);

            retVal.AddRange(Printer.GetBytes(Printer.PrintLine())); // Silný oddělovač řádku => '-'
            retVal.AddRange(Printer.LineFeed); // Prázdný řádek

            return retVal;
        }

        private IEnumerable<byte> GetPaymentMethods(SalesByPaymentMethodsPartialReport partialReport)
        {
            var retVal = new List<byte>();

            foreach (var salePayment in partialReport.SalesByPaymentMethods)
            {
                // A missing unit count leaves the middle column empty and skips its placement
                // below.
                var quantity = salePayment.NumberOfUnits == null ? string.Empty : this.FormatAsNumber(salePayment.NumberOfUnits.Value);
                var salesWithoutDiscounts = this.FormatAsNumber(salePayment.Amount);

                retVal.AddRange(Printer.FormatLongString(salePayment.PaymentMethodName, false));

                // The remainder gives the column after the name on its last row: a 50-character
                // name on a 48-character row leaves 2. An exact multiple of the row width maps to
                // a full row instead of 0.
                int usedSpaceFirstColumn = salePayment.PaymentMethodName.Length % Printer.NumberOfCharsPrintedOnRow;

                if (usedSpaceFirstColumn == 0)
                {
                    usedSpaceFirstColumn = Printer.NumberOfCharsPrintedOnRow;
                }
                
                 
                if (!string.IsNullOrEmpty(quantity))
                {
                    // The space argument runs from the end of the name to the end of the middle
                    // column, so a 12-character name with a column end of 32 leaves 20. The cursor
                    // then moves to that column end.
                    retVal.AddRange(Printer.PlaceNextString(quantity, this.endPositionOfSecondColumn - usedSpaceFirstColumn, this.endPositionOfSecondColumn, 1, true));
                    usedSpaceFirstColumn = this.endPositionOfSecondColumn;
                }

                // This is the width left up to the row edge. On a 48-character row after a
                // 12-character name, it is 36 with no quantity or 16 after a quantity.
                retVal.AddRange(Printer.PlaceNextString(salesWithoutDiscounts, Printer.NumberOfCharsPrintedOnRow - usedSpaceFirstColumn, Printer.NumberOfCharsPrintedOnRow, 1, true));
                                
                retVal.AddRange(Printer.LineFeed);
            }

            // The single separator is printed only when there were rows above the total.
            if (partialReport.SalesByPaymentMethods.Any())
            {
                retVal.AddRange(Printer.GetBytes(Printer.PrintLine())); // Silný oddělovač řádku => '-'
                retVal.AddRange(Printer.LineFeed); // Prázdný řádek
            }

            string totalLabel = partialReport.TotalSumLabel;
            string totalSum = this.FormatAsNumber(partialReport.TotalSum);
            // Uses the same remainder rule as the rows, so the total sum still reaches the right
            // edge after a wrapped label.
            int usedSpace = totalLabel.Length % Printer.NumberOfCharsPrintedOnRow;

            if (usedSpace == 0)
            {
                usedSpace = Printer.NumberOfCharsPrintedOnRow;
            }

            retVal.AddRange(Printer.BoldOn);
            retVal.AddRange(Printer.FormatLongString(totalLabel, false));
            retVal.AddRange(Printer.PlaceNextString(totalSum, Printer.NumberOfCharsPrintedOnRow - usedSpace, Printer.NumberOfCharsPrintedOnRow, 1, true));
            retVal.AddRange(Printer.BoldOff);
            retVal.AddRange(Printer.LineFeed);
            
            // A double line closes each period block.
            retVal.AddRange(Printer.GetBytes(Printer.PrintDoubleLine()));// Dvouřádkový oddělovač => '='
            retVal.AddRange(Printer.LineFeed); // Prázdný řádek

            return retVal;
        }

        private IEnumerable<byte> GetWholePeriod(SalesReportBase salesReport)
        {
            var retVal = new List<byte>();

            // The whole period block is optional; without it only the partial periods are printed.
            if (salesReport.WholePeriodReport != null)
            {
                retVal.AddRange(this.GetPeriodHeader(salesReport.WholePeriodReport.StartOfPartialPeriod, salesReport.WholePeriodReport.EndOfPartialPeriod, true));
                retVal.AddRange(this.GetPaymentMethodsHeader());

                retVal.AddRange(this.GetPaymentMethods(salesReport.WholePeriodReport));
            }

            return retVal;
        }

        private IEnumerable<byte> GetVatReport(SalesReportBase salesReport)
        {
            var retVal = new List<byte>();
           
            // A null VAT list drops the whole summary, including its title.
            if (salesReport.PrintableVats != null)
            {
                retVal.AddRange(Printer.FormatLongString(this.GetLocalizedString("VatRecap"), true)); // DPH přehled
                retVal.AddRange(Printer.LineFeed);// Prázdný řádek

                var baseBytes = this.GetLocalizedString("Base"); // Zaklad
                // A non-null but empty VAT list gives a width of 0 here. The
                // widest VAT name sets where all names end.
                int maxVatNameLength = salesReport.PrintableVats.Select(i => i.VatName.Length).DefaultIfEmpty(0).Max();

                foreach (var vat in salesReport.PrintableVats)
                {
                    string basePrice = this.FormatAsNumber(vat.AmountWithoutVat);

                    // Pads so every VAT name ends in the same column. With names of 3 and 7
                    // characters the maximum is 7, giving 5 spaces and 1 space. Label, padding and
                    // name then always take the label length plus 1 plus the maximum, so the
                    // amounts start from the same used width.
                    int tmp = 1 + maxVatNameLength - vat.VatName.Length; 

                    retVal.AddRange(Printer.GetBytes(baseBytes + Printer.BlankSpace(tmp, ' ') + vat.VatName));
                    
                    var usedSpaceFirstColumn = baseBytes.Length + tmp+ vat.VatName.Length;
                    retVal.AddRange(Printer.PlaceNextString(basePrice, Printer.NumberOfCharsPrintedOnRow - usedSpaceFirstColumn, Printer.NumberOfCharsPrintedOnRow, 1, true));
                    retVal.AddRange(Printer.LineFeed);
                }

                retVal.AddRange(Printer.LineFeed); // Prázdný řádek

                // DPH
                baseBytes = this.GetLocalizedString("Vat") + Printer.BlankSpace(3, ' ');
                foreach (var vat in salesReport.PrintableVats)
                {
                    string vatAmount = this.FormatAsNumber(vat.Vat);

                    var tmp = 1 + maxVatNameLength - vat.VatName.Length;

                    retVal.AddRange(Printer.GetBytes(baseBytes + Printer.BlankSpace(tmp, ' ') + vat.VatName));

                    var usedSpaceFirstColumn = baseBytes.Length + tmp + vat.VatName.Length;
                    retVal.AddRange(Printer.PlaceNextString(vatAmount, Printer.NumberOfCharsPrintedOnRow - usedSpaceFirstColumn, Printer.NumberOfCharsPrintedOnRow, 1, true));
                    retVal.AddRange(Printer.LineFeed);
                }

                retVal.AddRange(Printer.GetBytes(Printer.PrintLine()));// Silný oddělovač řádku => '-'
                retVal.AddRange(Printer.LineFeed); // Prázdný řádek
            }

            return retVal;
        }

        private IEnumerable<byte> GetPrintTime(SalesReportBase salesReport)
        {
            var retVal = new List<byte>();
            
            // Prints the creation time with seconds, followed by two line feeds, as the report's
            // last text before the appended lines.
            retVal.AddRange(Printer.FormatLongString(this.GetLocalizedString("PrintTime") + Printer.BlankSpace(1, ' ') + salesReport.CreationTime.ToString("dd.MM.yyyy HH:mm:ss"), true));
            retVal.AddRange(Printer.LineFeed); 
            retVal.AddRange(Printer.LineFeed); 

            return retVal;
        }
    }
}
