// Part of the stand-in for the Unity engine: Texture, Texture2D, Sprite, Shader, Material (sizes and references only; no pixels are drawn).
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] image = new byte[0];
        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Takes the size from a PNG or JPEG header; the bytes are kept as the encoded image.
        public bool LoadImage(byte[] data)
        {
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            else if (data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int pos = 2;
                while (pos + 9 < data.Length && data[pos] == 0xFF)
                {
                    byte marker = data[pos + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = data[pos + 5] << 8 | data[pos + 6];
                        width = data[pos + 7] << 8 | data[pos + 8];
                        break;
                    }
                    pos += 2 + (data[pos + 2] << 8 | data[pos + 3]);
                }
            }
            else return false;
            image = data;
            return true;
        }

        /// <summary>
        /// Gives back the bytes last passed to LoadImage unchanged, JPEG bytes too, or an empty
        /// array for a texture never loaded; Unity encodes the pixels anew.
        /// </summary>
        public byte[] EncodeToPNG() => image;
        public byte[] EncodeToJPG() => image;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// Keeps only the texture; the rect and pivot are dropped.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Material(Shader shader) { }
        public Texture mainTexture { get; set; }
    }
}
