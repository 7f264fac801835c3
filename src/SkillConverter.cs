/*
 * Newtonsoft.Json converter for any Skill subtype that only reads. Each JSON object is reduced to
 * its dataId and level and rebuilt through DataManager's CreateSkill, so fields beyond those two
 * are not restored.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class SkillConverter : JsonConverter
{
    /// <summary>
    /// Returning false means the serializer never calls WriteJson, which throws.
    /// </summary>
    public override bool CanWrite {
        get { return false; }
    }

    public override bool CanConvert(Type objectType) {
        return typeof(Skill).IsAssignableFrom(objectType);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
        var jsonObj = serializer.Deserialize<Newtonsoft.Json.Linq.JObject>(reader);
        // A JSON null deserializes to a null JObject and gives a null skill.
        if (jsonObj == null) {
            return null;
        }
        var dataId = jsonObj.Value<string>("dataId");
        var level = jsonObj.Value<int>("level");
        return Singleton<DataManager>.Shared.CreateSkill(dataId, level);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
        throw new NotImplementedException();
    }
}
