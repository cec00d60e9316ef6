/*
 * Checks main.Util helpers: weighted choice, search, parsing of data-text cells, array resizing,
 * angle math, segment hits, character counts, easing and matrix inversion. It also checks
 * MyFormBase's result, touch value and number formatting. The class is outside the Engine
 * collection, so xUnit may run it beside those tests.
 */
using bririlin.unity.ui;
using form;
using main;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The rules of main.Util and form.MyFormBase that the screens rest on.
	/// </summary>
	public class GameTests
	{
		[Fact]
		public void RandomChoiceOnlyPicksWeightedEntries()
		{
			// A fixed seed makes the draws repeat. Zero-weight entries are never picked, and
			// all-zero weights give -1.
			Util.Randomize(1234L);
			for (int i = 0; i < 50; i++)
			{
				Assert.Equal(1, Util.RandomChoice(new int[] { 0, 5, 0 }));
				int r = Util.RandomChoice(new int[] { 3, 0, 7 });
				Assert.True(r == 0 || r == 2);
			}
			Assert.Equal(-1, Util.RandomChoice(new int[] { 0, 0 }));
		}

		[Fact]
		public void SearchLooksFromStartUpToEnd()
		{
			int[] list = { 1, 2, 3, 2 };
			Assert.Equal(1, Util.Search(list, 2));
			// From index 2 with end -1, the search runs to the end and finds 3. An end of 3 stops
			// before index 3, so the result is -1.
			Assert.Equal(3, Util.Search(list, 2, 2, -1));
			Assert.Equal(-1, Util.Search(list, 2, 2, 3));
			Assert.Equal(-1, Util.Search(list, 9));
		}

		[Fact]
		public void DataTextCellsParseByLevel()
		{
			Assert.Equal(new int[] { 1, -2, 3 }, Util.GetIntArray("1,-2,3"));
			Assert.Empty(Util.GetIntArray(""));
			// Commas split entries and colons split rows. GetInt3Array adds slashes above that, so
			// "1:2/4" gives [[[1],[2]],[[4]]].
			int[][] table = Util.GetInt2Array("1,2:3");
			Assert.Equal(2, table.Length);
			Assert.Equal(new int[] { 1, 2 }, table[0]);
			Assert.Equal(new int[] { 3 }, table[1]);
			Assert.Equal(new int[] { 4 }, Util.GetInt3Array("1:2/4")[1][0]);
		}

		[Fact]
		public void ArrayExpandAndRemoveKeepTheOtherEntries()
		{
			// The array is padded to length 4 with -1. ArrayRemove drops index 1 (the 6) and
			// returns a shorter array.
			int[] grown = Util.ArrayExpand(new int[] { 5, 6 }, 4, -1);
			Assert.Equal(new int[] { 5, 6, -1, -1 }, grown);
			Assert.Equal(new int[] { 5, -1, -1 }, Util.ArrayRemove(grown, 1));
			int[][] rows = { new int[2], new int[3] };
			Util.ArrayInit(rows, 7);
			Assert.Equal(new int[] { 7, 7, 7 }, rows[1]);
		}

		[Fact]
		public void CircularDifferenceTakesTheShortWay()
		{
			// From 350 to 10 is +20 around 360, not -340. AdjustAngle wraps -10 to 350.
			Assert.Equal(20f, Util.GetCircularDifference(350f, 10f, 360f));
			Assert.Equal(-20f, Util.GetCircularDifference(10f, 350f, 360f));
			Assert.Equal(350f, Util.AdjustAngle(-10f));
		}

		[Fact]
		public void SegmentsHitOnlyWhenTheyCrossOrTouch()
		{
			// Crossing diagonals hit, segments touching at (10,0) hit, and parallel segments do
			// not.
			Assert.True(Util.CheckHitLinePlane(0, 0, 10, 10, 0, 10, 10, 0));
			Assert.True(Util.CheckHitLinePlane(0, 0, 10, 0, 10, 0, 10, 5));
			Assert.False(Util.CheckHitLinePlane(0, 0, 10, 0, 0, 1, 10, 1));
		}

		[Fact]
		public void FiguresAndWidthsCount()
		{
			// The minus sign is not counted as a figure. The full-width character counts 2 and the
			// half-width one 1.
			Assert.Equal(1, Util.GetNumFigures(0));
			Assert.Equal(3, Util.GetNumFigures(-120));
			Assert.Equal(3, Util.GetStringLength("aあ"));
			Assert.Equal(1, Util.GetStringLength("ｱ"));
		}

		[Fact]
		public void Easing2HoldsItsEndsAndLeadsWithPositiveEdging()
		{
			// Step -1 gives the start and step 10 of 10 the end. At the halfway step, a positive
			// last argument is already past 50 and a negative one is short of it.
			Assert.Equal(0, Util.Easing2(0, 100, 10, -1, 80));
			Assert.Equal(100, Util.Easing2(0, 100, 10, 10, 80));
			Assert.True(Util.Easing2(0, 100, 10, 5, 80) > 50);
			Assert.True(Util.Easing2(0, 100, 10, 5, -80) < 50);
		}

		[Fact]
		public void InvertMatrixMapsPointsBack()
		{
			Matrix m = new Matrix();
			m.SetTranslate(5f, -3f);
			m.PostScale(2f, 4f);
			m.PostRotate(30f);
			float[] p = { 7f, 11f };
			m.MapPoints(p);
			Util.GetInvertMatrix(m).MapPoints(p);
			Assert.Equal(7f, p[0], 3);
			Assert.Equal(11f, p[1], 3);
		}

		[Fact]
		public void FormPopHandsItsResultDown()
		{
			MyFormBase form = new MyFormBase(99);
			Assert.Equal(-1, form.result_);
			Assert.True(form.Pop(3));
			Assert.Equal(3, form.result_);
		}

		[Fact]
		public void TouchValueKeepsTypeAndLow16Bits()
		{
			MyFormBase form = new MyFormBase(99);
			// The type stays above bit 16 and the value is masked to 16 bits, so -1 becomes
			// 0xFFFF.
			Assert.Equal(0x20005, form.Tv(0x20000, 5));
			Assert.Equal(0x2FFFF, form.Tv(0x20000, -1));
		}

		[Fact]
		public void FormatPadsToLength()
		{
			Assert.Equal(" 5", MyFormBase.Format(5, 2));
			Assert.Equal("05", MyFormBase.Format(5, 2, '0'));
			// A number longer than the width is not cut.
			Assert.Equal("123", MyFormBase.Format(123, 2));
		}
	}
}
