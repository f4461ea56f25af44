// Stand-in for CodeStage.AntiCheat.ObscuredTypes (Anti-Cheat Toolkit): ObscuredFloat and ObscuredLong keep their value XOR-encoded with a crypto key. Written from the game's calls.
using System;
using System.Globalization;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	// A float held as its bits XOR a key. SetNewCryptoKey sets the key that new values and ApplyNewCryptoKey use.
	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>
	{
		static int cryptoKey = 230887;

		int currentCryptoKey;
		int hiddenValue;

		ObscuredFloat(float value)
		{
			currentCryptoKey = cryptoKey;
			hiddenValue = Encrypt(value, cryptoKey);
		}

		public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; }

		public static int Encrypt(float value, int key) { return BitConverter.SingleToInt32Bits(value) ^ key; }
		public static float Decrypt(int value, int key) { return BitConverter.Int32BitsToSingle(value ^ key); }

		// Re-encodes the held value with the current key.
		public void ApplyNewCryptoKey()
		{
			if (currentCryptoKey == cryptoKey) return;
			float value = GetDecrypted();
			currentCryptoKey = cryptoKey;
			hiddenValue = Encrypt(value, cryptoKey);
		}

		/// <summary>
		/// Unlike the toolkit, this stub has no cheating detection: reading the value only XORs the
		/// stored bits back with the key they were stored under.
		/// </summary>
		public float GetDecrypted() { return Decrypt(hiddenValue, currentCryptoKey); }

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat value) { return value.GetDecrypted(); }

		public static ObscuredFloat operator ++(ObscuredFloat input) { return new ObscuredFloat(input.GetDecrypted() + 1f); }
		public static ObscuredFloat operator --(ObscuredFloat input) { return new ObscuredFloat(input.GetDecrypted() - 1f); }

		public bool Equals(ObscuredFloat other) { return GetDecrypted().Equals(other.GetDecrypted()); }
		public override bool Equals(object obj) { return obj is ObscuredFloat && Equals((ObscuredFloat)obj); }
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public int CompareTo(ObscuredFloat other) { return GetDecrypted().CompareTo(other.GetDecrypted()); }

		public override string ToString() { return GetDecrypted().ToString(); }
	}

	// A long held XOR a key. SetNewCryptoKey sets the key that new values and ApplyNewCryptoKey use.
	[Serializable]
	public struct ObscuredLong : IEquatable<ObscuredLong>, IComparable<ObscuredLong>
	{
		static long cryptoKey = 444442L;

		long currentCryptoKey;
		long hiddenValue;

		ObscuredLong(long value)
		{
			currentCryptoKey = cryptoKey;
			hiddenValue = Encrypt(value, cryptoKey);
		}

		public static void SetNewCryptoKey(long newKey) { cryptoKey = newKey; }

		public static long Encrypt(long value, long key) { return value ^ key; }
		public static long Decrypt(long value, long key) { return value ^ key; }

		// Re-encodes the held value with the current key.
		public void ApplyNewCryptoKey()
		{
			if (currentCryptoKey == cryptoKey) return;
			long value = GetDecrypted();
			currentCryptoKey = cryptoKey;
			hiddenValue = Encrypt(value, cryptoKey);
		}

		/// <summary>
		/// As with ObscuredFloat, decoding here is a bare XOR, with none of the toolkit's cheating
		/// detection.
		/// </summary>
		public long GetDecrypted() { return Decrypt(hiddenValue, currentCryptoKey); }

		public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
		public static implicit operator long(ObscuredLong value) { return value.GetDecrypted(); }

		public static ObscuredLong operator ++(ObscuredLong input) { return new ObscuredLong(input.GetDecrypted() + 1L); }
		public static ObscuredLong operator --(ObscuredLong input) { return new ObscuredLong(input.GetDecrypted() - 1L); }

		public bool Equals(ObscuredLong other) { return GetDecrypted() == other.GetDecrypted(); }
		public override bool Equals(object obj) { return obj is ObscuredLong && Equals((ObscuredLong)obj); }
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public int CompareTo(ObscuredLong other) { return GetDecrypted().CompareTo(other.GetDecrypted()); }

		public override string ToString() { return GetDecrypted().ToString(); }
	}
}
