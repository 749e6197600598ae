/*
 * Shows a full-screen banner image downloaded from a URL. The static LoadImage creates the object
 * from a Resources prefab on first use, makes it visible and starts the download. A later call
 * stops any earlier download. A spinner turns while loading, and an error sprite replaces it on
 * failure. On success the texture is scaled to fit inside the container at its own aspect ratio.
 * Clicking anywhere destroys the whole object, so the next LoadImage instantiates it again.
 */
using System.Collections;
using UnityEngine;

[NullCheckable]
public class FrontPageFullBanner : MonoSingleton<FrontPageFullBanner>
{
    const string PATH = "Prefab/Lobby/FrontPageFullBanner";

    public dfControl Container;
    public dfTextureSprite TextureSprite;
    public dfSprite LoadingSprite;
    public dfSprite ErrorSprite;
    private string mUrl;
    
    public static void LoadImage(string url)
    {
        if(MonoSingleton<FrontPageFullBanner>.Instance == null)
        {
            // The next line reads Instance straight after Instantiate, so the prefab's singleton
            // must be set during instantiation.
            Instantiate(Resources.Load<GameObject>(PATH));
        }
        MonoSingleton<FrontPageFullBanner>.Instance.Container.IsVisible = true;
        MonoSingleton<FrontPageFullBanner>.Instance.Load(url);
    }

    void Start()
    {
        Container.Click += Container_Click;
    }

    void Container_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        Destroy(gameObject);
    }

    void Load(string url)
    {
        // Stops an older download first, so it cannot overwrite the sprite for the new URL.
        StopAllCoroutines();
        StartCoroutine(downloadTexture(url));
    }

    IEnumerator downloadTexture(string url)
    {
        TextureSprite.IsVisible = false;
        ErrorSprite.IsVisible = false;
        LoadingSprite.IsVisible = true;
        // A null or empty URL shows the error sprite at once without any request.
        if(string.IsNullOrEmpty(url) == true)
        {
            LoadingSprite.IsVisible = false;
            ErrorSprite.IsVisible = true;
            yield break;
        }

        using (WWW request = new WWW(url))
        {            
            while (!request.isDone)
            {
                // Spins the loader clockwise at 300 degrees per second, once per frame.
                LoadingSprite.transform.Rotate(Vector3.forward, -300f * Time.deltaTime, Space.Self);
                yield return 0;
            }
            LoadingSprite.IsVisible = false;
            if (!string.IsNullOrEmpty(request.error) || request.texture == null)
            {
                ErrorSprite.IsVisible = true;
            }
            else
            {
                // set text to bg
                float screenRatio = Container.Width / Container.Height;
                // Fit example: a 1000x500 container (ratio 2) and an 800x800 texture (ratio 1).
                // Height becomes 500 and width becomes 800 * (500 / 800) = 500.
                float textureRatio = (float)request.texture.width / (float)request.texture.height;
                if (screenRatio > textureRatio)
                {
                    TextureSprite.Height = Container.Height;
                    TextureSprite.Width = request.texture.width * (Container.Height / request.texture.height);
                }
                else
                {
                    TextureSprite.Width = Container.Width;
                    TextureSprite.Height = request.texture.height * (Container.Width / request.texture.width);
                }
                TextureSprite.Texture = request.texture;
                TextureSprite.IsVisible = true;
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops the download coroutine as the object goes away.
        StopAllCoroutines();
    }
}
