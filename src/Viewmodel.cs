/*
 * Base for view models that raises PropertyChanged with a property name taken from a lambda such
 * as () => Title, rather than from a string literal.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Talrarel.H2221.Updater
{
  public abstract class Viewmodel : INotifyPropertyChanged
  {
    protected void RaisePropertyChangedEvent<TProperty>(
      Expression<Func<TProperty>> property)
    {
      RaisePropertyChangedEvent(GetPropertyName(property));
    }

    private string GetPropertyName<TProperty>(Expression<Func<TProperty>> property)
    {
      // The lambda body must be a direct member access. Any other expression makes this cast throw
      // InvalidCastException.
      return ((MemberExpression)property.Body).Member.Name;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void RaisePropertyChangedEvent(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
