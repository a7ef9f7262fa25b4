/*
 * Turns receipt text into the bytes sent to a printer. Each subclass supplies its own printer
 * command byte sequences. Text that callers build passes through BlankSpace, CenterString,
 * FormatLongString or PlaceNextString for layout and ends in GetBytes. GetBytes can strip accents
 * and then encodes through the IStringEncoder resolved from the container, using code page 852. A
 * per-instance buffer lets callers collect an item's text with AddToInternalItemString, read it
 * back wrapped with GetInternalString, and reset it with ClearInternalItemString.
 */
using Velsara.Common.Extensions;
using Velsara.Common.Interfaces;
using Velsara.Common.Util;
using Velsara.Print.Resources;
using System;
using System.Collections.Generic;
using System.Text;

namespace Velsara.Print.Printers
{
    /// <summary>
    /// Subclasses must supply the five abstract command sequences; the four virtual ones have
    /// defaults they may override.
    /// </summary>
    public abstract class BasePrinter
    {
        /// <summary>
        /// Each getter builds a new array, so callers can splice or change the result without
        /// affecting later calls.
        /// </summary>
        public abstract byte[] CharSet { get; }
        public abstract byte[] BoldOn { get; }
        public abstract byte[] BoldOff { get; }
        public abstract byte[] NormalFont { get; }
        public abstract byte[] SmallFont { get; }

        /// <summary>
        /// Read by GetBytes on every call, so changing it affects all text encoded afterwards.
        /// </summary>
        public bool IsPrintedWithoutDiacritic { get; set; }
        /// <summary>
        /// Row width in characters, used for separators, wrapping and centring; at zero or below
        /// FormatLongString does no wrapping and PrintLine returns an empty string.
        /// </summary>
        public int NumberOfCharsPrintedOnRow { get; set; }
        public int NumberOfAppendedLines { get; set; }

        public bool IsPaperCut { get; set; }
        public bool IsCashDrawerOpened { get; set; }

        public virtual byte[] PrinterInit => new byte[] { 27, 64 };
        public virtual byte[] LineFeed => new byte[] { 10 };
        public virtual byte[] CutPaper => new byte[] { 29, 86, 66, 1 };
        public virtual byte[] OpenCashDrawer => new byte[] { 27, 112, 0, 50, 250 };

        /// <summary>
        /// Grows with each AddToInternalItemString call until ClearInternalItemString resets it;
        /// reading it does not clear it.
        /// </summary>
        private string itemRowInternal = string.Empty;

