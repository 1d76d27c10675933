using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;

/// <summary>
/// Writes what EncryptedBinaryReader reads: the values are collected in memory and the whole file is
/// encrypted with the shared cipher on Close.
/// </summary>
public class EncryptedFileWriter : EncryptedWriterBase, IDisposable
{
	private string path;
	private MemoryStream buffer = new MemoryStream();
	private BinaryWriter writer;

	public EncryptedFileWriter(string filepath)
	{
		path = filepath;
		writer = new BinaryWriter(buffer);
	}

	public void Write(int value) { writer.Write(value); }
	public void Write(bool value) { writer.Write(value); }
	public void Write(float value) { writer.Write(value); }
	/// <summary>Enums are stored as Int32, as ReadEnum reads them.</summary>
	public void Write(Enum value) { writer.Write(Convert.ToInt32(value)); }
	/// <summary>Names and nicknames; read back with ReadString.</summary>
	public void Write2(string value) { writer.Write(value ?? string.Empty); }

	public void WriteList(List<int> list)
	{
		writer.Write(list.Count);
		for (int i = 0; i < list.Count; i++)
			writer.Write(list[i]);
	}

	/// <summary>Writes whether the object exists, so the caller writes it only when this is true.</summary>
	public bool WriteIsNotNull(object obj)
	{
		bool exists = obj != null;
		writer.Write(exists);
		return exists;
	}

	public void Close()
	{
		if (writer == null)
			return;
		writer.Flush();
		EnsureCipherInitialized();
		using (FileStream file = new FileStream(path, FileMode.Create))
		using (ICryptoTransform encryptor = SharedCipher.CreateEncryptor())
		using (CryptoStream cs = new CryptoStream(file, encryptor, CryptoStreamMode.Write))
		{
			buffer.WriteTo(cs);
		}
		writer = null;
	}

	#region IDisposable implementation
	public void Dispose()
	{
		writer = null;
	}
	#endregion
}
