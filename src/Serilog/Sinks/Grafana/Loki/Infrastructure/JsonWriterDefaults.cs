/*
 * Exposes the writer options held in JsonWriterSettings; setting WriterOptions replaces the shared
 * Options for later readers but leaves relaxedOptions as it was captured at static initialization.
 */
using System.Buffers;
using System.Text.Encodings.Web;
using System.Text.Json;
using Serilog.Events;
using Microsoft.FSharp.Core;
using Formatting;

namespace Serilog.Sinks.Grafana.Loki.Infrastructure;

[RequireQualifiedAccess]
internal static class JsonWriterDefaults
{
	internal static JsonWriterOptions relaxedOptions => JsonWriterSettings.RelaxedOptions;

	internal static JsonWriterOptions WriterOptions
	{
		get => JsonWriterSettings.Options;
		set => JsonWriterSettings.Options = value;
	}
}
