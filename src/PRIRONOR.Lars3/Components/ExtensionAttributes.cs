using System;

namespace PRIRONOR.Lars3.Components
{
  /// <summary>
  /// Marks a class as a unique extension (like IUniqueExtension) under a fixed id.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false)]
  public sealed class UniqueExtensionAttribute : Attribute
  {
    public UniqueExtensionAttribute(string id)
    {
      Id = id;
    }

    public string Id { get; }
  }

  /// <summary>
  /// Names an interface a device container registers the class for.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
  public sealed class RegisterTypeAttribute : Attribute
  {
    public RegisterTypeAttribute(Type type)
    {
      Type = type;
    }

    public Type Type { get; }
  }

  /// <summary>
  /// Names the interface the class implements for the device.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
  public sealed class BalanceClassImplementationAttribute : Attribute
  {
    public BalanceClassImplementationAttribute(Type type)
    {
      Type = type;
    }

    public Type Type { get; }
  }
}
