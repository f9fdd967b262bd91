/*
 * Round-trip tests for the download messages. Each test fills a message, and ReadBack reads its
 * GetBytes output back twice: once through a plain SegmentLayer handed to the message's
 * constructor, and once through the message's own Decode. Every field assertion therefore runs on
 * both paths. Further tests cover a wrong type code, altered segment data, null or empty segment
 * data, an over-long name, and the exact bytes of one frame, including one followed by another.
 */
using System;
using Xunit;

namespace MelbeMex.Transport.GenericProtocol.Downloads.Tests
{
	/// <summary>
	/// Each message goes out with GetBytes and comes back both ways a caller reads it: a plain
	/// SegmentLayer re-read by the message's constructor, and the message's own Decode.
	/// </summary>
	public class MessageTests
	{
		/// <summary>
		/// Both read paths must consume exactly the frame GetBytes wrote, so Decode's return value
		/// is checked against the wire length. No test sets Version, so the check for 1 pins what
		/// the messages write by default. The new() constraint lets the second path build an empty
		/// message and call its own Decode.
		/// </summary>
		private static T[] ReadBack<T>(SegmentLayer sent, Func<SegmentLayer, T> reRead) where T : SegmentLayer, new()
		{
			byte[] wire = sent.GetBytes();
			SegmentLayer segment = new SegmentLayer();
			Assert.Equal(wire.Length, segment.Decode(wire));
			T decoded = new T();
			Assert.Equal(wire.Length, decoded.Decode(wire));

			T[] results = { reRead(segment), decoded };
			foreach(T result in results)
			{
				Assert.Equal(1, result.Version);
				Assert.Equal(sent.Type, result.Type);
			}
			return results;
		}

		[Fact]
		public void RequestDownloadHeaderRoundTrips()
		{
			RequestDownloadHeader sent = new RequestDownloadHeader();
			sent.Fleet = 7;
			sent.Vehicle = 70000;
			sent.DownloadType = DownloadTypes.Shell;
			sent.Name = "shell.exe";
			sent.Major = 3;
			sent.Minor = 14;

			// A Vehicle of 70000 is larger than two bytes can hold, so it only survives if that
			// field is wider than 16 bits.
			foreach(RequestDownloadHeader got in ReadBack(sent, s => new RequestDownloadHeader(s)))
			{
				Assert.Equal(7, got.Fleet);
				Assert.Equal(70000, got.Vehicle);
				Assert.Equal(DownloadTypes.Shell, got.DownloadType);
				Assert.Equal("shell.exe", got.Name);
				Assert.Equal(3, got.Major);
				Assert.Equal(14, got.Minor);
			}
		}

		[Fact]
		public void RequestDownloadSegmentRoundTrips()
		{
			RequestDownloadSegment sent = new RequestDownloadSegment();
			sent.Fleet = 2;
			// A negative Vehicle checks that the sign survives. 255 and 65535 are the largest
			// unsigned one-byte and two-byte values, so a reader that sign-extends them would fail
			// here.
			sent.Vehicle = -5;
			sent.DownloadType = DownloadTypes.Firmware4000;
			sent.Name = "fw4000.bin";
			sent.Major = 1;
			sent.Minor = 255;
			sent.SegmentNumber = 65535;

			foreach(RequestDownloadSegment got in ReadBack(sent, s => new RequestDownloadSegment(s)))
			{
				Assert.Equal(2, got.Fleet);
				Assert.Equal(-5, got.Vehicle);
				Assert.Equal(DownloadTypes.Firmware4000, got.DownloadType);
				Assert.Equal("fw4000.bin", got.Name);
				Assert.Equal(1, got.Major);
				Assert.Equal(255, got.Minor);
				Assert.Equal(65535, got.SegmentNumber);
			}
		}

		[Fact]
		public void RequestDownloadVerifyRoundTrips()
		{
			RequestDownloadVerify sent = new RequestDownloadVerify();
			sent.Fleet = 9;
			sent.Vehicle = 123;
			sent.DownloadType = DownloadTypes.MapDll;
			sent.Name = "map.dll";
			sent.Major = 4;
			sent.Minor = 2;

			foreach(RequestDownloadVerify got in ReadBack(sent, s => new RequestDownloadVerify(s)))
			{
				Assert.Equal(9, got.Fleet);
				Assert.Equal(123, got.Vehicle);
				Assert.Equal(DownloadTypes.MapDll, got.DownloadType);
				Assert.Equal("map.dll", got.Name);
				Assert.Equal(4, got.Major);
				Assert.Equal(2, got.Minor);
			}
		}

