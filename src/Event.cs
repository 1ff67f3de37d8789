/*
 * A typed event that code in this assembly raises and any caller can subscribe to. Raising it with
 * no subscribers does nothing.
 */
using System;

namespace Talrarel.H2221.Updater
{
  public class Event<T>
  {
    public event Action<T> E;

    internal void Raise(T value)
    {
      if (E != null)
      {
        E(value);
      }
    }
  }
}
