/*
 * Static extension helpers for typed reading and writing of XML attributes and elements, string
 * hashing and encryption, fitting label text, random picking and shuffling, and putting object
 * thumbnails on sprites. Readers and writers share one format: booleans are written as "1"/"0",
 * and vectors and rects as semicolon-separated invariant-culture numbers that the matching
 * GetAttribute overloads parse back. The AddAttribute overloads that take a default leave out any
 * value equal to it, so a reader must pass the same default to get it back.
 */
using UnityEngine;
using System.Xml;

using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;
using System.Text;
using System.Globalization;
using ZalnotixJump;

public static class Extensions
{
	#region Xml.XmlNod

	/// <summary>
	/// UTF-8 bytes of a fixed string, used as the key by HMACHash and shared by every call.
	/// </summary>
	static byte[] Bites = Encoding.UTF8.GetBytes("HMAC_KEY_PLACEHOLDER");
		

	public static string GetAttribute(this XmlNode node, string attr)
	{
		var atr = node.Attributes[attr];
		return (atr != null) ? atr.Value : null;
	}

	public static string GetAttribute(this XmlNode node, string attr, string defValue)
	{
		var atr = node.Attributes[attr];
		return (atr != null) ? atr.Value : defValue;
	}

	public static byte GetAttribute_b(this XmlNode node, string attr, byte defValue)
	{
		var atr = node.GetAttribute(attr);
		byte val = defValue;

		// Values that are not a byte, such as "300", fail TryParse and give defValue.
		return (atr != null && byte.TryParse(atr, out val)) ? val : defValue;
	}

	public static int GetAttribute(this XmlNode node, string attr, int defValue)
	{
		var atr = node.GetAttribute(attr);
		int val = defValue;

		return (atr != null && int.TryParse(atr, out val)) ? val : defValue;
	}

	public static bool GetAttribute(this XmlNode node, string attr, bool defValue)
	{
		var atr = node.GetAttribute(attr);
		bool val = defValue;

		// Accepts "1"/"0", the form the bool writers produce, and also "true"/"false" in any
		// letter case through bool.TryParse; anything else gives defValue.
		if (atr != null)
		{
			if (atr == "1")
				return true;
			if (atr == "0")
				return false;
			if (bool.TryParse(atr, out val))
				return val;
		}

		return defValue;
	}

	public static double GetAttribute(this XmlNode node, string attr, double defValue)
	{
		var atr = node.GetAttribute(attr);
		double val = defValue;

		// Invariant culture makes "1.5" read as 1.5 whatever the device locale, matching the
		// invariant output of the writers.
		return (atr != null && double.TryParse(atr, NumberStyles.Any, CultureInfo.InvariantCulture, out val)) ? val : defValue;
	}

	public static Vector2 GetAttribute(this XmlNode node, string attr, Vector2 defValue)
	{
		var atr = node.GetAttribute(attr);

		if (atr != null)
		{
			// Empty pieces are dropped, so "1;;2" still gives two parts; any other part count
			// gives defValue, but a part that is not a number makes float.Parse throw. Example:
			// "1.5;-2" gives (1.5, -2).
			var param = atr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

			if (param != null && param.Length == 2)
				return new Vector2(float.Parse(param[0], NumberStyles.Any, CultureInfo.InvariantCulture), float.Parse(param[1], NumberStyles.Any, CultureInfo.InvariantCulture));
		}

		return defValue;
	}

	public static Vector3 GetAttribute(this XmlNode node, string attr, Vector3 defValue)
	{
		var atr = node.GetAttribute(attr);

		if (atr != null)
		{
			var param = atr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

			if (param != null && param.Length == 3)
				return new Vector3(float.Parse(param[0], NumberStyles.Any, CultureInfo.InvariantCulture), float.Parse(param[1], NumberStyles.Any, CultureInfo.InvariantCulture), float.Parse(param[2], NumberStyles.Any, CultureInfo.InvariantCulture));
		}

		return defValue;
	}

	public static Rect GetAttribute(this XmlNode node, string attr, Rect defValue)
	{
		var atr = node.GetAttribute(attr);

		if (atr != null)
		{
			// Parts are read in the order x;y;width;height, as the Rect writer produces them.
			var param = atr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

			if (param != null && param.Length == 4)
				return new Rect(float.Parse(param[0], NumberStyles.Any, CultureInfo.InvariantCulture), float.Parse(param[1], NumberStyles.Any, CultureInfo.InvariantCulture), float.Parse(param[2], NumberStyles.Any, CultureInfo.InvariantCulture), float.Parse(param[3], NumberStyles.Any, CultureInfo.InvariantCulture));
		}

		return defValue;
	}

