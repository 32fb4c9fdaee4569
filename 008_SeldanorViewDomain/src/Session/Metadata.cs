using System.Collections.Generic;

namespace Seldanor.View.Domain.Session
{
    /// <summary>
    /// A named piece of information about a measurement, a value or a device, with nested items.
    /// </summary>
    public class Metadata
    {
        public string Name { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
        public string Key { get; set; } = string.Empty;
        public List<Metadata> Data { get; } = new List<Metadata>();
    }
}
