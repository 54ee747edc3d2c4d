// Stands in for the engine's Texture2D: a grid of pixels kept in memory.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private Color[] pixels;
		private int w;
		private int h;

		public Texture2D()
		{
			pixels = new Color[0];
		}

		public Texture2D(int width, int height, TextureFormat textureFormat = TextureFormat.RGBA32, bool mipChain = true)
		{
			Resize(width, height);
		}

		public override int width { get { return w; } set { } }
		public override int height { get { return h; } set { } }

		// Coordinates outside the texture wrap around, as with the engine's default Repeat mode.
		public Color GetPixel(int x, int y)
		{
			if (w == 0 || h == 0)
				return Color.clear;
			x = ((x % w) + w) % w;
			y = ((y % h) + h) % h;
			return pixels[y * w + x];
		}

		public bool Resize(int width, int height)
		{
			w = width < 0 ? 0 : width;
			h = height < 0 ? 0 : height;
			pixels = new Color[w * h];
			return true;
		}

		// Copies the given area of RenderTexture.active into this texture at (destX, destY). Nothing is
		// ever drawn into a render texture here, so the copied pixels are its clear colour.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int sw = (int)source.width;
			int sh = (int)source.height;
			for (int y = 0; y < sh; y++)
			{
				for (int x = 0; x < sw; x++)
				{
					int px = destX + x;
					int py = destY + y;
					if (px >= 0 && px < w && py >= 0 && py < h)
						pixels[py * w + px] = RenderTexture.active != null ? RenderTexture.active.clearColor : Color.black;
				}
			}
		}

		public void Apply()
		{
		}
	}
}
