/*
 * Tests the record store, the key check on stored records, text translation with parameters, and
 * reading entries from a zip archive. Each record-store test points persistentDataPath at a new
 * temporary directory and deletes that directory at the end.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using bririlin.unity.io;
using bririlin.unity.util;
using Xunit;

namespace Game.Tests
{
	// Sets the engine's persistentDataPath, so it runs apart from the other engine tests.
	[Collection("Engine")]
	public class UtilTests
	{
		[Fact]
		public void SaveWithSecureValuesRoundTripsThroughRecordStore()
		{
			string dir = Path.Combine(Path.GetTempPath(), "util-tests-" + Guid.NewGuid().ToString("N"));
			// The path is set before RecordStore.Setup and before any store is opened, so every
			// run starts in an empty directory.
			UnityEngine.Application.persistentDataPath = dir;
			RecordStore.Setup();
			try
			{
				SecureProperty sub = new SecureProperty(null, new int[2], null, null, null);
				// The saved layout is one sub-property, four ints, two longs, two strings and two
				// byte arrays.
				SecureProperty save = new SecureProperty(new SecureProperty[] { sub }, new int[4], new long[2], new string[] { "", "" }, new byte[2][]);
				save.ints[1] = 123456;
				// The int starts at 0, so the increment gives the 1 checked after loading.
				save.ints[2]++;
				save.lngs[1] = 9876543210L;
				save.strs[0] = (SecureString)"チーム";
				save.bins[1] = new byte[] { 1, 2, 3 };
				save.pros[0].ints = new SecureInt[] { 7, 8 };
				RecordStore.WriteRecord(0, 1, save.ToByteArray());

				// A newer version with more ints reads the old save; the new ones start at their defaults.
				SecureProperty load = new SecureProperty(new SecureProperty[] { sub }, new int[] { 0, 0, 0, 0, 0, 42 }, new long[2], new string[] { "", "" }, new byte[2][]);
				load.Load(RecordStore.ReadRecord(0, 1));
				Assert.Equal(123456, (int)load.ints[1]);
				Assert.Equal(1, (int)load.ints[2]);
				Assert.Equal(0, (int)load.ints[4]);
				Assert.Equal(42, (int)load.ints[5]);
				Assert.Equal(9876543210L, (long)load.lngs[1]);
				Assert.Equal("チーム", (string)load.strs[0]);
				Assert.Equal("", (string)load.strs[1]);
				Assert.Equal(new byte[] { 1, 2, 3 }, load.bins[1]);
				Assert.Equal(new int[] { 7, 8 }, load.pros[0].ToProperty().ints);
				// Record 2 was never written, so reading it is expected to give null.
				Assert.Null(RecordStore.ReadRecord(0, 2));
				// After only record 1 was written, store 0 is still expected to count two records.
				Assert.Equal(2, RecordStore.OpenRecordStore(0).GetNumRecords());
			}
			finally
			{
				// The recursive delete runs in finally, so the directory is removed even when an
				// assertion fails.
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void RecordWrittenWithAnotherKeyIsRefused()
		{
			string dir = Path.Combine(Path.GetTempPath(), "util-tests-" + Guid.NewGuid().ToString("N"));
			UnityEngine.Application.persistentDataPath = dir;
			try
			{
				RecordStore mine = RecordStore.OpenRecordStore(0, "", new byte[] { 1, 2, 3 });
				mine.WriteRecord(0, Encoding.UTF8.GetBytes("data"));
				Assert.Equal("data", Encoding.UTF8.GetString(mine.ReadRecord(0)));
				// This opens the same store number with key {9} instead of {1, 2, 3}, so reading
				// the record must throw.
				RecordStore other = RecordStore.OpenRecordStore(0, "", new byte[] { 9 });
				Assert.Throws<IllegalFileException>(() => other.ReadRecord(0));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void LanguageTranslatesAndFillsParameters()
		{
			Language.SetTextTable(new string[][] {
				StringUtil.Split("<0>日\t<0> days", "\t"),
				StringUtil.Split("<0> その<1>\t<1> of <0>", "\t"),
			});
			Assert.Equal("3 days", Language.LT("<0>日", 3));
			// Tab-separated parameters fill <0> with "a" and <1> with "b", so "<1> of <0>" becomes
			// "b of a".
			Assert.Equal("b of a", Language.LT("<0> その<1>", "a\tb"));
			// A text the table lacks stays as it is, with its parameters filled in.
			Assert.Equal("残り5", Language.LT("残り<0>", 5L));
			Assert.Equal("Lv7", Language.LT("", "Lv7"));
		}

		[Fact]
		public void JarInflaterReadsAnEntry()
		{
			MemoryStream ms = new MemoryStream();
			// leaveOpen is true, so disposing the archive writes its directory and ms stays
			// readable for ToArray.
			using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				using (Stream s = zip.CreateEntry("text.txt").Open())
				{
					byte[] data = Encoding.UTF8.GetBytes("はい\tYes\r\nいいえ\tNo\r\n");
					s.Write(data, 0, data.Length);
				}
			}
			JarInflater jar = new JarInflater(ms.ToArray());
			try
			{
				Assert.True(jar.Exist("text.txt"));
				Assert.False(jar.Exist("softkey.txt"));
				// A missing entry reports size -1.
				Assert.Equal(-1, jar.GetSize("softkey.txt"));
				Assert.Null(StringUtil.LoadStringArray(jar, "softkey.txt"));
				// Lines are split on CRLF, and the empty text after the last line break is not
				// returned.
				Assert.Equal(new string[] { "はい\tYes", "いいえ\tNo" }, StringUtil.LoadStringArray(jar, "text.txt"));
			}
			finally
			{
				jar.Close();
			}
		}
	}
}
