// Stand-in for the maker's TS.MvvmLight library: the ICommand implementations the view models expose.
using System;
using System.Windows.Input;

namespace TS.MvvmLight.Command
{
    /// <summary>
    ///     Command that runs an action; CanExecute is re-queried with the WPF command manager.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        ///     A command running execute, enabled while canExecute (if given) answers true.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        public void Execute(object parameter) => _execute?.Invoke();
    }

    /// <summary>
    ///     Command that runs an action with the binding's parameter.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        /// <summary>
        ///     A command running execute with the parameter (default when it is not a T), enabled
        ///     while canExecute (if given) answers true.
        /// </summary>
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(Cast(parameter)) ?? true;

        public void Execute(object parameter) => _execute?.Invoke(Cast(parameter));

        private static T Cast(object parameter) => parameter is T value ? value : default;
    }

    /// <summary>
    ///     Parameterless command.
    /// </summary>
    public class RelayCommand : DelegateCommand
    {
        /// <summary>
        ///     A command running execute, always enabled.
        /// </summary>
        public RelayCommand(Action execute) : base(execute)
        {
        }
    }
}
