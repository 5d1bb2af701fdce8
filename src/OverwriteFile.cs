/*
 * What to do when a target file already exists. It is stored as an int setting, where Ask is 0,
 * the default.
 */
using System.Windows.Forms;

namespace Mars.quariVia.PhotoProcessor.Gui
{
    public enum OverwriteFile
    {
        Ask,
        Skip,
        Replace
    }
}
