/*
 * Loads and saves objects under the platform's external save path. The subfolder, extension,
 * storage format and current version all come from the IW_PersistenceSettingsAttribute on the
 * object's type, and that lookup is cached per type. Load returns a fresh object stamped with the
 * current version when no file exists. Otherwise it reads protobuf or JSON, upgrades the object
 * one version at a time through UpdateTo, and saves it back if it was upgraded or if PostLoad asks
 * for a resave. Save builds the same file name as Load, so a save followed by a load with equal
 * name and path arguments reaches the same file.
 */
using Impeller;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace IroncladWar
{
    public static class IW_Persistence
    {
        /// <summary>
        /// Each type's settings are looked up once. A type without the attribute caches null, and
        /// that null is then passed on to GetFilename.
        /// </summary>
        static readonly Dictionary<Type, IW_PersistenceSettingsAttribute> Info
            = new Dictionary<Type, IW_PersistenceSettingsAttribute>();

        static string GetFilename(string name, IW_PersistenceSettingsAttribute settings, string path = null)
        {
            name = name ?? settings.SingletonFilename;
            var suggestedPath = settings.Path != null || path != null 
                ? settings.Path != null
                    ? path != null
                        ? UnityUtilities.CombinePaths(settings.Path, path, name.MakeFilename()) // Both
                        : UnityUtilities.CombinePaths(settings.Path, name.MakeFilename()) // Just settings.Path
                    : UnityUtilities.CombinePaths(path, name.MakeFilename()) // Just path
                : name.MakeFilename(); // Neither
            var fullPath = UnityUtilities.CombinePaths(Global.Platform.ExternalSavePath, suggestedPath);
            // ChangeExtension replaces whatever extension MakeFilename produced with the
            // configured one. A null Extension removes the extension entirely.
            return Path.ChangeExtension(fullPath, settings.Extension);
        }

        static IW_PersistenceSettingsAttribute GetSettings(Type type)
        {
            IW_PersistenceSettingsAttribute settings;
            if (!Info.TryGetValue(type, out settings)) {
                // Passing inherit as true lets an attribute declared on a base class apply to
                // derived types. FirstOrDefault yields null when the type has no attribute.
                settings = (IW_PersistenceSettingsAttribute) ((MemberInfo)type).GetCustomAttributes(typeof(IW_PersistenceSettingsAttribute), true).FirstOrDefault();
                Info[type] = settings;
            }
            return settings;
        }

        public static string GetFullPath<T>(string name = null, string path = null)
        {
            var settings = GetSettings(typeof(T));
            return GetFilename(name, settings, path);
        }

        public static T Load<T>(string name = null, string path = null)
            where T : IW_IPersistent, new()
        {
            var settings = GetSettings(typeof(T));
            var filename = GetFilename(name, settings, path);
            // When no file exists, the returned object is never written to disk here. It only gets
            // the current version number.
            if (!File.Exists(filename)) {
                return new T {
                    Version = settings.Version
                };
            }
            T obj;
            if (settings.Format == StorageFormat.ProtoBuf) {
                using (var file = new ImpellerSerializationContext(File.OpenRead(filename))) {
                    obj = file.Read<T>();
                }
            } else {
                // not binary format, treat as JSON
                var json = File.ReadAllText(filename);
                obj = fastJSON.JSON.Instance.ToObject<T>(json);
            }
            // A version above the current one is reported by Verify.Expect. If execution
            // continues, the upgrade loop does not run for such an object.
            Verify.Expect(obj.Version >= 0 && obj.Version <= settings.Version
                , string.Format("Persisted record has unexpected version (Is: {0}, Expected: 0..{1})", obj.Version, settings.Version));
            bool mustResave = obj.Version < settings.Version;
            // UpdateTo receives the target version before Version is bumped. For example, a file
            // at version 1 with a current version of 3 calls UpdateTo(2), sets Version to 2, then
            // calls UpdateTo(3) and sets Version to 3.
            while (obj.Version < settings.Version) {
                obj.UpdateTo(obj.Version + 1);
                ++obj.Version;
            }
            // PostLoad is evaluated first, so it runs even when a resave is already required. The
            // resave uses the same name and path, which means the same file.
            if (obj.PostLoad() || mustResave) {
                IW_Persistence.Save(obj, name, path);
            }
            return obj;
        }

        public static void Save<T>(T obj, string name = null, string path = null)
            where T : IW_IPersistent
        {
            // Projection of Load.
            var settings = IW_Persistence.GetSettings(typeof(T));
            var filename = IW_Persistence.GetFilename(name, settings, path);
            // CreateDirectory builds any missing parent folders and does nothing if they already
            // exist.
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            if (settings.Format == StorageFormat.ProtoBuf) {
                using (var file = new ImpellerSerializationContext(File.Create(filename))) {
                    file.Write(obj);
                }
            } else {
                // These options are set on the shared fastJSON instance on every JSON save, so
                // they also stay in effect for other users of that instance.
                fastJSON.JSON.Instance.IndentOutput = settings.IndentJson;
                fastJSON.JSON.Instance.UseSerializerExtension = false;
                fastJSON.JSON.Instance.UsingGlobalTypes = false;
                var json = fastJSON.JSON.Instance.ToJSON(obj);
                File.WriteAllText(filename, json);
            }
        }
    }
}
