/*
 * Runs LokiJsonTextFormatter through a real Serilog logger, using a sink that keeps the formatted
 * line. The tests then parse that line. They check the message, template, exception, scalar and
 * nested values, renaming of reserved names, and trace and span ids per destination. They also
 * check escaping and events larger than the formatter's starting buffer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Xunit;

namespace Serilog.Sinks.Grafana.Loki.Tests;

public class LokiJsonTextFormatterTests
{
	class FormattingSink(ITextFormatter formatter) : ILogEventSink
	{
		/// <summary>
		/// Holds only the latest event's text; each test logs a single event.
		/// </summary>
		internal string Line;

		public void Emit(LogEvent logEvent)
		{
			StringWriter output = new StringWriter();
			formatter.Format(logEvent, output);
			Line = output.ToString();
		}
	}

	static string Log(LokiJsonTextFormatter formatter, Action<ILogger> log)
	{
		FormattingSink sink = new FormattingSink(formatter);
		using (Logger logger = new LoggerConfiguration().WriteTo.Sink(sink).CreateLogger())
		{
			log(logger);
		}
		return sink.Line;
	}

	static JsonElement Parse(string line) => JsonDocument.Parse(line).RootElement;

	[Fact]
	public void FormatsAnEventAsOneJsonObject()
	{
		Exception error = new InvalidOperationException("failed");
		string line = Log(new LokiJsonTextFormatter(), logger => logger
			.ForContext("Message", "mine")
			.ForContext("List", new[] { 1, 2 })
			.ForContext("Map", new Dictionary<string, int> { ["a"] = 1 })
			.ForContext("Point", new { X = 1, Y = "y" }, destructureObjects: true)
			.Error(error, "{Name} {Count} {Nothing} {Ratio}", "disk", 3, null, double.NaN));
		Assert.DoesNotContain("\n", line);
		JsonElement json = Parse(line);
		// RenderMessage wraps string values in quotes and renders a null value as null, so the
		// text is "disk" in quotes, then 3 null NaN.
		Assert.Equal("\"disk\" 3 null NaN", json.GetProperty("Message").GetString());
		Assert.Equal("{Name} {Count} {Nothing} {Ratio}", json.GetProperty("MessageTemplate").GetString());
		Assert.Equal("System.InvalidOperationException", json.GetProperty("Exception").GetProperty("Type").GetString());
		Assert.Equal("disk", json.GetProperty("Name").GetString());
		Assert.Equal(3, json.GetProperty("Count").GetInt32());
		Assert.Equal(JsonValueKind.Null, json.GetProperty("Nothing").ValueKind);
		// JSON has no NaN literal, so a NaN double is expected as the string "NaN".
		Assert.Equal("NaN", json.GetProperty("Ratio").GetString());
		Assert.Equal("[1,2]", json.GetProperty("List").GetRawText());
		Assert.Equal("{\"a\":1}", json.GetProperty("Map").GetRawText());
		Assert.Equal("{\"X\":1,\"Y\":\"y\"}", json.GetProperty("Point").GetRawText());
		// The context property Message clashes with the reserved Message key. No _Message property
		// exists, so one underscore is enough.
		Assert.Equal("mine", json.GetProperty("_Message").GetString());
	}

	[Fact]
	public void ReservedNamesAreRenamedUntilTheyClashWithNoKey()
	{
		// Exception is reserved and _Exception is already taken, so the rename loop goes on to
		// __Exception. _Exception is not reserved and keeps its name. Lowercase message is
		// expected to stay unchanged.
		JsonElement json = Parse(Log(new LokiJsonTextFormatter(), logger => logger
			.ForContext("Exception", 1).ForContext("_Exception", 2).ForContext("message", 3)
			.Information("text")));
		Assert.Equal("text", json.GetProperty("Message").GetString());
		Assert.Equal(3, json.GetProperty("message").GetInt32());
		Assert.False(json.TryGetProperty("Exception", out _));
		Assert.Equal(2, json.GetProperty("_Exception").GetInt32());
		Assert.Equal(1, json.GetProperty("__Exception").GetInt32());
	}

	[Fact]
	public void TraceAndSpanIdsGoIntoTheBodyOnlyWhenTheirDestinationIsBody()
	{
		using Activity activity = new Activity("request").Start();
		JsonElement both = Parse(Log(new LokiJsonTextFormatter(new LokiExceptionFormatter(), LokiFieldDestination.Body, LokiFieldDestination.Body), logger => logger.Information("x")));
		Assert.Equal(activity.TraceId.ToHexString(), both.GetProperty("TraceId").GetString());
		Assert.Equal(activity.SpanId.ToHexString(), both.GetProperty("SpanId").GetString());

		// StructuredMetadata is not Body, so only SpanId reaches the body.
		JsonElement spanOnly = Parse(Log(new LokiJsonTextFormatter(new LokiExceptionFormatter(), LokiFieldDestination.StructuredMetadata, LokiFieldDestination.Body), logger => logger.Information("x")));
		Assert.False(spanOnly.TryGetProperty("TraceId", out _));
		Assert.True(spanOnly.TryGetProperty("SpanId", out _));

		// The parameterless constructor sets both destinations to None, so neither id is written
		// even while an activity is running.
		JsonElement none = Parse(Log(new LokiJsonTextFormatter(), logger => logger.Information("x")));
		Assert.False(none.TryGetProperty("TraceId", out _));
		Assert.False(none.TryGetProperty("SpanId", out _));
	}

	[Fact]
	public void NestedValuesAreWrittenAtAnyDepth()
	{
		JsonElement json = Parse(Log(new LokiJsonTextFormatter(), logger => logger
			.ForContext("Deep", new Dictionary<int, object> { [7] = new { Items = new object[] { new[] { 1.5f, float.NaN }, true } } }, destructureObjects: true)
			.Information("x")));
		// The integer key 7 becomes the property name "7" through its ToString. The NaN float
		// becomes a string, and 1.5 stays a number.
		Assert.Equal("{\"7\":{\"Items\":[[1.5,\"NaN\"],true]}}", json.GetProperty("Deep").GetRawText());
	}

	[Fact]
	public void TextIsWrittenWithRelaxedEscaping()
	{
		string line = Log(new LokiJsonTextFormatter(), logger => logger.Information("{Text}", "é <b> & 'q' \"d\""));
		// With relaxed escaping, é, <, >, & and the single quote are written raw; only the double
		// quotes are escaped.
		Assert.Contains("\"Text\":\"é <b> & 'q' \\\"d\\\"\"", line);
		Assert.Equal("é <b> & 'q' \"d\"", Parse(line).GetProperty("Text").GetString());
	}

	[Fact]
	public void EventsLargerThanTheInitialBufferAreWrittenWhole()
	{
		// Each copy is about 5000 bytes, far above the 256-byte starting buffer. The final é is
		// two bytes in UTF-8, so decoding of the written span is checked past a multibyte
		// character.
		string large = new string('x', 5000) + "é";
		JsonElement json = Parse(Log(new LokiJsonTextFormatter(), logger => logger.ForContext("A", large).ForContext("B", large).Information("x")));
		Assert.Equal(large, json.GetProperty("A").GetString());
		Assert.Equal(large, json.GetProperty("B").GetString());
	}
}
