using System;
using System.Collections;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// Waits for a WWW on an object of its own that survives scene loads.
    /// </summary>
    public class HttpRequest : MonoBehaviour
    {
        /// <summary>
        /// Calls <paramref name="ok"/> with the answer's text, or <paramref name="error"/> with the error.
        /// </summary>
        public static void Create(WWW www, Action<string> ok, Action<string> error)
        {
            var request = new GameObject("HTTP request").AddComponent<HttpRequest>();
            DontDestroyOnLoad(request);
            request.StartCoroutine(request.Wait(www, ok, error));
        }

        IEnumerator Wait(WWW www, Action<string> ok, Action<string> error)
        {
            yield return www;
            Destroy(gameObject);
            if (string.IsNullOrEmpty(www.error))
            {
                ok(www.text);
            }
            else
            {
                error(www.error);
            }
        }
    }
}
