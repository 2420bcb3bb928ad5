/*
 * Gives typed access to bitmaps embedded in the assembly. Each property looks up its picture by
 * name through one shared ResourceManager and casts the result to Bitmap.
 */
using System.Drawing;
using System.Resources;

namespace Vizier_XML.Properties
{
    /// <summary>
    /// The program's pictures, from Properties/Resources.resx.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The base name must match the embedded resource's full name, namespace plus Resources.
        /// Otherwise every lookup throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager("Vizier_XML.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Each read calls GetObject again. A name that is absent from the resource set gives null,
        /// and the cast keeps it null.
        /// </summary>
        internal static Bitmap splash_vizier { get { return (Bitmap)ResourceManager.GetObject("splash_vizier"); } }
        internal static Bitmap back_small_disabled { get { return (Bitmap)ResourceManager.GetObject("back_small_disabled"); } }
        internal static Bitmap back_small_enabled { get { return (Bitmap)ResourceManager.GetObject("back_small_enabled"); } }
        internal static Bitmap back_small_hover { get { return (Bitmap)ResourceManager.GetObject("back_small_hover"); } }
        internal static Bitmap XL_Tribal_2 { get { return (Bitmap)ResourceManager.GetObject("XL_Tribal_2"); } }
        internal static Bitmap test_logo_3 { get { return (Bitmap)ResourceManager.GetObject("test_logo_3"); } }
    }
}
