/*
 * Builds a list of action sheet buttons that already holds a localized Cancel button, so any
 * buttons added later follow it.
 */
using Prism.Services;
using System;
using System.Collections.Generic;

namespace ralsaLio.Controls
{
    public class CancelableActionSheetButtons : List<IActionSheetButton>
    {
        public CancelableActionSheetButtons()
        {
            Add(ActionSheetButton.CreateCancelButton(Resources.Strings.Cancel));
        }

        /// <summary>
        /// Same as the parameterless form, except the cancel button is given cancelAction.
        /// </summary>
        public CancelableActionSheetButtons(Action cancelAction)
        {
            Add(ActionSheetButton.CreateCancelButton(Resources.Strings.Cancel, cancelAction));
        }
    }
}