	public static string GetElement(this XmlNode node, string element, string defValue)
	{
		// The indexer takes the first child element with that name, and InnerText joins the text
		// of all its descendants.
		var el = node[element];
		return (el == null) ? defValue : el.InnerText;
	}

	public static int GetElement(this XmlNode node, string element, int defValue)
	{
		var el = node[element];
		if (el == null)
			return defValue;

		int val = defValue;
		return int.TryParse(el.InnerText, out val) ? val : defValue;
	}

	public static bool GetElement(this XmlNode node, string element, bool defValue)
	{
		var el = node[element];
		if (el == null)
			return defValue;

		bool val = defValue;
		// Only "true"/"false" parse here, so "1" or "0" in element text gives defValue.
		return bool.TryParse(el.InnerText, out val) ? val : defValue;
	}


	public static void AddAttribute(this XmlNode node, string name, int value)
	{
		var doc = node.OwnerDocument;

		// If an attribute with this name already exists, Append removes it and adds the new one.
		XmlAttribute atr = doc.CreateAttribute(name);
		atr.Value = value.ToString();
		node.Attributes.Append(atr);
	}

	public static void AddAttribute(this XmlNode node, string name, bool value)
	{
		var doc = node.OwnerDocument;

		XmlAttribute atr = doc.CreateAttribute(name);
		atr.Value = value ? "1" : "0";
		node.Attributes.Append(atr);
	}

	public static void AddAttribute(this XmlNode node, string name, float value)
	{
		var doc = node.OwnerDocument;

		XmlAttribute atr = doc.CreateAttribute(name);
		atr.Value = value.ToString(CultureInfo.InvariantCulture);
		node.Attributes.Append(atr);
	}

	public static void AddAttribute(this XmlNode node, string name, string value)
	{
		var doc = node.OwnerDocument;

		XmlAttribute atr = doc.CreateAttribute(name);
		atr.Value = value;
		node.Attributes.Append(atr);
	}

	public static void AddAttribute(this XmlNode node, string name, double value, double default_value)
	{
		// The comparison is exact: an equal value writes nothing, while one that differs only by
		// rounding is still written.
		if (value != default_value)
		{
			AddAttribute(node, name, value.ToString(CultureInfo.InvariantCulture));
		}
	}

	public static void AddAttribute(this XmlNode node, string name, bool value, bool default_value)
	{
		if (value != default_value)
		{
			AddAttribute(node, name, value ? "1" : "0");
		}
	}

	public static void AddAttribute<T>(this XmlNode node, string name, T value, T default_value)
	{
		// A null value writes nothing; otherwise Equals is checked against the default, and
		// Convert.ToString uses invariant culture, so a float 0.5 becomes "0.5".
		if (value != null)
		{
			if (!value.Equals(default_value))
				AddAttribute(node, name, Convert.ToString(value, CultureInfo.InvariantCulture));
		}
	}

	public static void AddAttribute(this XmlNode node, string name, Rect value, Rect default_value)
	{
		if (value != default_value)
		{
			AddAttribute(node, name, string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3}", value.x, value.y, value.width, value.height));
		}
	}

	public static void AddAttribute(this XmlNode node, string name, Vector2 value, Vector2 default_value)
	{
		if (value != default_value)
		{
			AddAttribute(node, name, string.Format(CultureInfo.InvariantCulture, "{0};{1}", value.x, value.y));
		}
	}

	public static void AddAttribute(this XmlNode node, string name, Vector3 value, Vector3 default_value)
	{
		if (value != default_value)
		{
			AddAttribute(node, name, string.Format(CultureInfo.InvariantCulture, "{0};{1};{2}", value.x, value.y, value.z));
		}
	}


	public static XmlElement AddElement(this XmlNode node, string name)
	{
		// An XmlDocument has no OwnerDocument, so the node itself creates the element, which lets
		// this add a document's root.
		var doc = node.OwnerDocument ?? (node as XmlDocument);
		var element = doc.CreateElement(name);
		node.AppendChild(element);
		return element;
	}
	#endregion

	public static string SoundPackName(this string str)
	{
		return string.Format("Sounds{0}", str);
	}

	public static string MusicPackName(this string str)
	{
		return string.Format("Musics{0}", str);
	}

