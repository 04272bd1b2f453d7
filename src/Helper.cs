/*
 * Provides XML serialization extension methods that turn an object into a string and back, plus a
 * pair of string encrypt and decrypt functions that share one key. The key is the MD5 hash of the
 * hash field's text, giving the 16 bytes TripleDES uses here in ECB mode with PKCS7 padding.
 * Encrypt returns Base64 text, and Decrypt expects that Base64 text back.
 */
using UnityEngine;
using System.Text;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

public static class Helper
{
	private static string hash = "ENCRYPTION_KEY_PLACEHOLDER";

	/// <summary>
	/// XmlSerializer works from the static type T, so T needs a public parameterless constructor
	/// and only public fields and properties are written.
	/// </summary>
	public static string Serialize<T>(this T toSerialize)
	{
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
		StringWriter textWriter = new StringWriter();

		xmlSerializer.Serialize(textWriter, toSerialize);
		return textWriter.ToString();
	}

	public static T Deserialize<T>(this string toDeserialize)
	{
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
		StringReader textReader = new StringReader(toDeserialize);

		return (T)xmlSerializer.Deserialize(textReader);
	}

	public static string Encrypt(string input)
	{
		byte[] inputBytes = Encoding.UTF8.GetBytes(input);

		using (var md5 = new MD5CryptoServiceProvider())
		{
			var key = md5.ComputeHash(Encoding.UTF8.GetBytes(hash));
			using (var tripDes = new TripleDESCryptoServiceProvider() { Key = key, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 })
			{
				var transform = tripDes.CreateEncryptor();
				var results = transform.TransformFinalBlock(inputBytes, 0, inputBytes.Length);
				return Convert.ToBase64String(results, 0, results.Length);
			}
		}
	}

	public static string Decrypt(string input)
	{
		byte[] inputBytes = Convert.FromBase64String(input);

		using (var md5 = new MD5CryptoServiceProvider())
		{
			var key = md5.ComputeHash(Encoding.UTF8.GetBytes(hash));
			using (var tripDes = new TripleDESCryptoServiceProvider() { Key = key, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 })
			{
				var transform = tripDes.CreateDecryptor();
				var results = transform.TransformFinalBlock(inputBytes, 0, inputBytes.Length);
				return Encoding.UTF8.GetString(results);
			}
		}
	}

}
