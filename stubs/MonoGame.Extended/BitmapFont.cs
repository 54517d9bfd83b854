// A small replacement of MonoGame.Extended, which no package registry serves,
// written from this game's calls: BitmapFont.FromFile, MeasureString and SpriteBatch.DrawString.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Cyotek.Drawing.BitmapFont;

namespace MonoGame.Extended.BitmapFonts
{
    public sealed class BitmapFontGlyph
    {
        public Texture2D Texture;
        public Rectangle Source;
        public int XOffset;
        public int YOffset;
        public int XAdvance;
    }

    public class BitmapFont
    {
        private readonly Dictionary<char, BitmapFontGlyph> _glyphs;
        private readonly Dictionary<(char, char), int> _kernings;

        public int LineHeight { get; }

        private BitmapFont(int lineHeight, Dictionary<char, BitmapFontGlyph> glyphs, Dictionary<(char, char), int> kernings)
        {
            LineHeight = lineHeight;
            _glyphs = glyphs;
            _kernings = kernings;
        }

        public static BitmapFont FromFile(GraphicsDevice graphicsDevice, string path)
        {
            var font = BitmapFontLoader.LoadFontFromFile(path);
            string folder = Path.GetDirectoryName(Path.GetFullPath(path)) ?? ".";

            var pages = new Texture2D[font.Pages.Length];
            foreach (var page in font.Pages)
            {
                string file = Path.Combine(folder, Path.GetFileName(page.FileName));
                pages[page.Id] = Texture2D.FromFile(graphicsDevice, file, DefaultColorProcessors.PremultiplyAlpha);
            }

            var glyphs = new Dictionary<char, BitmapFontGlyph>();
            foreach (var pair in font.Characters)
            {
                var c = pair.Value;
                glyphs[pair.Key] = new BitmapFontGlyph
                {
                    Texture = pages[c.TexturePage],
                    Source = new Rectangle(c.X, c.Y, c.Width, c.Height),
                    XOffset = c.XOffset,
                    YOffset = c.YOffset,
                    XAdvance = c.XAdvance,
                };
            }

            var kernings = new Dictionary<(char, char), int>();
            if (font.Kernings != null)
                foreach (var k in font.Kernings.Keys)
                    kernings[(k.FirstCharacter, k.SecondCharacter)] = k.Amount;

            return new BitmapFont(font.LineHeight, glyphs, kernings);
        }

        public BitmapFontGlyph GetGlyph(char character)
            => _glyphs.TryGetValue(character, out var glyph) ? glyph : null;

        public int GetKerning(char previous, char current)
            => _kernings.TryGetValue((previous, current), out int amount) ? amount : 0;

        public Size2 MeasureString(string text)
        {
            if (string.IsNullOrEmpty(text)) return new Size2(0);
            float widest = 0, width = 0;
            char previous = '\0';
            foreach (char ch in text)
            {
                if (ch == '\r') continue;
                if (ch == '\n')
                {
                    widest = Math.Max(widest, width);
                    width = 0;
                    previous = '\0';
                    continue;
                }
                var glyph = GetGlyph(ch);
                if (glyph == null) continue;
                if (previous != '\0') width += GetKerning(previous, ch);
                width += glyph.XAdvance;
                previous = ch;
            }
            widest = Math.Max(widest, width);
            return new Size2(widest);
        }

        internal void Layout(string text, Action<BitmapFontGlyph, Vector2> draw)
        {
            if (string.IsNullOrEmpty(text)) return;
            float x = 0, y = 0;
            char previous = '\0';
            foreach (char ch in text)
            {
                if (ch == '\r') continue;
                if (ch == '\n')
                {
                    x = 0;
                    y += LineHeight;
                    previous = '\0';
                    continue;
                }
                var glyph = GetGlyph(ch);
                if (glyph == null) continue;
                if (previous != '\0') x += GetKerning(previous, ch);
                if (glyph.Source.Width > 0 && glyph.Source.Height > 0)
                    draw(glyph, new Vector2(x + glyph.XOffset, y + glyph.YOffset));
                x += glyph.XAdvance;
                previous = ch;
            }
        }
    }

    public static class BitmapFontExtensions
    {
        public static void DrawString(this SpriteBatch spriteBatch, BitmapFont font, string text,
            Vector2 position, Color color)
        {
            DrawString(spriteBatch, font, text, position, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }

        public static void DrawString(this SpriteBatch spriteBatch, BitmapFont font, string text,
            Vector2 position, Color color, float rotation, Vector2 origin, float scale,
            SpriteEffects effect, float layerDepth)
        {
            float cos = (float)Math.Cos(rotation), sin = (float)Math.Sin(rotation);
            font.Layout(text, (glyph, offset) =>
            {
                // offset relative to origin, scaled, then rotated about position
                Vector2 local = (offset - origin) * scale;
                Vector2 at = position + new Vector2(local.X * cos - local.Y * sin, local.X * sin + local.Y * cos);
                spriteBatch.Draw(glyph.Texture, at, glyph.Source, color, rotation, Vector2.Zero,
                    scale, effect, layerDepth);
            });
        }
    }
}
