/*
 * Declares a marker attribute that can be placed on types, constructors, methods, properties,
 * fields, events, interfaces and delegates, and carries two public Boolean flags that callers set
 * by name.
 */
using System.Diagnostics.CodeAnalysis;
using System;

namespace Attributes {
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
[ExcludeFromCodeCoverage]
internal sealed class FeatureFlagAttribute : Attribute
{
  public bool Enabled;
  public bool Strict;

  public FeatureFlagAttribute()
  {
  }
}
}
