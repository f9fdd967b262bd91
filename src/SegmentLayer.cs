using System;
using System.IO;
using System.Text;

namespace MelbeMex.Transport.GenericProtocol
{
	/// <summary>
	/// One frame on the wire: version (1), type code (2), data length (4), then Data. A segment read
	/// from the wire is a plain SegmentLayer, and the typed messages re-read it by its Type.
	/// Integers are sent most significant byte first.
	/// </summary>
	public class SegmentLayer
	{
		private int _version;
		private int _type;
		private byte[] _data;


		public int Version
		{
			get { return _version; }
			set { _version = value; }
		}
		public int Type
		{
			get { return _type; }
			set { _type = value; }
		}
		public byte[] Data
		{
			get { return _data; }
			set { _data = value; }
		}


		/// <summary>
		/// Frames Data behind the version, type code and data length. A null Data is sent as
		/// length 0.
		/// </summary>
		public virtual byte[] GetBytes()
		{
			using(MemoryStream os = new MemoryStream())
			{
				int length = _data == null ? 0 : _data.Length;

				os.WriteByte((byte) _version);
				Write2ByteInteger(os, _type);
				Write4ByteInteger(os, length);
				if(length > 0)
				{
					os.Write(_data, 0, length);
				}

				return os.ToArray();
			}
		}

		/// <summary>
		/// Reads one frame from the start of payload and returns the number of bytes it took.
		/// Bytes after the frame are left alone.
		/// </summary>
		public virtual int Decode(byte[] payload)
		{
			int index = 0;

			_version = payload[ index ];
			++index;
			_type = Read2ByteInteger( payload, ref index );
			int length = Read4ByteInteger( payload, ref index );
			_data = new byte[ length ];
			Array.Copy( payload, index, _data, 0, length );
			index += length;

			return index;
		}

		/// <summary>
		/// Unsigned, 0-65535.
		/// </summary>
		protected static void Write2ByteInteger(Stream os, int value)
		{
			os.WriteByte((byte) (value >> 8));
			os.WriteByte((byte) value);
		}

		protected static void Write4ByteInteger(Stream os, int value)
		{
			Write4ByteUInteger(os, (uint) value);
		}

		protected static void Write4ByteUInteger(Stream os, uint value)
		{
			os.WriteByte((byte) (value >> 24));
			os.WriteByte((byte) (value >> 16));
			os.WriteByte((byte) (value >> 8));
			os.WriteByte((byte) value);
		}

		protected static void WriteBool(Stream os, bool value)
		{
			os.WriteByte((byte) (value ? 1 : 0));
		}

		/// <summary>
		/// A field of exactly length bytes: ASCII, cut to the field when longer, padded with zero
		/// bytes. A null string is sent as zeros.
		/// </summary>
		protected static void WriteString(Stream os, string value, int length)
		{
			byte[] field = new byte[ length ];
			if(value != null)
			{
				Encoding.ASCII.GetBytes(value, 0, Math.Min(value.Length, length), field, 0);
			}
			os.Write(field, 0, length);
		}

		protected static int Read2ByteInteger(byte[] data, ref int index)
		{
			int value = (data[ index ] << 8) | data[ index + 1 ];
			index += 2;
			return value;
		}

		protected static int Read4ByteInteger(byte[] data, ref int index)
		{
			return (int) Read4ByteUInteger( data, ref index );
		}

		protected static uint Read4ByteUInteger(byte[] data, ref int index)
		{
			uint value = ((uint) data[ index ] << 24) | ((uint) data[ index + 1 ] << 16) | ((uint) data[ index + 2 ] << 8) | data[ index + 3 ];
			index += 4;
			return value;
		}

		protected static bool ReadBool(byte[] data, ref int index)
		{
			bool value = data[ index ] != 0;
			++index;
			return value;
		}

		/// <summary>
		/// Reads a field of length bytes up to its first zero byte, and always advances past the
		/// whole field.
		/// </summary>
		protected static string ReadString(byte[] data, ref int index, int length)
		{
			int end = Array.IndexOf( data, (byte) 0, index, length );
			string value = Encoding.ASCII.GetString( data, index, (end < 0 ? index + length : end) - index );
			index += length;
			return value;
		}
	}
}
