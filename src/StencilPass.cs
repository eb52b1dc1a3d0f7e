/*
 * Three stencil modes: draw to the buffer, draw within it, or disable.
 */
namespace CuteThingsDyingViolently
{
    public enum StencilPass
    {
        DrawToStencilBuffer,
        DrawInStencilBuffer,
        Disable,
    }
}
