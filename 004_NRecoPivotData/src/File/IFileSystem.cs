using System.IO;

namespace NReco.PivotData.File {
    /// <summary>
    /// FileSystem interface for file-based datasources.
    /// </summary>
    public interface IFileSystem {
        Stream GetInputStream(string fileName);
        Stream GetOutputStream(string fileName);
        void Delete(string fileName);
    }
}
