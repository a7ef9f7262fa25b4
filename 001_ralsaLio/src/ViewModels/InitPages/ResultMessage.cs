using System.Text;
using Velsara.Common.Extensions;

namespace ralsaLio.ViewModels.InitPages
{
    /// <summary>
    /// The text shown after an initialization, collected line by line.
    /// </summary>
    public class ResultMessage
    {
        private readonly StringBuilder text = new StringBuilder();

        public string Message => text.ToString();

        public void Extend(string line) => text.ExtendText(line);

        public void Clean() => text.Clear();
    }
}
