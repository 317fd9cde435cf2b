/*
 * Names twelve message sources, each numbered by its position starting from zero.
 */
namespace Lanlavik.Revit.LannoVik
{
    public enum MessageSender
    {
        Startup,
        Login,
        Annotator,
        IfcExport,
        Visualizer,
        Help,
        License,
        Settings,
        About,
        Guide,
        BlockUI,
        LanlavikParameters
    }
}
