using Mars.quariVia.Core.Properties;

namespace Mars.quariVia.PhotoProcessor.Gui
{
    /// <summary>
    /// Keeps the program's settings in the user's local settings file.
    /// </summary>
    public class PhotoProcessorGuiSettingsProvider : CoreSettingsProvider
    {
    }
}
