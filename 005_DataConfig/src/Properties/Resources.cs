/*
 * Gives typed access to resources embedded under ConfigGuide.Properties.Resources through one
 * ResourceManager created on first use, and looks each item up with the Culture set here.
 */
using System.Globalization;
using System.Resources;

namespace ConfigGuide.Properties
{
    /// <summary>
    /// The program's resources (Resources.resx, embedded as ConfigGuide.Properties.Resources.resources).
    /// Not static or sealed: ResourcesExtension derives from it.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal Resources()
        {
        }

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("ConfigGuide.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Null by default, in which case lookups use the current UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static System.Drawing.Bitmap _2
        {
            // The cast throws if the _2 resource is not a Bitmap.
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("_2", Culture); }
        }
    }
}