		[Fact]
		public void SendConfigurationErrorRoundTrips()
		{
			SendConfigurationError sent = new SendConfigurationError();
			sent.Fleet = 11;
			sent.Vehicle = 4096;
			sent.Name = "route.cfg";
			sent.Major = 6;
			sent.Minor = 1;
			sent.Error = "bad line 12";

			foreach(SendConfigurationError got in ReadBack(sent, s => new SendConfigurationError(s)))
			{
				Assert.Equal(11, got.Fleet);
				Assert.Equal(4096, got.Vehicle);
				Assert.Equal("route.cfg", got.Name);
				Assert.Equal(6, got.Major);
				Assert.Equal(1, got.Minor);
				Assert.Equal("bad line 12", got.Error);
			}
		}

		[Fact]
		public void SendDownloadHeaderRoundTrips()
		{
			SendDownloadHeader sent = new SendDownloadHeader();
			sent.DownloadType = DownloadTypes.Nec;
			sent.Name = "nec.bin";
			sent.Major = 5;
			sent.Minor = 0;
			sent.SegmentCount = 300;
			// 0xFFFFFFF0 is above int.MaxValue, so the checksum has to be written and read as
			// unsigned.
			sent.Checksum = 0xFFFFFFF0;
			sent.ForceUpdate = true;

			foreach(SendDownloadHeader got in ReadBack(sent, s => new SendDownloadHeader(s)))
			{
				Assert.Equal(DownloadTypes.Nec, got.DownloadType);
				Assert.Equal("nec.bin", got.Name);
				Assert.Equal(5, got.Major);
				Assert.Equal(0, got.Minor);
				Assert.Equal(300, got.SegmentCount);
				Assert.Equal(0xFFFFFFF0, got.Checksum);
				Assert.True(got.ForceUpdate);
			}
		}

		[Fact]
		public void SendDownloadSegmentRoundTrips()
		{
			SendDownloadSegment sent = new SendDownloadSegment();
			sent.DownloadType = DownloadTypes.Shell;
			sent.Name = "shell.exe";
			sent.Major = 3;
			sent.Minor = 14;
			sent.SegmentCount = 40;
			sent.SegmentNumber = 39;
			// The data holds a zero byte and values above 127, which a string or ASCII path would
			// lose. The array must come back byte for byte.
			sent.SegmentData = new byte[] { 1, 2, 250, 0, 255 };

			foreach(SendDownloadSegment got in ReadBack(sent, s => new SendDownloadSegment(s)))
			{
				Assert.Equal(DownloadTypes.Shell, got.DownloadType);
				Assert.Equal("shell.exe", got.Name);
				Assert.Equal(3, got.Major);
				Assert.Equal(14, got.Minor);
				Assert.Equal(40, got.SegmentCount);
				Assert.Equal(39, got.SegmentNumber);
				Assert.Equal(new byte[] { 1, 2, 250, 0, 255 }, got.SegmentData);
			}
		}

		[Fact]
		public void SendDownloadVerificationRoundTrips()
		{
			SendDownloadVerification sent = new SendDownloadVerification();
			sent.DownloadType = DownloadTypes.ShellConfigurationFile;
			sent.Name = "route.cfg";
			sent.Major = 2;
			sent.Minor = 9;
			sent.SegmentCount = 12;
			sent.Checksum = 123456789;
			// 0x80000001 sets both the top and the lowest bit, which catches sign and byte-order
			// slips in TotalBytes.
			sent.TotalBytes = 0x80000001;
			sent.ForceUpdate = true;

			foreach(SendDownloadVerification got in ReadBack(sent, s => new SendDownloadVerification(s)))
			{
				Assert.Equal(DownloadTypes.ShellConfigurationFile, got.DownloadType);
				Assert.Equal("route.cfg", got.Name);
				Assert.Equal(2, got.Major);
				Assert.Equal(9, got.Minor);
				Assert.Equal(12, got.SegmentCount);
				Assert.Equal(123456789u, got.Checksum);
				Assert.Equal(0x80000001, got.TotalBytes);
				Assert.True(got.ForceUpdate);
			}
		}

		[Fact]
		public void SendDownloadAbortRoundTrips()
		{
			SendDownloadAbort sent = new SendDownloadAbort();
			sent.DownloadType = DownloadTypes.MapDll;
			sent.Name = "map.dll";
			sent.Major = 8;
			sent.Minor = 3;

			foreach(SendDownloadAbort got in ReadBack(sent, s => new SendDownloadAbort(s)))
			{
				Assert.Equal(DownloadTypes.MapDll, got.DownloadType);
				Assert.Equal("map.dll", got.Name);
				Assert.Equal(8, got.Major);
				Assert.Equal(3, got.Minor);
			}
		}

