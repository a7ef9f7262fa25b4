/*
 * Event payload of two text lines that start empty; each setter strips diacritics before storing,
 * so the getters return only the stripped text, never the raw assigned value.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class LineDisplayDataListenerEvent : PubSubEvent<LineDisplayText>
    {
    }

    public class LineDisplayText
    {
        private string firstLine = string.Empty;
        private string secondLine = string.Empty;
        public string FirstLine
        {
            get => firstLine;
            set => firstLine = Velsara.Common.Extensions.StringExtensions.RemoveDiacritics(value);
        }
        public string SecondLine
        {
            get => secondLine;
            set => secondLine = Velsara.Common.Extensions.StringExtensions.RemoveDiacritics(value);
        }
    }
}
