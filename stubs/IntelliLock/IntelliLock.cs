// Stand-in for the third-party licensing library IntelliLock, which no package registry serves. It holds
// only what Capabilities.dll names of it, and grants nothing: the attribute DialogBox and the namespace
// IntelliLock.Licensing.
using System;

namespace IntelliLock
{
  /// <summary>Marks a licence dialog class. It does nothing.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class DialogBoxAttribute : Attribute
  {
  }
}

namespace IntelliLock.Licensing
{
  /// <summary>Present so that the namespace exists; it holds nothing.</summary>
  public static class Placeholder
  {
  }
}
