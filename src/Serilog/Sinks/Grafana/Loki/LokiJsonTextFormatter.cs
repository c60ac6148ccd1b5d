using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using Formatting;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Sinks.Grafana.Loki.Infrastructure;

namespace Serilog.Sinks.Grafana.Loki;

/// <summary>
/// Formats a log event as the JSON object of one Loki log line's body.
/// </summary>
public class LokiJsonTextFormatter : ITextFormatter
{
	internal static JsonEncodedText pMessage;
	internal static JsonEncodedText pMessageTemplate;
	internal static JsonEncodedText pException;
	internal static JsonEncodedText pTraceId;
	internal static JsonEncodedText pSpanId;
	internal static HashSet<string> reserved;

	readonly ILokiExceptionFormatter exceptionFormatter;
	readonly LokiFieldDestination traceId;
	readonly LokiFieldDestination spanId;

	/// <summary>
	/// ScalarValueWriter sets the field names and reserved above.
	/// </summary>
	static LokiJsonTextFormatter()
	{
		RuntimeHelpers.RunClassConstructor(typeof(ScalarValueWriter).TypeHandle);
	}

	/// <summary>
	/// Exceptions go through a LokiExceptionFormatter; TraceId and SpanId stay out of the body.
	/// </summary>
	public LokiJsonTextFormatter()
		: this(new LokiExceptionFormatter(), LokiFieldDestination.None, LokiFieldDestination.None)
	{
	}

	/// <summary>
	/// TraceId and SpanId are written only where their destination is Body.
	/// </summary>
	public LokiJsonTextFormatter(ILokiExceptionFormatter exceptionFormatter, LokiFieldDestination traceId, LokiFieldDestination spanId)
	{
		this.exceptionFormatter = exceptionFormatter;
		this.traceId = traceId;
		this.spanId = spanId;
	}

	/// <summary>
	/// Writes the event as one JSON object, with no newline after it. A property whose name is
	/// reserved gets underscores in front until it clashes with no other key.
	/// </summary>
	public void Format(LogEvent logEvent, TextWriter output)
	{
		using PooledByteBufferWriter buffer = new PooledByteBufferWriter(256);
		using (Utf8JsonWriter writer = new Utf8JsonWriter(buffer, JsonWriterDefaults.relaxedOptions))
		{
			writer.WriteStartObject();
			writer.WriteString(pMessage, logEvent.RenderMessage());
			writer.WriteString(pMessageTemplate, logEvent.MessageTemplate.Text);
			if (logEvent.Exception != null)
			{
				writer.WritePropertyName(pException);
				exceptionFormatter.Format(writer, logEvent.Exception);
			}
			if (traceId == LokiFieldDestination.Body && logEvent.TraceId != null)
			{
				writer.WriteString(pTraceId, logEvent.TraceId.Value.ToHexString());
			}
			if (spanId == LokiFieldDestination.Body && logEvent.SpanId != null)
			{
				writer.WriteString(pSpanId, logEvent.SpanId.Value.ToHexString());
			}
			foreach (KeyValuePair<string, LogEventPropertyValue> property in logEvent.Properties)
			{
				string name = property.Key;
				if (reserved.Contains(name))
				{
					do
					{
						name = "_" + name;
					}
					while (logEvent.Properties.ContainsKey(name));
				}
				writer.WritePropertyName(name);
				WriteValue(writer, property.Value);
			}
			writer.WriteEndObject();
		}
		output.Write(Encoding.UTF8.GetString(buffer.WrittenSpan));
	}

	/// <summary>
	/// Sequences become arrays; structures and dictionaries become objects, a dictionary keyed by
	/// each key's value as text.
	/// </summary>
	static void WriteValue(Utf8JsonWriter writer, LogEventPropertyValue value)
	{
		switch (value)
		{
			case SequenceValue sequence:
				writer.WriteStartArray();
				foreach (LogEventPropertyValue element in sequence.Elements)
				{
					WriteValue(writer, element);
				}
				writer.WriteEndArray();
				return;
			case StructureValue structure:
				writer.WriteStartObject();
				foreach (LogEventProperty property in structure.Properties)
				{
					writer.WritePropertyName(property.Name);
					WriteValue(writer, property.Value);
				}
				writer.WriteEndObject();
				return;
			case DictionaryValue dictionary:
				writer.WriteStartObject();
				foreach (KeyValuePair<ScalarValue, LogEventPropertyValue> element in dictionary.Elements)
				{
					writer.WritePropertyName(element.Key.Value.ToString());
					WriteValue(writer, element.Value);
				}
				writer.WriteEndObject();
				return;
			default:
				ScalarValueWriter.WriteScalar(writer, value, null);
				return;
		}
	}
}
