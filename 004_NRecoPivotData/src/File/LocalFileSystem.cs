/*
 * Maps each file name to a path under one base folder and opens it as a stream. Reading needs an
 * existing file, while writing first creates any missing folders and replaces an existing file.
 */
using System.IO;

namespace NReco.PivotData.File {
	/// <summary>
	/// Files of a local folder.
	/// </summary>
	public class LocalFileSystem : IFileSystem {
		string basePath;

		public LocalFileSystem(string basePath) {
			this.basePath = basePath;
		}

		public Stream GetInputStream(string fileName) {
			return new FileStream(Path.Combine(basePath, fileName), FileMode.Open, FileAccess.Read);
		}

		public Stream GetOutputStream(string fileName) {
			var path = Path.Combine(basePath, fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			return new FileStream(path, FileMode.Create, FileAccess.Write);
		}

		public void Delete(string fileName) {
			System.IO.File.Delete(Path.Combine(basePath, fileName));
		}
	}
}
