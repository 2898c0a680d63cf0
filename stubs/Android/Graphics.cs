// Stand-in of the Android platform (Android.Graphics) for running the app here: bitmaps know
// their size from the PNG/JPEG header, typefaces come from the app's Assets folder.
using System;
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public class Bitmap
    {
        public enum CompressFormat { Jpeg, Png }

        readonly byte[] encoded;

        public Bitmap(int width, int height, byte[] encoded = null)
        {
            Width = width;
            Height = height;
            this.encoded = encoded;
        }

        public int Width { get; }
        public int Height { get; }

        // Writes the image bytes it was decoded from; a bitmap made from nothing has none to write.
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (encoded == null)
            {
                return false;
            }
            // Format and quality are ignored here: the original bytes are written as they are,
            // where Android encodes the pixels in the asked format.
            stream.Write(encoded, 0, encoded.Length);
            return true;
        }
    }

    public static class BitmapFactory
    {
        // Reads the size from a PNG (IHDR) or JPEG (SOF) header; other bytes give null, as on Android.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            // Bad bounds give null here, where Android throws ArrayIndexOutOfBoundsException.
            if (data == null || offset < 0 || length < 0 || offset + length > data.Length)
            {
                return null;
            }
            var b = new byte[length];
            Array.Copy(data, offset, b, 0, length);
            int w, h;
            // GIF, WebP and BMP data also give null here, though Android decodes them.
            if (ReadPng(b, out w, out h) || ReadJpeg(b, out w, out h))
            {
                return w > 0 && h > 0 ? new Bitmap(w, h, b) : null;
            }
            return null;
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            var b = ms.ToArray();
            return DecodeByteArray(b, 0, b.Length);
        }

        static int Be16(byte[] b, int i) => (b[i] << 8) | b[i + 1];
        static int Be32(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];

        static bool ReadPng(byte[] b, out int w, out int h)
        {
            w = h = 0;
            byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (b.Length < 24 || b[12] != 'I' || b[13] != 'H' || b[14] != 'D' || b[15] != 'R')
            {
                return false;
            }
            for (int i = 0; i < 8; i++)
            {
                if (b[i] != sig[i])
                {
                    return false;
                }
            }
            w = Be32(b, 16);
            h = Be32(b, 20);
            return true;
        }

        static bool ReadJpeg(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8)
            {
                return false;
            }
            int i = 2;
            while (i + 3 < b.Length)
            {
                if (b[i] != 0xFF)
                {
                    return false;
                }
                int m = b[i + 1];
                if (m == 0xFF)
                {
                    i++;
                    continue;
                }
                if (m == 0x01 || (m >= 0xD0 && m <= 0xD7))
                {
                    i += 2;
                    continue;
                }
                if (m == 0xD9 || m == 0xDA)
                {
                    return false;
                }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    if (i + 8 >= b.Length)
                    {
                        return false;
                    }
                    h = Be16(b, i + 5);
                    w = Be16(b, i + 7);
                    return true;
                }
                i += 2 + Be16(b, i + 2);
            }
            return false;
        }
    }

    [Flags]
    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface
    {
        Typeface(string name, TypefaceStyle style)
        {
            Name = name;
            Style = style;
        }

        public static readonly Typeface Default = new Typeface("sans-serif", TypefaceStyle.Normal);

        // The family name, or the asset path for a font loaded from the app's assets.
        public string Name { get; }
        public TypefaceStyle Style { get; }

        public static Typeface Create(Typeface family, TypefaceStyle style)
        {
            return new Typeface((family ?? Default).Name, style);
        }

        // Fonts are read from the Assets folder next to the app, where the build copies them.
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            var file = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", path);
            // A missing font throws FileNotFoundException here, where Android throws a
            // RuntimeException.
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("Font asset not found " + path, file);
            }
            return new Typeface(path, TypefaceStyle.Normal);
        }
    }

    public struct Color
    {
        public Color(int argb)
        {
            A = (byte)(argb >> 24);
            R = (byte)(argb >> 16);
            G = (byte)(argb >> 8);
            B = (byte)argb;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Cyan => new Color(unchecked((int)0xFF00FFFF));

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        // Accepts #RRGGBB and #AARRGGBB, as Android does.
        public static Color ParseColor(string colorString)
        {
            var s = colorString ?? "";
            if (s.StartsWith("#") && (s.Length == 7 || s.Length == 9))
            {
                uint v = Convert.ToUInt32(s.Substring(1), 16);
                return new Color((int)(s.Length == 7 ? v | 0xFF000000 : v));
            }
            // Named colors such as "red", which Android also accepts, throw here.
            throw new ArgumentException("Unknown color");
        }

        public override string ToString() => "#" + ToArgb().ToString("X8");
    }

    public class Paint
    {
        public Typeface Typeface { get; set; }
        public bool FakeBoldText { get; set; }
        public float TextSkewX { get; set; }

        public Typeface SetTypeface(Typeface typeface)
        {
            Typeface = typeface;
            return typeface;
        }
    }
}

namespace Android.Graphics.Drawables
{
    // The app only imports this namespace.
    public abstract class Drawable
    {
    }
}
