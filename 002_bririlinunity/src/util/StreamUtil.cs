using System;
using System.Collections.Generic;

using java.io;

using bririlin.common.cfg;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.type;
using bririlin.unity.ui;
using bririlin.unity.io;
using bririlin.unity.secure;

namespace bririlin.unity.util {

public class StreamUtil {
	#region << FinalDeserializer >>

	public delegate void FinalDeserialize();

	private static List<FinalDeserialize> finalDeserializer_ = new List<FinalDeserialize>();
	private static List<List<FinalDeserialize>> finalDeserializeStack_ = new List<List<FinalDeserialize>>();

	/**
	 * 逆シリアライズ終了後一度だけ逆シリアライズ結果に対して行う処理を設定する
	 */
	public static void ClearFinalDeserialize() {
		finalDeserializer_.Clear();
	}
	public static void AddFinalDeserialize(FinalDeserialize method) {
		finalDeserializer_.Add(method);
	}
	public static void ExecuteFinalDeserialize() {
		// Indexed loop with Count re-read each pass, so a callback that adds another callback
		// during execution also gets run before the list is cleared.
		for(var i=0; i<finalDeserializer_.Count; i++) {
			finalDeserializer_[i]();
		}
		finalDeserializer_.Clear();
	}

	/// <summary>
	/// Saves the pending callbacks and starts a fresh list, so a nested load's callbacks run when
	/// its own Pop happens rather than with the outer load.
	/// </summary>
	public static void PushFinalDeserialize() {
		finalDeserializeStack_.Add(finalDeserializer_);
		finalDeserializer_ = new List<FinalDeserialize>();
	}
	/// <summary>
	/// Runs the inner callbacks first and then restores the outer list; with no matching Push it
	/// does nothing, and the current callbacks stay queued.
	/// </summary>
	public static void PopFinalDeserialize() {
		if(finalDeserializeStack_.Count > 0) {
			ExecuteFinalDeserialize();
			finalDeserializer_ = finalDeserializeStack_[finalDeserializeStack_.Count-1];
			finalDeserializeStack_.RemoveAt(finalDeserializeStack_.Count-1);
		}
	}

	#endregion

	#region << Versional Stream >>

	/// <summary>
	/// VersionObject is the object written by WriteVersion() method and interpret by ReadVersion() method.
	/// Please call ReadVersion() only once in the ISerializable.Deserialize() method.
	/// </summary>
	public class VersionObject : System.IDisposable {
		internal InputStream stream_;

		internal VersionObject(InputStream stream) {
			stream_ = stream;
		}

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		public void Dispose() {
			// Clearing stream_ after the pop makes a second Dispose harmless, so the version is
			// never popped twice.
			if(stream_ != null) {
				stream_.PopVersion();
				stream_ = null;
			}
		}
	}

	private static byte[] VersionCodeMark = System.Text.Encoding.ASCII.GetBytes("VER");

	/// <summary>
	/// Writes the version associated with the stream after the object inside the scope being written.
	/// </summary>
	/// <first>Extends the System.IDisposable and use this object inside the using statement code block</first>
	/// <param name="os">Stream of the output destination</param>
	/// <param name="code">Version code of your ISerializable implementation class</param>
	/// <second>Call this method after abort a decision that may cause an exception at the write time.</second>
	/// <example>
	/// <code>
	/// public void Serialize(OutputStream stream) {
	///     StreamUtil.WriteInt(42);
	///     using(StreamUtil.WriteVersion(stream, 200)) {
	///         StreamUtil.WriteString(stream, "");
	///     }
	/// }
	/// </code>
	/// </example>
	public static VersionObject WriteVersion(OutputStream stream, int code) {
		// Written without a length prefix so that ReadVersion can compare the raw bytes against
		// the mark.
		Write(stream, VersionCodeMark, false);
		WriteInt(stream, code);
		// The writer returns an object with no stream, so its Dispose does nothing; the version is
		// pushed and popped only on the reading side.
		return new VersionObject(null);
	}

	/// <summary>
	/// Read the version associated with the stream and determine the read range of the object by it.
	/// </summary>
	/// <first>Extends the System.IDisposable and use this object inside the using statement code block</first>
	/// <param name="os">Stream of the input source</param>
	/// <second>Call this method first in the Deserialize() implementation of your ISerializable class</second>
	/// <example>
	/// <code>
	/// public void Deserialize(InputStream stream) {
	///     int i = StreamUtil.ReadInt(42);
	///     using(StreamUtil.ReadVersion(stream)) {
	///         String s = StreamUtil.ReadString(stream);
	///     }
	/// }
	/// </code>
	/// </example>
	public static VersionObject ReadVersion(InputStream stream) {
		// The peek needs the 3-byte mark plus a 4-byte int, so fewer than 7 available bytes are
		// treated as an unversioned section with code 0.
		const int versionCodeBytes = 7;
		var remain = stream.Available();
		var code = 0;
		if(remain >= versionCodeBytes) {
			stream.Mark(VersionCodeMark.Length);
			var testMark = Read(stream, VersionCodeMark.Length);
			var match = true;
			for(var i=0; i<VersionCodeMark.Length; i++) {
				if(VersionCodeMark[i] != testMark[i]) match = false;
			}
			if(match){
				var testVersion = ReadInt(stream);
				// Only codes 1 to 1000 count as a version; anything else means the bytes were
				// ordinary data that happened to start with the mark, so the stream is rewound to
				// the Mark and read as version 0.
				if(testVersion > 0 && testVersion <= 1000) code = testVersion;
				else stream.Reset();
			}
			else stream.Reset();
		}
		// PushVersion runs on every path, including version 0, so the VersionObject's Dispose must
		// always pop exactly once; use it in a using block so pushes and pops stay balanced.
		stream.PushVersion(code);
		return new VersionObject(stream);
	}

	#endregion

	private StreamUtil() {
	}

	#region << InputStreamUtil >>