		[Fact]
		public void EachMessageRefusesAnotherTypeCode()
		{
			SegmentLayer segment = new SegmentLayer();
			segment.Decode(new SendDownloadAbort().GetBytes());
			// xUnit's Assert.Throws<T> passes only on that exact type, so each constructor must
			// throw System.Exception itself, not a subclass.
			Assert.Throws<Exception>(() => new RequestDownloadHeader(segment));
			Assert.Throws<Exception>(() => new RequestDownloadSegment(segment));
			Assert.Throws<Exception>(() => new RequestDownloadVerify(segment));
			Assert.Throws<Exception>(() => new SendConfigurationError(segment));
			Assert.Throws<Exception>(() => new SendDownloadHeader(segment));
			Assert.Throws<Exception>(() => new SendDownloadSegment(segment));
			Assert.Throws<Exception>(() => new SendDownloadVerification(segment));

			// Decode overwrites version, type and data, so the same instance can be reused.
			// SendDownloadAbort needs a different code here because the first frame was its own.
			segment.Decode(new SendDownloadSegment().GetBytes());
			Assert.Throws<Exception>(() => new SendDownloadAbort(segment));
		}

		[Fact]
		public void SendDownloadSegmentWithChangedDataFailsItsChecksum()
		{
			SendDownloadSegment sent = new SendDownloadSegment();
			sent.SegmentData = new byte[] { 1, 2, 250 };
			byte[] wire = sent.GetBytes();
			// Frame (7) + type (1) + name (18) + major, minor (2) + count (4) + number (2) + length (2).
			wire[ 7 + 29 + 1 ] ^= 0x10;

			// Offset 7 + 29 + 1 = 37 is the second data byte, and ^= 0x10 turns its 2 into 18.
			// Every length stays the same, so the frame still parses and only a check on the
			// content can reject it, on both read paths.
			Assert.Throws<Exception>(() => new SendDownloadSegment().Decode(wire));
			SegmentLayer segment = new SegmentLayer();
			segment.Decode(wire);
			Assert.Throws<Exception>(() => new SendDownloadSegment(segment));
		}

		[Fact]
		public void NullAndEmptySegmentDataArriveAsNull()
		{
			// An absent array and a zero-length array both come back as null, so a reader cannot
			// tell them apart.
			foreach(byte[] data in new byte[][] { null, new byte[0] })
			{
				SendDownloadSegment sent = new SendDownloadSegment();
				sent.SegmentData = data;
				SendDownloadSegment got = new SendDownloadSegment();
				got.Decode(sent.GetBytes());
				Assert.Null(got.SegmentData);
			}
		}

		[Fact]
		public void NameLongerThanItsFieldArrivesCut()
		{
			RequestDownloadHeader sent = new RequestDownloadHeader();
			sent.Name = "a-name-of-twenty-four-ch";
			byte[] wire = sent.GetBytes();
			RequestDownloadHeader got = new RequestDownloadHeader();
			got.Decode(wire);

			// The 24-character name is cut to its first 18 characters. That fills the field with
			// no zero byte, so ReadString finds no end and returns the whole field. The data stays
			// 29 bytes whatever the name's length.
			Assert.Equal("a-name-of-twenty-f", got.Name);
			Assert.Equal(7 + 29, wire.Length);
		}

		[Fact]
		public void FrameLayoutIsPinned()
		{
			SendDownloadAbort sent = new SendDownloadAbort();
			sent.DownloadType = DownloadTypes.MapDll;
			sent.Name = "ab";
			sent.Major = 1;
			sent.Minor = 2;
			byte[] expected = new byte[28];
			// The frame starts with version 1, type code 114 in two bytes, and data length 21 in
			// four bytes. Next come the download type and the name, zero-padded to 18 bytes. Since
			// 21 = 1 + 18 + 2, Major and Minor land in the last two bytes, 26 and 27.
			byte[] head = { 1, 0, 114, 0, 0, 0, 21, 3, (byte) 'a', (byte) 'b' };
			head.CopyTo(expected, 0);
			expected[ 26 ] = 1;
			expected[ 27 ] = 2;

			Assert.Equal(expected, sent.GetBytes());

			// Bytes after the frame belong to the next one and are not read.
			byte[] twoFrames = new byte[56];
			expected.CopyTo(twoFrames, 0);
			expected.CopyTo(twoFrames, 28);
			SegmentLayer segment = new SegmentLayer();
			// Decode returns 28, the first frame's size, and takes only its 21 data bytes, so a
			// caller can step to the next frame by that count.
			Assert.Equal(28, segment.Decode(twoFrames));
			Assert.Equal(21, segment.Data.Length);
		}
	}
}
