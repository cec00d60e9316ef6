using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

using bririlin.unity.io;
using bririlin.unity.ui;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Graphics' state stacks as seen in the lines it hands to the engine, and images and a seb
	/// loaded from a resource record.
	/// </summary>
	[Collection("Engine")]
	public class GraphicsTests
	{
		/// <summary>The lines one draw pass handed to the engine.</summary>
		private static string[] Lines(Action<Graphics> draw)
		{
			UnityEngine.Frame.Next();
			Graphics g = new Graphics();
			g.ResetRender();
			draw(g);
			UnityEngine.Frame.Next();
			return UnityEngine.Frame.Last.ToArray();
		}

		[Fact]
		public void MatrixOriginAndFontStacksMoveAndSizeText()
		{
			string[] lines = Lines(g => {
				g.SetOrigin(5, 5);
				g.PushMatrix(Matrix.Scale(2f, 2f, 0f, 0f));
				g.PushMatrix(Matrix.Translate(10, 0));
				g.DrawString("a", 0, 0);
				g.PopMatrix();
				g.DrawString("b", 10, 10);
				g.PopMatrix();
				g.PushOrigin(100, 0, true);
				g.PushFont(20);
				g.DrawString("cc", 0, 0, Graphics.RIGHT);
				g.PopFont();
				g.PopOrigin();
				g.DrawString("dd", 0, 0, Graphics.RIGHT);
			});
			// Matrices apply innermost first, then the origin is added.
			Assert.Equal(new[] { "text 25,5 a", "text 25,25 b", "text 85,5 cc", "text -7,5 dd" }, lines);
		}

		[Fact]
		public void ScaleAndRenderRectPlaceDrawsOnTheScreen()
		{
			string[] lines = Lines(g => {
				g.SetRenderRect(10, 20, 480, 560);
				g.Scale(200);
				g.FillRect(5, 5, 10, 10);
				g.Scale(100);
				g.ClearRenderRect();
				g.FillRect(5, 5, 10, 10);
			});
			Assert.Equal(new[] { "rect 20,30,20,20", "rect 5,5,10,10" }, lines);
		}

		[Fact]
		public void ClipHidesDrawsOutsideItUntilPopped()
		{
			string[] lines = Lines(g => {
				g.PushClip(0, 0, 50, 50);
				g.PushClip(40, 40, 100, 100);
				g.FillRect(0, 0, 30, 30);
				g.PopClip();
				g.FillRect(0, 0, 30, 30);
				g.DrawString("out", 60, 60);
				g.PopClip();
				g.DrawString("in", 60, 60);
			});
			Assert.Equal(new[] { "rect 0,0,30,30", "text 60,60 in" }, lines);
		}

		[Fact]
		public void RenderAndBlendModesAreStacked()
		{
			Graphics g = new Graphics();
			g.ResetRender();
			g.PushRenderMode(1, 128, 127);
			g.PushRenderMode(0, 96, 0);
			Assert.Equal(new[] { 0, 96, 0 }, new[] { g.GetRenderModeOperator(), g.GetRenderModeSrcRatio(), g.GetRenderModeDstRatio() });
			g.PopRenderMode();
			Assert.Equal(new[] { 1, 128, 127 }, new[] { g.GetRenderModeOperator(), g.GetRenderModeSrcRatio(), g.GetRenderModeDstRatio() });
			g.PopRenderMode();
			Assert.Equal(0, g.GetRenderModeOperator());
			Assert.Equal(255, g.GetRenderModeSrcRatio());
			g.SetColor(1, 2, 3, 4);
			Assert.Equal(Graphics.GetColorOfRGB(1, 2, 3, 4), g.GetColor());
			Assert.Equal(0x04010203, g.GetColor());
		}

		[Fact]
		public void FigureClipCutsOutTheIris()
		{
			string[] lines = Lines(g => {
				g.SetFigureClipBegin(true);
				g.FillRect(0, 0, 100, 100);
				g.SetFigureClipMode(false);
				g.FillArc(25, 25, 50, 50, 0, 360);
				g.SetFigureClipEnd();
				g.FillRect(40, 40, 20, 20);
				g.FillRect(0, 0, 10, 10);
			});
			// Only the draw outside the cut-out circle is seen.
			Assert.Equal(new[] { "rect 0,0,10,10" }, lines);
		}

		[Fact]
		public void WhatIsRenderedIntoAnImageShowsWhereTheImageIsDrawn()
		{
			Image image = Image.CreateImage(100, 50, Image.Format.ARGB32, Image.Filter.Point);
			bririlin.unity.graphics.Offscreen.Render(image, (g, off) => {
				Assert.False(g.IsGUI());
				g.DrawString("hi", 5, 5);
				return true;
			});
			string[] lines = Lines(g => {
				g.DrawImage(image, 10, 20);
				g.DrawScaledImage(image, 0, 0, 200, 100, 0, 0, 100, 50);
			});
			Assert.Equal(new[] { "image " + image.GetName() + " 10,20,100,50", "text 15,25 hi",
				"image " + image.GetName() + " 0,0,200,100", "text 10,10 hi" }, lines);
			image.Dispose();
		}

		[Fact]
		public void OffscreenKeepsItsLastDynamicRender()
		{
			int n = 0;
			bririlin.unity.graphics.Offscreen off = bririlin.unity.graphics.Offscreen.CreateOffscreen((g, o) => {
				n++;
				if (n > 2)
				{
					return false;
				}
				g.DrawString("n" + n, 0, 0);
				return true;
			}, null, (out int w, out int h, out Image.Format f, out Image.Filter m) => {
				w = 50; h = 20; f = Image.Format.Default; m = Image.Filter.Default;
			}, 0, 1);
			Assert.True(off.IsEmpty);
			for (int i = 0; i < 3; i++)
			{
				UnityEngine.Engine.Frame();
			}
			Assert.Equal(3, n);
			Assert.False(off.IsEmpty);
			// The third render drew nothing new, so the second one's text stays.
			Assert.Equal(new[] { "image " + off.Image.GetName() + " 0,0,50,20", "text 0,0 n2" },
				Lines(g => g.DrawImage(off.Image, 0, 0)));
			off.Dispose();
			UnityEngine.Object.Destroy(off.gameObject);
		}

		[Fact]
		public void SteppingTextLayoutShowsTheTextAFewCharactersAFrame()
		{
			TextLayout layout = new TextLayout(true, false);
			layout.SetSize(24f, 100f);
			layout.SetSpeed(3000);
			layout.SetText("abcdefg");
			Assert.False(layout.IsEnd());
			layout.Frame();
			Assert.Equal(new[] { "text 0,0 abc" }, Lines(g => layout.Draw(g, 0, 0)));
			layout.Frame();
			// 24 wide holds four half-width characters of the 12 font.
			Assert.Equal(new[] { "text 0,0 abcd", "text 0,12 ef" }, Lines(g => layout.Draw(g, 0, 0)));
			layout.Frame();
			Assert.True(layout.IsEnd());
			Assert.Equal(2, layout.GetHeight() / 12);
			// Colour tags are not drawn and <br> breaks the line.
			Assert.Equal(new[] { "text 0,0 ab", "text 0,12 c" },
				Lines(g => TextLayout.Draw(g, "<co=255,0,0>ab</co><br>c", 0, 0, 100, 50, 0, 0, 0)));
		}

		[Fact]
		public void ImagesAndSebComeFromAResourceRecord()
		{
			// A 3x2 PNG with one red pixel.
			ImageAtlas atlas = ImageAtlas.CreateImageAtlas(90, 3, 2, Image.Format.ARGB32, Image.Filter.Point);
			atlas.GetImage().SetPixel(2, 1, new UnityEngine.Color(1f, 0f, 0f, 1f));
			byte[] png = atlas.GetPng();

			MemoryStream zip = new MemoryStream();
			using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
			{
				Add(archive, "img.inf", Encoding.UTF8.GetBytes("a.png\nmissing.png\n"));
				Add(archive, "a.png", png);
				Add(archive, "seb.inf", Encoding.UTF8.GetBytes("a.seb\n"));
				Add(archive, "a.seb", Encoding.UTF8.GetBytes(
					"# two frames\n0,0,0,2,2,1,1|-\n0,1,0,2,2,-1,0|1,0,0,4,4,0,0,0,0,1\n"));
			}

			string dir = Path.Combine(Path.GetTempPath(), "gfx-tests-" + Guid.NewGuid().ToString("N"));
			string dataPath = UnityEngine.Application.dataPath;
			Directory.CreateDirectory(Path.Combine(dir, "Resources", "records"));
			File.WriteAllBytes(Path.Combine(dir, "Resources", "records", "9001.bytes"), zip.ToArray());
			UnityEngine.Application.dataPath = dir;
			try
			{
				ResourceManager res = new ResourceManager("img.inf", "seb.inf").SetRecordNameBits(0);
				res.Load(RecordStore.ReadRecord(1, 9001), ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);

				Assert.Equal(2, res.img.Length);
				Assert.Equal(3, res.img[0].GetWidth());
				Assert.Equal(2, res.img[0].GetHeight());
				Assert.Equal(1f, res.img[0].GetPixel(2, 1).r);
				Assert.Equal(0f, res.img[0].GetPixel(0, 0).a);
				// Missing art is a blank placeholder, not an error.
				Assert.Equal("missing.png", res.img[1].GetName());
				Assert.Equal(16, res.img[1].GetWidth());

				Seb seb = res.seb[0];
				Assert.Equal(2, seb.GetMaxFrame());
				Assert.Equal(2, seb.GetLayersNum());
				Assert.Equal(new[] { 0, 0, 0, 0, 2, 2, 1, 1, 0, 0, 0 }, seb.GetSprite(0, 0));
				Assert.Equal(-1, seb.GetSprite(0, 1)[1]);
				Assert.Equal(new short[] { -1, 0, 5, 4 }, seb.GetBoundingRect(1));
				DepthInfo[] depths = seb.GetDepthInfo(1, 200, 0);
				Assert.Equal(new[] { 0, 200 }, depths.Select(d => d.depth).ToArray());
				Assert.Equal(1, depths[1].start);
				Assert.Equal(1, depths[1].GetLast());

				string[] lines = Lines(g => {
					res.DrawSeb(g, 10, 20, 0, 0);
					res.DrawSebAnchor(g, 10, 20, 0, 1, Graphics.RIGHT | Graphics.BOTTOM);
				});
				Assert.Equal(new[] { "image a.png 11,21,2,2", "image a.png 5,16,2,2", "image missing.png 6,16,4,4" }, lines);
				res.Dispose();
			}
			finally
			{
				UnityEngine.Application.dataPath = dataPath;
				Directory.Delete(dir, true);
			}
		}

		private static void Add(ZipArchive archive, string name, byte[] data)
		{
			using (Stream s = archive.CreateEntry(name).Open())
			{
				s.Write(data, 0, data.Length);
			}
		}

		[Fact]
		public void LerpReachesItsTargetOnTheLastFrame()
		{
			// Length 4 moves 4/10, 3/10, 2/10 and 1/10 of the way.
			int[] steps = Enumerable.Range(0, 6).Select(f => bririlin.unity.graph.Graph.Lerp(0, 100, 4, f)).ToArray();
			Assert.Equal(new[] { 0, 40, 70, 90, 100, 100 }, steps);
			Assert.Equal(100, bririlin.unity.graph.Graph.Lerp(0, 100, 3, 3));
		}

		[Fact]
		public void AnImagePackedIntoTheFirstAtlasStaysThere()
		{
			UnityEngine.GameObject go = new UnityEngine.GameObject("main");
			go.AddComponent<AtlasApp>();
			Image image = Image.CreateImage(8, 8, Image.Format.Default, Image.Filter.Default);
			try
			{
				// Two atlases allowed; the image fits the first.
				ImageAtlasManager manager = ImageAtlasManager.GetInstance();
				manager.ImageToAtlas(0, 2, 16, new[] { image });
				Assert.Contains(image.GetName() + ",0,0,8,8", manager.GetAtlas(0).GetHint());
			}
			finally
			{
				image.Dispose();
				UnityEngine.Object.Destroy(go);
				UnityEngine.Engine.Frame();
			}
		}

		private class AtlasManager : bririlin.unity.form.FormManagerBase
		{
		}

		/// <summary>An application whose UI thread is the test's.</summary>
		private class AtlasApp : IApplication
		{
			private readonly AtlasManager manager_ = new AtlasManager();

			public AtlasApp()
			{
				Init(this);
			}

			public override bririlin.unity.form.FormManagerBase GetFormManager()
			{
				return manager_;
			}

			protected override void OnUpdate()
			{
			}

			protected override void OnDraw()
			{
			}

			protected override void OnResume()
			{
			}

			protected override void OnSuspend()
			{
			}
		}
	}
}
