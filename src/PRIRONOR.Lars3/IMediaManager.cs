/*
 * Checks whether a document or link is available and opens documents by name, optionally with a
 * path.
 */
namespace PRIRONOR.Lars3
{
  public interface IMediaManager
  {
    bool IsDocumentAvailable(string documentKey);

    void OpenDocument(string name);

    void OpenDocument(string name, string path);

    bool IsLinkAvailable(string documentKey);
  }
}
