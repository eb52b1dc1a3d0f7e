namespace CuteThingsDyingViolently
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (CTMain game = new CTMain())
            {
                game.Run();
            }
        }
    }
#endif
}
