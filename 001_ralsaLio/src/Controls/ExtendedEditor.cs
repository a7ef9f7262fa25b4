/*
 * Editor that re-measures itself on every text change, with its handler attached through the weak
 * event aggregator.
 */
using System;

using ralsaLio.Events.WeakEvents;

using Xamarin.Forms;

namespace ralsaLio.Controls
{
	public class ExtendedEditor : Editor
	{
		/// <summary>
		/// The delegate is held in a field so it stays referenced for the editor's lifetime.
		/// </summary>
		private Action<object, TextChangedEventArgs> textChangedAction;

		public ExtendedEditor()
		{
			textChangedAction = OnTextChanged;
			TextChanged += WeakRefEventAggregator.AddHandler<EventHandler<TextChangedEventArgs>>(this, textChangedAction);
		}

		private void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			// This asks for a new layout pass so the editor's size can follow its content.
			InvalidateMeasure();
		}
	}
}
