/*
 * Copies a stream's bytes into a JSON-serialized buffer and later replays them as a new in-memory
 * stream.
 */
using System.IO;
using Newtonsoft.Json;

namespace HQ.Reports;

internal class StreamCommand : Command
{
	[JsonProperty] protected byte[] mBuffer;


	public StreamCommand()
	{	
	}

	public StreamCommand(Stream inStream)
	{
		mBuffer = new byte[inStream.Length];
		inStream.Read(mBuffer, 0, (int)inStream.Length);
	}

	/// <summary>
	/// Each access wraps the same buffer in a new MemoryStream starting at position zero.
	/// </summary>
	public Stream Stream => new MemoryStream(mBuffer);
}
