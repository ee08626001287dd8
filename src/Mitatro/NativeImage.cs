using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Mitatro {
	/// <summary>
	/// An Image that loads its sprite from StreamingAssets/Assets at runtime. Sprites can be shared
	/// through a static cache keyed by full path.
	/// </summary>
	public class NativeImage : Image 
	{

		static Hashtable _assetsCache = new Hashtable();
		static System.Collections.Generic.List<string> _preloadStack = new System.Collections.Generic.List<string>();
		
		public bool Cache;
		
		public string StreamingPath = string.Empty;
		
		private string _path = string.Empty;
		
		bool _preloading = false;
		
		
		/// <summary>
		/// Keeps the first sprite stored for a key and ignores later ones. LoadAsset looks keys up
		/// by the full path that Path builds.
		/// </summary>
		public static void AddToTheCache(string url, Sprite unitySprite)
		{
			if (!_assetsCache.Contains(url)) {
				_assetsCache.Add(url,unitySprite);
			}
		}
		
		public static void RemoveFromCache(string url)
		{
			if (_assetsCache.Contains(url)) {
				_assetsCache.Remove(url);
			}
		}
		
		public void LoadAsset(string streamingAsset){
			StreamingPath = streamingAsset;
			LoadAsset();
		}
		
		protected override void Awake () {
			// In edit mode this neither loads nor destroys anything.
			if (!Application.isPlaying) return;
			this.type = Type.Simple;
			// Loads only when no sprite is assigned. The image stays transparent until a load
			// finishes.
			if (this.sprite == null) {
				this.color = new Color32( 255, 255, 255, 0);
				LoadAsset();
			}
		}
		
		void LoadAsset()
		{
			// With a null or empty path nothing loads, and the image stays as it was.
			if (StreamingPath == null || StreamingPath == string.Empty) return;
			// Load from the cache
			if (_assetsCache.ContainsKey(Path(StreamingPath))) {
				color = new Color32(255, 255, 255, 255);
				sprite = (Sprite)_assetsCache[Path(StreamingPath)];
			}else {
				StartCoroutine(LoadStreamingAsset());
			}
		}
		
		IEnumerator LoadStreamingAsset()
		{
			_preloading = true;
			
			// Use WWW to load the texture into a texture2d
			string path = Path(StreamingPath);
			Debug.Log ("NativeImage Load Texture Path: " + path);
			
			// A URL (as on Android) can only be tried; a plain path must name a file.
			if (path.Contains("://") || System.IO.File.Exists(path)) {
				Debug.Log ("NativeImage File Exist");
				WWW l = new WWW(path);
				
				while (!l.isDone || l.error != null) {
					if (l.error != null) {
						print ("ERROR - LOAD STREAMING ASSET - " + l.error + "\n" + l.url);
						yield break;
					}
					
					yield return null;
				}
				
				Texture2D texture = l.textureNonReadable;
				texture.wrapMode = TextureWrapMode.Clamp;
				
				// Set the images sprite
				this.color = new Color32(255, 255, 255, 255);
				this.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				
				if (Cache) 
				{
					// Overwrites any existing entry for this path.
					_assetsCache[path] = this.sprite;
				}
				
				// Dispose of the WWW resource... 
				l.Dispose();
				Debug.Log ("NativeImage File Loaded");
				yield return true;
			} else {
				Debug.Log ("ERROR - File doesn't exist: " + path);
			}
			
			_preloading = false;
			yield return true;
		}
		
		protected override void OnDestroy()
		{
			if (!Application.isPlaying) return;
			// Cached sprites may be shown by other instances, so only sprites outside the cache have
			// their texture and sprite destroyed.
			if (this.sprite != null && !Cache && !_assetsCache.ContainsValue(this.sprite))
			{
				try
				{
					if (sprite.texture != null)
					{
						Destroy(sprite.texture);
					}
					if (this.sprite != null)
					{
						Destroy(this.sprite);
					}
					this.sprite = null;
					
					if(StreamingPath != null) _assetsCache.Remove(Path(StreamingPath));
				}catch(System.Exception e)
				{
					Debug.LogError(e);
				}
			}
		}
		
		private string Path(string fileName) 
		{
			// Need to concat the streamingAssetsPath with the filename			
			return Application.streamingAssetsPath +"/Assets/"+ fileName;
		}
		
	}
}
