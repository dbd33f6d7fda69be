// Stand-in for the maker's TS.MvvmLight library (not served by any registry): the
// property-changed bases the program derives from, written from the program's callers.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace TS.MvvmLight
{
    /// <summary>
    ///     Base of bindable objects: raises <see cref="PropertyChanged" /> by name or by expression.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Raises PropertyChanged for the named property (the caller by default).
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Raises PropertyChanged for the property the expression reads, e.g. () => Name.
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var body = propertyExpression?.Body as MemberExpression;
            RaisePropertyChanged(body?.Member.Name);
        }
    }

    /// <summary>
    ///     Base of bindable model items.
    /// </summary>
    public class BindBase : ObservableObject
    {
    }

    /// <summary>
    ///     Base of view models.
    /// </summary>
    public class ViewModelBase : ObservableObject
    {
        /// <summary>
        ///     True only inside a XAML designer.
        /// </summary>
        public static bool IsInDesignModeStatic
        {
            get
            {
                try
                {
                    return IsInDesigner();
                }
                catch (System.IO.FileNotFoundException)
                {
                    // WPF is not loaded (a test host): no designer either.
                    return false;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsInDesigner() =>
            System.Windows.Application.Current != null
            && DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject());
    }
}
