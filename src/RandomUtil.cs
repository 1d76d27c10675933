using System;

/// <summary>
/// The game's random numbers. Every roll but RollChanceUnbuffered comes from one seeded generator
/// whose state is kept in the collection save (SaveSamples/LoadSamples), so a continued run rolls
/// the same as it would have.
/// </summary>
public static class RandomUtil
{
	// xorshift128 state; never all zero.
	private static uint[] samples = NewSeed(Environment.TickCount);
	private static readonly Random unbuffered = new Random();

	private static uint[] NewSeed(int seed)
	{
		uint s = (uint)seed | 1u;
		uint[] state = new uint[4];
		for (int i = 0; i < 4; i++)
		{
			// splitmix-style scrambling of the seed into four words
			s += 0x9E3779B9u;
			uint z = s;
			z = (z ^ (z >> 16)) * 0x85EBCA6Bu;
			z = (z ^ (z >> 13)) * 0xC2B2AE35u;
			state[i] = (z ^ (z >> 16)) | 1u;
		}
		return state;
	}

	private static uint NextSample()
	{
		uint t = samples[0] ^ (samples[0] << 11);
		samples[0] = samples[1];
		samples[1] = samples[2];
		samples[2] = samples[3];
		samples[3] = samples[3] ^ (samples[3] >> 19) ^ t ^ (t >> 8);
		return samples[3];
	}

	/// <summary>A value in [0, 1).</summary>
	private static float NextFloat()
	{
		return (NextSample() >> 8) / 16777216f;
	}

	public static float RandomFloatInRange(float min, float max)
	{
		return min + NextFloat() * (max - min);
	}

	public static float Range(float min, float max)
	{
		return RandomFloatInRange(min, max);
	}

	/// <summary>A value between the first two entries, {min, max}.</summary>
	public static float Range(float[] minMax)
	{
		return RandomFloatInRange(minMax[0], minMax[1]);
	}

	/// <summary>min included, max excluded; min when the range is empty.</summary>
	public static int RandomIntInRange(int min, int maxExclusive)
	{
		if (maxExclusive <= min)
			return min;
		return min + (int)(NextSample() % (uint)(maxExclusive - min));
	}

	public static int RandomIntInclusive(int min, int max)
	{
		return RandomIntInRange(min, max + 1);
	}

	/// <summary>An index picked with the chance of its weight; weights of zero are never picked.</summary>
	public static int RandomWeightedIndex(int[] weights)
	{
		int total = 0;
		for (int i = 0; i < weights.Length; i++)
			total += Math.Max(weights[i], 0);
		if (total <= 0)
			return 0;
		int roll = RandomIntInRange(0, total);
		for (int i = 0; i < weights.Length; i++)
		{
			roll -= Math.Max(weights[i], 0);
			if (roll < 0)
				return i;
		}
		return weights.Length - 1;
	}

	/// <summary>True with the given chance (0..1).</summary>
	public static bool RollChance(float chance)
	{
		return NextFloat() < chance;
	}

	/// <summary>Like RollChance, but not from the saved generator, so it does not change later rolls.</summary>
	public static bool RollChanceUnbuffered(float chance)
	{
		return unbuffered.NextDouble() < chance;
	}

	/// <summary>The value moved up or down by at most spread (0.2 = 20%), rounded.</summary>
	public static int VaryInt(int value, float spread)
	{
		return (int)Math.Round(VaryFloat(value, spread));
	}

	public static float VaryFloat(float value, float spread)
	{
		return value * (1f + RandomFloatInRange(-spread, spread));
	}

	public static void SaveSamples(EncryptedFileWriter writer)
	{
		writer.Write(samples.Length);
		for (int i = 0; i < samples.Length; i++)
			writer.Write((int)samples[i]);
	}

	public static void LoadSamples(EncryptedBinaryReader reader)
	{
		int count = reader.ReadInt();
		uint[] state = new uint[count];
		for (int i = 0; i < count; i++)
			state[i] = (uint)reader.ReadInt();
		samples = state;
	}
}
