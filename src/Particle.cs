using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Instances are pooled; AvailableForUse goes back to true and the particle is queued on the
    /// manager's GlobalParticleList when its emitter drops it, so fields may carry values from a
    /// previous use.
    /// </summary>
    public class Particle
    {
        //Class variables
        #region Variables

        /// <summary>
        /// Has this particle been used yet? False for preloads/unused particles.
        /// </summary>
        public bool AvailableForUse = true;
        /// <summary>
        /// The particle's name
        /// </summary>
        public string Name = "";
        /// <summary>
        /// The particle's current position
        /// </summary>
        public Vector2 Position = new Vector2();
        /// <summary>
        /// The particle's current velocity
        /// </summary>
        public Vector2 Velocity = new Vector2();
        /// <summary>
        /// The particle's current velocity, normalized between -1 and 1
        /// </summary>
        public Vector2 VelocityNormalized = new Vector2();
        /// <summary>
        /// The particle's current color
        /// </summary>
        public Color Color = new Color();
        /// <summary>
        /// The particle's texture
        /// </summary>
        public Texture2D Texture;
        /// <summary>
        /// The particle's scale from 0 to 1
        /// </summary>
        public float Scale = 1.0f;
        /// <summary>
        /// The particle's current rotation
        /// </summary>
        public float Rotation = 0.0f;
        /// <summary>
        /// A list of all level objects it collid with last (each emission is limited to only deal with 1 collision pair)
        /// </summary>
        public List<LevelObject> ColliderList = new List<LevelObject>();
        /// <summary>
        /// A sorting variable specifying how close this particle is to the previous particles autoscaled to be unique
        /// </summary>
        public float UniqueSort = 0.0f;
        /// <summary>
        /// The particle's origin
        /// </summary>
        public Vector2 Origin;
        /// <summary>
        /// The particle's scale for its collision rectangle
        /// </summary>
        public float BoundingRectangleScale = 1.0f;
        /// <summary>
        /// The particle's current lifespan
        /// </summary>
        public float LifeInSeconds = 0.0f;
        /// <summary>
        /// The particle's transparency from 0 to 1
        /// </summary>
        public float Transparency = 0.0f;
        /// <summary>
        /// Should the particle collide with LevelObjects and leave decals?
        /// </summary>
        public bool IsSolid = false;
        /// <summary>
        /// Should be remove this particle immediately or schedule it next loop?
        /// </summary>
        public bool ScheduleRemoval = false;
        /// <summary>
        /// The particle's collision rectangle
        /// </summary>
        public Rectangle BoundingRectangle;
        /// <summary>
        /// The emitter that spawned it
        /// </summary>
        public ParticleEmitter ParentEmitter;
        /// <summary>
        /// An emitter attached to this particle
        /// </summary>
        public ParticleEmitter ChildEmitter;
        /// <summary>
        /// Should possibly play an attached Fire particle along with
        /// (if type is ParticleImpactType.Fireball)
        /// </summary>
        public Fire FireAttachment;
        /// <summary>
        /// Normal of last level object bounce
        /// </summary>
        public Vector2 LastBounceNormal = Vector2.Zero;
        /// <summary>
        /// Available (deflatable) integer for bounces allowed in the X axis
        /// </summary>
        public int NumBouncesX;
        /// <summary>
        /// Available (deflatable) integer for bounces allowed in the Y axis
        /// </summary>
        public int NumBouncesY;

        /// <summary>
        /// These hold intermediate and final results of ParticleEmitter.CalculateDepth;
        /// CollisionDepth is the one the bounce code reads and changes.
        /// </summary>
        public Vector2 centerA = Vector2.Zero;
        public Vector2 centerB = Vector2.Zero;
        public Vector2 collisionDepth = Vector2.Zero;
        public Vector2 CollisionDepth = Vector2.Zero;

        #endregion

        /// <summary>
        /// The emitter argument is not stored here; ParentEmitter must be set elsewhere before the
        /// fire code reads it.
        /// </summary>
        public Particle(ParticleEmitter pE) { }
    }
}
