/*
 * Gives typed access to the assembly's embedded resources: three session schema strings and the
 * base unit's light icon.
 */
using System.Drawing;
using System.IO;
using System.Resources;

namespace Seldanor.View.Domain.Properties
{
    /// <summary>
    /// The domain's resources: the session file schemas and the base unit's light icon.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The base name must match the embedded resource name, or every lookup fails.
        /// </summary>
        private static readonly ResourceManager resourceManager =
            new ResourceManager("Seldanor.View.Domain.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// GetString returns null when the name is absent.
        /// </summary>
        internal static string Session_v0 => resourceManager.GetString(nameof(Session_v0));
        internal static string Session_v1 => resourceManager.GetString(nameof(Session_v1));
        internal static string Session_v2 => resourceManager.GetString(nameof(Session_v2));

        /// <summary>
        /// Each read decodes a new Bitmap from the stored bytes, and the caller owns and disposes
        /// it.
        /// </summary>
        internal static Bitmap ic_baseunit_light =>
            new Bitmap(new MemoryStream((byte[])resourceManager.GetObject(nameof(ic_baseunit_light))));
    }
}
