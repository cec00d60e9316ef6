/*
 * Checks the Java-style runtime layer. This covers StreamUtil's big-endian reads and writes and
 * its version blocks, the end-of-stream error, and Vector's index, equality and removal rules. It
 * also covers JCalendar field arithmetic in a fixed +9 hour zone, zone lookup, Java-style number
 * parsing and printing, and JTool.MakeArray. Each test builds its own objects, and the class is
 * outside the Engine collection.
 */
using System;
using bririlin.unity.util;
using java.io;
using java.lang;
using java.util;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The java.* layer's rules that saves, lists and timers rest on.
	/// </summary>
	public class JavaTests
	{
		[Fact]
		public void SaveRoundTripsThroughStreamUtil()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, 0x01020304);
			StreamUtil.WriteLong(os, -2L);
			StreamUtil.WriteBoolean(os, true);
			// WriteVersion and ReadVersion return disposables that frame their block. The 42 is
			// read inside the matching block, and Available 0 afterwards shows that every byte,
			// framing included, was used.
			using (StreamUtil.WriteVersion(os, 3))
			{
				StreamUtil.WriteInt(os, 42);
			}
			byte[] save = os.ToByteArray();

			// Java's order: the most significant byte first.
			Assert.Equal(new byte[] { 1, 2, 3, 4 }, save[..4]);

			ByteArrayInputStream input = new ByteArrayInputStream(save);
			Assert.Equal(0x01020304, StreamUtil.ReadInt(input));
			Assert.Equal(-2L, StreamUtil.ReadLong(input));
			Assert.True(StreamUtil.ReadBoolean(input));
			using (StreamUtil.ReadVersion(input))
			{
				Assert.Equal(42, StreamUtil.ReadInt(input));
			}
			Assert.Equal(0, input.Available());
		}

		[Fact]
		public void ReadVersionRewindsDataWithoutAVersionMark()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, 7);
			StreamUtil.WriteInt(os, 8);
			ByteArrayInputStream input = new ByteArrayInputStream(os.ToByteArray());
			// With no version mark, ReadVersion leaves the position where it was, so the first int
			// read is still 7.
			using (StreamUtil.ReadVersion(input))
			{
				Assert.Equal(7, StreamUtil.ReadInt(input));
			}
		}

		[Fact]
		public void ReadingPastTheEndOfASaveThrowsEOFException()
		{
			ByteArrayInputStream input = new ByteArrayInputStream(new byte[] { 0, 1 });
			// Two bytes are short of the four an int needs.
			Assert.Throws<EOFException>(() => StreamUtil.ReadInt(input));
		}

		[Fact]
		public void VectorIndexesAndEndsFollowJava()
		{
			Vector v = new Vector();
			// FirstElement on an empty Vector throws. Inserting at Size() appends, giving 3,5,9,
			// while index 5 is out of range.
			Assert.Throws<NoSuchElementException>(() => v.FirstElement());
			v.AddElement(new JInteger(5));
			v.InsertElementAt(new JInteger(3), 0);
			v.InsertElementAt(new JInteger(9), v.Size());
			Assert.Equal(3, ((JInteger)v.FirstElement()).IntValue());
			Assert.Equal(9, ((JInteger)v.LastElement()).IntValue());
			Assert.Throws<ArrayIndexOutOfBoundsException>(() => v.ElementAt(3));
			Assert.Throws<ArrayIndexOutOfBoundsException>(() => v.ElementAt(-1));
			Assert.Throws<ArrayIndexOutOfBoundsException>(() => v.InsertElementAt(new JInteger(1), 5));
		}

		[Fact]
		public void VectorFindsAndRemovesByEqualValue()
		{
			Vector v = new Vector();
			v.AddElement(new JInteger(4));
			v.AddElement(new JInteger(6));
			v.AddElement(new JInteger(4));
			Assert.True(v.Contains(new JInteger(6)));
			// Matching is by value, so a new JInteger(4) finds an earlier one. RemoveElement takes
			// only the first 4, leaving 6,4, and the cast to object picks the overload that
			// returns a bool.
			Assert.Equal(0, v.IndexOf(new JInteger(4)));
			Assert.True(v.RemoveElement(new JInteger(4)));
			Assert.Equal(1, v.IndexOf(new JInteger(4)));
			Assert.False(v.Remove((object)new JInteger(7)));
			// An int argument is an index, as Java's remove(int).
			Assert.Equal(new JInteger(4), v.Remove(1));
			Assert.Equal(1, v.Size());
		}

		[Fact]
		public void RawVectorCastToVectorOfObjectIsTheSameList()
		{
			Vector v = new Vector();
			v.AddElement(new int[] { 1, 2 });
			// Removing through the typed view empties v, so both share one list.
			Vector<object> typed = (Vector<object>)v;
			typed.RemoveElementAt(0);
			Assert.Equal(0, v.Size());
		}

		[Fact]
		public void CalendarGivesJavaFieldsInTheGivenZone()
		{
			JCalendar c = JCalendar.GetInstance(JTimeZone.GetTimeZone("GMT+09:00"));
			// 2015-01-01 00:00 in GMT+09:00 is 2014-12-31 15:00 UTC.
			c.SetTime(new JDate(1420038000000L));
			Assert.Equal(2015, c.Get(JCalendar.YEAR));
			Assert.Equal(JCalendar.JANUARY, c.Get(JCalendar.MONTH));
			Assert.Equal(1, c.Get(JCalendar.DAY_OF_MONTH));
			// A Thursday: Sunday is 1.
			Assert.Equal(5, c.Get(JCalendar.DAY_OF_WEEK));
			Assert.Equal(0, c.Get(JCalendar.HOUR_OF_DAY));
		}

		[Fact]
		public void CalendarRollsFieldsOverAndTruncatesToMidnight()
		{
			JCalendar c = JCalendar.GetInstance(JTimeZone.GetTimeZone("GMT+09:00"));
			c.SetTime(new JDate(1420038000000L + 13 * 3600000L + 25 * 60000L));
			// Setting hour, minute, second and millisecond to 0 undoes the added 13h25m and
			// returns to the starting instant.
			c.Set(JCalendar.HOUR_OF_DAY, 0);
			c.Set(JCalendar.MINUTE, 0);
			c.Set(JCalendar.SECOND, 0);
			c.Set(JCalendar.MILLISECOND, 0);
			Assert.Equal(1420038000000L, c.GetTimeInMillis());

			// Day 0 is the last day of the month before.
			c.Set(JCalendar.DATE, 0);
			Assert.Equal(2014, c.Get(JCalendar.YEAR));
			Assert.Equal(11, c.Get(JCalendar.MONTH));
			Assert.Equal(31, c.Get(JCalendar.DAY_OF_MONTH));
			// 31 + 35 = 66 goes past month 11 and month 0, 31 days each, leaving day 4 of month 1.
			// DATE 0 went back one day first, so the total is the start plus 34 days.
			c.Set(JCalendar.DAY_OF_MONTH, c.Get(JCalendar.DAY_OF_MONTH) + 35);
			Assert.Equal(2015, c.Get(JCalendar.YEAR));
			Assert.Equal(1, c.Get(JCalendar.MONTH));
			Assert.Equal(4, c.Get(JCalendar.DAY_OF_MONTH));
			Assert.Equal(1420038000000L + 34 * 86400000L, c.GetTimeInMillis());
		}

		[Fact]
		public void UnknownTimeZoneIdIsGmt()
		{
			// An unknown id gives a zero offset rather than an exception.
			Assert.Equal(TimeSpan.Zero, JTimeZone.GetTimeZone("Nowhere/Land").GetTimeZoneInfo().BaseUtcOffset);
			Assert.Equal(TimeSpan.FromHours(9), JTimeZone.GetTimeZone("Asia/Tokyo").GetTimeZoneInfo().BaseUtcOffset);
		}

		[Fact]
		public void NumbersParseAndPrintAsJava()
		{
			Assert.Equal(-12, JInteger.ParseInt("-12"));
			// A leading space is rejected. Hex prints the 32-bit two's complement.
			// Abs(int.MinValue) stays negative. A float keeps ".0". SubstringJ takes begin and end
			// indexes, so 1..4 gives "abc".
			Assert.Throws<FormatException>(() => JInteger.ParseInt(" 12"));
			Assert.Equal("ffffffff", JInteger.ToHexString(-1));
			Assert.Equal(int.MinValue, JMath.Abs(int.MinValue));
			Assert.Equal("1.0", JString.ValueOf(1f));
			Assert.Equal("abc", "xabcx".SubstringJ(1, 4));
		}

		[Fact]
		public void MakeArrayBuildsJaggedArraysAndLeavesUnsizedLevelsNull()
		{
			// Two sizes fill two levels; the third level stays null.
			int[][][] a = JTool.MakeArray<int[][][]>(2, 3);
			Assert.Equal(2, a.Length);
			Assert.Equal(3, a[1].Length);
			Assert.Null(a[1][2]);
		}
	}
}
