/*
 * Builds and parses a request for one numbered segment of a download. The body has the same fleet,
 * vehicle, type, name, major and minor fields as the header request, followed by the segment
 * number. GetBytes writes this layout into Data before the base serializer runs. Decode and the
 * copying constructor read it back with DecodeData in the same order.
 */
using System;
using System.IO;
using System.Text;

namespace MelbeMex.Transport.GenericProtocol.Downloads
{
	public class RequestDownloadSegment : SegmentLayer 
	{
		private int _fleet;
		private int _vehicle;
		private DownloadTypes _downloadType;
		private string _name;
		private int _major;
		private int _minor;
		private int _segmentNumber;


		public int Fleet
		{
			get { return _fleet; }
			set { _fleet = value; }
		}
		public int Vehicle
		{
			get { return _vehicle; }
			set { _vehicle = value; }
		}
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

		public RequestDownloadSegment()
		{
			Version = 1;
			Type = (int) DownloadSegmentTypes.RequestDownloadSegment;
		}

		public RequestDownloadSegment(SegmentLayer segment)
		{
			// Only a segment of Type 102 is accepted; any other Type throws before Version or Data
			// are taken over.
			if(segment.Type != (int) DownloadSegmentTypes.RequestDownloadSegment)
			{
				throw new Exception(string.Format("Can only create a segment of type {0}, not {1}", DownloadSegmentTypes.RequestDownloadSegment, segment.Type));
			}

			Version = segment.Version;
			Type = (int) DownloadSegmentTypes.RequestDownloadSegment;
			Data = segment.Data;

			// The fields are set as soon as the segment is wrapped, so the new object can be read
			// without calling Decode.
			DecodeData();
		}

		public override byte[] GetBytes()
		{
			using(MemoryStream os = new MemoryStream())
			{
				Write4ByteInteger(os, _fleet);
				Write4ByteInteger(os, _vehicle);
				os.WriteByte((byte) _downloadType);
				WriteString(os, _name, 18);
				os.WriteByte((byte) _major);
				os.WriteByte((byte) _minor);
				// The segment number goes last and uses Write2ByteInteger, and DecodeData reads it
				// after Minor with the matching Read2ByteInteger.
				Write2ByteInteger(os, _segmentNumber);
				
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

			_fleet = Read4ByteInteger( Data, ref index );
			_vehicle = Read4ByteInteger( Data, ref index );
			// A byte outside the DownloadTypes values is stored without any check.
			_downloadType = (DownloadTypes) Data[ index ];
			++index;
			_name = ReadString( Data, ref index, 18 );
			_major = Data[ index ];
			++index;
			_minor = Data[ index ];
			++index;
            // Any bytes after the segment number are neither read nor rejected.
            _segmentNumber = Read2ByteInteger(Data, ref index);
		}
	}
}
