using System.ComponentModel;
using System.Configuration;
using System.Windows.Forms;

namespace Mars.Common.Options
{
    /// <summary>
    /// A page of the options dialog: the browsable values of a settings object, those of one
    /// category only when a category is given.
    /// </summary>
    public class OptionsPage
    {
        public OptionsPage(string title, ApplicationSettingsBase settings, string category = null)
        {
            Title = title;
            Settings = settings;
            Category = category;
        }

        public string Title { get; }

        public ApplicationSettingsBase Settings { get; }

        public string Category { get; }

        public Control CreateControl()
        {
            var grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, PropertySort = PropertySort.NoSort };
            if (Category != null)
            {
                grid.BrowsableAttributes = new AttributeCollection(BrowsableAttribute.Yes, new CategoryAttribute(Category));
            }
            grid.SelectedObject = Settings;
            return grid;
        }
    }
}
