/*
 * Contract for writing an exception through a given Utf8JsonWriter.
 */
using System;
using System.Text.Json;

namespace Serilog.Sinks.Grafana.Loki;

public interface ILokiExceptionFormatter
{
	void Format(Utf8JsonWriter writer, Exception ex);
}
