using System;
using Microsoft.Xna.Framework;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// The push area of fan.
    /// </summary>
    public class FanPushZone
    {
        /// <summary>
        /// Fan associated with this push zone.
        /// </summary>
        private Fan Parent;

        /// <summary>
        /// The push zone (area with intersection logic).
        /// </summary>
        public Rectangle PushZone = new Rectangle();

        /// <summary>
        /// Wind emitter.
        /// </summary>
        public ParticleEmitter Emitter;

        /// <summary>
        /// Direction vector.
        /// </summary>
        private Vector2 Direction;

        /// <summary>
        /// Physical object currently being pushed.
        /// </summary>
        private PhysObject tempPhys;

        /// <summary>
        /// Critter currently being checked.
        /// </summary>
        private Critter crit;

        /// <summary>
        /// Vector direction force
        /// </summary>
        private Vector2 Velocity = new Vector2();

        /// <summary>
        /// Target speed. Required for cap.
        /// </summary>
        public float TargetSpeed = 96f; // Target speed to force end up at.

        /// <summary>
        /// Overcome target speed by this value.
        /// </summary>
        public float TargetSpeedModifier = 1024f; // Target speed modification. I need it to work against objects naturally with forces.

        /// <summary>
        /// Initializes a new instance of the FanPushZone class with default values.
        /// </summary>
        /// <param name="fan"></param>
        public FanPushZone(Fan fan)
        {
            Parent = fan;
            Emitter = CTMain.ParticleManager.CreateFX_WindZone(Parent);

            // Only exact 0, 90, 180 and 270 degree rotations are handled; any other angle leaves
            // the zone empty and Direction zero, so nothing is pushed.
            if (Parent.Rotation == 0f)
            {
                PushZone.X = (int)Parent.Position.X - 64;
                // Upward zone starts 64 above Position, just past the fan's edge, and spans 1024
                // up: its top is Position.Y - 1088.
                PushZone.Y = (int)Parent.Position.Y - 1088;
                PushZone.Width = 128;
                PushZone.Height = 1024;
                Direction = new Vector2(0, -1);
            }
            else if (Parent.Rotation == MathHelper.ToRadians(90f))
            {
                PushZone.X = (int)Parent.Position.X + 64;
                PushZone.Y = (int)Parent.Position.Y - 64;
                // The sideways and downward zones here are 1088 long while the upward and leftward
                // ones are 1024.
                PushZone.Width = 1088;
                PushZone.Height = 128;
                Direction = new Vector2(1, 0);
            }
            else if (Parent.Rotation == MathHelper.ToRadians(180f))
            {
                PushZone.X = (int)Parent.Position.X - 64;
                PushZone.Y = (int)Parent.Position.Y + 64;
                PushZone.Width = 128;
                PushZone.Height = 1088;
                Direction = new Vector2(0, 1);
            }
            else if (Parent.Rotation == MathHelper.ToRadians(270f))
            {
                PushZone.X = (int)Parent.Position.X - 1088;
                PushZone.Y = (int)Parent.Position.Y - 64;
                PushZone.Width = 1024;
                PushZone.Height = 128;
                Direction = new Vector2(-1, 0);
            }

            // The speed cap along the push direction, for example (0, -96) for an upward fan.
            Velocity = Direction * TargetSpeed;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="level"></param>
        public void Update(GameTime gameTime, Level level)
        {
            if (!Parent.Enabled)
            {
                Emitter.eEmitting = false; // No wind if fan is off.
                return; // This next IF is redundant, so just end here.
            }

            Emitter.eEmitting = true; // Start wind

            // Iterates the current level from CTIngame, not the level passed in.
            foreach (LevelObject lvlobj in CTIngame.LevelCurrent.ListAllObjects)
            {
                // Targets and captured objects are never pushed.
                if (lvlobj.IsPhysical && lvlobj.Type != typeof(Target) && !lvlobj.Captured)
                {
                    tempPhys = (PhysObject)lvlobj;

                    if (lvlobj.Type == typeof(Critter))
                        crit = (Critter)lvlobj;

                    // Living critters are skipped; only dead critters and other physical objects
                    // are pushed.
                    if (lvlobj.Type != typeof(Critter) || lvlobj.Type == typeof(Critter) && crit.Dead) // I don't dislike it, I just don't want it pushing living critters.
                    { 
                        if (lvlobj.BoundingRectangle.Intersects(PushZone))
                        {
                            // Objects are only sped up toward the cap and never slowed. A downward
                            // fan has no branch here, so it never pushes objects.
                            if (Direction.Y < 0f)
                            {
                                if (tempPhys.Velocity.Y > Velocity.Y) // Vertical / upward cap
                                    tempPhys.Velocity.Y += TargetSpeedModifier * Math.Sign(Direction.Y) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                            }

                            if (Direction.X < 0f) // Leftward cap
                            {
                                if (tempPhys.Velocity.X > Velocity.X)
                                    tempPhys.Velocity.X += TargetSpeedModifier * Math.Sign(Direction.X) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                            }
                            if (Direction.X > 0f) // Rightward cap
                            {
                                if (tempPhys.Velocity.X < Velocity.X)
                                    tempPhys.Velocity.X += TargetSpeedModifier * Math.Sign(Direction.X) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                            }
                        }
                    }
                }
            }

            // Bubbles are steered toward the cap from both sides, so unlike objects they are also
            // slowed down when moving faster than the wind.
            foreach (Bubble b in BubbleManager.Bubbles)
            {
                if (b.BoundingRectangle.Intersects(PushZone))
                {
                    if (Direction.Y < 0f)
                    {
                        if (b.Velocity.Y > Velocity.Y) // Vertical / upward cap
                            b.Velocity.Y += TargetSpeedModifier * Math.Sign(Direction.Y) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                        if (b.Velocity.Y < Velocity.Y)
                            b.Velocity.Y -= TargetSpeedModifier * Math.Sign(Direction.Y) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    }
                    if (Direction.X < 0f) // Leftward cap
                    {
                        if (b.Velocity.X > Velocity.X)
                            b.Velocity.X += TargetSpeedModifier * Math.Sign(Direction.X) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                        if (b.Velocity.X < Velocity.X)
                            b.Velocity.X -= TargetSpeedModifier * Math.Sign(Direction.X) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    }
                    if (Direction.X > 0f) // Rightward cap
                    {
                        if (b.Velocity.X > Velocity.X)
                            b.Velocity.X -= TargetSpeedModifier * Math.Sign(Direction.X) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                        if (b.Velocity.X < Velocity.X)
                            b.Velocity.X += TargetSpeedModifier * Math.Sign(Direction.X) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    }
                    if (Direction.Y > 0f) // Downward cap
                    {
                        if (b.Velocity.Y > Velocity.Y)
                            b.Velocity.Y -= TargetSpeedModifier * Math.Sign(Direction.Y) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                        if (b.Velocity.Y < Velocity.Y)
                            b.Velocity.Y += TargetSpeedModifier * Math.Sign(Direction.Y) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    }
                }
            }
            
        }
    }
}
