/*
 * Builds and parses one numbered piece of a download: the download's type, name and version, the
 * total segment count, this segment's number, a length-prefixed data block and a checksum over
 * that block. GetBytes computes the checksum as the unsigned sum of the data bytes. DecodeData
 * recomputes that sum while copying the block and throws if it differs from the stored value.
 */
using System;
using System.IO;
using System.Text;

namespace MelbeMex.Transport.GenericProtocol.Downloads
{
	public class SendDownloadSegment : SegmentLayer 
	{
		private DownloadTypes _downloadType;
		private string _name;
		private int _major;
		private int _minor;
		private int _segmentNumber;
		private byte[] _segmentData;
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
		public int SegmentNumber
		{
			get { return _segmentNumber; }
			set { _segmentNumber = value; }
		}
		public byte[] SegmentData
		{
			get { return _segmentData; }
			set { _segmentData = value; }
		}
		public int SegmentCount
		{
			get { return _segmentCount; }
			set { _segmentCount = value; }
		}
	

		public SendDownloadSegment()
		{
			Version = 1;
			Type = (int) DownloadSegmentTypes.SendDownloadSegment;
		}

		public SendDownloadSegment(SegmentLayer segment)
		{
			if(segment.Type != (int) DownloadSegmentTypes.SendDownloadSegment)
			{
				throw new Exception(string.Format("Can only create a segment of type {0}, not {1}", DownloadSegmentTypes.SendDownloadSegment, segment.Type));
			}

			Version = segment.Version;
			Type = (int) DownloadSegmentTypes.SendDownloadSegment;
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
				// The count is written before the segment number, the reverse of the property
				// order, and DecodeData reads them in this same order.
				Write4ByteInteger(os, _segmentCount);
				Write2ByteInteger(os, _segmentNumber);
				// A null block is sent as length 0 with checksum 0.
				if(_segmentData == null)
				{
					Write2ByteInteger(os, 0);
					Write4ByteUInteger( os, 0);
				}
				else
				{
					Write2ByteInteger(os, _segmentData.Length);
					os.Write( _segmentData, 0, _segmentData.Length );
					// The checksum is the plain sum of the bytes; for example, data {1, 2, 250}
					// gives 253.
					uint sum = 0;
					foreach( byte b in _segmentData )
						sum += b;

					Write4ByteUInteger( os, sum );
				}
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
			_segmentCount = Read4ByteInteger( Data, ref index );
			_segmentNumber = Read2ByteInteger( Data, ref index );
			int dataLen = Read2ByteInteger( Data, ref index );
			// The block is cleared first, so a body with length 0 leaves SegmentData null. An
			// empty array that was sent therefore decodes back as null, not as an empty array.
			_segmentData = null;

			uint sum = 0;
			if( dataLen > 0 )
			{
				_segmentData = new byte[ dataLen ];
				for( int i = 0; i < dataLen; i++ )
				{
					// Each byte is added to the running sum as it is copied, so the check below
					// needs no second pass.
					_segmentData[ i ] = Data[ index ];
					++index;
					sum += _segmentData[ i ];
				}
			}
			uint chkSum = Read4ByteUInteger( Data, ref index );

			// On a mismatch every earlier field has already been overwritten, so the object holds
			// the partly decoded values when this throws.
			if( chkSum != sum )
				throw new Exception( string.Format( "Segment Data Checksum {0} does not match {1}", chkSum, sum ) );


		
		}
	}
}
