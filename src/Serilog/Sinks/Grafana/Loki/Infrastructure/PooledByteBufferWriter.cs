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

	/// <summary>
	/// Rents buffer from the shared pool, at least initialCapacity bytes long.
	/// </summary>
	internal PooledByteBufferWriter(int initialCapacity)
	{
		buffer = ArrayPool<byte>.Shared.Rent(initialCapacity);
	}

	/// <summary>
	/// The bytes written so far.
	/// </summary>
	internal ReadOnlySpan<byte> WrittenSpan => buffer.AsSpan(0, writtenCount);

	public void Advance(int count) => writtenCount += count;

	public Memory<byte> GetMemory(int sizeHint = 0)
	{
		EnsureFree(sizeHint);
		return buffer.AsMemory(writtenCount);
	}

	public Span<byte> GetSpan(int sizeHint = 0)
	{
		EnsureFree(sizeHint);
		return buffer.AsSpan(writtenCount);
	}

	/// <summary>
	/// A hint of 0 asks for at least 1 byte. When buffer has less room, the written bytes move to
	/// a rented array at least twice as long, and the old one goes back to the pool.
	/// </summary>
	void EnsureFree(int sizeHint)
	{
		sizeHint = Math.Max(sizeHint, 1);
		if (buffer.Length - writtenCount >= sizeHint)
		{
			return;
		}
		byte[] larger = ArrayPool<byte>.Shared.Rent(Math.Max(writtenCount + sizeHint, buffer.Length * 2));
		WrittenSpan.CopyTo(larger);
		ArrayPool<byte>.Shared.Return(buffer);
		buffer = larger;
	}

	public void Dispose() => ArrayPool<byte>.Shared.Return(buffer);
}
