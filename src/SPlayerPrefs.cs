/*
 * Wraps Unity's PlayerPrefs so every value is stored as an encrypted string under a hashed key.
 * Each setter turns the value into text, DES-encrypts it, Base64-encodes it and stores it under
 * md5(key); each getter reverses these steps and returns the default when the key is missing or
 * when decoding, decryption or parsing throws.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;
using UnityEngine;

public class SPlayerPrefs {
    private static string secretKey = "secret";
	private static byte[] key		= new byte[] { 0x2B, 0x53, 0xFB, 0x6C, 0xDA, 0x05, 0x4A, 0xEB }; //the DES key, 8 bytes; DES refuses an all-zero (weak) key.
	private static byte[] iv		= new byte[] { 0x52, 0x0F, 0xA6, 0x93, 0x3C, 0xD1, 0x68, 0x0B }; //the initialization vector, 8 bytes.
	
	/// <summary>
	/// Inside these methods the parameter key hides the static DES key field, while encrypt and
	/// decrypt still use the field.
	/// </summary>
	public static void SetString(string key, string value) {
		PlayerPrefs.SetString(md5(key), encrypt(value));
	}
	
	public static string GetString(string key, string defaultValue) {
		if (!HasKey(key)) {
			return defaultValue;
		}
		try {
			return decrypt(PlayerPrefs.GetString(md5(key)));
		} catch {
			return defaultValue;
		}
	}     
	
	public static string GetString(string key) {
		return GetString(key, string.Empty);
	}

	public static void SetInt(string key, int value) {
		PlayerPrefs.SetString(md5(key), encrypt(value.ToString()));
	}

	/// <summary>
	/// All values are stored as text, so reading a float entry with GetInt, for example "1.5",
	/// makes int.Parse throw and returns defaultValue.
	/// </summary>
	public static int GetInt(string key, int defaultValue) {
		if (!HasKey(key)) {
			return defaultValue;
		}
		try {
			return int.Parse(decrypt(PlayerPrefs.GetString(md5(key))));
		} catch {
			return defaultValue;
		}
	}

	public static int GetInt(string key) {
		return GetInt(key, 0);
	}

	public static void SetFloat(string key, float value) {
		// Invariant culture writes 1.5 as "1.5" in every locale, so GetFloat can parse it back.
		PlayerPrefs.SetString(md5(key), encrypt(value.ToString(CultureInfo.InvariantCulture)));
	}

	public static float GetFloat(string key, float defaultValue) {
		if (!HasKey(key)) {
			return defaultValue;
		}
		try {
			return float.Parse(decrypt(PlayerPrefs.GetString(md5(key))), CultureInfo.InvariantCulture);
		} catch {
			return defaultValue;
		}
	}

	public static float GetFloat(string key) {
		return GetFloat(key, 0);
	}
		
	public static bool HasKey(string key) {
		return PlayerPrefs.HasKey(md5(key));
	}
	
	/// <summary>
	/// Clears every PlayerPrefs entry, including ones not written through this class.
	/// </summary>
	public static void DeleteAll() {
		PlayerPrefs.DeleteAll();
	}
	
	public static void DeleteKey(string key) {
		PlayerPrefs.DeleteKey(md5(key));
	}
	
	public static void Save(){
		PlayerPrefs.Save();
	}
	
	#region Cryptography

	public static string encrypt(string s) {
		byte[] toEncryptArray		= Encoding.UTF8.GetBytes(s);
		DES desCryptoService		= DES.Create();
		ICryptoTransform cTransform = desCryptoService.CreateEncryptor(key, iv);
		
		// TransformFinalBlock pads the input to 8-byte DES blocks, so a 2-byte input becomes 8
		// bytes, which is 12 Base64 characters.
		byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
		return Convert.ToBase64String(resultArray);
	}
	
	public static string decrypt(string s) {
		byte[] toDecryptArray		= Convert.FromBase64String(s);
		DES desCryptoService        = DES.Create();
		ICryptoTransform cTransform = desCryptoService.CreateDecryptor(key, iv);
		
		byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
		return Encoding.UTF8.GetString(resultArray);
	}

	#endregion

	private static string md5(string s)	{
        MD5 md5			= new MD5CryptoServiceProvider();
        // The device identifier is part of the hashed key, so values written on one device are not
        // found on another and the getters return defaults there.
        byte[] bytes	= (new UTF8Encoding()).GetBytes(s + secretKey + SystemInfo.deviceUniqueIdentifier);
        byte[] hashBytes= md5.ComputeHash(bytes);

        string hashString = string.Empty;
        for (int i = 0; i < hashBytes.Length; i++) {
            // Each byte becomes two lowercase hex digits, so 0x0A becomes "0a" and 16 hash bytes
            // give 32 characters.
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
	}
}
