/*
 * Name: Properties.cs
 * Purpose: Reads the key=value lines of the properties file.
 */

using System;
using System.Collections.Generic;
using System.IO;

namespace ParticleFramework.Data
{
    class Properties
    {
        private Dictionary<string, string> values = new Dictionary<string, string>();

        public bool Load(string path)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(path);
            }
            catch (Exception e)
            {
                Console.WriteLine("Unable to read the properties file " + path + ": " + e.Message);
                return false;
            }
            // Clearing first makes a second Load drop keys that the new file no longer has.
            values.Clear();
            foreach (string line in lines)
            {
                // The split is at the first '=', so a value may itself contain '='; a line with no
                // '=' or one that starts with '=' is skipped, a repeated key keeps its last value,
                // and "db.pass=" stores an empty string.
                int split = line.IndexOf('=');
                if (split > 0)
                    values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }
            return true;
        }

        public string Get(string key)
        {
            string value;
            // A missing key gives null, not an empty string.
            return values.TryGetValue(key, out value) ? value : null;
        }
    }
}
