/*
 * Writes and reads save records with BinaryFormatter, as files named by the caller plus the
 * .stratera extension under the app's persistent data folder. Save writes to a saves subfolder and
 * SaveAsSystem to a system subfolder; each creates the folder if needed and replaces any existing
 * file. Load looks in the system folder first, then in saves. It returns null when neither file
 * exists or the content cannot be read as T. A binder limits which types deserialization may
 * create.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SaveSystem.DataTypes;
using UnityEngine;

namespace SaveSystem
{
    public static class SerializeManager<T>
    where T : SaveData
    {
        /// <summary>
        /// A generic class has its static fields once per closed type, so each T builds these paths
        /// on first use.
        /// </summary>
        private static readonly string SaveLocation = Application.persistentDataPath + "/saves";
        private static readonly string SystemLocation = Application.persistentDataPath + "/system";
        private const string EXTENSION = ".stratera";
        
        public static void Save(string saveName, T saveData)
        {
            string location = SaveLocation;
            var formatter = new BinaryFormatter();

            if(!Directory.Exists(location))
                Directory.CreateDirectory(location);
            
            // File.Create truncates any existing file of that name, so each save fully replaces
            // the previous one.
            FileStream fileStream = File.Create($"{location}/{saveName}{EXTENSION}");
            formatter.Serialize(fileStream, saveData);
            fileStream.Close();
        }
        
        public static void SaveAsSystem(string saveName, T saveData)
        {
            string location = SystemLocation;
            var formatter = new BinaryFormatter();

            if(!Directory.Exists(location))
                Directory.CreateDirectory(location);
            
            FileStream fileStream = File.Create($"{location}/{saveName}{EXTENSION}");
            formatter.Serialize(fileStream, saveData);
            fileStream.Close();
        }

        public static T Load(string saveName)
        {
            string location = SaveLocation;
            
            // When both folders hold the name, the system copy wins.
            if (File.Exists($"{SystemLocation}/{saveName}{EXTENSION}"))
                location = SystemLocation;
            else if (!File.Exists($"{SaveLocation}/{saveName}{EXTENSION}")) return null;
            
            var formatter = new BinaryFormatter { Binder = new SaveDataBinder() };
            var stream = File.Open($"{location}/{saveName}{EXTENSION}", FileMode.Open);
            
            try
            {
                // The as cast gives null when the stored root is a different SaveData type.
                var saveData = formatter.Deserialize(stream) as T;
                stream.Close();
                return saveData;
            }
            catch
            {
                // Any read failure, including a type the binder rejects, ends here and returns the
                // same null as a missing file.
                Debug.LogError("Kayıt bulunamadı!");
                stream.Close();
                return null;
            }
        }

        private sealed class SaveDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Names that fail to resolve give null and are rejected like disallowed types,
                // which aborts deserialization.
                var type = Type.GetType($"{typeName}, {assemblyName}");
                if (type == null || !IsAllowed(type))
                    throw new SerializationException($"Type not allowed in save data: {typeName}");
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, recursively, so int[][] passes.
                if (type.IsArray) return IsAllowed(type.GetElementType());
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) ||
                    type.Assembly == typeof(T).Assembly) return true;
                // Generic types pass only from System.Collections.Generic and only when every type
                // argument passes. For example, List<CardData> is allowed because CardData is in
                // T's assembly, while System.DateTime fails every test.
                return type.IsGenericType && type.Namespace == "System.Collections.Generic" &&
                       type.GetGenericArguments().All(IsAllowed);
            }
        }
    }
}