        /// <summary>
        /// Text is encoded in code page 852, which .NET has only through the code pages provider.
        /// </summary>
        static BasePrinter()
        {
            // Runs once before the first printer of any subclass is built, so code page 852 is
            // also available when the PdfPrinter constructor looks it up.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public BasePrinter(Models.PrinterSettings printerSettings)
        {
            // The settings are copied, so later edits to the settings object do not reach this
            // printer.
            this.IsPrintedWithoutDiacritic = printerSettings.IsPrintedWithoutDiacritic;
            this.NumberOfCharsPrintedOnRow = printerSettings.NumberOfCharsPrintedOnRow;
            this.NumberOfAppendedLines = printerSettings.NumberOfAppendedLines;
            this.IsPaperCut = printerSettings.IsPaperCut;
            this.IsCashDrawerOpened = printerSettings.IsCashDrawerOpened;
        }

        public void AddToInternalItemString(string inputString)
        {
            itemRowInternal += inputString;
        }

        public IEnumerable<byte> GetInternalString()
        {
            // Wraps at the current row width without centring.
            return FormatLongString(itemRowInternal);
        }

        public void ClearInternalItemString()
        {
            itemRowInternal = string.Empty;
        }

        public string BlankSpace(int number, char defaultCharacter = ' ')
        {
            // Zero or negative counts give an empty string, so callers may pass differences that
            // went negative.
            if (number < 1)
            {
                number = 0;
            }

            return new string(defaultCharacter, number);
        }

        public string PrintLine()
        {
            return BlankSpace(NumberOfCharsPrintedOnRow, '-');
        }

        public string PrintDoubleLine()
        {
            return BlankSpace(NumberOfCharsPrintedOnRow, '=');
        }

        public IEnumerable<byte> FormatLongString(string inputString, bool center = false)
        {
            return FormatLongString(inputString, NumberOfCharsPrintedOnRow, center);
        }

        /// <summary>
        /// Cuts the text into row-width chunks and puts a line feed after each full chunk; the last
        /// chunk gets no line feed. For example, width 10 and 23 characters give 0–9, LF, 10–19,
        /// LF, then 20–22. Null or whitespace input gives an empty list.
        /// </summary>
        private IEnumerable<byte> FormatLongString(string inputString, int length, bool center)
        {
            List<byte> returnList = new List<byte>();

            if (StringExtensions.IsNullOrWhiteSpace(inputString))
                return returnList;

            var length1 = inputString.Length;
            int i = 0;
            while (i < length1)
            {
                // The comparison is strict, so a remainder exactly one row long goes to the final
                // branch and no line feed is added after it.
                if (length > 0 && length1 - i > length)
                {
                    var substring = inputString.Substring(i, length);
                    var bytes = GetBytes(substring);
                    returnList.AddRange(bytes);
                    returnList.AddRange(LineFeed);
                    i += length;
                }
                else
                {
                    var remaining = length1 - i;
                    var substring = inputString.Substring(i, remaining);
                    // Only the final chunk is centred, because the earlier chunks already fill the
                    // whole row.
                    if (center)
                    {
                        substring = CenterString(substring);
                    }
                    var bytes = GetBytes(substring);

                    returnList.AddRange(bytes);
                    i += remaining;
                }
            }

            return returnList;
        }

        private string CenterString(string inputString)
        {
            // Integer division puts any odd space on the right, and no trailing spaces are added.
            // For example, width 32 and 7 characters give 25/2 = 12 leading spaces. Text longer
            // than the row gives a negative count, which BlankSpace turns into no padding.
            var whiteSpaceLength = (NumberOfCharsPrintedOnRow - inputString.Length) / 2;
            return BlankSpace(whiteSpaceLength) + inputString;
        }

        /// <summary>
        /// Přidá mezeru před textem nebo za textem. Pokud by se text nevešel na stávající řádek zalomí text na další řádek a zarovná vpravo.
        /// </summary>
        /// <param name="nextString">Vkládaný text.</param>
        /// <param name="availableSpace">Počet volných znaků v řádku.</param>
        /// <param name="availableSpaceOnNextRow">Počet volných znaků v následujícím řádku (pokud to nestačí do předchozího).</param>
        /// <param name="spaceBefore">Mezera před textem (použito v případě, že text končí na konci řádku a použije se nový řádek).</param>
        /// <param name="toRight">Zarovnat text doprava nebo doleva.</param>
        public IEnumerable<byte> PlaceNextString(string nextString, int availableSpace, int availableSpaceOnNextRow, int spaceBefore = 1, bool toRight = true)
        {
            List<byte> returnList = new List<byte>();

            // Width 32, availableSpace 10, text "12,50": 1 + 5 ≤ 10, so it is padded with 5 spaces
            // in place. With availableSpace 4, 6 > 4, so a line feed is emitted first and the
            // padding becomes 32 − 5 = 27.
            if (spaceBefore + nextString.Length > availableSpace)
            {
                returnList.AddRange(LineFeed);
                // After the wrap the text starts a fresh row, so left-aligned text gets no leading
                // gap.
                spaceBefore = 0;
                availableSpace = availableSpaceOnNextRow;
            }

            // Right alignment ignores spaceBefore and fills up to availableSpace. A text longer
            // than that gets no padding, and nothing wraps it further.
            returnList.AddRange(GetBytes(BlankSpace(toRight ? availableSpace - nextString.Length : spaceBefore)));
            returnList.AddRange(GetBytes(nextString));

            return returnList;
        }

        public byte[] GetBytes(string inputString)
        {
            if (IsPrintedWithoutDiacritic)
            {
                inputString = ReplaceChars(inputString);
            }
            // The encoder is resolved from the container on every call, so a different registered
            // IStringEncoder changes the output of all printers.
            return AlredorDependencyContainerProvider.Container.Resolve<IStringEncoder>().EncodeString(inputString, Strings.CodePage852);
        }

        private string ReplaceChars(string inputString)
        {
            // The table is rebuilt on each call. Only the 28 listed accented letters are mapped;
            // other characters go to the encoder unchanged.
            var dictionary = new Dictionary<char, char>()
            {
                { 'á', 'a' },
                { 'í', 'i' },
                { 'é', 'e' },
                { 'ú', 'u' },
                { 'ě', 'e' },
                { 'š', 's' },
                { 'č', 'c' },
                { 'ř', 'r' },
                { 'ž', 'z' },
                { 'ď', 'd' },
                { 'ť', 't' },
                { 'ň', 'n' },
                { 'ý', 'y' },
                { 'ů', 'u' },

                { 'Á', 'A' },
                { 'Í', 'I' },
                { 'É', 'E' },
                { 'Ú', 'U' },
                { 'Ě', 'E' },
                { 'Š', 'S' },
                { 'Č', 'C' },
                { 'Ř', 'R' },
                { 'Ž', 'Z' },
                { 'Ď', 'D' },
                { 'Ť', 'T' },
                { 'Ň', 'N' },
                { 'Ý', 'Y' },
                { 'Ů', 'U' }
            };

            foreach (var item in dictionary)
            {
                // Each pair makes a full Replace pass over the string, so every call makes 28
                // passes.
                inputString = inputString.Replace(item.Key, item.Value);
            }
            return inputString;
        }
    }
}
