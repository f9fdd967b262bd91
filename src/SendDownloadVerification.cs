/*
 * Builds and parses the verification data for a finished download: its type, name, major and minor
 * number, segment count, checksum, total byte count and a force-update flag. GetBytes writes the
 * fields into Data and then hands off to the base serializer. Decode and the copying constructor
 * read them back with DecodeData in the same order. Checksum and TotalBytes are only carried;
 * nothing here computes or compares them.
 */
using System;
using System.IO;
using System.Text;

namespace MelbeMex.Transport.GenericProtocol.Downloads
{
	public class SendDownloadVerification : SegmentLayer 
	{
		private DownloadTypes _downloadType;
		private string _name;
		private int _major;
		private int _minor;
		private uint _checksum;
		private uint _totalBytes;
		private bool _forceUpdate;
		private int _segmentCount;

		public DownloadTypes DownloadType
		{
			get { return _downloadType; }
			set { _downloadType = value; }
		}
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		public int Major
		{
			get { return _major; }
			set { _major = value; }
		}
		public int Minor
		{
			get { return _minor; }
			set { _minor = value; }
		}
		public uint Checksum
		{
			get { return _checksum; }
			set { _checksum = value; }
		}
		public uint TotalBytes
		{
			get { return _totalBytes; }
			set { _totalBytes = value; }
		}
		public bool ForceUpdate
		{
			get { return _forceUpdate; }
			set { _forceUpdate = value; }
		}
		public int SegmentCount
		{
			get { return _segmentCount; }
			set { _segmentCount = value; }
		}
	

		public SendDownloadVerification()
		{
			Version = 1;
			Type = (int) DownloadSegmentTypes.SendDownloadVerification;
		}

		public SendDownloadVerification(SegmentLayer segment)
		{
			// Segments with any Type other than 113 throw before their data is used.
			if(segment.Type != (int) DownloadSegmentTypes.SendDownloadVerification)
			{
				throw new Exception(string.Format("Can only create a segment of type {0}, not {1}", DownloadSegmentTypes.SendDownloadVerification, segment.Type));
			}

			Version = segment.Version;
			Type = (int) DownloadSegmentTypes.SendDownloadVerification;
			Data = segment.Data;

			DecodeData();
		}

		public override byte[] GetBytes()
		{
			using(MemoryStream os = new MemoryStream())
			{
				os.WriteByte((byte) _downloadType);
				WriteString(os, _name, 18);
				os.WriteByte((byte) _major);
				os.WriteByte((byte) _minor);
				// After Minor the order is segment count, checksum, total bytes, then the flag;
				// changing it here means changing DecodeData too.
				Write4ByteInteger(os, _segmentCount);
				Write4ByteUInteger( os, _checksum );
				Write4ByteUInteger( os, _totalBytes );
				WriteBool( os, _forceUpdate );
				
                Data = os.ToArray();
				os.Close();
                return base.GetBytes();
			}
		}

		public override int Decode(byte[] payload)
		{
			int result = base.Decode (payload);

			DecodeData();

			return result;
		}

		private void DecodeData()
		{
			int index = 0;

			// A type byte outside 1 to 5 is kept without any check.
			_downloadType = (DownloadTypes) Data[ index ];
			++index;
			_name = ReadString( Data, ref index, 18 );
			_major = Data[ index ];
			++index;
			_minor = Data[ index ];
			++index;
			_segmentCount = Read4ByteInteger( Data, ref index );
			_checksum = Read4ByteUInteger( Data, ref index );
			// TotalBytes follows Checksum in Data, and both are read with the unsigned reader.
			_totalBytes = Read4ByteUInteger( Data, ref index );
			// The flag is the last field read; any later bytes are ignored.
			_forceUpdate = ReadBool( Data, ref index );
		}
	}
}
