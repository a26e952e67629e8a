/*
 * Gives any implementing type a name as a string.
 */
namespace PRIRONOR.Lars3
{
  public interface INamed
  {
    string Name { get; }
  }
}
