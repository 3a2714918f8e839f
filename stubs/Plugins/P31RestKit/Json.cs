// Stands in for Prime31's P31RestKit JSON helper: encodes dictionaries, lists and plain values to JSON text (System.Text.Json underneath).
using System.Text.Json;

namespace P31RestKit
{
	public static class Json
	{
		public static string encode(object obj)
		{
			return JsonSerializer.Serialize(obj);
		}
	}
}
