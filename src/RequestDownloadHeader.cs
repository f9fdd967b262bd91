/*
 * Builds and parses the body of a download-header request, which names a fleet, vehicle, download
 * type, name and major and minor number. GetBytes packs the fields into Data and then calls the
 * base serializer. Decode and the copying constructor fill Data first and then unpack it with
 * DecodeData, so the write and read orders must stay the same.
 */
using System;
using System.IO;
using System.Text;

namespace MelbeMex.Transport.GenericProtocol.Downloads
{
	/// <summary>
	/// Summary description for RequestDownloadHeader.
	/// </summary>
	public class RequestDownloadHeader : SegmentLayer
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

		
		public RequestDownloadHeader()
		{
			Version = 1;
			Type = (int) DownloadSegmentTypes.RequestDownloadHeader;
		}

		public RequestDownloadHeader(SegmentLayer segment)
		{
			// Refuses any segment whose Type is not 101, so a body with another layout is never
			// read with this one.
			if(segment.Type != (int) DownloadSegmentTypes.RequestDownloadHeader)
			{
				throw new Exception(string.Format("Can only create a segment of type {0}, not {1}", DownloadSegmentTypes.RequestDownloadHeader, segment.Type));
			}

			Version = segment.Version;
			Type = (int) DownloadSegmentTypes.RequestDownloadHeader;
			Data = segment.Data;

			DecodeData();
		}

		public override byte[] GetBytes()
		{
			using(MemoryStream os = new MemoryStream())
			{
				Write4ByteInteger(os, _fleet);
				Write4ByteInteger(os, _vehicle);
				// In the default unchecked context only the low 8 bits of the type, Major and
				// Minor are sent, so a Major of 258 decodes back as 2.
				os.WriteByte((byte) _downloadType);
				WriteString(os, _name, 18);
				os.WriteByte((byte) _major);
				os.WriteByte((byte) _minor);
				
                // Data is replaced with the new body before the base call, so base.GetBytes sees
                // the current field values and not an older body.
                Data = os.ToArray();
				os.Close();

				return base.GetBytes();
			}
		}

		public override int Decode(byte[] payload)
		{
			// Fields are read from Data only after base.Decode has run, and the base result is
			// returned unchanged.
			int result = base.Decode (payload);

			DecodeData();

			return result;
		}

		private void DecodeData()
		{
			int index = 0;

			_fleet = Read4ByteInteger( Data, ref index );
			_vehicle = Read4ByteInteger( Data, ref index );
			// Casting the byte does not check it, so a value of 9 is kept even though
			// DownloadTypes defines only 1 to 5.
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
