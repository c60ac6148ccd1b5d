/*
 * Checks the JSON that LokiExceptionFormatter writes. Each case throws an exception, formats it
 * with a fresh writer, and parses the bytes back. One case covers an exception with one inner
 * exception; the other covers an AggregateException with two.
 */
using System;
using System.IO;
using System.Text.Json;
using Xunit;

namespace Serilog.Sinks.Grafana.Loki.Tests;

public class LokiExceptionFormatterTests
{
	static Exception Thrown(Func<Exception> create)
	{
		try
		{
			// Throwing fills in Source and StackTrace only for the exception that is thrown. An
			// inner exception passed to a constructor is never thrown, so its StackTrace is
			// expected to be JSON null.
			throw create();
		}
		catch (Exception ex)
		{
			return ex;
		}
	}

	static JsonElement Format(Exception ex)
	{
		MemoryStream stream = new MemoryStream();
		// Disposing the writer flushes it, so the stream holds the whole object before it is
		// parsed.
		using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
		{
			new LokiExceptionFormatter().Format(writer, ex);
		}
		return JsonDocument.Parse(stream.ToArray()).RootElement;
	}

	[Fact]
	public void WritesTypeMessageSourceStackTraceAndInnerExceptions()
	{
		JsonElement single = Format(Thrown(() => new InvalidOperationException("outer", new ArgumentException("inner"))));
		Assert.Equal("System.InvalidOperationException", single.GetProperty("Type").GetString());
		Assert.Equal("outer", single.GetProperty("Message").GetString());
		Assert.Equal("Serilog.Sinks.Grafana.Loki.Tests", single.GetProperty("Source").GetString());
		Assert.Contains(nameof(Thrown), single.GetProperty("StackTrace").GetString());
		JsonElement inner = single.GetProperty("InnerException");
		Assert.Equal("System.ArgumentException", inner.GetProperty("Type").GetString());
		Assert.Equal("inner", inner.GetProperty("Message").GetString());
		Assert.Equal(JsonValueKind.Null, inner.GetProperty("StackTrace").ValueKind);
		Assert.False(inner.TryGetProperty("InnerExceptions", out _));

		JsonElement aggregate = Format(Thrown(() => new AggregateException(new FormatException("a"), new TimeoutException("b"))));
		// AggregateException.InnerException returns its first inner exception, but the formatter's
		// aggregate branch comes first, so only the InnerExceptions array is written.
		Assert.False(aggregate.TryGetProperty("InnerException", out _));
		JsonElement[] inners = [.. aggregate.GetProperty("InnerExceptions").EnumerateArray()];
		Assert.Equal(["System.FormatException", "System.TimeoutException"], Array.ConvertAll(inners, e => e.GetProperty("Type").GetString()));
		Assert.Equal("b", inners[1].GetProperty("Message").GetString());
	}
}
