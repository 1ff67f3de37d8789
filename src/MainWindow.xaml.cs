/*
 * Builds the updater window. It reads the firmware version and file name from app settings and
 * wires a view model whose update command runs dfu-programmer three times: erase, flash, then
 * start. The sequence stops at the first nonzero exit code. Tool output lines and progress
 * messages go through one string event, whose single handler writes them to the view model's Text.
 * Execute blocks until the process exits, so the update steps run on the async command's
 * background task rather than the UI thread.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Talrarel.H2221.Updater
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    public MainWindow()
    {
      InitializeComponent();
      var version = ConfigurationSettings.AppSettings["version"];
      var fileName = ConfigurationSettings.AppSettings["fileName"];
      var statusEvent = new Event<string>();
      // Captured here, on the thread building the window, so the async command can raise
      // CanExecuteChanged back through it when its background task ends.
      var dispatcher = Dispatcher.CurrentDispatcher;
      var vm = new MainWindowViewmodel(
          "H-2221 Firmware " + version + " updater",
          new AsyncRelayCommand(
            action => dispatcher.Invoke(action),
            () =>
            {
              // Non-empty lines from the tool are forwarded as status. A nonzero exit, including
              // the -1 from a failed start, skips the remaining steps and leaves the last message
              // shown.
              if (Execute("dfu-programmer", @"at32uc3a1512 erase", s =>
                {
                  if (!string.IsNullOrEmpty(s))
                  {
                    statusEvent.Raise(s);
                  }
                })
                !=
                0)
              {
                return;
              }

              statusEvent.Raise("Installing firmware...");

              if (Execute(
                  "dfu-programmer",
                  @"at32uc3a1512 flash --suppress-bootloader-mem " + fileName,
                  s =>
                  {
                    if (!string.IsNullOrEmpty(s))
                    {
                      statusEvent.Raise(s);
                    }
                  })
                !=
                0)
              {
                return;
              }

              statusEvent.Raise("Installation complete, restarting device.");

              if (Execute("dfu-programmer", @"at32uc3a1512 start", s =>
                {
                  if (!string.IsNullOrEmpty(s))
                  {
                    statusEvent.Raise(s);
                  }
                })
                !=
                0)
              {
                return;
              }

              statusEvent.Raise("Done.");
            }),
          new RelayCommand(Close));

      // This handler runs on whichever thread raises the status: the command's background task, or
      // the process's output callbacks.
      statusEvent.E += status => { vm.Text = status; };

      DataContext = vm;
    }

    /// <summary>
    /// Returns the process exit code. If starting or waiting throws, it returns -1 and passes the
    /// exception message to updateStatus instead.
    /// </summary>
    private int Execute(
      string fileName, string args, Action<string> updateStatus)
    {
      var p = new Process();

      p.StartInfo.CreateNoWindow = true;
      p.StartInfo.UseShellExecute = false;
      p.StartInfo.RedirectStandardOutput = true;
      p.StartInfo.RedirectStandardError = true;
      p.StartInfo.FileName = fileName;
      p.StartInfo.Arguments = args;

      p.OutputDataReceived += (s, e) =>
                              {
                                if (e.Data != null)
                                {
                                  updateStatus(e.Data);
                                }
                                // Each callback pauses 250 ms per line, so status changes from one
                                // stream arrive at most about four times per second.
                                Thread.Sleep(250);
                              };
      p.ErrorDataReceived += (s, e) =>
                             {
                               if (e.Data != null)
                               {
                                 updateStatus(e.Data);
                               }
                               Thread.Sleep(250);
                             };

      p.EnableRaisingEvents = true;

      try
      {
        p.Start();
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        // WaitForExit with no timeout also waits for the redirected streams to reach end of file,
        // so the output handlers have finished before the exit code is read.
        p.WaitForExit();
        return p.ExitCode;
      }
      catch (Exception ex)
      {
        updateStatus("Tried to execute '" + fileName + " " + args + "' but failed with: " + ex.Message);
        return -1;
      }
      finally
      {
        p.Dispose();
      }
    }
  }
}
