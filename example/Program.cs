/*
 * Logs two events through a formatter that writes trace and span ids into the body, with an
 * activity started so both ids are present. The first event destructures an anonymous address; the
 * second carries an exception that wraps another one.
 */
using System;
using System.Diagnostics;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sinks.Grafana.Loki;

// Each event's JSON goes to standard output as one line: the part a push to a Loki server plays.
LokiJsonTextFormatter formatter = new LokiJsonTextFormatter(new LokiExceptionFormatter(), LokiFieldDestination.Body, LokiFieldDestination.Body);
using Activity activity = new Activity("example").Start();
using (Logger logger = new LoggerConfiguration().WriteTo.Sink(new LineSink(formatter)).CreateLogger())
{
	// The @ in {@Address} destructures the anonymous object, so Address becomes a nested JSON
	// object rather than text.
	logger.Information("Order {OrderId} for {Customer} shipped to {@Address}", 42, "Zoë", new { City = "Köln", Zip = "50667" });
	try
	{
		try
		{
			throw new ArgumentException("Quantity must be positive");
		}
		catch (Exception inner)
		{
			// The ArgumentException becomes this exception's inner one, so the logged exception
			// appears as a nested InnerException object.
			throw new InvalidOperationException("Order could not be placed", inner);
		}
	}
	catch (Exception ex)
	{
		logger.Error(ex, "Order {OrderId} failed", 43);
	}
}

class LineSink(LokiJsonTextFormatter formatter) : ILogEventSink
{
	public void Emit(LogEvent logEvent)
	{
		formatter.Format(logEvent, Console.Out);
		// Format writes no newline, so this call ends each event's line.
		Console.WriteLine();
	}
}