	/// <summary>
	/// Read the specified stream and size.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	/// <param name="size">Size.The number of bytes that should be read from Stream.</param>
	[Obsolete]
	public static byte[] Read(InputStream stream, int size) {
		// -1 is the length prefix for null data and returns null without reading anything.
		if(size == -1) return null;
		var baos = new ByteArrayOutputStream();
		// The buffer is capped at 4096 bytes, so a large requested size does not allocate it all
		// at once; the loop then gathers partial reads until size is reached.
		var buf = new byte[Math.Min(size, 4096)];
		int len = 0, total = 0;
		while(total < size) {
			len = stream.Read(buf, 0, Math.Min(buf.Length, size-total));
			if(len<0) break;
			total += len;
			if(len>0) baos.Write(buf, 0, len);
		}
		// A stream that ends before size bytes arrive throws EOFException rather than returning a
		// short array.
		if(total < size) throw new EOFException("request[" + size + "] read[" + total + "]");
		buf = null;
		return baos.ToByteArray();
	}

	/// <summary>
	/// Read the specified stream(byte[]), index and size.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	/// <param name="buf">Buffer which is bytes input from Stream.</param>
	/// <param name="size">Size.The number of bytes that should be read from Stream.</param>
	public static byte[] Read(InputStream stream, byte[] buf, int size) {
		if(size == -1) return null;

		int len = 0, total = 0;
		while(total < size) {
			// Reads straight into the caller's buffer at offset total; buf must hold at least size
			// bytes.
			len = stream.Read(buf, total, size-total);
			if(len<0) break;
			total += len;
		}
		if(total < size) throw new EOFException("request[" + size + "] read[" + total + "]");
		return buf;
	}

	/// <summary>
	/// Read the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	/// <param name="size">If set to <c>true</c>,The length of bytes that should be read from stream.</param>
	[Obsolete]
	public static byte[] Read(InputStream stream, bool size) {
		// When size is true the data carries a 4-byte length prefix, which may be -1 for null;
		// otherwise everything up to end of stream is read.
		if(size) return Read(stream, ReadInt(stream));	// read for Integer.
		#pragma warning disable CS0162, CS0618
		else     return Read(stream);					// read for Stream.
		#pragma warning restore CS0162, CS0618
	}

	/// <summary>
	/// Read the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	[Obsolete]
	public static byte[] Read(InputStream stream) {
		var baos = new ByteArrayOutputStream();
		var buf = new byte[1024];
		// Reads until the stream reports end (a negative count); a zero-length read just loops
		// again.
		while(true) {
			int len = stream.Read(buf, 0, buf.Length);
			if(len < 0) break;
			if(len > 0) baos.Write(buf, 0, len);
		}
		return baos.ToByteArray();
	}

	/// <summary>
	/// Read the bType.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static sbyte ReadByte(InputStream stream) {
		return (sbyte)Read(stream, 1)[0];
	}
	public static byte ReadUnsignedByte(InputStream stream) {
		return Read(stream, 1)[0];
	}

