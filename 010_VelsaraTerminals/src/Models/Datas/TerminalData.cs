/*
 * Plain implementation of ITerminalData; the total starts at zero and the document number at null
 * until set.
 */
using Velsara.Terminals.Interfaces;

namespace Velsara.Terminals.Models.Datas
{
    public class TerminalData :ITerminalData
    {
        public decimal TotalAmount { get; set; }

        public string DocumentNumber { get; set; }
    }
}
