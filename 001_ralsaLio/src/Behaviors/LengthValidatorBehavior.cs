/*
 * Limits the text length of Entry and Editor controls by undoing any edit that goes over
 * MaxLength. The two concrete behaviors hook TextChanged on their host, and the generic base
 * measures length. The base can count each newline as two characters. Null or empty text is never
 * measured.
 */
using System;
using System.Text.RegularExpressions;

using Xamarin.Forms;

namespace ralsaLio.Behaviors
{
    /// <summary>
    /// Entry version; the same logic as the Editor version below.
    /// </summary>
    public class EntryLengthValidatorBehavior : LengthValidatorBehavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnEntryTextChanged;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;

            // Skips measuring null or empty text, which GetTextLength would fail on or would
            // always let through.
            if (string.IsNullOrEmpty(entry.Text))
            {
                return;
            }

            if (GetTextLength(entry.Text) > MaxLength)
            {
                // Restores the previous text, which raises TextChanged again. That second call
                // sees the older, shorter text and keeps it. MaxLength defaults to 0, so while it
                // is unset any non-empty edit is reverted.
                entry.Text = e.OldTextValue;
            }
        }
    }

    public class EditorLengthValidatorBehavior : LengthValidatorBehavior<Editor>
    {
        protected override void OnAttachedTo(Editor bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Editor bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnEntryTextChanged;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var editor = (Editor)sender;

            if (string.IsNullOrEmpty(editor.Text))
            {
                return;
            }

            if (GetTextLength(editor.Text) > MaxLength)
            {
                // Same revert as the Entry version: the editor falls back to the text it had
                // before the edit.
                editor.Text = e.OldTextValue;
            }
        }
    }

    public class LengthValidatorBehavior<T> : Behavior<T> where T : BindableObject
    {
        /// <summary>
        /// The public setter lets markup configure the limit; only derived behaviors can read it.
        /// </summary>
        public int MaxLength { protected get; set; }

        public bool IsNewLineCountedAsTwoChars { protected get; set; }

        protected int GetTextLength(string text)
        {
            if (IsNewLineCountedAsTwoChars)
            {
                // Adds one for each match of Environment.NewLine. Where that is "\n", the text
                // "ab\nc" has length 4 plus 1 match, which gives 5.
                return text.Length + Regex.Matches(text, Environment.NewLine).Count;
            }

            return text.Length;
        }
    }
}
