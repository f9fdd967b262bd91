/*
 * Builds and parses the header that announces a download: its type, name, major and minor number,
 * segment count, checksum and a force-update flag. GetBytes writes these fields into Data before
 * the base serializer runs. Decode and the copying constructor unpack them with DecodeData in the
 * same order. The checksum is whatever the caller sets; nothing here computes it.
 */
using System;
using System.IO;
using System.Text;

namespace MelbeMex.Transport.GenericProtocol.Downloads
{
	public class SendDownloadHeader : SegmentLayer 
	{
		private DownloadTypes _downloadType;
		private string _name;
		private int _major;
		private int _minor;
		private int _segmentCount;
		private uint _checksum;
		private bool _forceUpdate;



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
		public int SegmentCount
		{
			get { return _segmentCount; }
			set { _segmentCount = value; }
		}
		public uint Checksum
		{
			get { return _checksum; }
			set { _checksum = value; }
		}
		public bool ForceUpdate
		{
			get { return _forceUpdate; }
			set { _forceUpdate = value; }
		}
	

		public SendDownloadHeader()
		{
			Version = 1;
			Type = (int) DownloadSegmentTypes.SendDownloadHeader;
		}

		public SendDownloadHeader(SegmentLayer segment)
		{
			// Only Type 111 is accepted; other segments throw.
			if(segment.Type != (int) DownloadSegmentTypes.SendDownloadHeader)
			{
				throw new Exception(string.Format("Can only create a segment of type {0}, not {1}", DownloadSegmentTypes.SendDownloadHeader, segment.Type));
			}

			Version = segment.Version;
			Type = (int) DownloadSegmentTypes.SendDownloadHeader;
			Data = segment.Data;

			DecodeData();
		}

		public override byte[] GetBytes()
		{
			using(MemoryStream os = new MemoryStream())
			{
				// The type, Major and Minor are each narrowed to one byte, so a Minor of 300
				// decodes back as 44.
				os.WriteByte((byte) _downloadType);
				WriteString(os, _name, 18);
				os.WriteByte((byte) _major);
				os.WriteByte((byte) _minor);
				// After Minor come the segment count, the checksum and the flag, and DecodeData
				// reads them back in this order.
				Write4ByteInteger(os, _segmentCount);
				Write4ByteUInteger( os, _checksum );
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

			_downloadType = (DownloadTypes) Data[ index ];
			++index;
			_name = ReadString( Data, ref index, 18 );
			_major = Data[ index ];
			++index;
			_minor = Data[ index ];
			++index;
			// SegmentCount uses the signed 4-byte reader while Checksum uses the unsigned one,
			// matching the writers in GetBytes.
			_segmentCount = Read4ByteInteger( Data, ref index );
			_checksum = Read4ByteUInteger( Data, ref index );
			// Bytes after the flag are neither read nor rejected.
			_forceUpdate = ReadBool( Data, ref index );
		}
	}
}
