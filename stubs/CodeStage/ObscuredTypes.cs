// Stand-in for the anti-cheat library (CodeStage.AntiCheat.ObscuredTypes): a small working
// replacement written from the game's calls. The value is kept XOR-ed with the current key.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		private static int s_CryptoKey = 0;
		private int m_Hidden;

		/// <summary>
		/// One key serves all values here, so setting a new one changes what stored values decode
		/// to, where the library's values keep their own key.
		/// </summary>
		public static void SetNewCryptoKey(int newKey) { s_CryptoKey = newKey; }
		public void SetEncrypted(int encrypted) { m_Hidden = encrypted; }

		public static implicit operator ObscuredInt(int value)
		{
			ObscuredInt o = new ObscuredInt();
			o.m_Hidden = value ^ s_CryptoKey;
			return o;
		}

		public static implicit operator int(ObscuredInt o) { return o.m_Hidden ^ s_CryptoKey; }
	}

	public struct ObscuredFloat
	{
		private static int s_CryptoKey = 0;
		private int m_Hidden;

		public static void SetNewCryptoKey(int newKey) { s_CryptoKey = newKey; }
		public void SetEncrypted(int encrypted) { m_Hidden = encrypted; }

		public static implicit operator ObscuredFloat(float value)
		{
			ObscuredFloat o = new ObscuredFloat();
			o.m_Hidden = System.BitConverter.SingleToInt32Bits(value) ^ s_CryptoKey;
			return o;
		}

		public static implicit operator float(ObscuredFloat o)
		{
			return System.BitConverter.Int32BitsToSingle(o.m_Hidden ^ s_CryptoKey);
		}
	}

	public sealed class ObscuredString
	{
		private static string s_CryptoKey = "";

		public static void SetNewCryptoKey(string newKey) { s_CryptoKey = newKey; }
	}
}
