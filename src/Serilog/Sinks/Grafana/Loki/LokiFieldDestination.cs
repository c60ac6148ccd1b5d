/*
 * Three named destinations for a Loki field, numbered 0 to 2, with None as the zero default.
 */
using System;
using Microsoft.FSharp.Core;
using Serilog.Events;

namespace Serilog.Sinks.Grafana.Loki;

[Serializable]
public enum LokiFieldDestination
{
	None = 0,
	Body = 1,
	StructuredMetadata = 2,
}
