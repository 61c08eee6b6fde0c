/*
 * Encrypts and decrypts strings with AES and files with DES. String encryption derives a 256-bit
 * key from a pass phrase and a fixed salt, then stores the IV in front of the cipher text, so
 * Decrypt needs only the pass phrase. The file methods take an 8-character ASCII key that serves
 * as both the DES key and the IV.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

using log4net;
using Core;

namespace Core
{
	internal class EncryptionHelper
	{
		/// <summary>
		/// Its UTF-8 bytes are the salt for key derivation in CreateAes, so changing it makes
		/// strings encrypted earlier undecryptable.
		/// </summary>
		internal const string SecretKey = "?)el\u001Ec?W";

		//Zero memory (Sets every byte to 0)
		[DllImport("KERNEL32.DLL", EntryPoint="RtlZeroMemory")]
		public static extern bool ZeroMemory(IntPtr Destination,int Length);

		internal static string GenerateKey()
		{
			DESCryptoServiceProvider desCrypto =(DESCryptoServiceProvider)DESCryptoServiceProvider.Create();
			return ASCIIEncoding.ASCII.GetString(desCrypto.Key);
		}

		/// <summary>
		/// The output is Base64 of the IV followed by the cipher text; Aes.Create makes a new
		/// random IV each call, so the same input encrypts differently every time.
		/// </summary>
		internal static string Encrypt(string plainText, string passPhrase)
		{
			using (Aes aes = CreateAes(passPhrase))
			{
				byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
				byte[] cipherBytes = aes.CreateEncryptor().TransformFinalBlock(plainBytes, 0, plainBytes.Length);
				byte[] result = new byte[aes.IV.Length + cipherBytes.Length];
				aes.IV.CopyTo(result, 0);
				cipherBytes.CopyTo(result, aes.IV.Length);
				return Convert.ToBase64String(result);
			}
		}

		internal static string Decrypt(string cipherText, string passPhrase)
		{
			byte[] cipherBytes = Convert.FromBase64String(cipherText);
			using (Aes aes = CreateAes(passPhrase))
			{
				// The IV is the first block: a BlockSize of 128 bits gives 16 bytes, and the
				// remaining bytes are the cipher text.
				byte[] iv = new byte[aes.BlockSize / 8];
				Array.Copy(cipherBytes, iv, iv.Length);
				aes.IV = iv;
				byte[] plainBytes = aes.CreateDecryptor().TransformFinalBlock(cipherBytes, iv.Length, cipherBytes.Length - iv.Length);
				return Encoding.UTF8.GetString(plainBytes);
			}
		}

		private static Aes CreateAes(string passPhrase)
		{
			Aes aes = Aes.Create();
			// Rfc2898DeriveBytes runs 1000 iterations, and 32 bytes make an AES-256 key; the same
			// pass phrase and salt always give the same key, which is what lets Decrypt match
			// Encrypt.
			using (Rfc2898DeriveBytes keyBytes = new Rfc2898DeriveBytes(passPhrase, Encoding.UTF8.GetBytes(SecretKey), 1000))
			{
				aes.Key = keyBytes.GetBytes(32);
			}
			return aes;
		}

		internal static void EncryptFile(string sInputFilename, string sOutputFilename, string sKey)
		{
			FileStream fsInput = new FileStream(sInputFilename,	FileMode.Open,FileAccess.Read);
			FileStream fsEncrypted = new FileStream(sOutputFilename,FileMode.Create,FileAccess.Write);

			DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
			// DES needs exactly 8 key bytes, so sKey must be 8 ASCII characters; the same bytes
			// set the IV, and DecryptFile must be given the same key.
			DES.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
			DES.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
			ICryptoTransform desEncrypt = DES.CreateEncryptor();
			CryptoStream cryptostream = new CryptoStream(fsEncrypted,desEncrypt,CryptoStreamMode.Write);

			byte[] bytearrayinput = new byte[fsInput.Length];
			fsInput.Read(bytearrayinput,0,bytearrayinput.Length);
			cryptostream.Write(bytearrayinput,0,bytearrayinput.Length);
			cryptostream.Close();
			fsInput.Close();
			fsEncrypted.Close();
		}

		internal static void DecryptFile(string sInputFilename, string sOutputFilename, string sKey)
		{
			DESCryptoServiceProvider  DES = new DESCryptoServiceProvider();

			// A 64-bit key and IV are required for this provider.
			// The key and IV must be the same as we used to encrypt the data in the file!!
			DES.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
			DES.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
			
			FileStream fsread = new FileStream(sInputFilename, FileMode.Open, FileAccess.Read);
			ICryptoTransform desdecrypt = DES.CreateDecryptor();
			CryptoStream cryptostreamDecr = new CryptoStream(fsread, desdecrypt, CryptoStreamMode.Read);
			
            // Output the decrypted file in text format
            StreamWriter sWriter= new StreamWriter(sOutputFilename);
			StreamReader sReader = new StreamReader(cryptostreamDecr);
			// The decrypted output is read as text and written with StreamWriter, so this round
			// trip fits text files.
			string sContent =  sReader.ReadToEnd();
			sReader.Close();

			sWriter.Write(sContent);
			sWriter.Flush();
			sWriter.Close();
		}
	}
}
