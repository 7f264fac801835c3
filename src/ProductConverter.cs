/*
 * Rebuilds Product values from JSON by reading only id, level and num and asking DataManager to
 * create the item, so every other stored field comes from what CreateProduct returns. Writing
 * falls back to the serializer's default, and CanConvert matches only the exact Product type, not
 * its subclasses.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

public class ProductConverter : JsonConverter {
    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) {
        return typeof(Product) == objectType;
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
        var jobj = serializer.Deserialize<JObject>(reader);
        if (jobj == null) {
            return null;
        }
        var id = jobj.Value<string>("id");
        var level = jobj.Value<int>("level");
        var num = jobj.Value<int>("num");
        return Singleton<DataManager>.Shared.CreateProduct(id, level, num);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
        throw new NotSupportedException();
    }
}
