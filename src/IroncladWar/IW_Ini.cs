/*
 * Holds key/value settings in a dictionary and converts them to and from a plain "key = value"
 * text form. ReadFromString splits the text on newlines and on the first '=' of each line,
 * trimming both sides. WriteToString writes one line per key, with keys sorted. The file methods
 * wrap these two with File I/O, and a missing file gives an empty set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Impeller;

namespace IroncladWar
{
    public sealed class IW_Ini
    {
        private readonly Dictionary<string, string> entries;

        public IW_Ini(Dictionary<string, string> entries) { this.entries = entries; }

        public Maybe<string> Get(string key)
        {
            return this.entries.Get(key);
        }

        public Maybe<T> GetParsed<T>(TryParseDelegate<T> tryParse, string key)
        {
            string entryString;
            T value;
            // Returns Nothing both when the key is absent and when tryParse rejects the stored
            // text, so a caller cannot tell the two cases apart.
            if (this.entries.TryGetValue(key, out entryString) && tryParse(entryString, out value))
            {
                return Maybe.Just(value);
            }
            return Maybe.Nothing;
        }

        public string WriteToString()
        {
            var l = new List<String>();
            var keys = new List<String>();
            keys.AddRange(this.entries.Keys);
            // Sorting the keys makes the output order stable, whatever order the dictionary holds
            // them in.
            keys.Sort();
            foreach (var key in keys)
            {
                l.Add(String.Format("{0} = {1}", key, this.entries[key]));
            }
            return String.Join(Environment.NewLine, l.ToArray());
        }

        public void WriteToFile(string filename)
        {
            File.WriteAllText(filename, this.WriteToString());
        }

        public static IW_Ini ReadFromString(string contents)
        {
            var dict = new Dictionary<string, string>();
            // Lines are split on '\n' only; a trailing '\r' from Windows line endings stays on the
            // line until Trim below removes it.
            var lines = contents.Split(new[] { '\n' });
            foreach (var line in lines)
            {
                // A limit of 2 keeps any further '=' inside the value: "a = b=c" gives key "a" and
                // value "b=c". A line with no '=' yields one segment and is skipped.
                var segments = line.Split(new[] { '=' }, 2);
                if (segments.Length == 2)
                {
                    // Dictionary.Add throws on a duplicate key, so a key that appears twice in the
                    // text makes the whole read throw.
                    dict.Add(segments[0].Trim(), segments[1].Trim());
                }
            }
            return new IW_Ini(dict);
        }

        public static IW_Ini ReadFromFile(string filename)
        {
            if (!File.Exists(filename))
            {
                return new IW_Ini(new Dictionary<string, string>());
            }
            var contents = File.ReadAllText(filename);
            return ReadFromString(contents);
        }
    }
}
