/*
 * Reads text files from one of three storage partitions and gives each partition's base path.
 */
using PRIRONOR.Lars3.DSM;

namespace PRIRONOR.Lars3
{
  public enum FileStorePartition
  {
    Dsm,
    ServiceLibrary,
    Records
  }

  public interface IFileStore
  {
    string ReadAllText(FileStorePartition partition, string fileName);
    string GetBasePath(FileStorePartition partition);

  }
}
