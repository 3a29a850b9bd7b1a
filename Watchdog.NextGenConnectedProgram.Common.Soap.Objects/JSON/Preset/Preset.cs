/*
 * Data shapes for a JSON reply carrying an error code, error text and a list of id and name pairs.
 */
using System.Collections.Generic;

namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.JSON.Preset
{
    public class Reply
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Presets
    {
        public string error { get; set; }
        public string errorString { get; set; }
        public List<Reply> reply { get; set; }
    }
}
