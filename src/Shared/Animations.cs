/*
 * Lightweight animated effects driven by the caller once per frame. A gold burst sends eight
 * squares outward and fades them over 0.6 seconds, a continuous effect only accumulates time, an
 * image pulses in size, and a frame animation steps through numbered sprites. Update or
 * UpdatePosition advances each effect's own clock or tick, and Draw renders from that state. The
 * shared blank texture, GamePlay._sprites and atlas texture 13 must be loaded before any Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared;
using Toy_Blast;

namespace Shared
{
    /// <summary>
    /// A burst of small squares flying out from a point; Update returns true once it is over.
    /// </summary>
    internal class MonoParticleEffect
    {
        /// <summary>
        /// Lifetime in seconds; the fade factor 1 - time/life falls from 1 to 0 over it.
        /// </summary>
        const float life = 0.6f;
        Vector2 position;
        /// <summary>
        /// Eight directions, 45 degrees apart.
        /// </summary>
        Vector2[] velocity = new Vector2[8];
        float time;

        public MonoParticleEffect(string name, Vector2 position, string image)
        {
            this.position = position;
            for (int i = 0; i < velocity.Length; i++)
            {
                float angle = MathHelper.TwoPi * i / velocity.Length;
                // Each square moves at 80 pixels per second. For i = 2 the angle is TwoPi*2/8 =
                // Pi/2, giving (0, 80), which is straight down because screen Y grows downward.
                velocity[i] = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 80f;
            }
        }

        public bool Update(float seconds)
        {
            time += seconds;
            // Returns true once the accumulated time reaches 0.6 s, for example after 36 frames at
            // 60 frames per second.
            return time >= life;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (Vector2 v in velocity)
            {
                // At time 0.3 each square is 24 pixels from the start at half opacity. The 6x6
                // square's top-left corner is the moved point, truncated to int.
                spriteBatch.Draw(GameScreen.screenManager.blank, new Rectangle((int)(position.X + v.X * time), (int)(position.Y + v.Y * time), 6, 6), Color.Gold * (1f - time / life));
            }
        }
    }
}

namespace Penguin_Rescue.Code_Files.Effects
{
    /// <summary>
    /// A continuous effect at a point; it only keeps its time.
    /// </summary>
    internal class SuperNova_Particle_Effect
    {
        public float time;

        public SuperNova_Particle_Effect(string name, Vector2 position)
        {
        }

        public void ContinuousUpdate(GameTime gameTime)
        {
            // Only accumulates elapsed seconds; nothing here reads it.
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
        }
    }
}

namespace Penguin_Rescue
{
    /// <summary>
    /// Stands in for a Spine skeleton animation (no Spine runtime is served): it draws its
    /// placeholder image, pulsing with its time.
    /// </summary>
    internal class SpineAnimation
    {
        Texture2D image;
        float time;

        public SpineAnimation(Vector2 position, string name, int animation, int skin, bool loop)
        {
            // The content path is "spine\" plus the name.
            image = GameScreen.screenManager.Content.Load<Texture2D>("spine\\" + name);
        }

        public void UpdatePosition(GameTime gameTime)
        {
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, ScreenManager screenManager, Vector2 position)
        {
            Draw(spriteBatch, position.X, position.Y);
        }

        public void Draw(SpriteBatch spriteBatch, ScreenManager screenManager, Vector2 position)
        {
            Draw(spriteBatch, position.X, position.Y);
        }

        public void Draw(SpriteBatch spriteBatch, float x, float y)
        {
            // The scale swings between 0.95 and 1.05 with a period of 2*Pi/4, about 1.57 seconds.
            float scale = 1f + 0.05f * (float)Math.Sin(time * 4f);
            // The origin is the image centre, so (x, y) is where the middle of the image lands.
            spriteBatch.Draw(image, new Vector2(x, y), null, Color.White, 0f, new Vector2(image.Width / 2, image.Height / 2), scale, SpriteEffects.None, 0f);
        }
    }

    /// <summary>
    /// A frame animation over the sprites name_0 .. name_{count-1}, a new frame every delay
    /// updates.
    /// </summary>
    internal class Xml_Animation
    {
        string name;
        int count, delay, tick;
        bool loop;
        public int frame;

        public Xml_Animation(int count, int delay, string name, bool loop, bool reverse)
        {
            this.count = count;
            this.delay = delay;
            this.name = name;
            this.loop = loop;
        }

        public void Update()
        {
            // The tick is incremented first, so the frame advances on every delay-th call. With
            // count 4 and delay 3 the frames change on ticks 3, 6, 9 and 12 to 1, 2, 3 and then 0
            // when looping. A non-looping animation stops at count-1.
            if (++tick % delay == 0 && (loop || frame < count - 1))
            {
                frame = (frame + 1) % count;
            }
        }

        public void Draw(SpriteBatch spriteBatch, float rotation, Vector2 position, float scale)
        {
            // The sprite key is the name, an underscore and the frame number, as in "coin_2".
            SpriteReader.SpriteFrame sprite = GamePlay._sprites[name + "_" + frame];
            // The frame's own atlas angle is added to the requested rotation, and the frame centre
            // is the origin.
            spriteBatch.Draw(LevelPage.Instance._textures[13], position, sprite._source, Color.White, sprite.angle + rotation, sprite.center, scale, SpriteEffects.None, 0f);
        }
    }
}
