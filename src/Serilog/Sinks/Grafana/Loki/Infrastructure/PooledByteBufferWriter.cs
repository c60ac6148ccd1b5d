using System;
using System.Buffers;
using Microsoft.FSharp.Core;

namespace Serilog.Sinks.Grafana.Loki.Infrastructure;

[Serializable]
[Sealed]
internal sealed partial class PooledByteBufferWriter : IDisposable, IBufferWriter<byte>
{
	/// <summary>
	/// writtenCount counts the bytes of buffer filled so far.
	/// </summary>
	internal byte[] buffer;
	internal int writtenCount;
}
