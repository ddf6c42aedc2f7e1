// Stand-in for fastJSON's JSON class: hands the work to System.Text.Json (public fields and properties).
using System.Text.Json;

namespace fastJSON
{
	public sealed class JSON
	{
		public static readonly JSON Instance = new JSON();
		public bool IndentOutput;
		public bool UseSerializerExtension;
		public bool UsingGlobalTypes;

		JsonSerializerOptions Options => new JsonSerializerOptions { IncludeFields = true, WriteIndented = IndentOutput };
		public string ToJSON(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);
		public T ToObject<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
	}
}
