using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Helpers shared by the game: version, connectivity, frame times, stars of a score, the cipher of
/// the save files, the sync token hash and small maths on vectors and bit masks.
/// </summary>
public static class Common
{
	/// <summary>
	/// The app version, stored as "appVer" and sent to the level server. Versions "1.0.0" to "1.0.9"
	/// count as old (ResetDataDialog.isOldVersion), so this one must be later.
	/// </summary>
	public const string BundleVersion = "1.1.0";

	public static bool IsInternetConnection
	{
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	/// <summary>
	/// Frame time that Time.timeScale does not change, so it runs on while the game is paused.
	/// </summary>
	public static float realDeltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}

	/// <summary>
	/// Frame time of the game: 0 while paused (timeScale 0) and slowed by the freeze bonus.
	/// </summary>
	public static float deltaGameTime
	{
		get { return Time.deltaTime; }
	}

	/// <summary>
	/// Stars (0 to 3) that a score earns on a level, against the targets of its level data.
	/// </summary>
	public static int getStars(int level, int score)
	{
		LevelController levelData = ScriptLevelUpdater.GetLevel(level);
		return levelData == null ? 0 : ScriptLevelUpdater.getStars(levelData, score);
	}

	/// <summary>
	/// AES with a key derived from the given key (SHA-256) and a random IV put before the cipher
	/// text; the result is Base64 so it can be written as text.
	/// </summary>
	public static string Encrypt(string text, string key)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = DeriveKey(key);
			aes.GenerateIV();
			byte[] plain = Encoding.UTF8.GetBytes(text);
			byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
			byte[] result = new byte[aes.IV.Length + cipher.Length];
			aes.IV.CopyTo(result, 0);
			cipher.CopyTo(result, aes.IV.Length);
			return Convert.ToBase64String(result);
		}
	}

	public static string Decrypt(string text, string key)
	{
		byte[] data = Convert.FromBase64String(text);
		using (Aes aes = Aes.Create())
		{
			aes.Key = DeriveKey(key);
			byte[] iv = new byte[aes.BlockSize / 8];
			Array.Copy(data, iv, iv.Length);
			aes.IV = iv;
			byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
			return Encoding.UTF8.GetString(plain);
		}
	}

	private static byte[] DeriveKey(string key)
	{
		using (SHA256 sha = SHA256.Create())
		{
			return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
		}
	}

	/// <summary>
	/// MD5 of the UTF-8 text as lower-case hex.
	/// </summary>
	public static string CalculateMd5Hash(string input)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in hash)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}

	/// <summary>
	/// A rooted device has an su binary in one of the usual places.
	/// </summary>
	public static bool isRoot
	{
		get { return File.Exists("/system/bin/su") || File.Exists("/system/xbin/su"); }
	}

	/// <summary>
	/// Direction of a vector in the XY plane, in degrees from the X axis (counter-clockwise).
	/// </summary>
	public static float Angle(Vector3 direction)
	{
		return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// A normally distributed random value (Box-Muller on UnityEngine.Random).
	/// </summary>
	public static float GetRandomGausian(double mean, double sd)
	{
		double u1 = 1.0 - UnityEngine.Random.value;
		double u2 = UnityEngine.Random.value;
		if (u1 <= 0.0)
			u1 = double.Epsilon;
		double normal = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2);
		return (float)(mean + sd * normal);
	}

	/// <summary>
	/// Number of bits set in the mask.
	/// </summary>
	public static int getCheckedCount(int mask)
	{
		int count = 0;
		for (uint m = (uint)mask; m != 0; m >>= 1)
			count += (int)(m & 1);
		return count;
	}

	/// <summary>
	/// Bit index of the n-th set bit of the mask (n from 0), or -1 when the mask has fewer.
	/// </summary>
	public static int getIndexFromMask(int mask, int n)
	{
		for (int i = 0; i < 32; i++)
		{
			if ((mask & (1 << i)) != 0)
			{
				if (n == 0)
					return i;
				n--;
			}
		}
		return -1;
	}
}
