using System.Configuration;

namespace Mars.quariVia.Core.Properties
{
    /// <summary>
    /// The user's local settings file. Mono writes a value still at its default as empty, which
    /// then reads back as empty: each value is set once before it is written.
    /// </summary>
    public class CoreSettingsProvider : LocalFileSettingsProvider
    {
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values)
        {
            foreach (SettingsPropertyValue value in values)
            {
                value.PropertyValue = value.PropertyValue;
            }
            base.SetPropertyValues(context, values);
        }
    }
}
