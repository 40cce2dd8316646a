using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Prism.Mvvm
{
    /// <summary>
    /// A bindable object; SetProperty(ref field, value) comes from ObservableObject.
    /// </summary>
    public abstract class BindableBase : ObservableObject
    {
        /// <summary>
        /// Sets the field and, when the value changed, raises the change and then runs onChanged.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string? propertyName = null)
        {
            if (!SetProperty(ref storage, value, propertyName)) return false;
            onChanged();
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }
    }

    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
        }
    }
}
