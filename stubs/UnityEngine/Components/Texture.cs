// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and Graphics: textures keep their size and
// (Texture2D) their pixels, which load from and encode to PNG or JPEG; nothing is drawn, so the screen reads back black.
using SkiaSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] protected int m_Width;
        [SerializeField] protected int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        // Rows bottom to top, as the engine keeps them.
        Color32[] pixels = new Color32[0];

        Texture2D()
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public TextureFormat format { get; private set; }

        void Resize(int w, int h)
        {
            m_Width = w;
            m_Height = h;
            pixels = new Color32[w * h];
        }

        // Pixels live in memory only: there is no graphics device to upload them to.
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        // Copies the screen's pixels in source to (destX, destY); no renderer here, so they are opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int px = destX + x, py = destY + y;
                    if (px >= 0 && px < m_Width && py >= 0 && py < m_Height) pixels[py * m_Width + px] = new Color32(0, 0, 0, 255);
                }
        }

        // Takes the size and pixels of a PNG or JPEG image; false if the bytes are neither.
        public bool LoadImage(byte[] data)
        {
            using (SKBitmap decoded = data == null ? null : SKBitmap.Decode(data))
            {
                if (decoded == null) return false;
                using (SKBitmap bmp = decoded.Copy(SKColorType.Rgba8888))
                {
                    Resize(bmp.Width, bmp.Height);
                    for (int y = 0; y < m_Height; y++)
                        for (int x = 0; x < m_Width; x++)
                        {
                            SKColor c = bmp.GetPixel(x, m_Height - 1 - y);
                            pixels[y * m_Width + x] = new Color32(c.Red, c.Green, c.Blue, c.Alpha);
                        }
                }
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            return Encode(SKEncodedImageFormat.Png, 100);
        }

        public byte[] EncodeToJPG()
        {
            return Encode(SKEncodedImageFormat.Jpeg, 75);
        }

        byte[] Encode(SKEncodedImageFormat imageFormat, int quality)
        {
            using (SKBitmap bmp = new SKBitmap(m_Width, m_Height, SKColorType.Rgba8888, SKAlphaType.Unpremul))
            {
                for (int y = 0; y < m_Height; y++)
                    for (int x = 0; x < m_Width; x++)
                    {
                        Color32 c = pixels[y * m_Width + x];
                        bmp.SetPixel(x, m_Height - 1 - y, new SKColor(c.r, c.g, c.b, c.a));
                    }
                using (SKImage image = SKImage.FromBitmap(bmp))
                using (SKData encoded = image.Encode(imageFormat, quality))
                    return encoded.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        RenderTexture()
        {
        }
    }

    public static class Graphics
    {
        // Render textures hold no pixels here (nothing renders), so a copy between them changes nothing.
        public static void Blit(Texture source, RenderTexture dest)
        {
        }
    }
}
