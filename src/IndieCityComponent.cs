/*
 * Empty class with a parameterless constructor and no state.
 */
using Microsoft.Xna.Framework;

namespace CuteThingsDyingViolently
{
    public class IndieCityComponent
    {
        public IndieCityComponent()
        {
        }
    }
}
