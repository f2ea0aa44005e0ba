/*
 * Wraps arrays in an object with a single Items field, because Unity's JsonUtility cannot
 * serialize or parse a top-level JSON array.
 */
using UnityEngine;

public static class JsonHelper
{
   /// <summary>
   /// The JSON must be an object whose array sits under the "Items" key, as ToJson produces.
   /// </summary>
   public static T[] FromJson<T>(string json)
   {
       Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
       return wrapper.Items;
   }

   public static string ToJson<T>(T[] array)
   {
       Wrapper<T> wrapper = new Wrapper<T>();
       wrapper.Items = array;
       return JsonUtility.ToJson(wrapper);
   }

   public static string ToJson<T>(T[] array, bool prettyPrint)
   {
       Wrapper<T> wrapper = new Wrapper<T>();
       wrapper.Items = array;
       return JsonUtility.ToJson(wrapper, prettyPrint);
   }

   [System.Serializable]
   private class Wrapper<T>
   {
       public T[] Items;
   }
}
