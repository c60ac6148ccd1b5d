using System;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Formatting;

namespace Serilog.Sinks.Grafana.Loki;

/// <summary>
/// Writes an exception and its inner exceptions, at any depth, as one JSON object.
/// </summary>
public class LokiExceptionFormatter : ILokiExceptionFormatter
{
	internal static JsonEncodedText pType;
	internal static JsonEncodedText pMessage;
	internal static JsonEncodedText pSource;
	internal static JsonEncodedText pStackTrace;
	internal static JsonEncodedText pInnerException;
	internal static JsonEncodedText pInnerExceptions;

	/// <summary>
	/// ExceptionFieldNames sets the field names above.
	/// </summary>
	static LokiExceptionFormatter()
	{
		RuntimeHelpers.RunClassConstructor(typeof(ExceptionFieldNames).TypeHandle);
	}

	/// <summary>
	/// An AggregateException's inner exceptions go into an array, any other inner exception into
	/// one nested object.
	/// </summary>
	public void Format(Utf8JsonWriter writer, Exception ex)
	{
		writer.WriteStartObject();
		writer.WriteString(pType, ex.GetType().FullName);
		writer.WriteString(pMessage, ex.Message);
		writer.WriteString(pSource, ex.Source);
		writer.WriteString(pStackTrace, ex.StackTrace);
		if (ex is AggregateException aggregate)
		{
			writer.WriteStartArray(pInnerExceptions);
			foreach (Exception inner in aggregate.InnerExceptions)
			{
				Format(writer, inner);
			}
			writer.WriteEndArray();
		}
		else if (ex.InnerException != null)
		{
			writer.WritePropertyName(pInnerException);
			Format(writer, ex.InnerException);
		}
		writer.WriteEndObject();
	}
}
