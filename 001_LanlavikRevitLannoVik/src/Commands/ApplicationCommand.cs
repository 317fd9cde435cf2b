namespace Lanlavik.Revit.LannoVik.Commands
{
    // Response codes of confirmations, handled by MessageBoxEventHandler.
    public static class ApplicationCommand
    {
        public const string DeletePosition = "DeletePosition";
    }
}
