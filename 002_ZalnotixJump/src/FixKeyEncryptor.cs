/*
 * Encrypts and decrypts text and bytes with Rijndael, using one Key and IV shared by every call.
 * Strings become UTF-8 bytes, pass through Trans, and come back as Base64. The URL variants add
 * URL escaping on top. Decrypt must get input made by the matching Encrypt, with the same Key and
 * IV.
 */
using System;
using System.IO;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public static class FixKeyEncryptor
{
    /// <summary>
    /// Shared by the encrypt and decrypt paths, so a value made by one only round-trips if both see
    /// the same bytes here.
    /// </summary>
    static byte[] Key = new byte[32];
    
    static byte[] IV = new byte[16];
	
	public static string Encrypt (string unencrypted)
    {
        return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(unencrypted)));
    }
	
	public static byte[] Encrypt (byte[] buffer)
    {
        // A new RijndaelManaged is made per call and disposed on return; only Key and IV carry
        // over between calls.
        using(var rm = new RijndaelManaged())
        {
            return Trans(buffer, rm.CreateEncryptor(Key, IV));
        }
    }
	
	public static string EncryptToURL (string unencrypted)
	{
		// Escapes the Base64 text, whose '+', '/' and '=' characters would otherwise change
		// meaning inside a URL.
		return WWW.EscapeURL(Encrypt(unencrypted));
	}
	
	public static string Decrypt (string encrypted)
    {
        return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(encrypted)));
    }
	
	public static byte[] Decrypt (byte[] buffer)
    {
        using(var rm = new RijndaelManaged())
        {
            return Trans(buffer, rm.CreateDecryptor(Key, IV));
        }
    }

	public static string DecryptFromURL (string encrypted)
	{
		// Undoes EncryptToURL in reverse order: unescape first, then Base64-decode and decrypt.
		return Decrypt(WWW.UnEscapeURL(encrypted));
	}

    static byte[] Trans (byte[] buffer, ICryptoTransform transform)
    {
        // Closing the CryptoStream at the end of the inner using flushes the final padded block
        // into ms. ms.ToArray is read only after that, so the output includes the last block.
        using(var ms = new MemoryStream())
        {   
            using(var cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
            {
                cs.Write(buffer, 0, buffer.Length); 
            }

            return ms.ToArray();
        }
    }
}
