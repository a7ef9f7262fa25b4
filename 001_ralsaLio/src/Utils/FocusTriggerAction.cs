/*
 * Trigger action that focuses or unfocuses an element depending on Focused.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.Utils
{
    public class FocusTriggerAction : TriggerAction<VisualElement>
    {
        public bool Focused { get; set; }
        
        protected override async void Invoke(VisualElement entry)
        {
            // Waits 300 ms first and reads Focused only after the wait.
            await Task.Delay(300);
            if (Focused)
            {
                entry.Focus();
            }
            else
            {
                entry.Unfocus();
            }
        }
    }
}
