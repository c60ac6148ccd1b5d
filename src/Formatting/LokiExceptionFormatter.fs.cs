/*
 * Pre-encodes the JSON property names that LokiExceptionFormatter writes for an exception: its
 * type, message, source, stack trace and inner exception or exceptions. The static constructor of
 * ExceptionFieldNames stores each JsonEncodedText in a field of LokiExceptionFormatter, so the
 * escaping is done once rather than on every write.
 */
using System;
using System.Buffers;
using System.Buffers.Text;
using System.Diagnostics;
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

	internal static class ExceptionFieldNames
	{
		static ExceptionFieldNames()
		{
			// A null encoder means the default JavaScriptEncoder, and these plain ASCII names come
			// out unchanged.
			LokiExceptionFormatter.pType = JsonEncodedText.Encode("Type", null);
			LokiExceptionFormatter.pMessage = JsonEncodedText.Encode("Message", null);
			LokiExceptionFormatter.pSource = JsonEncodedText.Encode("Source", null);
			LokiExceptionFormatter.pStackTrace = JsonEncodedText.Encode("StackTrace", null);
			LokiExceptionFormatter.pInnerException = JsonEncodedText.Encode("InnerException", null);
			LokiExceptionFormatter.pInnerExceptions = JsonEncodedText.Encode("InnerExceptions", null);
		}
	}
}
