namespace Jalvitor.OrgChart.Styling
{
    /// <summary>
    /// The chart skins that can be chosen.
    /// </summary>
    public enum Skins
    {
        Black,
        Bootstrap,
        Default,
        Glow,
        Metro,
        MetroTouch,
        Office2007,
        Office2010Black,
        Office2010Blue,
        Office2010Silver,
        Outlook,
        Silk,
        Simple,
        Sunset,
        Telerik,
        Vista,
        Web20,
        WebBlue,
        Windows7
    }
}
