/*
 * Holds the window's bindable state: a title fixed at construction, a status text that the window
 * updates, and the update and exit commands. Title and Text raise property change notifications
 * through the base class.
 */
using System.Windows.Input;

// ReSharper disable once CheckNamespace
namespace Talrarel.H2221.Updater
{
  public class MainWindowViewmodel : Viewmodel
  {
    private string _title;
    private string _text;

    public MainWindowViewmodel(string title, ICommand update, ICommand exit)
    {
      Title = title;
      Update = update;
      Exit = exit;
    }

    public string Title
    {
      get
      {
        return _title;
      }
      private set
      {
        _title = value;
        RaisePropertyChangedEvent(() => Title);
      }
    }

    public string Text
    {
      get
      {
        return _text;
      }
      set
      {
        _text = value;
        RaisePropertyChangedEvent(() => Text);
      }
    }

    public ICommand Update { get; }

    public ICommand Exit { get; }
  }
}
