using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

namespace Prism.Commands
{
    /// <summary>
    /// Unlike Prism's DelegateCommand, this takes no canExecute delegate and has no
    /// RaiseCanExecuteChanged, so CanExecute is always true.
    /// </summary>
    public class DelegateCommand(Action executeMethod) : ICommand
    {
        private readonly RelayCommand Command = new(executeMethod);

        public event EventHandler? CanExecuteChanged
        {
            add => Command.CanExecuteChanged += value;
            remove => Command.CanExecuteChanged -= value;
        }

        public bool CanExecute(object? parameter) => Command.CanExecute(parameter);

        public void Execute(object? parameter) => Command.Execute(parameter);

        public void Execute() => Command.Execute(null);
    }

    public class DelegateCommand<T>(Action<T> executeMethod) : ICommand
    {
        private readonly RelayCommand<T> Command = new(p => executeMethod(p!));

        public event EventHandler? CanExecuteChanged
        {
            add => Command.CanExecuteChanged += value;
            remove => Command.CanExecuteChanged -= value;
        }

        public bool CanExecute(object? parameter) => Command.CanExecute(parameter);

        public void Execute(object? parameter) => Command.Execute(parameter);
    }
}
