using System;
using System.Collections.Generic;
using System.IO;

namespace GraphoGame.connection
{
	/// <summary>
	/// A request in the big-endian form a Java DataInputStream reads: int protocol version, int command,
	/// int parameter count, then each parameter as a type byte and its value (string and byte[] as an int
	/// length, -1 for null, and the bytes; string in UTF-8; bool one byte; DateTime as long Java milliseconds).
	/// </summary>
	public class GraphoRequestPacket
	{
		public enum ParameterType : byte { String = 1, Int, Long, Bool, Bytes, DateTime }

		public int protocolVersion;
		private readonly GraphoServerCommands command;
		private readonly List<object> parameters = new List<object>();

		public GraphoRequestPacket(GraphoServerCommands command) {
			this.command = command;
		}

		public GraphoServerCommands GetCommand() {
			return command;
		}

		/// <summary>
		/// Takes a string, int, long, bool, byte[] or DateTime; null is sent as a null string.
		/// </summary>
		public void AddParameter(object value) {
			parameters.Add(value);
		}

		public void SetParameter(int index, object value) {
			parameters[index] = value;
		}

		public byte[] GetPacket(int protocolVersion) {
			this.protocolVersion = protocolVersion;
			var s = new MemoryStream();
			Write(s, protocolVersion, 4);
			Write(s, (int)command, 4);
			Write(s, parameters.Count, 4);
			foreach (var p in parameters) {
				WriteParameter(s, p);
			}
			return s.ToArray();
		}

		internal static void WriteParameter(Stream s, object value) {
			switch (value) {
			case null:
				s.WriteByte((byte)ParameterType.String);
				Write(s, -1, 4);
				break;
			case string str:
				s.WriteByte((byte)ParameterType.String);
				WriteBytes(s, System.Text.Encoding.UTF8.GetBytes(str));
				break;
			case int i:
				s.WriteByte((byte)ParameterType.Int);
				Write(s, i, 4);
				break;
			case long l:
				s.WriteByte((byte)ParameterType.Long);
				Write(s, l, 8);
				break;
			case bool b:
				s.WriteByte((byte)ParameterType.Bool);
				s.WriteByte(b ? (byte)1 : (byte)0);
				break;
			case byte[] bytes:
				s.WriteByte((byte)ParameterType.Bytes);
				WriteBytes(s, bytes);
				break;
			case DateTime d:
				s.WriteByte((byte)ParameterType.DateTime);
				Write(s, (long)(d.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds, 8);
				break;
			default:
				throw new ArgumentException("Unsupported parameter type " + value.GetType());
			}
		}

		private static void WriteBytes(Stream s, byte[] bytes) {
			Write(s, bytes.Length, 4);
			s.Write(bytes, 0, bytes.Length);
		}

		private static void Write(Stream s, long value, int size) {
			for (int i = size - 1; i >= 0; i--) {
				s.WriteByte((byte)(value >> (8 * i)));
			}
		}
	}
}
