/*
 * Tests for the updater's commands and viewmodel. Each AsyncRelayCommand gets a dispatch delegate
 * that runs the given action inline and then sets an event. The test thread waits on that event,
 * with a timeout, to know the worker run has ended. The tests check status forwarding into the
 * viewmodel, that a second Execute is ignored during a run, how the end of a run is reported when
 * the work throws, RelayCommand's condition, and Event with no handlers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace Talrarel.H2221.Updater.Tests
{
  /// <summary>
  /// The window's commands and viewmodel, joined as MainWindow joins them. Every wait on the
  /// worker thread is bounded.
  /// </summary>
  public class UpdaterTests
  {
    /// <summary>
    /// Bounds each wait so that a hang fails the test instead of blocking the test run.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    [Fact]
    public void UpdateShowsEachStatusOfTheWorkerRun()
    {
      var stopped = new ManualResetEventSlim();
      var statusEvent = new Event<string>();
      var vm = new MainWindowViewmodel(
          "title",
          new AsyncRelayCommand(
            action =>
            {
              // The command hands its end-of-run step to this delegate, so setting stopped
              // afterwards marks the run as fully over.
              action();
              stopped.Set();
            },
            () =>
            {
              statusEvent.Raise("Installing firmware...");
              statusEvent.Raise("Done.");
            }),
          new RelayCommand(() => { }));
      var texts = new List<string>();
      vm.PropertyChanged += (s, e) =>
      {
        if (e.PropertyName == "Text")
        {
          texts.Add(vm.Text);
        }
      };
      // Each raised status is copied into Text, so each raise should cause one Text change, in
      // raise order.
      statusEvent.E += status => { vm.Text = status; };

      vm.Update.Execute(null);

      Assert.True(stopped.Wait(Timeout));
      Assert.Equal(new[] { "Installing firmware...", "Done." }, texts);
    }

    [Fact]
    public void AsyncRelayCommandIgnoresExecuteWhileARunIsActive()
    {
      var started = new ManualResetEventSlim();
      var release = new ManualResetEventSlim();
      var stopped = new ManualResetEventSlim();
      var runs = 0;
      var command = new AsyncRelayCommand(
          action =>
          {
            action();
            stopped.Set();
          },
          () =>
          {
            Interlocked.Increment(ref runs);
            started.Set();
            // Keeps the first run open so that the second Execute below arrives while it is still
            // active.
            release.Wait(Timeout);
          });

      command.Execute(null);
      Assert.True(started.Wait(Timeout));
      Assert.False(command.CanExecute(null));
      command.Execute(null);
      release.Set();

      Assert.True(stopped.Wait(Timeout));
      // The Execute made during the run must not have started another run.
      Assert.Equal(1, runs);
      Assert.True(command.CanExecute(null));
    }

    [Fact]
    public void AsyncRelayCommandStopsExecutingThroughTheDispatcherWhenTheActionThrows()
    {
      var stopped = new ManualResetEventSlim();
      var inDispatcher = false;
      var raisedInDispatcher = new List<bool>();
      var command = new AsyncRelayCommand(
          action =>
          {
            inDispatcher = true;
            action();
            stopped.Set();
          },
          () => throw new InvalidOperationException());
      // Records whether each change was raised inside the dispatch delegate: false for the start
      // of the run, true for the stop after the throw.
      command.CanExecuteChanged += (s, e) => raisedInDispatcher.Add(inDispatcher);

      command.Execute(null);

      Assert.True(stopped.Wait(Timeout));
      Assert.False(command.IsExecuting);
      Assert.Equal(new[] { false, true }, raisedInDispatcher);
    }

    [Fact]
    public void RelayCommandRunsItsActionOnlyWhenItsConditionHolds()
    {
      var closed = false;
      // Update is null here because only Exit is used.
      var vm = new MainWindowViewmodel("title", null, new RelayCommand(() => closed = true));
      var ran = false;

      vm.Exit.Execute(null);
      new RelayCommand(() => ran = true, () => false).Execute(null);

      Assert.True(closed);
      Assert.False(ran);
    }

    [Fact]
    public void EventRaiseWithNoHandlerDoesNothing()
    {
      // Passes as long as Raise with no subscribers throws nothing.
      new Event<string>().Raise("status");
    }
  }
}
