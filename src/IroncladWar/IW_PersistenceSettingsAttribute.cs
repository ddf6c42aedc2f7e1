/*
 * A class-level attribute, allowed once per class, that IW_Persistence reads to learn the current
 * record version, the default file name, the subfolder, the extension, the storage format and
 * whether JSON output is indented.
 */
using System;

namespace IroncladWar
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class IW_PersistenceSettingsAttribute : Attribute
    {
        /// <summary>
        /// Version is the highest version a loaded record may have, and the target of the upgrade
        /// loop in IW_Persistence.Load.
        /// </summary>
        public int Version;
        public string SingletonFilename;
        /// <summary>
        /// A null Path is allowed. GetFilename then leaves this segment out.
        /// </summary>
        public string Path;
        public string Extension;
        public StorageFormat Format;
        public bool IndentJson;

        public IW_PersistenceSettingsAttribute(int version, string singletonFilename, string path, string extension,
            StorageFormat format, bool indentJson)
        {
            Version = version;
            SingletonFilename = singletonFilename;
            Path = path;
            Extension = extension;
            Format = format;
            IndentJson = indentJson;
        }
    }
}
