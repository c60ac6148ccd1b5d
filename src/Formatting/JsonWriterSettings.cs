/*
 * Holds the shared JSON writer options: Options starts from default with relaxed escaping, and
 * RelaxedOptions is then read back from it.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using Serilog.Sinks.Grafana.Loki.Infrastructure;

namespace Formatting;

internal static class JsonWriterSettings
{
	internal static readonly JsonWriterOptions RelaxedOptions;
	internal static JsonWriterOptions Options;

	static JsonWriterSettings()
	{
		Options = default;
		Options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
		// JsonWriterOptions is a struct, so this is a copy, and a later set of Options leaves
		// RelaxedOptions unchanged.
		RelaxedOptions = JsonWriterDefaults.WriterOptions;
	}
}
