// Part of the phone's stand-in screen: one thing the text screen shows or the user can act on.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Host
{
    public enum ScreenItemKind
    {
        Title,
        Text,
        Button,
        Toolbar,
        Tab,
        Entry,
        Switch,
        Picker,
        List,
        Row,
        DialogButton
    }

    public class ScreenItem
    {
        public ScreenItemKind Kind { get; set; }

        /// <summary>
        /// The line printed for it; null for what shows only inside a list row's line.
        /// </summary>
        public string Line { get; set; }

        public int Indent { get; set; }

        /// <summary>
        /// The short form that a list row's line joins.
        /// </summary>
        public string Short { get; set; }

        /// <summary>
        /// What commands find it by (text, AutomationId, placeholder, number), in order.
        /// </summary>
        public List<string> Names { get; } = new List<string>();

        public bool Enabled { get; set; } = true;

        public Element Element { get; set; }

        public Action Tap { get; set; }

        public Action<string> Type { get; set; }

        /// <summary>
        /// For lists and pickers: the rows' texts and what picking row i does.
        /// </summary>
        public List<string> Rows { get; set; }

        public Action<int> PickRow { get; set; }

        /// <summary>
        /// For a row: its list.
        /// </summary>
        public ScreenItem Owner { get; set; }
    }
}
