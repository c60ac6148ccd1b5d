/*
 * Writes one Serilog scalar property value as a JSON token, and sets up the names
 * LokiJsonTextFormatter uses. The static constructor pre-encodes five top-level property names and
 * fills the reserved set with the same five strings. WriteScalar unwraps the ScalarValue and picks
 * a JSON number, boolean, string or null by the boxed runtime type.
 */
using System;
using System.Buffers;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
#nullable disable
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Channels;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Parsing;
using Serilog.Sinks.Grafana.Loki;
using Serilog.Sinks.Grafana.Loki.Infrastructure;

namespace Formatting
{
	using global::System.Collections.Generic;
	using global::System.Diagnostics;
	using global::System.Reflection;
	using global::System.Diagnostics.CodeAnalysis;
	using global::Microsoft.FSharp.Core;
	using global::Microsoft.FSharp.Core.CompilerServices;

	internal static class ScalarValueWriter
	{
		static ScalarValueWriter()
		{
			LokiJsonTextFormatter.pMessage = JsonEncodedText.Encode("Message", null);
			LokiJsonTextFormatter.pMessageTemplate = JsonEncodedText.Encode("MessageTemplate", null);
			LokiJsonTextFormatter.pException = JsonEncodedText.Encode("Exception", null);
			LokiJsonTextFormatter.pTraceId = JsonEncodedText.Encode("TraceId", null);
			LokiJsonTextFormatter.pSpanId = JsonEncodedText.Encode("SpanId", null);
			// Ordinal comparison makes the check case-sensitive, so a property named message is
			// not reserved.
			LokiJsonTextFormatter.reserved = new HashSet<string>(new string[]
			{
				"Message",
				"MessageTemplate",
				"Exception",
				"TraceId",
				"SpanId"
			}, StringComparer.Ordinal);
		}

		/// <summary>
		/// The value must be a ScalarValue, or the cast throws InvalidCastException; unitVar is not
		/// read.
		/// </summary>
		internal static void WriteScalar(Utf8JsonWriter writer, LogEventPropertyValue value, Unit unitVar)
		{
			object scalar = ((ScalarValue)value).Value;
			if (scalar != null)
			{
				// Type patterns match the exact boxed type, so an enum, char, sbyte or string
				// skips every case and ends at the ToString fallback.
				switch (scalar)
				{
					case bool b:
					{
						writer.WriteBooleanValue(b);
						return;
					}
					case byte by:
					{
						writer.WriteNumberValue(by);
						return;
					}
					case short s:
					{
						writer.WriteNumberValue(s);
						return;
					}
					case int i:
					{
						writer.WriteNumberValue(i);
						return;
					}
					case long l:
					{
						writer.WriteNumberValue(l);
						return;
					}
					case ushort us:
					{
						writer.WriteNumberValue(us);
						return;
					}
					case uint ui:
					{
						writer.WriteNumberValue(ui);
						return;
					}
					case ulong u:
					{
						writer.WriteNumberValue(u);
						return;
					}
					// Float is widened to double before writing, so the output may show extra
					// digits of the binary value, e.g. 0.1f prints as 0.10000000149011612. NaN and
					// infinity fall through to their ToString text, as for double.
					case float f when float.IsFinite(f):
					{
						writer.WriteNumberValue((double)f);
						return;
					}
					case double d:
					{
						// JSON has no number token for NaN or infinity, so those go out as their
						// ToString text, which depends on the current culture.
						if (double.IsFinite(d))
						{
							writer.WriteNumberValue(d);
							return;
						}
						writer.WriteStringValue(d.ToString());
						return;
					}
					case decimal m:
					{
						writer.WriteNumberValue(m);
						return;
					}
					// Guid, DateTime and DateTimeOffset are written as JSON strings in the formats
					// System.Text.Json uses for these types.
					case Guid g:
					{
						writer.WriteStringValue(g);
						return;
					}
					case DateTime dateTime:
					{
						writer.WriteStringValue(dateTime);
						return;
					}
					case DateTimeOffset dateTimeOffset:
					{
						writer.WriteStringValue(dateTimeOffset);
						return;
					}
				}
				// Any other type, including strings, is written as a JSON string of its ToString
				// text.
				writer.WriteStringValue(scalar.ToString());
				return;
			}
			// A ScalarValue holding null becomes the JSON null literal.
			writer.WriteNullValue();
		}
	}
}
