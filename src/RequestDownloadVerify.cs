/*
 * Builds and parses a verification request that identifies a download by fleet, vehicle, type,
 * name and major and minor number. The body layout is byte for byte the same as the header
 * request; only the Type code, 103, tells the two apart. GetBytes fills Data and then defers to
 * the base serializer. Decode and the copying constructor parse Data through DecodeData.
 */
using System;
using System.IO;
using System.Text;

namespace MelbeMex.Transport.GenericProtocol.Downloads
{
	/// <summary>
	/// Summary description for RequestDownloadVerify.
	/// </summary>
	public class RequestDownloadVerify : SegmentLayer
	{
		private int _fleet;
		private int _vehicle;
		private DownloadTypes _downloadType;
		private string _name;
		private int _major;
		private int _minor;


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

		
		public RequestDownloadVerify()
		{
			Version = 1;
			Type = (int) DownloadSegmentTypes.RequestDownloadVerify;
		}

		public RequestDownloadVerify(SegmentLayer segment)
		{
			// Because the layout matches the header request, this Type check is the only thing
			// that stops a header body from being read as a verify request.
			if(segment.Type != (int) DownloadSegmentTypes.RequestDownloadVerify)
			{
				throw new Exception(string.Format("Can only create a segment of type {0}, not {1}", DownloadSegmentTypes.RequestDownloadVerify, segment.Type));
			}

			Version = segment.Version;
			Type = (int) DownloadSegmentTypes.RequestDownloadVerify;
			Data = segment.Data;

			DecodeData();
		}

		public override byte[] GetBytes()
		{
			using(MemoryStream os = new MemoryStream())
			{
				Write4ByteInteger(os, _fleet);
				Write4ByteInteger(os, _vehicle);
				// The type, Major and Minor are narrowed to one byte each, so values above 255
				// lose their high bits.
				os.WriteByte((byte) _downloadType);
				WriteString(os, _name, 18);
				os.WriteByte((byte) _major);
				os.WriteByte((byte) _minor);
				
                Data = os.ToArray();
				os.Close();

				return base.GetBytes();
			}
		}

		public override int Decode(byte[] payload)
		{
			int result = base.Decode (payload);

			// DecodeData runs after base.Decode so that the fields are parsed from the payload
			// just decoded.
			DecodeData();

			return result;
		}

		private void DecodeData()
		{
			int index = 0;

			_fleet = Read4ByteInteger( Data, ref index );
			_vehicle = Read4ByteInteger( Data, ref index );
			// Direct indexing throws IndexOutOfRangeException if Data ends before the type, Major
			// or Minor byte.
			_downloadType = (DownloadTypes) Data[ index ];
			++index;
			_name = ReadString( Data, ref index, 18 );
			_major = Data[ index ];
			++index;
			_minor = Data[ index ];
			++index;
		}



	}
}
