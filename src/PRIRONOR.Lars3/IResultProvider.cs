/*
 * Exposes the ExecutorResult of anything that produces one.
 */
namespace PRIRONOR.Lars3
{
  public interface IResultProvider
  {
    ExecutorResult Result { get; }
  }
}
