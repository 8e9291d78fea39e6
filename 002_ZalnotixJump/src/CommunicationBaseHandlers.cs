// CommunicationBaseHandlers: turns a finished WWWRequest into its caller's typed callback with a success flag.
using System;
using CustomLitJson;
using UnityEngine;

public static class CommunicationBaseHandlers
{
    /// <summary>
    /// Calls the request's Action&lt;T, bool&gt; with the JSON answer mapped to T, or with
    /// default(T) and false when the request failed or the answer does not map.
    /// </summary>
    public static void CallbackHandler<T>(WWWRequest request)
    {
        CallbackHandler<T>(request, r => JsonMapper.ToObject<T>(r.WWW.response.Text));
    }

    /// <summary>
    /// Same, with the caller's own parser for the answer.
    /// </summary>
    public static void CallbackHandler<T>(WWWRequest request, Func<WWWRequest, T> parse)
    {
        var callback = request.PublicCallback as Action<T, bool>;
        if (callback == null)
            return;

        T result = default(T);
        bool success = request.WWW.Success;
        if (success)
        {
            try
            {
                result = parse(request);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                success = false;
            }
        }

        callback(result, success);
    }

    /// <summary>
    /// Calls the request's Action&lt;bool&gt; with true when the request succeeded and the server
    /// answered true.
    /// </summary>
    public static void CallbackHandler(WWWRequest request)
    {
        var callback = request.PublicCallback as Action<bool>;
        if (callback == null)
            return;

        bool answer;
        callback(request.WWW.Success && bool.TryParse(request.WWW.response.Text.Trim(), out answer) && answer);
    }
}
