// Stand-in for LitJson (not served): JsonData over Newtonsoft.Json's tokens.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    public class JsonData
    {
        readonly JToken m_Token;

        public JsonData(JToken token)
        {
            m_Token = token;
        }

        // an object's members count by position too, as in LitJson
        public JsonData this[int index]
        {
            get { return new JsonData(m_Token is JObject o ? ((JProperty)o.Children().ElementAt(index)).Value : m_Token[index]); }
        }

        /// <summary>
        /// A missing key gives wrapped null here, while LitJson throws KeyNotFoundException.
        /// </summary>
        public JsonData this[string key] { get { return new JsonData(m_Token[key]); } }
        public int Count { get { return m_Token.Count(); } }
        public override string ToString() { return m_Token is JValue v ? v.ToString() : m_Token.ToString(); }
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(string json) { return new JsonData(JToken.Parse(json)); }
    }
}
