/*
 * Builds and parses an error report about a configuration, carrying fleet, vehicle, name, major
 * and minor number and an error text. Unlike the other fleet and vehicle messages, it has no
 * download-type byte. GetBytes writes the fields into Data for the base serializer, and Decode or
 * the copying constructor reads them back through DecodeData in the same order.
 */
using System;
using System.IO;
using System.Text;

namespace MelbeMex.Transport.GenericProtocol.Downloads
{
	public class SendConfigurationError : SegmentLayer 
	{
		private int _fleet;
		private int _vehicle;
		private string _name;
		private int _major;
		private int _minor;
		private string _error;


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
		public string Error
		{
			get { return _error; }
			set { _error = value; }
		}

		
		public SendConfigurationError()
		{
			Version = 1;
			Type = (int) DownloadSegmentTypes.SendConfigurationError;
		}

		public SendConfigurationError(SegmentLayer segment)
		{
			// A segment with any Type other than 104 throws here.
			if(segment.Type != (int) DownloadSegmentTypes.SendConfigurationError)
			{
				throw new Exception(string.Format("Can only create a segment of type {0}, not {1}", DownloadSegmentTypes.SendConfigurationError, segment.Type));
			}

			Version = segment.Version;
			Type = (int) DownloadSegmentTypes.SendConfigurationError;
			Data = segment.Data;

			DecodeData();
		}

		public override byte[] GetBytes()
		{
			using(MemoryStream os = new MemoryStream())
			{
				Write4ByteInteger(os, _fleet);
				Write4ByteInteger(os, _vehicle);
				// The name follows Vehicle directly because this layout has no download-type byte.
				WriteString(os, _name, 18);
				os.WriteByte((byte) _major);
				os.WriteByte((byte) _minor);
				// The error text is written with the same width of 18 as the name, and DecodeData
				// reads it after Minor with that width.
				WriteString(os, _error, 18);
				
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
			_name = ReadString( Data, ref index, 18 );
			_major = Data[ index ];
			++index;
			_minor = Data[ index ];
			++index;
			// Anything after the error text in Data is ignored.
			_error = ReadString( Data, ref index, 18 );
		}
	}
}
