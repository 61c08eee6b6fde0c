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
		internal const string SecretKey = "?)el\u001Ec?W";

		//Zero memory (Sets every byte to 0)
		[DllImport("KERNEL32.DLL", EntryPoint="RtlZeroMemory")]
		public static extern bool ZeroMemory(IntPtr Destination,int Length);

		internal static string GenerateKey()
		{
			DESCryptoServiceProvider desCrypto =(DESCryptoServiceProvider)DESCryptoServiceProvider.Create();
			return ASCIIEncoding.ASCII.GetString(desCrypto.Key);
		}

		internal static void EncryptFile(string sInputFilename, string sOutputFilename, string sKey)
		{
			FileStream fsInput = new FileStream(sInputFilename,	FileMode.Open,FileAccess.Read);
			FileStream fsEncrypted = new FileStream(sOutputFilename,FileMode.Create,FileAccess.Write);

			DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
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
			string sContent =  sReader.ReadToEnd();

			sWriter.Write(sContent);
			sWriter.Flush();
			sWriter.Close();
		}
	}
}
