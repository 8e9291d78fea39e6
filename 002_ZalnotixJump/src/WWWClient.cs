/*
 * Runs HTTP requests that are polled each frame. Send queues a request while earlier ones are
 * still in flight, while SendAsync starts one at once. Update, called while the client is
 * registered with UpdateManager, handles each finished request. For cached requests, a 200
 * response with an ETag is stored under a cache folder, and the stored copy is replayed whenever a
 * later response is anything but a 200. Each private callback runs inside Update before the
 * request's WWW is cleared, so callbacks must read the response there.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using CustomLitJson;
using Ionic.Zlib;
using System.IO;
using System.Text;
using UnityEngine;


[ExecuteInEditMode]
public sealed class WWWClient : IUpdateable
{
	/// <summary>
	/// Finished requests are collected here and removed after the loop, so CurrentRequests is not
	/// changed while it is being indexed.
	/// </summary>
	private List<WWWRequest> RemoveWorkers = new List<WWWRequest>(2);
	
    #region Singleton

    private static WWWClient instance;

    private WWWClient()
    {
        Requests = new Queue<WWWRequest>();
        CurrentRequests = new List<WWWRequest>();

        // Cache files live in the uwcache folder under persistentDataPath, which is created on the
        // first use of Instance.
        CachePath = Path.Combine(Application.persistentDataPath, "uwcache");
        if (!Directory.Exists(CachePath)) Directory.CreateDirectory(CachePath);
    }

    public static WWWClient Instance
    {
        get { return instance ?? (instance = new WWWClient()); }
    }

    #endregion

    #region Send

    public static void Send(string url, Action<WWWRequest> callback)
    {
		var request = new WWWRequest(url, null) {PrivateCallback = callback};
        Send(request);
    }

    public static void Send(WWWRequest request)
    {
        Instance.SendRequest(request);
    }

    #endregion

    #region SendAsync

    public static void SendAsync(string url, Action<WWWRequest> callback, bool useCache = false)
    {
		var request = new WWWRequest(url, null);
		// Sets caching on both the HTTP request and the wrapper; ProcessRequest and Update read
		// IsCachedRequest.
		request.WWW.useCache = request.IsCachedRequest = useCache;
		request.PrivateCallback = callback;
        
		SendAsync(request);
    }

    public static void SendAsync(WWWRequest request)
    {
        Instance.ProcessRequest(request);
    }

    #endregion

    #region IUpdateable implementation

    public bool RegisteredForUpdate { get; set; }

    #endregion

    #region Helpers

    private List<WWWRequest> CurrentRequests { get; set; }
    private Queue<WWWRequest> Requests { get; set; }
    private string CachePath { get; set; }

    void SendRequest(WWWRequest request)
    {
        // Being registered means at least one request is still in flight, so new ones wait in
        // Requests and Update starts them one per frame.
        if (RegisteredForUpdate)
        {
            Requests.Enqueue(request);
            if (Requests.Count > 1 && Debug.isDebugBuild)
                Debug.Log("Request queue: " + Requests.Count);
            return;
        }

        ProcessRequest(request);
    }

    void ProcessRequest(WWWRequest request)
    {
        if (request.IsCachedRequest)
        {
            var hash = string.Empty;
			// The cache key is the MD5 of the URI's ASCII text in uppercase hex, two characters
			// per byte, so bytes 0x0A and 0xFF give "0AFF".
			foreach (var @byte in MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(request.WWW.uri.ToString())))
                hash += @byte.ToString("X2");

            request.CachedFileName = Path.Combine(CachePath, hash);
            // The stored ETag is sent as If-None-Match only when both the body file and its .etag
            // file exist.
            if (File.Exists(request.CachedFileName) && File.Exists(request.CachedFileName + ".etag"))
                request.WWW.SetHeader("If-None-Match", File.ReadAllText(request.CachedFileName + ".etag"));
        }

        CurrentRequests.Add(request);
        if (CurrentRequests.Count > 1 && Debug.isDebugBuild)
            Debug.Log("Current Requests: " + CurrentRequests.Count);

        // Registering before sending makes Update poll this request from the next frame.
        if (!RegisteredForUpdate)
            UpdateManager.Register(this);

        request.Send();
    }

    public void Update(float currentTime, float dTime)
    {
        for (var i = 0; i < CurrentRequests.Count; i++)
        {
            var req = CurrentRequests[i];
            // Unfinished requests stay in the list and are checked again next frame.
            if (!req.WWW.isDone) continue;

            try
            {
				if (Debug.isDebugBuild)
				Debug.Log("WWWClient Request Done: " + req.WWW.uri + " " 
					+ DateTime.Now.ToString());
				
                // Decided before any new response is written, from whether an older cached body
                // exists.
                var useCache = req.IsCachedRequest && File.Exists(req.CachedFileName);

                // A fresh 200 with a non-empty ETag overwrites the cached body and tag. A 200
                // response is always used as received, even without an ETag.
                if (req.IsCachedRequest && req.WWW.exception == null 
					&& req.WWW.response != null && req.WWW.response.status == 200)
                {
                    var etag = req.WWW.response.GetHeader("etag");
                    if (etag != string.Empty)
                    {
                        File.WriteAllBytes(req.CachedFileName, req.WWW.response.bytes);
                        File.WriteAllText(req.CachedFileName + ".etag", etag);
                    }
                    useCache = false;
                }

                // Any other outcome with a cached body, including a 304 or an exception, is
                // replaced by the stored bytes. It is presented as status 304 with the exception
                // cleared.
                if (useCache)
                {
					if (req.WWW.exception != null)
					{
						if (Debug.isDebugBuild)
							Debug.LogWarning("Using cached version due to exception:" + req.WWW.exception);
						req.WWW.exception = null;
					}
					if (req.WWW.response == null)
						req.WWW.response = new HTTP.Response();
                    
					req.WWW.response.status = 304;
                    req.WWW.response.bytes = File.ReadAllBytes(req.CachedFileName);
					
                    req.WWW.isDone = true;

                    HTTP.Request.SaveETags();
                }

                if (Debug.isDebugBuild)
                    Debug.Log(DateTime.Now + " - " + req.WWW.uri + " - " +
                        (req.WWW.response != null ? req.WWW.response.message : string.Empty) + " : " +
                        (req.WWW.Success ? req.WWW.response.Text : string.Empty) +
                        " Compression Ratio: " + (req.WWW.Success ? req.WWW.response.CompressionRatio.ToString() : "0") +
                        " length: " +
                        (req.WWW.Success ? req.WWW.response.Text : string.Empty).Length);

                // Runs for every finished request, whether it succeeded or not, so the callback
                // must check the outcome itself.
                if (req.PrivateCallback != null)
                    req.PrivateCallback(req);
            }
            catch (Exception e)
            {
                // An exception from a callback is logged in debug builds and otherwise dropped, so
                // the loop goes on with the next request.
                if (Debug.isDebugBuild)
                    Debug.LogError(e.Message + Environment.NewLine + e.StackTrace);
            }
            finally
            {
                // The callbacks and WWW are cleared even when the callback threw, so the request
                // object holds nothing after this.
                req.PrivateCallback = null;
                req.PublicCallback = null;
                req.WWW = null;
				RemoveWorkers.Add(req);
            }
        }

		if (RemoveWorkers.Count > 0)
		{
			for (var i = 0; i < RemoveWorkers.Count; i++)
			{
				CurrentRequests.Remove(RemoveWorkers[i]);
			}

			RemoveWorkers.Clear();
		}

        // At most one queued request starts per frame. When nothing is queued or in flight, the
        // client stops receiving updates.
        if (Requests.Count > 0)
            ProcessRequest(Requests.Dequeue());
        else if (CurrentRequests.Count == 0)
            UpdateManager.Unregister(this);
    }

    #endregion
}
