/*
 * Turns JsonSerializable objects into JSON text and back with Newtonsoft.Json. It calls
 * BeforeSerialize before writing and AfterDeserialize after the generic read. Saving writes one
 * text file per object, named from its prefix and ID.
 */
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

public class JsonSerialization
{
    public static string JsonsTestPath = Application.dataPath +  "/Prefabs/Recipes/Jsons";

    public static void SerializeAndSaveObject(JsonSerializable o)
    {
        string serializeObject = SerializeObject(o);
        string fileName = o.JsonPrefix + "_" + o.JsonID;
        
        // File.CreateText replaces any file with the same name. The Jsons folder must already
        // exist.
        using (StreamWriter writer = File.CreateText(JsonsTestPath + "/" + fileName + ".txt"))
        {
            writer.Write(serializeObject);
            writer.Close();
        }
    }

    public static Recipe DeserializeRecipe(string json)
    {
        // This calls JsonConvert directly, so no AfterDeserialize hook runs for recipes read here.
        Recipe recipe = JsonConvert.DeserializeObject<Recipe>(json);
        return recipe;
    }

    public static T DeserializeObject<T>(string o) where T : JsonSerializable
    {
        T t = JsonConvert.DeserializeObject<T>(o);
        t.AfterDeserialize();
        return t;
    }

    public static string SerializeObject(JsonSerializable o)
    {
        o.BeforeSerialize();
        return JsonConvert.SerializeObject(o);
    }


    public static string RecipesPath = "Prefabs/Recipes";
}
