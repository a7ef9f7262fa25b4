/*
 * Base that raises PropertyChanged for a named property; subclasses call OnPropertyChanged from
 * their setters.
 */
using System.ComponentModel;

namespace ralsaLio.Models
{
    public class EntityWithPropertyChangedNotification : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Drops every subscriber at once, so later changes notify nobody until handlers are
        /// attached again.
        /// </summary>
        public void RemoveAllPropertyChangedHandlers()
        {
            PropertyChanged = null;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
