using System.IO;

public static class IOTools
{
	/// <summary>Writes the bytes to the file, creating its folder; an existing file is replaced.</summary>
	public static void WriteToDiskByBuffered(byte[] bytes, string path)
	{
		string folder = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(folder))
			Directory.CreateDirectory(folder);
		using (BufferedStream stream = new BufferedStream(new FileStream(path, FileMode.Create, FileAccess.Write)))
			stream.Write(bytes, 0, bytes.Length);
	}
}
