using System;

namespace PRIRONOR.Lars3.DSM
{
  /// <summary>
  /// The device database service could not be reached.
  /// </summary>
  public class DsmNoServiceException : Exception
  {
    public DsmNoServiceException()
      : base("The DSM service is not available.")
    {
    }

    public DsmNoServiceException(Exception innerException)
      : base("The DSM service is not available.", innerException)
    {
    }
  }

  /// <summary>
  /// No technician is signed in to the device database.
  /// </summary>
  public class DsmNoUserException : Exception
  {
    public DsmNoUserException()
      : base("No user is signed in to DSM.")
    {
    }
  }

  /// <summary>
  /// The service provider data of the technician (e.g. the rights document) is missing or
  /// incomplete.
  /// </summary>
  public class DsmServiceProviderException : Exception
  {
    public DsmServiceProviderException()
      : base("The DSM service provider data is missing or incomplete.")
    {
    }
  }

  /// <summary>
  /// The skills of the signed-in technician cannot be used.
  /// </summary>
  public class DsmSkillSetException : Exception
  {
    public DsmSkillSetException()
      : base("The skill set of the DSM user is not valid.")
    {
    }
  }
}
