using System.ComponentModel;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Base of the view models, the configuration objects and the row data: raises PropertyChanged
    /// for the property named by Notify.
    /// </summary>
    public abstract class ObservableObjectBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Drops every subscriber, so an object that hands out fresh subscriptions does not keep
        /// the old ones alive.
        /// </summary>
        protected void ClearPropertyChangedSubscribers()
        {
            PropertyChanged = null;
        }
    }
}
