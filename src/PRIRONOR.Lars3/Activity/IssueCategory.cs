/*
 * Ranks an issue as a warning or as an error.
 */
namespace PRIRONOR.Lars3.Activity
{
  public enum IssueCategory
  {
    Warning = 0,
    Error = 1
  }
}
