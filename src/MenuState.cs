namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Which level list a level was started from (CTMainMenu.menuLastActive): the campaign or trial
    /// list is 0, the special levels 1 and the custom levels 2.
    /// </summary>
    public enum MenuState
    {
        MenuSPCampaign = 0,
    }
}
