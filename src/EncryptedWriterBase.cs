using System.Security.Cryptography;

/// <summary>
/// Holds the one cipher that the data tables and the save files are encrypted with; the reader and
/// the writer both go through it, so anything one writes the other can read.
/// </summary>
public class EncryptedWriterBase
{
	protected static SymmetricAlgorithm SharedCipher;

	// The project's own key and IV for AES (CBC, PKCS7).
	private static readonly byte[] CipherKey =
	{
		0x3A, 0x91, 0x5C, 0x07, 0xE2, 0x4F, 0xB8, 0x16, 0x6D, 0xC3, 0x29, 0x84, 0xF0, 0x5B, 0xA7, 0x1E,
		0x72, 0x0D, 0xD9, 0x46, 0xBE, 0x33, 0x8A, 0xF5, 0x1C, 0x67, 0xE0, 0x9B, 0x24, 0x58, 0xCF, 0x03
	};
	private static readonly byte[] CipherIV =
	{
		0x8E, 0x21, 0x74, 0xDB, 0x05, 0xA9, 0x3F, 0xC6, 0x50, 0x1B, 0xE7, 0x92, 0x6A, 0x3D, 0xF8, 0x47
	};

	protected static void EnsureCipherInitialized()
	{
		if (SharedCipher != null)
			return;
		SharedCipher = Aes.Create();
		SharedCipher.Key = CipherKey;
		SharedCipher.IV = CipherIV;
		SharedCipher.Mode = CipherMode.CBC;
		SharedCipher.Padding = PaddingMode.PKCS7;
	}
}
