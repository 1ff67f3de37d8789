/*
 * Runs a synchronous action on the calling thread when a predicate allows it. The one-argument
 * constructor uses a predicate that always returns true. Execute checks the predicate itself, so
 * calling it while disabled does nothing.
 */
using System;
using System.Windows.Input;

namespace Talrarel.H2221.Updater
{
  internal class RelayCommand : ICommand
  {
    private readonly Action _onExecute;
    private readonly Func<bool> _canExecute;

    internal RelayCommand(Action onClick)
      : this(onClick, () => true)
    {
    }

    internal RelayCommand(Action onExecute, Func<bool> canExecute)
    {
      _onExecute = onExecute;
      _canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter)
    {
      return _canExecute();
    }

    public void Execute(object parameter)
    {
      if (_canExecute())
      {
        _onExecute();
      }
    }

    /// <summary>
    /// CanExecuteChanged is raised only when a caller invokes this method; changes in the
    /// predicate's result are not watched.
    /// </summary>
    public void RaiseCanExecuteChanged()
    {
      if (CanExecuteChanged != null)
      {
        CanExecuteChanged(this, new EventArgs());
      }
    }
  }
}
