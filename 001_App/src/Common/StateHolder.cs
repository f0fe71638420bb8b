/*
 * Wraps one read-only value so that two holders compare and hash by that value through the default
 * equality comparer for T, and print it in a braced "State =" form.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System;

namespace Common {
internal sealed class StateHolder<T>
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T state;

  public T State => state;

  [DebuggerHidden]
  public StateHolder(T State)
  {
    state = State;
  }

  [DebuggerHidden]
  public override bool Equals(object value)
  {
    StateHolder<T> other = value as StateHolder<T>;
    // The same instance returns true at once; a null or other-typed argument fails the cast and
    // returns false.
    if (this != other)
      return other != null && EqualityComparer<T>.Default.Equals(state, other.state);
    return true;
  }

  [DebuggerHidden]
  public override int GetHashCode()
  {
    return unchecked (1753070661 * -1521134295) + EqualityComparer<T>.Default.GetHashCode(state);
  }

  [DebuggerHidden]
  public override string ToString()
  {
    return string.Format("{{ State = {0} }}", state != null ? state.ToString() : null);
  }
}
}
