/*
 * Keeps an oil-spray particle emitter aimed for one player. On each update it sets the emitter's
 * velocity from that player's CTIngame.fArrowScale times 1100. It schedules its own removal once
 * the emitter is scheduled for removal.
 */
using Microsoft.Xna.Framework;

namespace CuteThingsDyingViolently
{
    public class puOilspray : LevelObject
    {
        private int player;
        public ParticleEmitter Emitter;

        public puOilspray(int p)
        {
            this.Visible = false;
            this.CollisionRules = CollisionRules.Intangible;
            this.Emitter = CTMain.ParticleManager.CreateFX_PowerupOilSpray(p);
            // Uses the same 1100 scaling that the thrown powerups apply to their direction.
            this.Emitter.pVelocity = CTIngame.fArrowScale[p] * 1100;
            player = p;
            CTMain.Audio.PlaySound(SoundType.OilBubbles);
            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }

        public override void Update(Level level, GameTime gameTime)
        {
            if (this.Emitter != null)
            {
                this.Emitter.pVelocity = CTIngame.fArrowScale[player] * 1100;
            }

            if (this.Emitter.ScheduleRemoval == true || this.Emitter == null)
            {
                this.ScheduleRemoval = true;
            }
        }
    }
}
