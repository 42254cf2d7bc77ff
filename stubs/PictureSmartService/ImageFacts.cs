// Part of the stand-in for the vendor's Picture Smart web service: what the service "sees" in a picture,
// computed from its bytes with Magick.NET (format, size, orientation and dominant colour).
using System;
using System.Collections.Generic;
using ImageMagick;

namespace PictureSmartService
{
    public sealed class ImageFacts
    {
        private static readonly (string Name, int R, int G, int B)[] s_colours =
        {
            ("black", 0, 0, 0), ("white", 255, 255, 255), ("grey", 128, 128, 128), ("red", 220, 20, 20),
            ("green", 30, 160, 30), ("blue", 20, 40, 220), ("yellow", 240, 230, 30), ("orange", 250, 150, 20),
            ("cyan", 30, 220, 220), ("magenta", 220, 30, 220),
        };

        public string Format { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Bytes { get; private set; }
        /// <summary>The named colour nearest to most pixels, and the share of pixels nearest to it (0..1).</summary>
        public string Colour { get; private set; }
        public double Share { get; private set; }

        public string Orientation
        {
            get { return Width > Height ? "landscape" : Width < Height ? "portrait" : "square"; }
        }

        public bool Colourless
        {
            get { return Colour == "black" || Colour == "white" || Colour == "grey"; }
        }

        /// <summary>Reads a picture; throws MagickException when the bytes are no picture.</summary>
        public static ImageFacts Read(byte[] data)
        {
            using (var image = new MagickImage(data))
            {
                byte[] rgb = Rgb(image);
                var facts = new ImageFacts { Format = image.Format.ToString().ToUpperInvariant(), Width = (int)image.Width, Height = (int)image.Height, Bytes = data.Length };
                facts.SetColour(rgb, (int)image.Width, 0, 0, (int)image.Width, (int)image.Height);
                return facts;
            }
        }

        /// <summary>Reads a screen capture with a red frame drawn round a control: the facts of what lies inside the frame
        /// (the whole picture when it has no frame).</summary>
        public static ImageFacts ReadFramed(byte[] data)
        {
            using (var image = new MagickImage(data))
            {
                int width = (int)image.Width, height = (int)image.Height;
                byte[] rgb = Rgb(image);
                int left = width, top = height, right = -1, bottom = -1;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int i = (y * width + x) * 3;
                        if (Nearest(rgb[i], rgb[i + 1], rgb[i + 2]) == "red") // JPEG darkens and blurs the thin frame
                        {
                            left = Math.Min(left, x); right = Math.Max(right, x);
                            top = Math.Min(top, y); bottom = Math.Max(bottom, y);
                        }
                    }
                }
                var facts = new ImageFacts { Format = image.Format.ToString().ToUpperInvariant(), Width = width, Height = height, Bytes = data.Length };
                if (right - left > 6 && bottom - top > 6)
                    facts.SetColour(rgb, width, left + 3, top + 3, right - 2, bottom - 2);
                else
                    facts.SetColour(rgb, width, 0, 0, width, height);
                return facts;
            }
        }

        private static byte[] Rgb(MagickImage image)
        {
            using (IPixelCollection<byte> pixels = image.GetPixels())
                return pixels.ToByteArray(PixelMapping.RGB);
        }

        private void SetColour(byte[] rgb, int stride, int left, int top, int right, int bottom)
        {
            var counts = new Dictionary<string, int>();
            int total = 0;
            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    int i = (y * stride + x) * 3;
                    string name = Nearest(rgb[i], rgb[i + 1], rgb[i + 2]);
                    counts[name] = counts.TryGetValue(name, out int n) ? n + 1 : 1;
                    total++;
                }
            }
            Colour = "grey";
            int best = 0;
            foreach (var pair in counts)
            {
                if (pair.Value > best)
                {
                    best = pair.Value;
                    Colour = pair.Key;
                }
            }
            Share = total == 0 ? 0 : (double)best / total;
        }

        private static string Nearest(int r, int g, int b)
        {
            string nearest = null;
            int distance = int.MaxValue;
            foreach (var c in s_colours)
            {
                int d = (r - c.R) * (r - c.R) + (g - c.G) * (g - c.G) + (b - c.B) * (b - c.B);
                if (d < distance)
                {
                    distance = d;
                    nearest = c.Name;
                }
            }
            return nearest;
        }
    }
}
