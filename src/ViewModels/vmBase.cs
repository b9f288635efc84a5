using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace zenlera.Etikettierung.ViewModels
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for the properties that change.
    /// </summary>
    public abstract class vmBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string _PropertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(_PropertyName));
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged; returns whether the value changed.
        /// </summary>
        protected bool SetProperty<T>(ref T _Field, T _Value, [CallerMemberName] string _PropertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(_Field, _Value))
                return false;
            _Field = _Value;
            OnPropertyChanged(_PropertyName);
            return true;
        }

        /// <summary>
        /// As SetProperty, and raises PropertyChanged for the names in the property's
        /// DependentProperties attribute too.
        /// </summary>
        protected bool SetCalcProperty<T>(ref T _Field, T _Value, [CallerMemberName] string _PropertyName = null)
        {
            if (!SetProperty(ref _Field, _Value, _PropertyName))
                return false;
            var dependent = GetType().GetProperty(_PropertyName)?.GetCustomAttribute<DependentPropertiesAttribute>();
            if (dependent != null)
                foreach (string name in dependent.Properties)
                    OnPropertyChanged(name);
            return true;
        }
    }
}
