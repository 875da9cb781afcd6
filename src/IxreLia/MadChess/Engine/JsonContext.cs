using System.Text.Json.Serialization;
using IxreLia.MadChess.Engine.Config;

namespace IxreLia.MadChess.Engine
{
    [JsonSerializable(typeof(AdvancedConfig))]
    internal sealed partial class JsonContext : JsonSerializerContext
    {
    }
}
