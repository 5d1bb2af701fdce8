using System;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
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
            return new PropertyGrid
            {
                Dock = DockStyle.Fill,
                ToolbarVisible = false,
                PropertySort = PropertySort.NoSort,
                SelectedObject = Category == null ? (object)Settings : new CategoryView(this)
            };
        }

        /// <summary>
        /// The settings as the grid sees them, with the page's category only (under Mono the grid
        /// leaves its own BrowsableAttributes filter unused).
        /// </summary>
        private class CategoryView : CustomTypeDescriptor
        {
            private readonly OptionsPage page;

            public CategoryView(OptionsPage page) : base(TypeDescriptor.GetProvider(page.Settings).GetTypeDescriptor(page.Settings))
            {
                this.page = page;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return GetProperties(null);
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return new PropertyDescriptorCollection(base.GetProperties(attributes).Cast<PropertyDescriptor>()
                    .Where(property => property.Category == page.Category).ToArray());
            }

            public override object GetPropertyOwner(PropertyDescriptor property)
            {
                return page.Settings;
            }
        }
    }
}
