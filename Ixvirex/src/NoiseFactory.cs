/*
 * Produces an animated grayscale Perlin-noise sprite on demand. Awake disables the component, so
 * nothing runs until the first GetNoiseRefSprite call creates the texture and sprite and enables
 * Update. From then on, each frame resamples every pixel and drifts the sample origin, so every
 * user of the single shared sprite sees the noise move.
 */
using UnityEngine;

[AddComponentMenu("Tactics/Perform/PerlinNoiseFactory")]
public class NoiseFactory : MonoBehaviour
{
    [SerializeField]
    private int m_PixellWidth = 100;
    [SerializeField]
    private int m_PixelHeight = 100;
    [SerializeField]
    private float m_xOrg;
    [SerializeField]
    private float m_yOrg;
    [SerializeField]
    private float m_uSpeed = 10f;
    [SerializeField]
    private float m_vSpeed = 10f;
    [SerializeField]
    private float m_Scale = 100f;

    private Texture2D mNoiseTex;
    private Color[] Pixels;
    private Sprite mRefSprite;

    private void Awake()
    {
        enabled = false;
    }

    private void OnDestroy()
    {
        // Textures created at runtime are not released with the component, so this one is
        // destroyed explicitly.
        Destroy(mNoiseTex);
    }

    private void Update()
    {
        CalcNoise();
        UpdateUV();
    }

    public Sprite GetNoiseRefSprite()
    {
        if (mRefSprite == null)
        {
            CreateNoise();
            enabled = true;
        }
        return mRefSprite;
    }

    private void CreateNoise()
    {
        // RGB24, no mipmaps, linear color space. Pixels is a reusable buffer of width times height
        // entries, for example 10000 for 100x100.
        mNoiseTex = new Texture2D(m_PixellWidth, m_PixelHeight, TextureFormat.RGB24, false, true);
        Pixels = new Color[mNoiseTex.width * mNoiseTex.height];
                
        // The pivot sits at the bottom-left corner.
        mRefSprite = Sprite.Create(mNoiseTex, new Rect(0, 0, mNoiseTex.width, mNoiseTex.height), new Vector2(0f, 0f));
    }

    private void CalcNoise()
    {
        for (int y = 0; y < mNoiseTex.height; y++)
        {
            for (int x = 0; x < mNoiseTex.width; x++)
            {
                // The texture spans m_Scale noise units in each direction; for example, x=50 of
                // 100 at scale 100 samples at m_xOrg+50.
                float xCoord = m_xOrg + (float)x / mNoiseTex.width * m_Scale;
                float yCoord = m_yOrg + (float)y / mNoiseTex.height * m_Scale;
                
                float sample = Mathf.PerlinNoise(xCoord, yCoord);
                // Row-major index, matching the bottom-to-top row order that SetPixels expects.
                Pixels[y * mNoiseTex.width + x] = new Color(sample, sample, sample);
            }
        }

        mNoiseTex.SetPixels(Pixels);
        mNoiseTex.Apply();
    }

    private void UpdateUV()
    {
        // Frame-rate independent: at speed 10 and 60 fps, the origin moves about 0.17 per frame.
        m_xOrg += Time.deltaTime * m_uSpeed;
        m_yOrg += Time.deltaTime * m_vSpeed;
    }
}
