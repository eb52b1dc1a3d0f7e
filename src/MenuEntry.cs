using Microsoft.Xna.Framework;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// A mutable struct: copies are independent, so changing Position, Enabled or the bounce values
    /// on a copy taken from a list or array leaves the stored entry unchanged; write the changed
    /// copy back.
    /// </summary>
    public struct MenuEntry
    {
        #region Fields
        /// <summary>
        /// The text for this entry.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The default scale of this entry.
        /// </summary>
        public float DefaultScale { get; set; }

        /// <summary>
        /// The scale of this entry.
        /// </summary>
        public float CurrentScale { get; set; }

        /// <summary>
        /// The position of this entry.
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// The origin of this entry.
        /// </summary>
        public Vector2 Origin { get; set; }

        /// <summary>
        /// A boolean to mark whether this MenuEntry is selectable or not.
        /// </summary>
        public bool Enabled;

        /// <summary>
        /// A boolean to mark whether this MenuEntry has an special look or not.
        /// </summary>
        public bool Special;

        /// <summary>
        /// The update bounce scale.
        /// </summary>
        public float UpdateBounceAmount, BouncePosition, PrevBouncePosition;

        /// <summary>
        /// A boolean to mark whether this entry was just updated.
        /// </summary>
        public bool JustUpdated;
        #endregion

        #region Initialization
        /// <summary>
        /// Constructs a new MenuEntry with default scale of 1.0f.
        /// </summary>
        public MenuEntry(string text)
            : this()
        {
            // The ": this()" call zeroes every field first, which C# requires before
            // auto-properties can be set in a struct constructor; Position and JustUpdated
            // therefore start at zero and false here.
            Text = text;
            DefaultScale = 1.0f;
            CurrentScale = 1.0f;
            Origin = Vector2.Zero;
            Enabled = true;
            Special = false;
            UpdateBounceAmount = 0.0f;
            BouncePosition = 0.0f;
            PrevBouncePosition = 0.0f;
        }

        /// <summary>
        /// Constructs a new MenuEntry with default scale of 1.0f.
        /// </summary>
        public MenuEntry(string text, bool enabled, bool special)
            : this()
        {
            Text = text;
            DefaultScale = 1.0f;
            CurrentScale = 1.0f;
            Origin = Vector2.Zero;
            // Unlike the single-argument constructor, the caller chooses here whether the entry is
            // selectable and whether it has the special look.
            Enabled = enabled;
            Special = special;
            UpdateBounceAmount = 0.0f;
            BouncePosition = 0.0f;
            PrevBouncePosition = 0.0f;
            JustUpdated = false;
        }
        #endregion
    }
}
