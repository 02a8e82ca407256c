/*
 * Keeps the whole save in memory: the constructor reads every section from the file, Seek selects
 * one list and resets the read position, reads and writes go through that list, and Flush rewrites
 * the entire file. Each value carries a type tag, a bool that is true for strings, so the
 * constructor and Flush must keep the same layout: the section count, then for each section its
 * key, its item count and its tagged items.
 */
using System.Collections.Generic;
using System.IO;

namespace IceEngine
{
    /// <summary>
    /// A save file of named sections, each a list of strings and ints. Seek picks a section (for
    /// writing it starts empty), Write appends to it, Flush writes every section to the file.
    /// Reading past a section's end gives the default value.
    /// </summary>
    public class BinaryStorage
    {
        readonly string path;
        readonly Dictionary<string, List<object>> sections = new Dictionary<string, List<object>>();
        List<object> section = new List<object>();
        int position;

        public BinaryStorage(string path)
        {
            this.path = path;
            // A missing file leaves no sections, so every read gives its default until something
            // is written.
            if (!File.Exists(path))
            {
                return;
            }
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                for (int count = reader.ReadInt32(); count > 0; count--)
                {
                    var values = new List<object>();
                    // A key repeated in the file keeps only its last list.
                    sections[reader.ReadString()] = values;
                    for (int items = reader.ReadInt32(); items > 0; items--)
                    {
                        values.Add(reader.ReadBoolean() ? (object)reader.ReadString() : reader.ReadInt32());
                    }
                }
            }
        }

        public void Seek(string key, bool forWrite = false)
        {
            // Writing replaces any earlier list under the key, so a section is always rewritten
            // whole.
            if (forWrite)
            {
                sections[key] = new List<object>();
            }
            if (!sections.TryGetValue(key, out section))
            {
                section = new List<object>();
            }
            position = 0;
        }

        public void Write(string value)
        {
            section.Add(value);
        }

        public void Write(int value)
        {
            section.Add(value);
        }

        public string ReadString(string defaultValue = "")
        {
            return Next() as string ?? defaultValue;
        }

        public int ReadInt()
        {
            object value = Next();
            // A string in that slot, or reading past the end, gives 0.
            return value is int ? (int)value : 0;
        }

        public void Flush()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(sections.Count);
                foreach (var pair in sections)
                {
                    writer.Write(pair.Key);
                    writer.Write(pair.Value.Count);
                    foreach (object value in pair.Value)
                    {
                        // The tag comes first so the constructor knows which reader to call for
                        // the value.
                        writer.Write(value is string);
                        if (value is string)
                        {
                            writer.Write((string)value);
                        }
                        else
                        {
                            writer.Write((int)value);
                        }
                    }
                }
            }
        }

        object Next()
        {
            // Returning null past the end is what lets both readers fall back to their defaults.
            return position < section.Count ? section[position++] : null;
        }
    }
}
