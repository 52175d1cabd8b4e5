/*
 * Reads and writes whole files; reading an empty file throws IOException, and writing first
 * creates the missing folder.
 */
using System.IO;

namespace GraphoGame.files
{
	public static class FileOperations
	{
		public static byte[] ReadBinaryFileRaw(FileInfo file) {
			byte[] data = File.ReadAllBytes(file.FullName);
			if (data.Length == 0) throw new IOException(file.FullName + " is empty");
			return data;
		}

		public static void WriteBinaryFileRaw(FileInfo file, byte[] data) {
			file.Directory.Create();
			File.WriteAllBytes(file.FullName, data);
		}
	}
}
