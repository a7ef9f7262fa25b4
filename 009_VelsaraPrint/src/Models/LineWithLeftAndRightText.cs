using System.Collections.Generic;

namespace Velsara.Print.Models
{
    /// <summary>
    /// The class represents a line composed of left and right text, with the space between
    /// </summary>
    public class LineWithLeftAndRightText
    {
        /// <summary>
        /// The left text data
        /// </summary>
        public IEnumerable<byte> LeftTextInBytes { get; set; }
        /// <summary>
        /// The space size between the left and the right text
        /// </summary>
        public IEnumerable<byte> BlankSpaceSizeBetweenTextsInBytes { get; set; }
        /// <summary>
        /// The right text data
        /// </summary>
        public IEnumerable<byte> RightTextInBytes { get; set; }

        /// <summary>
        /// The three parts are stored as given. GetData reads them later, so a sequence that is
        /// null or changes before then affects the printed line.
        /// </summary>
        public LineWithLeftAndRightText(IEnumerable<byte> leftTextInBytes, IEnumerable<byte> blankSpaceSizeBetweenTextsInBytes, IEnumerable<byte> rightTextInBytes)
        {
            LeftTextInBytes = leftTextInBytes;
            BlankSpaceSizeBetweenTextsInBytes = blankSpaceSizeBetweenTextsInBytes;
            RightTextInBytes = rightTextInBytes;
        }
        /// <summary>
        /// Get whole line data to print
        /// </summary>
        public IEnumerable<byte> GetData()
        {
            // Joins left text, gap and right text in that order. For example, "Total" plus 10
            // blanks plus "120,00" gives one 21-byte line when each character is one byte. A null
            // part throws here.
            var lineData = new List<byte>();
            lineData.AddRange(LeftTextInBytes);
            lineData.AddRange(BlankSpaceSizeBetweenTextsInBytes);
            lineData.AddRange(RightTextInBytes);
            return lineData;
        }
    }
}
