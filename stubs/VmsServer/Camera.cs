// Small replacement of the video management server, written for this project's tests and example.
// Camera list, read from a text file with one camera a line.
using System;
using System.Collections.Generic;
using System.IO;

namespace VmsServer
{
    public class Camera
    {
        public string Id;
        public string ParentId;
        public string Name;
        public string Model;
        public string Status;
        public List<KeyValuePair<string, string>> Presets = new List<KeyValuePair<string, string>>();

        public bool IsPtz => Presets.Count > 0;

        public static List<Camera> Load(string path)
        {
            return Parse(File.ReadAllLines(path));
        }

        // Line format: id;parentId;name;model;status;presets, presets as id=name pairs split by '|'.
        // '#' starts a comment; blank lines are skipped.
        public static List<Camera> Parse(IEnumerable<string> lines)
        {
            var cameras = new List<Camera>();
            foreach (var raw in lines)
            {
                var line = raw;
                var hash = line.IndexOf('#');
                if (hash >= 0)
                {
                    line = line.Substring(0, hash);
                }
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                var parts = line.Split(';');
                if (parts.Length < 5)
                {
                    throw new FormatException("camera line needs at least 5 fields: " + raw);
                }
                var camera = new Camera
                {
                    Id = parts[0].Trim(),
                    ParentId = parts[1].Trim(),
                    Name = parts[2].Trim(),
                    Model = parts[3].Trim(),
                    Status = parts[4].Trim(),
                };
                if (parts.Length > 5)
                {
                    foreach (var pair in parts[5].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var eq = pair.IndexOf('=');
                        var id = eq < 0 ? pair : pair.Substring(0, eq);
                        var name = eq < 0 ? "" : pair.Substring(eq + 1);
                        camera.Presets.Add(new KeyValuePair<string, string>(id.Trim(), name.Trim()));
                    }
                }
                cameras.Add(camera);
            }
            return cameras;
        }

        // Ids are compared without braces and case, since callers sometimes strip the braces.
        public static string NormalizeId(string id)
        {
            return (id ?? "").Trim().Trim('{', '}').Trim().ToLowerInvariant();
        }
    }
}