	/// <summary>
	/// Read the shType.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static short ReadShort(InputStream stream) {
		var le = Read(stream, 2);
		return EncodeUtil.ByteAryToShort(le);
	}
	public static short ReadShortLE(InputStream stream) {
		var le = Read(stream, 2);
		return EncodeUtil.ByteAryToShort(le, false);
	}
	public static ushort ReadUnsignedShort(InputStream stream) {
		var be = Read(stream, 2);
		return EncodeUtil.ByteAryToUShort(be);
	}

	/// <summary>
	/// Read the intType.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static int ReadInt(InputStream stream) {
		var le = Read(stream, 4);
		return EncodeUtil.ByteAryToInt(le);
	}
	public static int ReadIntLE(InputStream stream) {
		var le = Read(stream, 4);
		return EncodeUtil.ByteAryToInt(le, false);
	}
	public static uint ReadUnsignedInt(InputStream stream) {
		var be = Read(stream, 4);
		return EncodeUtil.ByteAryToUInt(be);
	}

	/// <summary>
	/// Read the longType.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static long ReadLong(InputStream stream) {
		var le = Read(stream, 8);
		return EncodeUtil.ByteAryToLong(le);
	}
	public static long ReadLongLE(InputStream stream) {
		var le = Read(stream, 8);
		return EncodeUtil.ByteAryToLong(le, false);
	}
	public static ulong ReadUnsignedLong(InputStream stream) {
		var be = Read(stream, 8);
		return EncodeUtil.ByteAryToULong(be);
	}

	/// <summary>
	/// Read the booleanType.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static bool ReadBoolean(InputStream stream) {
		// Only a byte value of exactly 1 reads as true; any other value is false. WriteBoolean
		// writes 1 or 0.
		return Read(stream, 1)[0] == 1;
	}

	/// <summary>
	/// Read the Float.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static float ReadFloat(InputStream stream) {
		var le = Read(stream, 4);
		return EncodeUtil.ByteAryToFloat(le);
	}

	/// <summary>
	/// Read the FixedFloat.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static FixedFloat ReadFixedFloat(InputStream stream) {
		var ff = new FixedFloat();
		ff.Deserialize(stream);
		return ff;
	}

	/// <summary>
	/// Read the Float.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static float ReadFloat_iOS_OLD(InputStream stream) {
		var le = Read(stream, 4);
		// This older float format is an int scaled by 10000; for example, a stored 12345 reads
		// back as 1.2345f.
		return EncodeUtil.ByteAryToInt(le) / 10000f;
	}

	/// <summary>
	/// Read the Double.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static double ReadDouble(InputStream stream) {
		var le = Read(stream, 8);
		return EncodeUtil.ByteAryToDouble(le);
	}

	public static Vector3D ReadVector3D(InputStream stream) {
		var vec = new Vector3D();
		vec.SetX(ReadFloat(stream));
		vec.SetY(ReadFloat(stream));
		vec.SetZ(ReadFloat(stream));
		return vec;
	}
	public static Vector3D ReadVector3D_iOS_OLD(InputStream stream) {
		var vec = new Vector3D();
		vec.SetX(ReadFloat_iOS_OLD(stream));
		vec.SetY(ReadFloat_iOS_OLD(stream));
		vec.SetZ(ReadFloat_iOS_OLD(stream));
		return vec;
	}

	/// <summary>
	/// Read the Point from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static Point ReadPoint(InputStream stream) {
		return new Point() { X = ReadInt(stream), Y = ReadInt(stream), H = ReadInt(stream) };
	}

	/// <summary>
	/// Read the PointF from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static PointF ReadPointF(InputStream stream) {
		return new PointF() { X = ReadFloat(stream), Y = ReadFloat(stream), H = ReadFloat(stream) };
	}

	/// <summary>
	/// Read the Location from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static Location ReadLocation(InputStream stream) {
		return new Location() { Xi = ReadInt(stream), Yi = ReadInt(stream), Hi = ReadInt(stream) };
	}

	/// <summary>
	/// Read the Circle from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static Circle ReadCircle(InputStream stream) {
		return new Circle() { X = ReadInt(stream), Y = ReadInt(stream), H = ReadInt(stream), Radius = ReadInt(stream) };
	}

	/// <summary>
	/// Read the CircleF from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static CircleF ReadCircleF(InputStream stream) {
		return new CircleF() { X = ReadFloat(stream), Y = ReadFloat(stream), H = ReadFloat(stream), Radius = ReadFloat(stream) };
	}

	/// <summary>
	/// Read the Cylinder from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static Cylinder ReadCylinder(InputStream stream) {
		return new Cylinder() { X = ReadInt(stream), Y = ReadInt(stream), H = ReadInt(stream), Radius = ReadInt(stream), Height = ReadInt(stream) };
	}

	/// <summary>
	/// Read the CylinderF from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static CylinderF ReadCylinderF(InputStream stream) {
		return new CylinderF() { X = ReadFloat(stream), Y = ReadFloat(stream), H = ReadFloat(stream), Radius = ReadFloat(stream), Height = ReadFloat(stream) };
	}

	/// <summary>
	/// Read the Rect from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static Rect ReadRect(InputStream stream) {
		return new Rect() { X = ReadInt(stream), Y = ReadInt(stream), Width = ReadInt(stream), Height = ReadInt(stream) };
	}

	/// <summary>
	/// Read the RectF from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static RectF ReadRectF(InputStream stream) {
		return new RectF() { X = ReadFloat(stream), Y = ReadFloat(stream), Width = ReadFloat(stream), Height = ReadFloat(stream) };
	}

	/// <summary>
	/// Read the Size from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static Size ReadSize(InputStream stream) {
		return new Size() { Width = ReadInt(stream), Height = ReadInt(stream) };
	}

	/// <summary>
	/// Read the SizeF from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static SizeF ReadSizeF(InputStream stream) {
		return new SizeF() { Width = ReadFloat(stream), Height = ReadFloat(stream) };
	}

	/// <summary>
	/// Read the String from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static string ReadString(InputStream stream) {
		// A string is a length-prefixed UTF-8 byte block, and a prefix of -1 gives back null.
		var data = Read(stream, true);
		if(data == null) return null;
		// With localization on, the decoded text goes through the translate table before it is
		// returned.
		if(Config.SAVEDATA_LOCALIZE) {
			return ReadTranslate(StringUtil.GetString(data));
		}
		return StringUtil.GetString(data);
	}

	/// <summary>
	/// Read Object from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static T ReadObject<T>(InputStream stream) where T : ISerializable {
		// Every object is preceded by a boolean presence flag; false yields null or default and
		// reads nothing more. T needs a public parameterless constructor for Activator.
		if(!ReadBoolean(stream)) return default(T);
		var obj = (ISerializable)System.Activator.CreateInstance(typeof(T));
		obj.Deserialize(stream);
		return (T)obj;
	}

	/// <summary>
	/// Read Object from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	/// <param name="obj">An instance has already exists. It fills the data that was read in this instance. </param>
	public static ISerializable ReadObject(InputStream stream, ISerializable obj) {
		// Like ReadArray, an exhausted stream leaves the given object untouched for older save
		// data; otherwise a false flag replaces it with null.
		if(stream.Available() <= 0) return obj;	// for upper compatibility
		if(ReadBoolean(stream)) obj.Deserialize(stream);
		else                    obj = null;
		return obj;
	}

	/// <summary>
	/// Reads the id from the.
	/// </summary>
	/// <returns>The identifier.</returns>
	/// <param name="stream">Stream.This InputStrem will not be close() in this method.</param>
	public static T ReadId<T>(InputStream stream) {
		var t = ReadInt(stream);
		// -1 is the id WriteId writes for null, so it maps back to default(T) without looking
		// anything up.
		if(t == -1) return default(T);
		return IApplication.GetCurrentApp().commonControl_.FromId<T>(t);
	}

	#endregion << InputStreamUtil >>

	#region << OutputStreamUtil >>

	/// <summary>
	/// Write the specified bytes to the specified stream.
	/// </summary>
	/// <param name="os">Stream.This OutputStrem will not be close() in this method.</param>
	/// <param name="data">Bytes that should be outpt to the specified stream.</param>
	public static void Write(OutputStream os, byte[] data) {
		#pragma warning disable CS0618
		Write(os, data, false);
		#pragma warning restore CS0618
	}

	/// <summary>
	/// Write the specified bytes to the specified stream.
	/// </summary>
	/// <param name="os">Stream.This OutputStrem will not be close() in this method.</param>
	/// <param name="data">Bytes that should be output to the specified stream.</param>
	/// <param name="size">The length of the bytes.</param>
	[Obsolete]
	public static void Write(OutputStream os, byte[] data, bool size) {
		if(size) {
			// -1 is written as the length for null data, matching the null check in Read.
			WriteInt(os, data == null ? -1 : data.Length);
			if(data == null) return;
		}
		// Writes the bytes without a length when size is false; an empty array writes nothing.
		if(data.Length > 0) os.Write(data);
	}

	/// <summary>
	/// Write the specified bType to the specified OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The bType which is input to the specified stream.</param>
	public static void WriteByte(OutputStream os, sbyte data) {
		os.Write(data);
	}
	public static void WriteByte(OutputStream os, byte data) {
		os.Write(data);
	}

	/// <summary>
	/// Write the specified short to the specified OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The short which is input to the specified stream.</param>
	public static void WriteShort(OutputStream os, short data) {
		var be = EncodeUtil.ShortToByteAry(data);
		foreach(var d in be) { var x = (sbyte)d; os.Write(x); }
	}
	public static void WriteShort(OutputStream os, ushort data) {
		var be = EncodeUtil.ShortToByteAry(data);
		foreach(var d in be) { var x = (sbyte)d; os.Write(x); }
	}

	/// <summary>
	/// Write the specified integer to the specified OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The int which is input to the specified stream.</param>
	public static void WriteInt(OutputStream os, int data) {
		var be = EncodeUtil.IntToByteAry(data);
		foreach(var d in be) { var x = (sbyte)d; os.Write(x); }
	}
	public static void WriteInt(OutputStream os, uint data) {
		var be = EncodeUtil.IntToByteAry(data);
		foreach(var d in be) { var x = (sbyte)d; os.Write(x); }
	}

	/// <summary>
	/// Write the specified long to the specified OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The long which is input to the specified stream.</param>
	public static void WriteLong(OutputStream os, long data) {
		var be = EncodeUtil.LongToByteAry(data);
		foreach(var d in be) { var x = (sbyte)d; os.Write(x); }
	}
	public static void WriteLong(OutputStream os, ulong data) {
		var be = EncodeUtil.LongToByteAry(data);
		foreach(var d in be) { var x = (sbyte)d; os.Write(x); }
	}

	/// <summary>
	/// Write the specified boolean to the specified OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The boolean which is input to the specified stream.</param>
	public static void WriteBoolean(OutputStream os, bool data) {
		os.Write((sbyte)(data? 1 : 0));
	}

	/// <summary>
	/// Write the specified float to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The float which is input to the specified stream.</param>
	public static void WriteFloat(OutputStream os, float data) {
		var be = EncodeUtil.FloatToByteAry(data);
		foreach(var d in be) { var x = (sbyte)d; os.Write(x); }
	}

	/// <summary>
	/// Write the specified FixedFloat to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The float which is input to the specified stream.</param>
	public static void WriteFixedFloat(OutputStream os, FixedFloat data) {
		data.Serialize(os);
	}

	/// <summary>
	/// Write the specified double to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The double which is input to the specified stream.</param>
	public static void WriteDouble(OutputStream os, double data) {
		var be = EncodeUtil.DoubleToByteAry(data);
		foreach(var d in be) { var x = (sbyte)d; os.Write(x); }
	}

	public static void WriteVector3D(OutputStream os, Vector3D value) {
		WriteFloat(os, value.GetX());
		WriteFloat(os, value.GetY());
		WriteFloat(os, value.GetZ());
	}

	/// <summary>
	/// Write the specified Point to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The Point which is input to the specified stream.</param>
	public static void WritePoint(OutputStream os, Point data) {
		WriteInt(os, data.X);
		WriteInt(os, data.Y);
		WriteInt(os, data.H);
	}

	/// <summary>
	/// Write the specified PointF to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The PointF which is input to the specified stream.</param>
	public static void WritePointF(OutputStream os, PointF data) {
		WriteFloat(os, data.X);
		WriteFloat(os, data.Y);
		WriteFloat(os, data.H);
	}

	/// <summary>
	/// Write the specified Location to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The Location which is input to the specified stream.</param>
	public static void WriteLocation(OutputStream os, Location data) {
		WriteInt(os, data.Xi);
		WriteInt(os, data.Yi);
		WriteInt(os, data.Hi);
	}

	/// <summary>
	/// Write the specified Circle to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The Circle which is input to the specified stream.</param>
	public static void WriteCircle(OutputStream os, Circle data) {
		WriteInt(os, data.X);
		WriteInt(os, data.Y);
		WriteInt(os, data.H);
		WriteInt(os, data.Radius);
	}

	/// <summary>
	/// Write the specified CircleF to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The CircleF which is input to the specified stream.</param>
	public static void WriteCircleF(OutputStream os, CircleF data) {
		WriteFloat(os, data.X);
		WriteFloat(os, data.Y);
		WriteFloat(os, data.H);
		WriteFloat(os, data.Radius);
	}

	/// <summary>
	/// Write the specified Cylinder to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The Cylinder which is input to the specified stream.</param>
	public static void WriteCylinder(OutputStream os, Cylinder data) {
		WriteInt(os, data.X);
		WriteInt(os, data.Y);
		WriteInt(os, data.H);
		WriteInt(os, data.Radius);
		WriteInt(os, data.Height);
	}

	/// <summary>
	/// Write the specified CylinderF to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The CylinderF which is input to the specified stream.</param>
	public static void WriteCylinderF(OutputStream os, CylinderF data) {
		WriteFloat(os, data.X);
		WriteFloat(os, data.Y);
		WriteFloat(os, data.H);
		WriteFloat(os, data.Radius);
		WriteFloat(os, data.Height);
	}

	/// <summary>
	/// Write the specified Rect to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The Rect which is input to the specified stream.</param>
	public static void WriteRect(OutputStream os, Rect data) {
		WriteInt(os, data.X);
		WriteInt(os, data.Y);
		WriteInt(os, data.Width);
		WriteInt(os, data.Height);
	}

	/// <summary>
	/// Write the specified RectF to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The RectF which is input to the specified stream.</param>
	public static void WriteRectF(OutputStream os, RectF data) {
		WriteFloat(os, data.X);
		WriteFloat(os, data.Y);
		WriteFloat(os, data.Width);
		WriteFloat(os, data.Height);
	}

	/// <summary>
	/// Write the specified Size to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The Size which is input to the specified stream.</param>
	public static void WriteSize(OutputStream os, Size data) {
		WriteInt(os, data.Width);
		WriteInt(os, data.Height);
	}

	/// <summary>
	/// Write the specified SizeF to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The SizeF which is input to the specified stream.</param>
	public static void WriteSizeF(OutputStream os, SizeF data) {
		WriteFloat(os, data.Width);
		WriteFloat(os, data.Height);
	}

	/// <summary>
	/// Write the specified String to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The String which is input to the specified stream.</param>
	#pragma warning disable CS0618
	public static void WriteString(OutputStream os, SecureString data) {
		// The translate hook only records the text in the editor table; the bytes written are
		// always the untranslated string.
		if(Config.SAVEDATA_LOCALIZE) WriteTranslate((string)data);
		Write(os, data==null? null : System.Text.Encoding.UTF8.GetBytes(data.Get()), true);
	}
	public static void WriteString(OutputStream os, XString data) {
		if(Config.SAVEDATA_LOCALIZE) WriteTranslate((string)data);
		Write(os, data==null? null : System.Text.Encoding.UTF8.GetBytes((string)data), true);
	}
	public static void WriteString(OutputStream os, string data) {
		if(Config.SAVEDATA_LOCALIZE) WriteTranslate(data);
		Write(os, data==null? null : System.Text.Encoding.UTF8.GetBytes(data), true);
	}
	#pragma warning restore CS0618

	/// <summary>
	/// Write the specified Object to the specifed OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The Object which is input to the specified stream.</param>
	public static void WriteObject(OutputStream os, ISerializable obj) {
		WriteBoolean(os, obj != null);
		if(obj != null) obj.Serialize(os);
	}

	/// <summary>
	/// Writes the identifier.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.</param>
	public static void WriteId<T>(OutputStream os, T data) {
		// A null reference is stored as -1, so ToId must never return -1 for a real object.
		var t = -1;
		if(data != null) t = IApplication.GetCurrentApp().commonControl_.ToId<T>(data);
		WriteInt(os, t);
	}

	/// <summary>
	/// Writes the or without error.
	/// </summary>
	/// <returns><c>true</c>, if or was written, <c>false</c> otherwise.</returns>
	/// <param name="os">Os.</param>
	/// <param name="obj">Object.</param>
	/// <param name="type">Type.</param>
	public static bool WriteObject(OutputStream os, object obj, Type type) {
		// Arrays and ISerializable values get a presence flag in front, while primitives, enums
		// and the wrapper types do not; ReadObject(stream, type) must follow the same layout.
		if(type.IsArray) {
			WriteBoolean(os, (obj != null));
			if(obj != null) WriteArray(os, (Array)obj);
		}
		else if(type==typeof(bool))		WriteBoolean(os,	(bool)obj);
		else if(type==typeof(byte))		WriteByte(os,		(byte)obj);
		else if(type==typeof(sbyte))	WriteByte(os,		(sbyte)obj);
		else if(type==typeof(short))	WriteShort(os,		(short)obj);
		else if(type==typeof(ushort))	WriteShort(os,		(ushort)obj);
		else if(type==typeof(int))		WriteInt(os,		(int)obj);
		else if(type==typeof(uint))		WriteInt(os,		(uint)obj);
		else if(type==typeof(long))		WriteLong(os,		(long)obj);
		else if(type==typeof(ulong))	WriteLong(os,		(ulong)obj);
		else if(type==typeof(float))	WriteFloat(os,		(float)obj);
		else if(type==typeof(double))	WriteDouble(os,		(double)obj);
		else if(type==typeof(string))	WriteString(os,		(string)obj);
		else if(type==typeof(SecureByte)) {
										WriteByte(os,		(sbyte)(SecureByte)obj);
		}
		else if(type==typeof(SecureShort)) {
										WriteShort(os,		(short)(SecureShort)obj);
		}
		else if(type==typeof(SecureInt)) {
										WriteInt(os,		(int)(SecureInt)obj);
		}
		else if(type==typeof(SecureLong)) {
										WriteLong(os,		(long)(SecureLong)obj);
		}
		else if(type==typeof(SecureString)) {
										WriteString(os,		(SecureString)obj);
		}
		else if(type==typeof(XByte))	WriteByte(os,		(sbyte)(XByte)obj);
		else if(type==typeof(XShort))	WriteShort(os,		(short)(XShort)obj);
		else if(type==typeof(XInt))		WriteInt(os,		(int)(XInt)obj);
		else if(type==typeof(XLong))	WriteLong(os,		(long)(XLong)obj);
		else if(type==typeof(XString))	WriteString(os,		(XString)obj);
		else if(type.IsEnum)  			WriteInt(os,		(int)obj);
		else if(type.GetInterface(typeof(ISerializable).Name) != null) {
			var s = (ISerializable)obj;
			WriteBoolean(os, (s != null));
			if(s != null) s.Serialize(os);
		}
		else return false;
		return true;
	}

	/// <summary>
	/// Reads the or without error.
	/// </summary>
	/// <returns>Object.</returns>
	/// <param name="stream">Stream.</param>
	/// <param name="type">Type.</param>
	public static object ReadObject(InputStream stream, Type type) {
		if(type.IsArray) {
			if(ReadBoolean(stream)) return ReadArray(stream, type);
			else                    return null;
		}
		else if(type==typeof(bool))		return ReadBoolean(stream);
		else if(type==typeof(byte))		return ReadUnsignedByte(stream);
		else if(type==typeof(sbyte))	return ReadByte(stream);
		else if(type==typeof(short))	return ReadShort(stream);
		else if(type==typeof(ushort))	return ReadUnsignedShort(stream);
		else if(type==typeof(int))		return ReadInt(stream);
		else if(type==typeof(uint))		return ReadUnsignedInt(stream);
		else if(type==typeof(long))		return ReadLong(stream);
		else if(type==typeof(ulong))	return ReadUnsignedLong(stream);
		else if(type==typeof(float))	return ReadFloat(stream);
		else if(type==typeof(double))	return ReadDouble(stream);
		else if(type==typeof(string))	return ReadString(stream);
		else if(type==typeof(FixedFloat))return ReadFixedFloat(stream);
		else if(type==typeof(SecureByte))  return new SecureByte(ReadByte(stream));
		else if(type==typeof(SecureShort)) return new SecureShort(ReadShort(stream));
		else if(type==typeof(SecureInt))   return new SecureInt(ReadInt(stream));
		else if(type==typeof(SecureLong))  return new SecureLong(ReadLong(stream));
		else if(type==typeof(SecureString))return SecureString.ValueOf(ReadString(stream));
		else if(type==typeof(XByte))	return new XByte(ReadByte(stream));
		else if(type==typeof(XShort))	return new XShort(ReadShort(stream));
		else if(type==typeof(XInt))		return new XInt(ReadInt(stream));
		else if(type==typeof(XLong))	return new XLong(ReadLong(stream));
		else if(type==typeof(XString))	return XString.ValueOf(ReadString(stream));
		else if(type.IsEnum)			return Enum.ToObject(type, ReadInt(stream));
		else if(type.GetInterface(typeof(ISerializable).Name) != null) {
			ISerializable s = null;
			if(ReadBoolean(stream)) {
				s = (ISerializable)System.Activator.CreateInstance(type);
				s.Deserialize(stream);
			}
			return s;
		}
		else throw new ArgumentException("StreamUtil.ReadArray : unsupported by " + type.FullName);
	}

	#region Read/Write for Array

	/// <summary>
	/// Writes the array with length bytes.
	/// The array length is substituted - 1 in case the array is null.
	/// The substituted array length is 0 or less, the method write nothing later.
	/// </summary>
	/// <param name="os">Output.</param>
	/// <param name="array">Array.</param>
	/// <param name="arrayLengthBytes">Array length bytes.</param>
	public static void WriteArray(OutputStream os, Array array, int arrayLengthBytes = 4) {
		long length = (array==null ? -1 : array.GetLength(0));
		long maxLength = int.MaxValue;
		// The limits are the signed maximum for each prefix width; a length equal to the maximum
		// is rejected too, because the test is maxLength <= length.
		if(arrayLengthBytes == 1)      maxLength = 127;
		else if(arrayLengthBytes == 2) maxLength = 32767;
		else if(arrayLengthBytes == 8) maxLength = long.MaxValue;
		if(maxLength <= length) throw new ArgumentException("StreamUtil.WriteArray : out of range " + length + " >= " + maxLength);
		if(arrayLengthBytes == 1)      WriteByte(os, (sbyte)length);
		else if(arrayLengthBytes == 2) WriteShort(os, (short)length);
		else if(arrayLengthBytes == 8) WriteLong(os, (long)length);
		else                           WriteInt(os, (int)length);
		// A null array is written as its -1 length alone, with no element data.
		if(length == -1) return;

		var type = array.GetType().GetElementType();
		if(type.IsArray) {
			// Nested arrays repeat the same prefix width at every level, so the reader must pass
			// the same arrayLengthBytes.
			foreach(var sub in array) WriteArray(os, (Array)sub, arrayLengthBytes);
		}
		else if(type==typeof(bool)) {
			foreach(var sub in array) { WriteBoolean(os, (bool)sub); }
		}
		else if(type==typeof(byte)) {
			foreach(var sub in array) { WriteByte(os, (byte)sub); }
		}
		else if(type==typeof(sbyte)) {
			foreach(var sub in array) { WriteByte(os, (sbyte)sub); }
		}
		else if(type==typeof(short)) {
			foreach(var sub in array) { WriteShort(os, (short)sub); }
		}
		else if(type==typeof(ushort)) {
			foreach(var sub in array) { WriteShort(os, (ushort)sub); }
		}
		else if(type==typeof(int)) {
			foreach(var sub in array) { WriteInt(os, (int)sub); }
		}
		else if(type==typeof(uint)) {
			foreach(var sub in array) { WriteInt(os, (uint)sub); }
		}
		else if(type==typeof(long)) {
			foreach(var sub in array) { WriteLong(os, (long)sub); }
		}
		else if(type==typeof(ulong)) {
			foreach(var sub in array) { WriteLong(os, (ulong)sub); }
		}
		else if(type==typeof(float)) {
			foreach(var sub in array) { WriteFloat(os, (float)sub); }
		}
		else if(type==typeof(double)) {
			foreach(var sub in array) { WriteDouble(os, (double)sub); }
		}
		else if(type==typeof(string)) {
			foreach(var sub in array) { WriteString(os, (string)sub); }
		}
		else if(type==typeof(SecureByte)) {
			foreach(var sub in array) { WriteByte(os, (sbyte)(SecureByte)sub); }
		}
		else if(type==typeof(SecureShort)) {
			foreach(var sub in array) { WriteShort(os, (short)(SecureShort)sub); }
		}
		else if(type==typeof(SecureInt)) {
			foreach(var sub in array) { WriteInt(os, (int)(SecureInt)sub); }
		}
		else if(type==typeof(SecureLong)) {
			foreach(var sub in array) { WriteLong(os, (long)(SecureLong)sub); }
		}
		else if(type==typeof(SecureString)) {
			foreach(var sub in array) { WriteString(os, (SecureString)sub); }
		}
		else if(type==typeof(XByte)) {
			foreach(var sub in array) { WriteByte(os, (sbyte)(XByte)sub); }
		}
		else if(type==typeof(XShort)) {
			foreach(var sub in array) { WriteShort(os, (short)(XShort)sub); }
		}
		else if(type==typeof(XInt)) {
			foreach(var sub in array) { WriteInt(os, (int)(XInt)sub); }
		}
		else if(type==typeof(XLong)) {
			foreach(var sub in array) { WriteLong(os, (long)(XLong)sub); }
		}
		else if(type==typeof(XString)) {
			foreach(var sub in array) { WriteString(os, (XString)sub); }
		}
		else if(type.IsEnum) {
			foreach(var sub in array) { WriteInt(os, (int)sub); }
		}
		else if(type.GetInterface(typeof(ISerializable).Name) != null) {
			foreach(ISerializable sub in array) {
				WriteBoolean(os, (sub != null));
				if(sub != null) sub.Serialize(os);
			}
		}
		else throw new ArgumentException("StreamUtil.WriteArray : unsupported by " + type.FullName);

	}

	/// <summary>
	/// Reads the array with length bytes.
	/// The array length is substituted - 1 in case the array is null.
	/// </summary>
	/// <returns>The array.</returns>
	/// <param name="stream">Stream.</param>
	/// <param name="arrayLengthBytes">Array length bytes.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T ReadArray<T>(InputStream stream, int arrayLengthBytes = 4) {
		return (T)ReadArray(stream, null, typeof(T), arrayLengthBytes);
	}

	/// <summary>
	/// Reads the array with length bytes.
	/// The array length is substituted - 1 in case the array is null.
	/// </summary>
	/// <returns>The array.</returns>
	/// <param name="stream">Stream.</param>
	/// <param name="array">Array.</param>
	/// <param name="arrayLengthBytes">Array length bytes.</param>
	public static Array ReadArray(InputStream stream, Array array, int arrayLengthBytes = 4) {
		return (Array)ReadArray(stream, array, array.GetType(), arrayLengthBytes);
	}

	/// <summary>
	/// Reads the array with length bytes.
	/// The array length is substituted - 1 in case the array is null.
	/// </summary>
	/// <returns>The array.</returns>
	/// <param name="stream">Stream.</param>
	/// <param name="type">Type.</param>
	/// <param name="arrayLengthBytes">Array length bytes.</param>
	public static Array ReadArray(InputStream stream, Type type, int arrayLengthBytes = 4) {
		return (Array)ReadArray(stream, null, type, arrayLengthBytes);
	}

	/// <summary>
	/// Reads the array with length bytes.
	/// The array length is substituted - 1 in case the array is null.
	/// </summary>
	/// <returns>The array.</returns>
	/// <param name="stream">Stream.</param>
	/// <param name="dst">Dst.</param>
	/// <param name="type">Type.</param>
	/// <param name="arrayLengthBytes">Array length bytes.</param>
	private static object ReadArray(InputStream stream, Array dst, Type type, int arrayLengthBytes = 4) {
		// With no bytes left, the caller's array (or null) comes back unchanged, so data saved
		// before a field existed still loads.
		if(stream.Available() <= 0) return dst;	// for upper compatibility
		long length = 0;
		if(arrayLengthBytes == 1)      length = ReadByte(stream);
		else if(arrayLengthBytes == 2) length = ReadShort(stream);
		else if(arrayLengthBytes == 8) length = ReadLong(stream);
		else                           length = ReadInt(stream);
		// A length of -1 marks a null array and returns null even when dst was given, which
		// discards the caller's instance.
		if(length == -1) return null;
		// The length is checked against the remaining bytes because every element takes at least
		// one byte; a corrupt or negative length fails here before a huge array is allocated.
		if(length < -1 || length > stream.Available()) throw new EOFException("StreamUtil.ReadArray : invalid length " + length);

		type = type.GetElementType();
		// CreateInstance is given a long[] so that lengths read from a 64-bit prefix can be passed
		// without narrowing first.
		var array = Array.CreateInstance(type, new long[]{length});
		if(type.IsArray) {
			for(var i=0; i<length; i++) array.SetValue(ReadArray(stream, null, type, arrayLengthBytes), i);
		}
		else if(type==typeof(bool)) {
			for(var i=0; i<length; i++) array.SetValue(ReadBoolean(stream), i);
		}
		else if(type==typeof(byte)) {
			for(var i=0; i<length; i++) array.SetValue(ReadUnsignedByte(stream), i);
		}
		else if(type==typeof(sbyte)) {
			for(var i=0; i<length; i++) array.SetValue(ReadByte(stream), i);
		}
		else if(type==typeof(short)) {
			for(var i=0; i<length; i++) array.SetValue(ReadShort(stream), i);
		}
		else if(type==typeof(ushort)) {
			for(var i=0; i<length; i++) array.SetValue(ReadUnsignedShort(stream), i);
		}
		else if(type==typeof(int)) {
			for(var i=0; i<length; i++) array.SetValue(ReadInt(stream), i);
		}
		else if(type==typeof(uint)) {
			for(var i=0; i<length; i++) array.SetValue(ReadUnsignedInt(stream), i);
		}
		else if(type==typeof(long)) {
			for(var i=0; i<length; i++) array.SetValue(ReadLong(stream), i);
		}
		else if(type==typeof(ulong)) {
			for(var i=0; i<length; i++) array.SetValue(ReadUnsignedLong(stream), i);
		}
		else if(type==typeof(float)) {
			for(var i=0; i<length; i++) array.SetValue(ReadFloat(stream), i);
		}
		else if(type==typeof(double)) {
			for(var i=0; i<length; i++) array.SetValue(ReadDouble(stream), i);
		}
		else if(type==typeof(string)) {
			for(var i=0; i<length; i++) array.SetValue(ReadString(stream), i);
		}
		else if(type==typeof(FixedFloat)) {
			for(var i=0; i<length; i++) array.SetValue(ReadFixedFloat(stream), i);
		}
		else if(type==typeof(SecureByte)) {
			for(var i=0; i<length; i++) array.SetValue(new SecureByte(ReadByte(stream)), i);
		}
		else if(type==typeof(SecureShort)) {
			for(var i=0; i<length; i++) array.SetValue(new SecureShort(ReadShort(stream)), i);
		}
		else if(type==typeof(SecureInt)) {
			for(var i=0; i<length; i++) array.SetValue(new SecureInt(ReadInt(stream)), i);
		}
		else if(type==typeof(SecureLong)) {
			for(var i=0; i<length; i++) array.SetValue(new SecureLong(ReadLong(stream)), i);
		}
		else if(type==typeof(SecureString)) {
			for(var i=0; i<length; i++) array.SetValue(SecureString.ValueOf(ReadString(stream)), i);
		}
		else if(type==typeof(XByte)) {
			for(var i=0; i<length; i++) array.SetValue(new XByte(ReadByte(stream)), i);
		}
		else if(type==typeof(XShort)) {
			for(var i=0; i<length; i++) array.SetValue(new XShort(ReadShort(stream)), i);
		}
		else if(type==typeof(XInt)) {
			for(var i=0; i<length; i++) array.SetValue(new XInt(ReadInt(stream)), i);
		}
		else if(type==typeof(XLong)) {
			for(var i=0; i<length; i++) array.SetValue(new XLong(ReadLong(stream)), i);
		}
		else if(type==typeof(XString)) {
			for(var i=0; i<length; i++) array.SetValue(XString.ValueOf(ReadString(stream)), i);
		}
		else if(type.IsEnum) {
										for(var i=0; i<length; i++) array.SetValue(Enum.ToObject(type, ReadInt(stream)), i);
		}
		else if(type.GetInterface(typeof(ISerializable).Name) != null) {
										for(var i=0; i<length; i++) {
											ISerializable s = null;
											if(ReadBoolean(stream)) {
												s = (ISerializable)System.Activator.CreateInstance(type);
												s.Deserialize(stream);
											}
											array.SetValue(s, i);
										}
		}
		else throw new ArgumentException("StreamUtil.ReadArray : unsupported by " + type.FullName);

		// When a destination array is given, only the first min(stored, existing) elements are
		// copied into it and that same instance is returned. For example, a stored length of 5
		// into a 3-element array copies 3 items, and the other 2 are read and dropped.
		if(dst != null) {
			long min = dst.GetLength(0);
			if(length < min) min = length;
			for(var i=0; i<min; i++) { dst.SetValue(array.GetValue(i), i); }
			array = dst;
		}

		return array;
	}
	#endregion

	/// <summary>
	/// Write the specified int[][] (DoubleIntArray) to the specified OutputStream.
	/// </summary>
	/// <param name="os">OutputStream.This OutputStream will not be close() in this method.</param>
	/// <param name="data">Data.The int[][] which is input to the specified stream.</param>
	public static void WriteDoubleIntArray(OutputStream os, int[][] data) {
		// The flag byte here is 0 for present and 1 for null, the opposite of WriteBoolean, so the
		// reader has to decode this one by hand.
		if(data != null){
			WriteByte(os, (byte)0);
			WriteInt(os, data.Length);

			for(var i=0; i<data.Length; i++) {
				var dat = data[i];
				// Each row carries its own int length and must not be null, since there is no
				// per-row null marker.
				WriteInt(os, dat.Length);
				for(var j=0; j<dat.Length; j++) {
					WriteInt(os, dat[j]);
				}
			}
		} else {
			WriteByte(os, (byte)1);
		}
	}

	#endregion << OutputStreamUtil >>

	// for translate *.txt embed

	internal static bool TranslateEnable = true;
	internal static Dictionary<string, string> translateTable_;
	internal static Dictionary<string, string> translateTableRev_;
	internal static string translatePath_;

	internal static string ReadTranslate(string s) {
		if(!TranslateEnable) return s;
		// The table is built once, on the UI thread, and the call waits for it; a missing or
		// unreadable file leaves an empty table, so strings pass through unchanged.
		if(translateTable_ == null) {
			IApplication.GetCurrentApp().RunOnUiThread(delegate() {
				translateTable_ = new Dictionary<string, string>();
				translateTableRev_ = new Dictionary<string, string>();
				byte[] data = null;
				var path = "translate_table.txt";
				try {
					data = Storage.Read(3, false, path);
				}
				catch(Exception) {}
				if(data != null) {
					foreach(var line in System.Text.Encoding.UTF8.GetString(data).Split('\n')) {
						var sa = line.Split('\t');
						// Each line is key, a tab, then value, with extra columns ignored; on
						// duplicate keys the last line wins.
						if(sa.Length >= 2) {
							translateTable_[sa[0]] = sa[1];
							translateTableRev_[sa[1]] = sa[0];
						}
					}
				}
			}, true);
		}
		// Only strings shorter than 128 characters that contain a non-digit are looked up, and
		// URLs and strings starting with "GPA." are excluded. WriteTranslate uses the same filter,
		// so both sides agree on which keys exist.
		if(s != null && s.Length < 128 && System.Text.RegularExpressions.Regex.IsMatch(s, @"[^0-9]+")
		   && !s.StartsWith("http://") && !s.StartsWith("https://") && !s.StartsWith("GPA."))
		{
			// Keys are normalized to a single line: CRLF becomes LF, newlines and tabs become
			// literal \n and \t, and backspace is removed. For example, "a\r\nb" turns into the
			// key a\nb.
			var key = s.Replace("\r\n", "\n").Replace("\n", "\\n").Replace("\t", "\\t").Replace("\x0008", "");
			if(translateTable_.ContainsKey(key)) {
				// The escapes are expanded again on return; a removed backspace is not restored.
				return translateTable_[key].Replace("\\n", "\n").Replace("\\t", "\t");
			}
		}
		return s;
	}
	internal static void WriteTranslate(string s) {
		// Recording happens only in the editor; in other builds this returns at once.
		if(!Config.UNITY_EDITOR || !TranslateEnable) return;
		if(translateTable_ == null) {
			translateTable_ = new Dictionary<string, string>();
			translateTableRev_ = new Dictionary<string, string>();
		}
		if(s != null && s.Length < 128 && System.Text.RegularExpressions.Regex.IsMatch(s, @"[^0-9]+")
		   && !s.StartsWith("http://") && !s.StartsWith("https://") && !s.StartsWith("GPA."))
		{
			var key = s.Replace("\r\n", "\n").Replace("\n", "\\n").Replace("\t", "\\t").Replace("\x0008", "");
			// A string that already appears as a key or as a translated value is skipped, so
			// translated text read back and then saved is not added as a new key.
			if(translateTable_.ContainsKey(key) || translateTableRev_.ContainsKey(key)) return;
			Log.Info(s.Length + ":" + key, null);
			translateTable_[key] = key;
			translateTableRev_[key] = key;
			// The whole table is rewritten on every new key, one line per entry in the same tab
			// format that ReadTranslate parses.
			var sb = new System.Text.StringBuilder();
			foreach(var entry in translateTable_)
			{
				if(sb.Length > 0) sb.Append("\n");
				sb.Append(entry.Key + "\t" + entry.Value );
			}
			// The path is resolved once, on the UI thread, because it depends on the Unity
			// application data path.
			if(translatePath_ == null) {
				translatePath_ = (string)IApplication.GetCurrentApp().RunOnUiThread(delegate() {
					return UnityEngine.Application.dataPath + "/Resources/Data/" + Config.ROOT_FOLDER + "translate_table.txt";
				}, true);
			}
			System.IO.File.WriteAllBytes(translatePath_, System.Text.Encoding.UTF8.GetBytes(sb.ToString()));
		}
	}
}

}
