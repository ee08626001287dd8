/*
 * Loads images with WWW, from given URLs or from the streaming assets folder, and turns each into
 * a clamped, centre-pivoted Sprite. The sprite is either put in Mitatro.NativeImage's cache or
 * stored on Smighty character parts and Theme fields. The one persistent instance is reached
 * through Instance, which builds its GameObject on first use, and Awake registers it. Every public
 * preload method starts a coroutine that fetches items one after another, waiting a frame at a
 * time, then calls the optional handler. Smighties and themes whose images are already set are
 * skipped, so repeat requests reuse earlier loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetsPreloader : MonoBehaviour
{
    public delegate void AssetLoaded(string url, WWW www);
	public delegate void AssetsLoaded();
    public delegate void SmightiesLoaded(Smighty[] smighties);
    public delegate void SmightyLoaded(Smighty smighty);
    public delegate void ThemeLoaded(Theme theme);
    
    #region SINGLETON PATTERN
    static AssetsPreloader instance;
    
	public static AssetsPreloader Instance
	{
		get
		{
			// AddComponent runs Awake at once on the new active GameObject, so instance is set
			// before this getter returns.
			if(instance == null)
			{
				GameObject go = new GameObject("AssetPreloader");
				go.AddComponent<AssetsPreloader>();
			}
			return instance;
		}
	}
    
	void Awake()
	{
		// The first instance keeps itself; any later copy destroys its own GameObject, so Instance
		// keeps pointing at the first one.
		if(instance == null)
		{
			instance = this;
		}else if(instance != this)
		{
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}
    #endregion

    // WWW needs a URL: Android's streaming assets path is one, iOS's and the desktop's are plain paths.
    public static string StreamingAssetsUrl
    {
        get { return (Application.streamingAssetsPath.Contains("://") ? "" : "file://") + Application.streamingAssetsPath; }
    }
    
    #region PRELOAD ASSETS
	public void preloadAssets(List<string> urls, AssetsLoaded loadedHandler)
	{
		StartCoroutine(_preloadAssets(urls.ToArray(), loadedHandler));
	}
	/// <summary>
	/// Loads URLs strictly in list order and calls loadedHandler once, after the last one. An empty
	/// list calls it straight away.
	/// </summary>
	IEnumerator _preloadAssets(string[] urls, AssetsLoaded loadedHandler)
	{
		for (int i = 0; i < urls.Length; i++ )
		{
			WWW loader =  new WWW(urls[i]);
			while (!loader.isDone)
			{
				// An error ends the wait early, and the steps below still run on this loader.
				if (loader.error != null)
				{
					Debug.Log("ERROR LOADING ASSET- " + urls[i]);
					break;
				}
				yield return null;
			}

			Texture2D c = loader.textureNonReadable;
			c.wrapMode = TextureWrapMode.Clamp;
			Sprite s = Sprite.Create(c, new Rect(0f, 0f, c.width, c.height), new Vector2(0.5f, 0.5f));
            // The cache key is the URL exactly as passed in, so lookups must use the same string.
            Mitatro.NativeImage.AddToTheCache(urls[i], s);
            loader.Dispose();
		}
		loadedHandler();

	}
    
    /// <summary>
    /// Calls the handler synchronously when every part already has a texture; otherwise it is
    /// called at the end of the coroutine.
    /// </summary>
    public void preloadSmighty(Smighty smighty, SmightyLoaded loadedHandler)
    {
        if(!IsSmightyLoaded(smighty))
            StartCoroutine(_preloadSmighty(smighty, loadedHandler));
        else
            loadedHandler(smighty);
    }
    public IEnumerator _preloadSmighty(Smighty smighty, SmightyLoaded loadedHandler)
    {
        string prefix = StreamingAssetsUrl + "/";
        for (int i = 0; i < smighty.character.Length; i++)
        {
            WWW loader = new WWW(prefix + smighty.character[i].url);
            // Errors are only logged, and the loop keeps waiting until isDone, which can log the
            // same error on several frames.
            while (!loader.isDone)
            {
                if (loader.error != null)
                {
                    Debug.Log("ERROR - SMIGHTY CHARACTER - " + smighty.name + " " + loader.error + "\n" + loader.url);
                }
                yield return null;
            }
            smighty.character[i].texture2D = loader.textureNonReadable;
            smighty.character[i].texture2D.wrapMode = TextureWrapMode.Clamp;
            // Uses 100 pixels per unit, a tight mesh and no border, the same settings CreateSprite
            // uses by default.
            smighty.character[i].sprite = Sprite.Create(smighty.character[i].texture2D, new Rect(0f, 0f, smighty.character[i].texture2D.width, smighty.character[i].texture2D.height), new Vector2(0.5f, 0.5f), 100.0f, 0, SpriteMeshType.Tight, new Vector4(0f,0f,0f,0f));
            loader.Dispose();
        }
        loadedHandler(smighty);
        // The extra yield happens after the handler, so the coroutine finishes one frame after the
        // callback.
        yield return true;
    }
    
    public void preloadSmighties(Smighty[] smighties)
    {
        StartCoroutine(_preloadSmighties(smighties));
    }
    
    public void preloadSmighties(Smighty[] smighties, SmightiesLoaded loadedHandler)
    {
        StartCoroutine(_preloadSmighties(smighties, loadedHandler));
    }
    /// <summary>
    /// Smighties are loaded one by one and parts one by one, so the total time is the sum of all
    /// fetches. The handler receives the whole array, including entries that were skipped as
    /// already loaded.
    /// </summary>
    public IEnumerator _preloadSmighties(Smighty[] smighties, SmightiesLoaded loadedHandler = null)
    {
        for (int j = 0; j < smighties.Length; j++)
        {
            if(!IsSmightyLoaded(smighties[j]))
            {
                string prefix = StreamingAssetsUrl + "/";
                for (int i = 0; i < smighties[j].character.Length; i++)
                {
                    WWW loader = new WWW(prefix + smighties[j].character[i].url);
                    while (!loader.isDone)
                    {
                        if (loader.error != null)
                        {
                            Debug.Log("ERROR - SMIGHTY CHARACTER - " + smighties[j].name + " " + loader.error + "\n" + loader.url);
                        }
                        yield return null;
                    }
                    smighties[j].character[i].texture2D = loader.textureNonReadable;
                    smighties[j].character[i].texture2D.wrapMode = TextureWrapMode.Clamp;
                    smighties[j].character[i].sprite = Sprite.Create(smighties[j].character[i].texture2D, new Rect(0f, 0f, smighties[j].character[i].texture2D.width, smighties[j].character[i].texture2D.height), new Vector2(0.5f, 0.5f), 100.0f, 0, SpriteMeshType.Tight, new Vector4(0f,0f,0f,0f));
                    loader.Dispose();
                }
            }
        }
        if (loadedHandler != null)
            loadedHandler(smighties);
        
        yield return true;
    }
    
    /// <summary>
    /// A Smighty counts as loaded only when every character part has a texture; a Smighty with no
    /// parts counts as loaded.
    /// </summary>
    bool IsSmightyLoaded(Smighty smighty)
    {
        foreach (CharacterPart _part in smighty.character)
        {
            if (_part.texture2D == null)
                return false;
        }
        
        return true;
    }
    #endregion
    
    #region PRELOAD THEMES
    public void preloadTheme(Theme theme)
    {
        StartCoroutine(_preloadTheme(theme));
    }
    
    public void preloadTheme(Theme theme, ThemeLoaded loadedHandler)
    {
        StartCoroutine(_preloadTheme(theme, loadedHandler));
    }
    /// <summary>
    /// Fetches background, footer, plate, thumb, then each object, all under Assets/Themes/ in
    /// streaming assets. The handler runs whether the images were fetched now or earlier.
    /// </summary>
    public IEnumerator _preloadTheme(Theme theme, ThemeLoaded loadedHandler = null)
    {
        if(!IsThemeLoaded(theme))
        {
            string prefix = StreamingAssetsUrl + "/Assets/Themes/";
            
            WWW loader = new WWW(prefix + theme.background);
            while (!loader.isDone)
            {
                if (loader.error != null)
                {
                    Debug.Log("ERROR LOADING THEME BACKGROUND - " + loader.error + "\n" + loader.url);
                }
                yield return null;
            }
            
            // The background uses the default 100 pixels per unit, while the footer, plate, thumb
            // and objects below use 200, so they show at half the world size per pixel.
            theme.backgroundSprite = CreateSprite(loader);
            loader.Dispose();
            
            loader = new WWW(prefix + theme.footer);
            while (!loader.isDone)
            {
                if (loader.error != null)
                {
                    Debug.Log("ERROR LOADING THEME FOOTER - " + loader.error + "\n" + loader.url);
                }
                yield return null;
            }
            theme.footerSprite = CreateSprite(loader, 200f);
            loader.Dispose();
            
            loader = new WWW(prefix + theme.plate);
            while (!loader.isDone)
            {
                if (loader.error != null)
                {
                    Debug.Log("ERROR LOADING THEME PLATE - " + loader.error + "\n" + loader.url);
                }
                yield return null;
            }
            theme.plateSprite = CreateSprite(loader, 200f);
            loader.Dispose();
            
            loader = new WWW(prefix + theme.thumb);
            while (!loader.isDone)
            {
                if (loader.error != null)
                {
                    Debug.Log("ERROR LOADING THEME THUMBNAIL - " + loader.error + "\n" + loader.url);
                }
                yield return null;
            }
            theme.thumbSprite = CreateSprite(loader, 200f);
            loader.Dispose();
                    
            for (int j = 0; j < theme.objects.Length; j++)
            {
                loader = new WWW(prefix + theme.objects[j].url);
                while (!loader.isDone)
                {
                    if (loader.error != null)
                    {
                        Debug.Log("ERROR LOADING THEME PLATE - " + loader.error + "\n" + loader.url);
                    }
                    yield return null;
                }
                theme.objects[j].sprite = CreateSprite(loader, 200f);
                loader.Dispose();
            }
        }
        
        if (loadedHandler != null)
            loadedHandler(theme);
            
        yield return true;
    }
    
    /// <summary>
    /// All four named sprites and every object sprite must be set; one missing sprite causes the
    /// whole theme to be fetched again.
    /// </summary>
    bool IsThemeLoaded(Theme theme)
    {
        if (theme.backgroundSprite == null)
            return false;
        
        if (theme.plateSprite == null)
            return false;
        
        if (theme.footerSprite == null)
            return false;
        
        if (theme.thumbSprite == null)
            return false;
        
        for (int i = 0; i < theme.objects.Length; i++)
        {
            if (theme.objects[i].sprite == null)
                return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// Pivot is the centre and the rect covers the full texture. A 400x200 texture at ppu 200 gives
    /// a 2x1 unit sprite, and at 100 a 4x2 one.
    /// </summary>
    private Sprite CreateSprite(WWW loader, float ppu = 100f)
    {
        Texture2D c = loader.textureNonReadable;
        c.wrapMode = TextureWrapMode.Clamp;
        Sprite s = Sprite.Create(c, new Rect(0f, 0f, c.width, c.height), new Vector2(0.5f, 0.5f), ppu, 0, SpriteMeshType.Tight, new Vector4(0f,0f,0f,0f));
        return s;
    }
    #endregion
}
