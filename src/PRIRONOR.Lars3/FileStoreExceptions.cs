using System;

namespace PRIRONOR.Lars3
{
  /// <summary>
  /// A file store could not be reached or read.
  /// </summary>
  public class FileStoreException : Exception
  {
    public FileStoreException(string message)
      : base(message)
    {
    }

    public FileStoreException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }

  /// <summary>
  /// The requested file is not in the file store.
  /// </summary>
  public class FileStoreFileNotFoundException : FileStoreException
  {
    public FileStoreFileNotFoundException(string message)
      : base(message)
    {
    }

    public FileStoreFileNotFoundException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
