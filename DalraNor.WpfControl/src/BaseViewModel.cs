using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged under the names its subclasses call.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertiesChanged(params string[] propertyNames)
        {
            foreach (string propertyName in propertyNames)
            {
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>Raises the change of the property the expression reads, e.g. Notify(() => this.shape).</summary>
        protected void Notify<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }

    public static class Notification
    {
        /// <summary>Shared event arguments for properties that notify often.</summary>
        public static class PropertyChangedArgs
        {
            public static readonly PropertyChangedEventArgs primaryColor = new PropertyChangedEventArgs(nameof(primaryColor));
            public static readonly PropertyChangedEventArgs newColor = new PropertyChangedEventArgs(nameof(newColor));
        }
    }
}
