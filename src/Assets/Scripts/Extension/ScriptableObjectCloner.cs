/*
 * Copies a ScriptableObject by serializing it to JSON and overwriting a freshly created instance
 * of the same type.
 */
using UnityEngine;

public static class ScriptableObjectCloner
{
    public static T Clone<T>(T original) where T : ScriptableObject
    {
        string json = JsonUtility.ToJson(original);
        T instance = ScriptableObject.CreateInstance<T>();
        JsonUtility.FromJsonOverwrite(json, instance);
        return instance;
    }
}
