/*
 * Builds, saves and loads XML documents, each through a caller-supplied delegate that fills or
 * reads the document. Save and Load use a file in persistentDataPath named by the MD5 of the given
 * name. The file holds an 8-byte DES key, an 8-byte IV and then the encrypted, deflate-compressed
 * XML. LoadXml reads the same layout from a byte array, while the Resource variants work on plain
 * XML under Resources.
 */
using System.Xml;
using Ionic.Zlib;
using System.IO;
using System.Security.Cryptography;
using System;
using UnityEngine;

public static class XmlHelper
{
	public static void SaveResource(Action<XmlDocument> impl, string name)
	{
		var doc = new XmlDocument();
		impl(doc);
		
		// Set after the delegate builds the document, so it only affects output: release builds
		// keep whitespace as it is, while debug builds let XmlDocument indent the file.
		doc.PreserveWhitespace = !Debug.isDebugBuild;
		doc.Save(string.Format("{0}{1}.xml", "Assets/Resources/", name));
	}

    public static string Save(Action<XmlDocument> impl, string name)
    {
        var doc = new XmlDocument();
        impl(doc);

        doc.PreserveWhitespace = !Debug.isDebugBuild;
        var filePath = string.Format("{0}{1}{2}", Application.persistentDataPath, Path.DirectorySeparatorChar, name.MD5Hash());

        try
        {
            // The file is truncated before the streams are built, so a failed save leaves an empty
            // or partial file. A later Load fails on that file and deletes it.
            using (var outFile = new FileStream(filePath, FileMode.Create))
            using (var outStream = CreateWriteStream(outFile))
            using (var outZStream = new DeflateStream(outStream, CompressionMode.Compress, CompressionLevel.BestCompression))
                doc.Save(outZStream);
        }
        catch { }

        // The path is returned even when saving failed.
        return filePath;
    }

	public static void LoadResource(Action<XmlDocument> impl, string resourceName)
	{
		TextAsset textAsset = null;
		try
		{
			textAsset = Resources.Load(resourceName, typeof (TextAsset)) as TextAsset;
			if (textAsset == null)
			{
				Debug.LogError(string.Format("Can't find '{0}'",resourceName));
				return;
			}
			var doc = new XmlDocument();
			// A null resolver stops the parser from fetching external resources that the XML
			// refers to.
			doc.XmlResolver = null;
			doc.LoadXml(textAsset.text);

			impl(doc);
		}
        catch { }
		finally
		{
			// The text asset is unloaded whether impl succeeded or threw; its exceptions are
			// swallowed by the empty catch.
			if (textAsset != null)
				Resources.UnloadAsset(textAsset);
		}
	}
	
    public static void Load(Action<XmlDocument> impl, string name)
    {
        var filePath = string.Format("{0}{1}{2}", Application.persistentDataPath, Path.DirectorySeparatorChar, name.MD5Hash());
        // A missing file leaves impl uncalled, so the caller keeps its defaults.
        if (!File.Exists(filePath)) return;
        try
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            using (var inFile = new FileStream(filePath, FileMode.Open))
            using (var inStream = CreateReadStream(inFile))
            using (var inZStream = new DeflateStream(inStream, CompressionMode.Decompress))
            {
                doc.Load(inZStream);
                impl(doc);
            }
        }
        catch
        {
            // Any failure in reading, decrypting, parsing or impl deletes the file, so the next
            // Load finds nothing.
            File.Delete(filePath);
        }
    }

	public static void LoadXml(Action<XmlDocument> impl, byte [] data)
	{
        try
        {
            using (var memoryStream = new MemoryStream(data))
            using (var inStream = CreateReadStream(memoryStream))
            using (var inZStream = new DeflateStream(inStream, CompressionMode.Decompress))
			{
				var doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(inZStream);
				impl(doc);
			}
        }
        // Passed on, so the caller can tell nothing was loaded and fall back to its resource.
        catch { throw; }
	}
    
    private static Stream CreateWriteStream(Stream inStream)
    {
        CryptoStream cryptoStream = null;
        try
        {
            var desc = new DESCryptoServiceProvider();
            // A new random key is made for every save and written ahead of the data, followed by
            // the provider's IV.
            desc.GenerateKey();
            inStream.Write(desc.Key, 0, desc.Key.Length);
            inStream.Write(desc.IV, 0, desc.IV.Length);
            cryptoStream = new CryptoStream(inStream, desc.CreateEncryptor(), CryptoStreamMode.Write);
        }
        catch { }
  
        // Null if setup failed; the DeflateStream constructor then throws, and the caller's catch
        // absorbs it.
        return cryptoStream;
    }


    private static Stream CreateReadStream(Stream inStream)
    {
        CryptoStream cryptoStream = null;
        try
        {
            // DES keys and IVs are 8 bytes each, matching what CreateWriteStream wrote.
            var keyBytes = new byte[8];
            var ivBytes = new byte[8];
            inStream.Read(keyBytes, 0, keyBytes.Length);
            inStream.Read(ivBytes, 0, keyBytes.Length);

            var desc = new DESCryptoServiceProvider();
            cryptoStream = new CryptoStream(inStream, desc.CreateDecryptor(keyBytes, ivBytes), CryptoStreamMode.Read);
        }
        catch { }

        return cryptoStream;
    }
}
