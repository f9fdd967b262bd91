/*
 * Plays both ends of a download in one process. A header request is built and framed with
 * GetBytes, then read back as a plain SegmentLayer whose Type picks the typed reader. The answer
 * is a header carrying the segment count and a checksum, followed by one message per piece. Each
 * reply goes to Receive, which does the same type-code dispatch on the vehicle's side.
 */
using System;
using System.Text;

namespace MelbeMex.Transport.GenericProtocol.Downloads.Example
{
	/// <summary>
	/// A vehicle asks for a download's header, and the server answers with the header and its
	/// segments. Each side reads a plain SegmentLayer off the wire and re-reads it by its Type.
	/// </summary>
	public class Program
	{
		public static void Main()
		{
			RequestDownloadHeader request = new RequestDownloadHeader();
			request.Fleet = 7;
			request.Vehicle = 1042;
			request.DownloadType = DownloadTypes.ShellConfigurationFile;
			request.Name = "route.cfg";
			request.Major = 2;
			request.Minor = 5;
			byte[] wire = request.GetBytes();

			SegmentLayer segment = new SegmentLayer();
			segment.Decode(wire);
			// The typed constructor is only reached once the type code matches; the tests expect
			// it to throw Exception for any other code.
			if(segment.Type == (int) DownloadSegmentTypes.RequestDownloadHeader)
			{
				RequestDownloadHeader received = new RequestDownloadHeader(segment);
				Console.WriteLine("server got {0}: fleet {1}, vehicle {2}, {3} '{4}' {5}.{6}", (DownloadSegmentTypes) segment.Type, received.Fleet, received.Vehicle, received.DownloadType, received.Name, received.Major, received.Minor);
			}

			byte[][] pieces = { Encoding.ASCII.GetBytes("stop=12\n"), Encoding.ASCII.GetBytes("line=4A\n") };
			// This is a plain byte sum over every piece. The uint arithmetic wraps on overflow,
			// since nothing here is checked.
			uint checksum = 0;
			foreach(byte[] piece in pieces)
			{
				foreach(byte b in piece)
					checksum += b;
			}

			SendDownloadHeader header = new SendDownloadHeader();
			header.DownloadType = request.DownloadType;
			header.Name = request.Name;
			header.Major = request.Major;
			header.Minor = request.Minor;
			header.SegmentCount = pieces.Length;
			header.Checksum = checksum;
			Receive(header.GetBytes());

			// Every segment repeats the download's type, name, version and count, so each can be
			// matched on its own. Segment numbers run from 0 to SegmentCount - 1.
			for(int i = 0; i < pieces.Length; i++)
			{
				SendDownloadSegment reply = new SendDownloadSegment();
				reply.DownloadType = request.DownloadType;
				reply.Name = request.Name;
				reply.Major = request.Major;
				reply.Minor = request.Minor;
				reply.SegmentCount = pieces.Length;
				reply.SegmentNumber = i;
				reply.SegmentData = pieces[ i ];
				Receive(reply.GetBytes());
			}
		}

		/// <summary>
		/// The vehicle's side: picks the message by its type code.
		/// </summary>
		private static void Receive(byte[] wire)
		{
			SegmentLayer segment = new SegmentLayer();
			segment.Decode(wire);
			// Type codes other than these two are ignored, because the switch has no default.
			switch((DownloadSegmentTypes) segment.Type)
			{
				case DownloadSegmentTypes.SendDownloadHeader:
					SendDownloadHeader header = new SendDownloadHeader(segment);
					Console.WriteLine("vehicle got {0}: {1} '{2}' {3}.{4}, {5} segments, checksum {6}, force {7}", (DownloadSegmentTypes) segment.Type, header.DownloadType, header.Name, header.Major, header.Minor, header.SegmentCount, header.Checksum, header.ForceUpdate);
					break;
				case DownloadSegmentTypes.SendDownloadSegment:
					SendDownloadSegment piece = new SendDownloadSegment(segment);
					// Trim drops the newline each piece ends with.
					Console.WriteLine("vehicle got {0}: '{1}' segment {2} of {3}: {4}", (DownloadSegmentTypes) segment.Type, piece.Name, piece.SegmentNumber, piece.SegmentCount, Encoding.ASCII.GetString(piece.SegmentData).Trim());
					break;
			}
		}
	}
}