	public static string MD5Hash(this string str)
	{
		// The platform name is appended before hashing, so the same string hashes differently per
		// platform; removing BitConverter's dashes leaves 32 uppercase hex characters.
		return BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(str + Application.platform.ToString()))).Replace("-", string.Empty);
	}

	public static string Encrypt(this string str)
	{
		return FixKeyEncryptor.Encrypt(str);
	}

	public static string Decrypt(this string str)
	{
		return FixKeyEncryptor.Decrypt(str);
	}

	public static string EncryptToURL(this string str)
	{
		return FixKeyEncryptor.EncryptToURL(str);
	}

	public static string DecryptFromURL(this string str)
	{
		return FixKeyEncryptor.DecryptFromURL(str);
	}

	public static string HMACHash(this string str)
	{
		// HMAC-SHA1 gives 20 bytes, which is 28 Base64 characters with one '=' pad; '+' and '/'
		// become '-' and '_', and the '=' stays.
		using (var HMAC = new HMACSHA1(Bites))
		{
			var sExpectedHash = Convert.ToBase64String(HMAC.ComputeHash(Encoding.UTF8.GetBytes(str)));
			return sExpectedHash.Replace('+', '-').Replace('/', '_');
		}
	}

	// отображение валюты
	public static string CurrencyFontFix(this string str)
	{
		// Each of the four symbols maps to its own code point from U+0080 to U+0083, and other
		// characters pass through unchanged.
		string res = str.Replace('¥', '\u0080');
		res = res.Replace('£', '\u0081');
		res = res.Replace('€', '\u0082');
		res = res.Replace('$', '\u0083');
		return res;
	}

	public static void SetMaxLineCount(this SpriteText label, int maxRows, float minFontSize, float maxFontSize)
	{
		// Only two sizes are tried: the maximum, then the minimum if more than maxRows lines are
		// needed. The text may still overflow at the minimum.
		label.SetCharacterSize(maxFontSize);

		if (label.GetDisplayLineCount() > maxRows)
		{
			label.SetCharacterSize(minFontSize);
		}
	}

	/// <summary>
	/// Sets the max length of the line.
	/// </summary>
	/// <param name="label">Label.</param>
	/// <param name="maxLength">Max length.</param>
	/// <param name="minFontSize">Minimum font size.</param>
	/// <param name="maxFontSize">Max font size.</param>
	public static void SetMaxLineLength(this SpriteText label, float maxLength, float minFontSize, float maxFontSize)
	{
		label.SetCharacterSize(maxFontSize);

		// The width is measured for the current text at the maximum size, so changing Text later
		// does not refit.
		if (label.GetWidth(label.Text) > maxLength)
		{
			label.SetCharacterSize(minFontSize);
		}
	}

	public static int RandomPos(this Array ar)
	{
		// The int overload of Range excludes the upper bound, giving 0 to Length-1. For an empty
		// array it returns 0, so RandomElement then throws IndexOutOfRangeException.
		return UnityEngine.Random.Range(0, ar.Length);
	}

	public static T RandomElement<T>(this T[] ar)
	{
		return ar[RandomPos(ar)];
	}

	public static void Shuffle<T>(this IList<T> list)
	{
		// Fisher–Yates in place: each step swaps the last unshuffled slot with a random slot at or
		// before it. For three items, index 2 swaps with one of 0..2, then index 1 swaps with 0 or
		// 1.
		var rng = new System.Random();
		var count = list.Count;

		while (count > 1)
		{
			count--;
			var k = rng.Next(count + 1);
			var value = list[k];
			list[k] = list[count];
			list[count] = value;
		}
	}

	/// <summary>
	/// Shows the thumbnail of an FJ object on a sprite, at once when its atlas is loaded, else when it loads.
	/// </summary>
	public static void SetThumbnail(this PackedSprite ps, int linkedObjectId)
	{
		// Ids of zero or below leave the sprite unchanged.
		if (linkedObjectId <= 0)
			return;

		FJObject obj = ObjectStore.Objects[linkedObjectId];
		// Nothing is changed when the object has no thumbnail or its atlas has no material.
		if (obj.Thumbnail == null || ObjectStore.Atlases[obj.Thumbnail.AtlasId].Material == null)
			return;

		// The variable is declared before the lambda so the lambda can unsubscribe itself, making
		// the handler run only once.
		Action<FJAtlas> onLoaded = null;
		onLoaded = atlas =>
		{
			atlas.OnLoaded -= onLoaded;
			ps.SetMaterial(atlas.Material);
			ps.SetUVs(obj.Thumbnail.UV);
		};
		FJAtlas thumbnailAtlas = ObjectStore.Atlases[obj.Thumbnail.AtlasId];
		if (thumbnailAtlas.IsLoaded)
			onLoaded(thumbnailAtlas);
		else
			thumbnailAtlas.OnLoaded += onLoaded;
	}
}
