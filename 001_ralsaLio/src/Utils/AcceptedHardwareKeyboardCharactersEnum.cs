/*
 * Lists hardware keyboard inputs the app accepts, each carrying a System.ComponentModel
 * Description with its key text.
 */
using System.ComponentModel;

namespace ralsaLio.Utils
{
    public enum AcceptedHardwareKeyboardCharactersEnum
    {
        [Description("")]
        Default,
        [Description("LongPressAdd")]
        LongPressAdd,
        [Description("Enter")]
        Enter,
        [Description("Insert")]
        Insert,
        [Description("Delete")]
        Delete,
        [Description("Escape")]
        Escape,
        [Description("<-")]
        Back,
        [Description("*")]
        Multiply,
        [Description("%")]
        Divide,
        [Description("+")]
        Add,
        [Description("-")]
        Subtract,
        [Description(",")]
        Separator,
        /// <summary>
        /// The digits run 1 to 9 then 0 after twelve earlier members, so underlying values differ
        /// from the digits: One is 12, Nine is 20, Zero is 21.
        /// </summary>
        [Description("1")]
        One,
        [Description("2")]
        Two,
        [Description("3")]
        Three,
        [Description("4")]
        Four,
        [Description("5")]
        Five,
        [Description("6")]
        Six,
        [Description("7")]
        Seven,
        [Description("8")]
        Eight,
        [Description("9")]
        Nine,
        [Description("0")]
        Zero
    }
}
