using System;
using System.IO;
using NReco.PivotData.File;

namespace NReco.PivotData.Output {
	/// <summary>
	/// Saves pivot data to Cube files.
	/// </summary>
	public class CubeFileWriter {

		/// <summary>
		/// Gets target file system.
		/// </summary>
		public IFileSystem FileSystem { get; private set; }

		/// <summary>
		/// Gets base file name.
		/// </summary>
		public string FileName { get; private set; }

		/// <summary>
		/// Buffer size for Write operation
		/// </summary>
		public int BufferSize { get; set; }


		/// <summary>
		/// Initializes a new instance of the <see cref="CubeFileWriter"/> class for the current work dir.
		/// </summary>
		public CubeFileWriter(String fileName) : this(fileName, new LocalFileSystem(Directory.GetCurrentDirectory())) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CubeFileWriter"/> class for the specified <see cref="IFileSystem"/>.
		/// </summary>
		public CubeFileWriter(String fileName, IFileSystem fileSystem) {
			this.FileSystem = fileSystem;
			this.FileName = fileName;
			BufferSize = 65536;
		}

		/// <summary>
		/// Write pivot data to the storage.
		/// </summary>
		/// <param name="pvtData"></param>
		/// <param name="pvtConfig"></param>
		public void Write(IPivotData pvtData, PivotDataConfiguration pvtConfig) {
			
			var baseFileName = FileName;
			if (System.IO.Path.GetExtension(FileName).ToLower() == Resources.LazyStringTable.GetString29())
				baseFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(FileName), System.IO.Path.GetFileNameWithoutExtension(FileName));
			var cfgFile = baseFileName + Resources.LazyStringTable.GetString29();
			var idxFile = baseFileName + Resources.LazyStringTable.GetString30();

			FileSystem.Delete(cfgFile);
			FileSystem.Delete(idxFile);

			// save configuration
			using (var outputStream = FileSystem.GetOutputStream(cfgFile)) {
				var cfgJson = Newtonsoft.Json.JsonConvert.SerializeObject(pvtConfig);
				using (var sWriter = new System.IO.StreamWriter(outputStream, System.Text.Encoding.UTF8)) {
					sWriter.Write(cfgJson);
				}
			}

			// save pivot data
			var pvtState = new PivotDataState(pvtData);
			using (var outputStream = FileSystem.GetOutputStream(idxFile))
			using (var bufferedOutput = new System.IO.BufferedStream(outputStream, BufferSize))
				pvtState.Serialize(bufferedOutput);
		
		}

	}
}
