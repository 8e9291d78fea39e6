/*
 * Wraps one HTTP.Request and adds form fields, an optional time-based hash and an optional
 * multipart file body. AddField and AddHMAC collect fields in a WWWForm, which Send turns into a
 * POST body. Without any fields the request stays a GET.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System.IO;

public sealed class WWWRequest
{
    public Action<WWWRequest> PrivateCallback;
    /// <summary>
    /// Stored for the private callback to use; WWWClient itself only clears it.
    /// </summary>
    public Delegate PublicCallback;
    public HTTP.Request WWW;

    private WWWForm Form;

    /// <summary>
    /// An integer a caller can attach to a request; nothing in this class reads it.
    /// </summary>
    public int Param
    {
        get; set; 
    }

    public bool IsCachedRequest { get; set; }
    public string CachedFileName { get; set; }

    public WWWRequest(string url, Delegate publicCallback)
    {
        PublicCallback = publicCallback;
		WWW = new HTTP.Request("GET", url);
    }

    public WWWRequest(string url, Delegate publicCallback, int param)
        : this(url, publicCallback)
    {
        this.Param = param;
    }

    public void AddField(string name, string data)
    {
        if (Form == null)
            Form = new WWWForm();

        Form.AddField(name, data);
        // The content type is set again on every field, so an AddField after UploadFile replaces
        // the multipart type that UploadFile set.
        WWW.SetHeader("Content-Type", "application/x-www-form-urlencoded");
    }

    public void AddHMAC(string msgToHash)
    {
        if (Form == null)
            Form = new WWWForm();

        var date = DateTime.UtcNow;
        WWW.AddHeader("DATE", date.ToString("r"));
        // The minute and second come from the same UTC time sent in the DATE header. At 12:34:56,
        // for example, the hashed text is "34" + msgToHash + "56".
        Form.AddField("hash", (date.Minute.ToString() + msgToHash + date.Second.ToString()).HMACHash());
        WWW.SetHeader("Content-Type", "application/x-www-form-urlencoded");
    }

    public void Send()
    {
        if (Form != null)
        {
            WWW.method = "POST";
            // If UploadFile already set a body, the form data goes first and the old body is
            // appended. A 10-byte form and a 30-byte body give 40 bytes, with the old body at
            // offset 10.
            if (WWW.bytes == null)
            {
                WWW.bytes = Form.data;
            }
            else
            {
                var newBytes = Form.data;
                var offset = newBytes.Length;
                Array.Resize(ref newBytes, WWW.bytes.Length + newBytes.Length);
                Array.Copy(WWW.bytes, 0, newBytes, offset, WWW.bytes.Length);
                WWW.bytes = newBytes;
                Debug.Log(Encoding.ASCII.GetString(WWW.bytes));
            }
            // Clearing the form keeps a repeated Send from adding the fields again.
            Form = null;
        }

        WWW.Send();
    }

    public void UploadFile(string path)
    {
        var rnd = new System.Random();
        // The boundary is a random non-negative integer, written after "--" at the start and at
        // the end of the part.
        string boundary = string.Empty + rnd.Next();

        WWW.method = "POST";
        WWW.SetHeader("Content-Type", "multipart/form-data; boundary=" + boundary);

        // The part header names the field "file" and gives the bare file name with content type
        // text/plain.
        var headerBytes = Encoding.ASCII.GetBytes(
            "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + Path.GetFileName(path) + "\"\r\nContent-Type: text/plain\r\n\r\n");
        byte[] tailBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");

        var fileBytes = File.ReadAllBytes(path);

        WWW.bytes = new byte[headerBytes.Length + tailBytes.Length + fileBytes.Length];

        Array.Copy(headerBytes, 0, WWW.bytes, 0, headerBytes.Length);
        Array.Copy(fileBytes, 0, WWW.bytes, headerBytes.Length, fileBytes.Length);
        Array.Copy(tailBytes, 0, WWW.bytes, headerBytes.Length + fileBytes.Length, tailBytes.Length);
    }
}
