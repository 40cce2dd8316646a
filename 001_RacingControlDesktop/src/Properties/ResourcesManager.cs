/*
 * Exposes one lazily created, shared instance holding a Resources object; ChangeCulture swaps its
 * culture by name, then raises a change notification for Resources so bindings to it refresh.
 */
using Prism.Mvvm;
using System.Globalization;

namespace RacingControl.Desktop.Properties
{
    class ResourcesManager : BindableBase
    {
        private static readonly Lazy<ResourcesManager> lazy = new Lazy<ResourcesManager>(() => new ResourcesManager());
        public static ResourcesManager Instance => lazy.Value;

        public Resources Resources { get; } = new();

        private ResourcesManager()
        {
        }
        public void ChangeCulture(string name)
        {
            Resources.Culture = CultureInfo.GetCultureInfo(name);
            RaisePropertyChanged("Resources");
        }
    }
}
