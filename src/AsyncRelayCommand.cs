/*
 * Runs one action at a time on a long-running background task and exposes whether it is busy, so a
 * bound control is disabled while the action runs. Execute sets IsExecuting, raises
 * CanExecuteChanged, then starts the task. When the task ends, a continuation clears the flag and
 * raises CanExecuteChanged again through the dispatcher delegate given to the constructor.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Talrarel.H2221.Updater
{
  internal class AsyncRelayCommand : Viewmodel, ICommand
  {
    private readonly object _gate = new object();
    private readonly Action<Action> _dispatcher;
    private readonly Action _onExecute;

    private bool _isExecuting;

    internal AsyncRelayCommand(Action<Action> dispatcher, Action onExecute)
    {
      _dispatcher = dispatcher;
      _onExecute = onExecute;
    }

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter)
    {
      return !IsExecuting;
    }

    public void Execute(object parameter)
    {
      // Checking and setting the flag under one lock means two overlapping Execute calls cannot
      // both start the action. The second call returns without doing anything.
      lock (_gate)
      {
        if (IsExecuting)
        {
          return;
        }

        IsExecuting = true;
      }

      RaiseCanExecuteChanged();
      Task.Factory.StartNew(() => { _onExecute(); }, TaskCreationOptions.LongRunning)
          .ContinueWith(OnStoppedExecuting, TaskContinuationOptions.ExecuteSynchronously);
    }

    /// <summary>
    /// Runs after the action ends, whether it completed or threw.
    /// </summary>
    private void OnStoppedExecuting(Task task)
    {
      lock (_gate)
      {
        IsExecuting = false;
      }

      _dispatcher.Invoke(RaiseCanExecuteChanged);
    }

    protected void RaiseCanExecuteChanged()
    {
      if (CanExecuteChanged != null)
      {
        CanExecuteChanged(this, new EventArgs());
      }
    }

    public bool IsExecuting
    {
      get
      {
        return _isExecuting;
      }
      private set
      {
        _isExecuting = value;
        RaisePropertyChangedEvent(() => IsExecuting);
      }
    }
    
  }
  
}
