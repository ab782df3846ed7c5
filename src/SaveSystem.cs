/*
 * Writes a PlayerData snapshot of the Resources object with BinaryFormatter to a fixed file under
 * Application.persistentDataPath, and reads it back. Loading passes every type name through a
 * nested binder, so the file may hold only PlayerData plus primitives, strings and primitive
 * arrays.
 */
using System;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public static class SaveSystem
{
    public static void SaveInfo(Resources resources)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        // FileMode.Create replaces any earlier save.
        FileStream stream = new FileStream(Application.persistentDataPath + "/data.obama", FileMode.Create);

        PlayerData data = new PlayerData(resources);
        formatter.Serialize(stream, data);
        stream.Close();
    }

    public static PlayerData LoadInfo()
    {
        string path = Application.persistentDataPath + "/data.obama";
        if (File.Exists(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveDataBinder();
            using FileStream stream = new FileStream(path, FileMode.Open);

            // The as cast returns null when the root object is not PlayerData, so the caller gets
            // the same result as for a missing file.
            PlayerData data = formatter.Deserialize(stream) as PlayerData;
            stream.Close();
            return data;
        }
        else
        {
            Debug.LogError("Save file does not exist");
            return null;
        }
    }

    // Only lets the save data type and plain values be read back from a save file.
    class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(PlayerData).FullName)
            {
                return typeof(PlayerData);
            }
            // The assembly name is ignored; for example, System.Int32 and System.Single[] pass,
            // while a generic list type throws.
            Type type = Type.GetType(typeName);
            if (type != null && (type.IsPrimitive || type == typeof(string) || (type.IsArray && type.GetElementType().IsPrimitive)))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
    }
}
