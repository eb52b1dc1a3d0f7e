/*
 * Steps a source rectangle along one row of a sprite sheet over time, so its frames play in
 * sequence. A Play overload starts it, Update advances it while Active, and Stop halts it; the
 * public animationFrame holds the current cell. Elapsed time in frameTimer decides the frame, so
 * the Play overloads pick a start frame by setting it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace CuteThingsDyingViolently
{
    public class Animation
    {
        public Rectangle animationFrame;
        public bool Active;
        private int Framerate;
        private int FramesNumber;
        private int YPosition;
        private float frameTimer;

        private Texture2D texture;
        private Animation revertAnim;

        private int PlayCount;
        private int cycles;

        /// <summary>
        /// Active starts false, so Update does nothing until a Play overload is called.
        /// </summary>
        public Animation(Rectangle animFrame, Texture2D tex, int framerate, int numframes, int ypos)
        {
            this.frameTimer = 0;
            this.animationFrame = animFrame;
            this.Framerate = framerate;
            this.FramesNumber = numframes;
            this.YPosition = ypos;
            this.texture = tex;
        }

        public void Update(GameTime gameTime)
        {
            if (!Active)
            {
                return;
            }
            frameTimer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;

            // calculate the frame position
            animationFrame.Y = this.YPosition;
            // The frame index is frameTimer times Framerate, truncated: with Framerate 10 and
            // frameTimer 0.25 the index is 2, so X is twice the frame width.
            animationFrame.X = (int)(frameTimer / (1f / Framerate)) * animationFrame.Width;

            // if we're at the end of the animation, start over
            if (animationFrame.X >= (animationFrame.Width * FramesNumber) || animationFrame.X >= texture.Width)
            {
                // The wrap also triggers once X reaches the texture's width, so a FramesNumber
                // larger than the sheet never selects cells past its edge.
                cycles++;
                // A PlayCount of 0 counts cycles without limit; once cycles passes PlayCount both
                // reset, this animation stops and the revert animation, if any, plays.
                if (PlayCount > 0 && cycles > PlayCount)
                {
                    cycles = 0;
                    PlayCount = 0;
                    Active = false;
                    if (revertAnim != null)
                    {
                        revertAnim.Play();
                    }
                }
                animationFrame.X = 0;
                frameTimer = 0;
            }
        }

        public void Play()
        {
            frameTimer = 0f;
            Active = true;
        }

        public void Play(bool StartWithRandomFrame)
        {
            int StartFrame = 0;
            if (StartWithRandomFrame && CTMain.GameState != GameState.LevelEditor)
            {
                StartFrame = CTIngame.Random.Next(0, FramesNumber);
            }
            // Dividing by Framerate reverses the formula in Update, so the next Update shows
            // StartFrame; Next excludes FramesNumber, keeping the pick within the frames.
            frameTimer = (float)StartFrame / (float)Framerate;
            Active = true;
        }

        public void Play(int Playcount, Animation RevertAnimation)
        {
            revertAnim = RevertAnimation;
            PlayCount = Playcount;
            frameTimer = 0f;
            Active = true;
        }

        public void Stop()
        {
            Active = false;
        }
    }
}
