// Tween targets of the game (TweenObject, TweenTexture2D), their accessors, the completion callback and their registration.
using System;
using TweenEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TweenAccesors
{
    public class TweenObject
    {
        /// <summary>
        /// A public field rather than a property, so the accessor can assign Location.Y directly on
        /// the struct.
        /// </summary>
        public Vector2 Location;
    }

    // type 1 = Location.Y, type 2 = Location.X and Location.Y
    public class TweenObjectAccessor : TweenAccessor<TweenObject>
    {
        public const int Y = 1;
        public const int XY = 2;

        /// <summary>
        /// Writes the current values into returnValues and returns how many it wrote: one for Y and
        /// two for XY.
        /// </summary>
        public int getValues(TweenObject target, int tweenType, float[] returnValues)
        {
            switch (tweenType)
            {
                case Y:
                    returnValues[0] = target.Location.Y;
                    return 1;
                case XY:
                    returnValues[0] = target.Location.X;
                    returnValues[1] = target.Location.Y;
                    return 2;
            }
            // Any tween type other than Y or XY throws.
            throw new ArgumentOutOfRangeException(nameof(tweenType));
        }

        public void setValues(TweenObject target, int tweenType, float[] newValues)
        {
            switch (tweenType)
            {
                case Y:
                    target.Location.Y = newValues[0];
                    return;
                case XY:
                    // XY replaces the whole vector, while Y leaves X unchanged.
                    target.Location = new Vector2(newValues[0], newValues[1]);
                    return;
            }
            throw new ArgumentOutOfRangeException(nameof(tweenType));
        }
    }

    /// <summary>
    /// A drawable image whose position and scale can be tweened; rotation and colour stay as they
    /// were at construction.
    /// </summary>
    public class TweenTexture2D
    {
        public Texture2D _image;
        private Vector2 _position;
        private Vector2 _scale;
        private float _rotation;   // degrees
        private Color _color;

        public TweenTexture2D(Texture2D image, Vector2 position, Vector2 scale, float rotation, Color color)
        {
            _image = image;
            _position = position;
            _scale = scale;
            _rotation = rotation;
            _color = color;
        }

        public Vector2 getPosition() { return _position; }
        public void setPosition(Vector2 position) { _position = position; }
        public Vector2 getScale() { return _scale; }
        public void setScale(float x, float y) { _scale = new Vector2(x, y); }
        public Color getColor() { return _color; }
        public float getRotation() { return _rotation; }

        // Draws the whole image centred on its middle at the position.
        public void DrawWithoutSource(SpriteBatch sb)
        {
            if (_image == null) return;
            // Rotation is stored in degrees and converted to radians here. A null image draws
            // nothing.
            sb.Draw(_image, _position, null, _color, MathHelper.ToRadians(_rotation),
                new Vector2(_image.Width / 2f, _image.Height / 2f), _scale, SpriteEffects.None, 0f);
        }
    }

    // type 1 = position X,Y; type 3 = scale X,Y
    public class TweenTexture2DAccessor : TweenAccessor<TweenTexture2D>
    {
        public const int POSITION = 1;
        /// <summary>
        /// Only types 1 and 3 are handled; any other value, including 2, throws.
        /// </summary>
        public const int SCALE = 3;

        public int getValues(TweenTexture2D target, int tweenType, float[] returnValues)
        {
            Vector2 v;
            switch (tweenType)
            {
                case POSITION: v = target.getPosition(); break;
                case SCALE: v = target.getScale(); break;
                default: throw new ArgumentOutOfRangeException(nameof(tweenType));
            }
            returnValues[0] = v.X;
            returnValues[1] = v.Y;
            // Both types yield two floats. For example, a scale of (1.5, 2) fills [1.5, 2] and
            // returns 2.
            return 2;
        }

        public void setValues(TweenTexture2D target, int tweenType, float[] newValues)
        {
            switch (tweenType)
            {
                case POSITION: target.setPosition(new Vector2(newValues[0], newValues[1])); return;
                // Scale is set per axis, so X and Y can be tweened to different targets.
                case SCALE: target.setScale(newValues[0], newValues[1]); return;
            }
            throw new ArgumentOutOfRangeException(nameof(tweenType));
        }
    }

    public class OnComlpete : TweenCallback
    {
        /// <summary>
        /// Set by any event that reaches this callback; nothing in this class resets it, so a
        /// reused instance keeps reporting true.
        /// </summary>
        public bool is_finished;

        public void onEvent(int type, BaseTween source)
        {
            is_finished = true;
        }
    }

    public static class TweenAccessors
    {
        // Call once at start, before any Tween.to on these classes.
        public static void Register()
        {
            // Maps each target class to its accessor so tweens on these types can read and write
            // values.
            Tween.registerAccessor(typeof(TweenObject), new TweenObjectAccessor());
            Tween.registerAccessor(typeof(TweenTexture2D), new TweenTexture2DAccessor());
        }
    }
}
