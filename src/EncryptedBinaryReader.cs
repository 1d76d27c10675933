/*
 * Decrypts an entire save stream with the shared cipher from EncryptedWriterBase into memory, then
 * serves typed reads from it through a BinaryReader. formatVersion, set only by the byte-array
 * constructor, decides how obscured values and some enum ids are decoded. Reads must follow the
 * exact order and types the data was written in, since the stream carries no field tags.
 */
using UnityEngine;
using System.IO; 
using System.Security.Cryptography;
using System.Collections.Generic;

public class EncryptedBinaryReader : EncryptedWriterBase, System.IDisposable {
	protected BinaryReader reader;
	public int formatVersion = 0;
	
	public EncryptedBinaryReader(string filepath) {
		Load(new FileStream(filepath, FileMode.Open)); 
	}
	public EncryptedBinaryReader(byte[] bytes,int SaveVersion) {
		this.formatVersion = SaveVersion;
		Load(new MemoryStream(bytes)); 
	}
	/// <summary>
	/// Decrypts the whole input up front, so later reads come from memory rather than from the
	/// source stream.
	/// </summary>
	void Load(Stream stream) {
		EnsureCipherInitialized ();
		using (ICryptoTransform decryptor = SharedCipher.CreateDecryptor ())
		using (CryptoStream cs = new CryptoStream (stream, decryptor, CryptoStreamMode.Read))
		{
			byte[] buffer = new byte[stream.Length];
			int total = 0, read;
			while ((read = cs.Read (buffer, total, buffer.Length - total)) > 0)
				total += read;
			MemoryStream ms = new MemoryStream(buffer);
			reader = new BinaryReader (ms);
		}
	}
	~EncryptedBinaryReader() {
		if (reader != null)
			Close ();
	}
	/// <summary>
	/// Only drops the reader reference, so any read after Close or Dispose fails.
	/// </summary>
	public void Close() {
		reader=null;
	}
	#region IDisposable implementation
	public void Dispose ()
	{
		Close ();
	}
	#endregion
	
	public bool ReadBool() {
		return reader.ReadBoolean ();
	}
	public int ReadInt() {
		return reader.ReadInt32 ();
	}
	public void ReadInt(ref int value) {value = ReadInt ();}
	public float ReadFloat() {
		return reader.ReadSingle ();
	}
	public int ReadObscuredInt() {
		// For formats 12 through 29 the stored Int32 is the anti-cheat encrypted form and is
		// decoded through ObscuredInt; other formats stored the plain value.
		if (formatVersion >= 12 && formatVersion <30) {
			CodeStage.AntiCheat.ObscuredTypes.ObscuredInt a = 0;
			a.SetEncrypted( reader.ReadInt32 ());
			return a;
		} else {
			return reader.ReadInt32();
		}

	}
	public float ReadObscuredFloat() {
		// In that range floats were stored as an encrypted Int32 rather than a Single.
		if (formatVersion >= 12 && formatVersion <30) {
			CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat a = 0f;
			a.SetEncrypted( reader.ReadInt32 ());
			return a;
		} else {
			return reader.ReadSingle();
		}
	}
	public string ReadString() {
		return reader.ReadString ();
	}

	public T ReadEnum<T>(){
		// For formats below 12 these ids are shifted: MonsterId above 88 gains 5 (89 becomes 94),
		// active classes above 35 gain 3, passive classes from 9 gain 1. Other types and newer
		// formats are a raw Int32 cast to T.
		if(typeof(T) == typeof(MonsterDatabase.MonsterId) && formatVersion < 12) { 
			MonsterDatabase.MonsterId tmp = (MonsterDatabase.MonsterId)reader.ReadInt32 (); 
			if((int)tmp > 88){ tmp += 5; }
			return (T) (object) tmp; 
		} 
		if(typeof(T) == typeof(ItemActiveDatabase.eItemActiveClasses) && formatVersion < 12) { 
			ItemActiveDatabase.eItemActiveClasses tmp = (ItemActiveDatabase.eItemActiveClasses) reader.ReadInt32 (); 
			if((int)tmp > 35){ tmp += 3; }
			return (T) (object) tmp; 
		}
		if(typeof(T) == typeof(ItemPassiveCatalog.eItemPassiveClasses) && formatVersion < 12) { 
			ItemPassiveCatalog.eItemPassiveClasses tmp = (ItemPassiveCatalog.eItemPassiveClasses) reader.ReadInt32 (); 
			if((int)tmp >= 9){ tmp += 1; }
			return (T) (object) tmp; 
		}
		return (T) (object) reader.ReadInt32(); 
	}

	public void ReadEnum<T>(ref T value) {
		value = this.ReadEnum<T>();
	}
	
	public List<int> ReadIntList() {
		List<int> list = new List<int>();
		ReadList (list);
		return list;
	}

	public List<string> ReadStringList() {
		List<string> list = new List<string>();
		ReadList (list);
		return list;
	}
	
	/// <summary>
	/// Lists are a count then that many elements; the target is cleared first, so a count of zero
	/// leaves it empty.
	/// </summary>
	public void ReadList(List<int> l) {
		l.Clear();
		int count = ReadInt();
		for (int i=0;i<count;i++) {
			l.Add (ReadInt ());
		}
	}
	
	public void ReadList(List<float> l) {
		l.Clear();
		int count = ReadInt();
		for (int i=0;i<count;i++) {
			l.Add (ReadFloat ());
		}
	}
	public void ReadList(List<string> l) {
		l.Clear();
		int count = ReadInt();
		for (int i=0;i<count;i++) {
			l.Add (ReadString ());
		}
	}
}
