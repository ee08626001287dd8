/*
 * Downloads a URL with WWW inside a coroutine run on the MonoBehaviour passed to the constructor.
 * Each frame it raises OnProgress while loading, then OnError on failure or OnLoaded on success.
 * The request and coroutine stay in fields so cancelLoading can stop the coroutine and dispose of
 * the request.
 */
using UnityEngine;
using System.Collections;

namespace Mitatro
{
  public class AssetLoader
  {
    private MonoBehaviour mono;
    private Coroutine coroutine;
    private WWW request;

    public delegate void Loaded(WWW www);
    public delegate void Progress(WWW www);
    public delegate void Error(WWW www);

    public event Loaded  OnLoaded;
    public event Progress OnProgress;
    public event Error OnError;

    public AssetLoader(MonoBehaviour mono)
    {
      this.mono = mono;
    }

    public void loadAsset(string url)
    {
      // Each call starts a new coroutine and overwrites the stored one, so only the most recent
      // load can be cancelled.
      coroutine = mono.StartCoroutine(startLoad(url)); 
    }

    public void cancelLoading()
    {
      if(coroutine != null) {
        Debug.Log("STOP LOAD COROUTINE"); 
        mono.StopCoroutine(coroutine);
      }

      // Disposes of the request and drops it; handlers already added stay attached.
      if(request != null) {
        request.Dispose();
        request = null;
      }
    }

    private IEnumerator startLoad(string url) 
    {
      request = new WWW(url);

      while(!request.isDone || request.error != null) {
        // Checked every frame until done, and once done. OnError ends the load without OnLoaded.
        if(request.error != null) {
          Debug.Log("ASSET LOADER - " + request.error); 
          if(OnError != null) {
            OnError(request);
          }

          yield break;
        }

        if(OnProgress != null) {
          OnProgress(request);
        }

        yield return null;
      }

      if(OnLoaded != null) {
        OnLoaded(request);
      }

      // Clearing both fields after OnLoaded makes a later cancelLoading do nothing for this load.
      request = null;

      coroutine = null;
    }
  }
}
