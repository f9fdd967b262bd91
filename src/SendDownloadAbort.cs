/*
 * Builds and parses an abort notice for a download, naming only its type, name and major and minor
 * number. GetBytes writes these four fields into Data and then calls the base serializer. Decode
 * and the copying constructor read them back through DecodeData in the same order.
 */
using System;
using System.IO;
using System.Text;

namespace MelbeMex.Transport.GenericProtocol.Downloads
{
	/// <summary>
	/// Summary description for SendDownloadAbort.
	/// </summary>
	public class SendDownloadAbort : SegmentLayer
	{
		private DownloadTypes _downloadType;
		private string _name;
		private int _major;
		private int _minor;
		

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
		

		public SendDownloadAbort()
		{
			Version = 1;
			Type = (int) DownloadSegmentTypes.SendDownloadAbort;
		}

		public SendDownloadAbort(SegmentLayer segment)
		{
			// Any Type other than 114 throws before any field is set.
			if(segment.Type != (int) DownloadSegmentTypes.SendDownloadAbort)
			{
				throw new Exception(string.Format("Can only create a segment of type {0}, not {1}", DownloadSegmentTypes.SendDownloadAbort, segment.Type));
			}

			Version = segment.Version;
			Type = (int) DownloadSegmentTypes.SendDownloadAbort;
			Data = segment.Data;

			DecodeData();
		}

		public override byte[] GetBytes()
		{
			using(MemoryStream os = new MemoryStream())
			{
				// The body starts with the type byte, because this message has no fleet or vehicle
				// fields.
				os.WriteByte((byte) _downloadType);
				WriteString(os, _name, 18);
				os.WriteByte((byte) _major);
				os.WriteByte((byte) _minor);
				
                Data = os.ToArray();
				os.Close();

				// Data holds the new body before base.GetBytes runs.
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

			// The type is read from the first byte of Data without checking that it is a defined
			// DownloadTypes value.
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
