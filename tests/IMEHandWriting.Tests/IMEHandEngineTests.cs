/*
 * Tests for the handwriting engine: each test feeds straight-line strokes to the shared engine and
 * checks the recognised strings and the line and point data it returns by reference. The
 * constructor initialises the engine from a temporary data folder before every test. One test
 * re-initialises it from empty data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using IMEHandWriting;
using Xunit;

namespace IMEHandWriting.Tests
{
    public class IMEHandEngineTests
    {
        /// <summary>
        /// The same singleton serves every test, so whatever Initial or SetWritingArea a test runs
        /// carries over to the next one until the constructor re-initialises it.
        /// </summary>
        private readonly IMEHandEngine engine = IMEHandEngine.Instance;
        /// <summary>
        /// Output buffers the engine fills through ref arguments: 32 entries for point positions
        /// and 8 for per-line counts.
        /// </summary>
        private ushort[] startPoints = new ushort[32], endPoints = new ushort[32], lineCountEach = new ushort[8];
        private int lineCount;

        public IMEHandEngineTests()
        {
            string dir = Path.Combine(Path.GetTempPath(), "IMEHandWritingTests");
            Directory.CreateDirectory(dir);
            // A non-empty Aiwrite.dat is written so Initial has data to load; the last test shows
            // that an empty file leaves the engine uninitialised.
            File.WriteAllBytes(Path.Combine(dir, "Aiwrite.dat"), new byte[] { 1, 2, 3 });
            engine.Initial(400, 200, dir);
        }

        // Each stroke is x0,y0,x1,y1; strokes end with (-1,0).
        private static List<Point> Strokes(params int[][] strokes)
        {
            var points = new List<Point>();
            foreach (int[] s in strokes)
            {
                points.Add(new Point(s[0], s[1]));
                // Adds a midpoint so each stroke has three points plus the (-1,0) terminator, e.g.
                // {10,50,90,50} gives (10,50), (50,50), (90,50), (-1,0).
                points.Add(new Point((s[0] + s[2]) / 2, (s[1] + s[3]) / 2));
                points.Add(new Point(s[2], s[3]));
                points.Add(new Point(-1, 0));
            }
            return points;
        }

        private static readonly int[][] Shi = { new[] { 10, 50, 90, 50 }, new[] { 50, 10, 50, 90 } };
        /// <summary>
        /// Adds two horizontal strokes to the right of Shi, spanning x 150..250, with the shorter
        /// one on top.
        /// </summary>
        private static readonly int[][] ShiEr = { Shi[0], Shi[1], new[] { 160, 30, 240, 30 }, new[] { 150, 70, 250, 70 } };

        private List<string> Recognize(List<Point> points, RecognizeHandlerType type)
        {
            return new List<string>(engine.RecognizeFromPoints(points, ref startPoints, ref endPoints, ref lineCount, ref lineCountEach, type));
        }

        [Fact]
        public void SingleCharacterIsRecognised()
        {
            engine.SetWritingArea(RecognizeManner.SingleChar, RecognizeLanguage.Chinese_GBK, 400, 200);
            Assert.Equal("十", Recognize(Strokes(Shi), RecognizeHandlerType.RecognizeSingle)[0]);
        }

        [Fact]
        public void MultiLineGivesOneStringPerLine()
        {
            engine.SetWritingArea(RecognizeManner.Send_Multi_Line, RecognizeLanguage.Chinese_GBK, 400, 200);
            var points = Strokes(ShiEr);
            // A fourth horizontal stroke at y 150 sits below the others, so it should be read as a
            // separate line.
            points.AddRange(Strokes(new[] { 10, 150, 90, 150 }));
            Assert.Equal(new[] { "十二", "一" }, Recognize(points, RecognizeHandlerType.RecognizeMultiLine));
            Assert.Equal(2, lineCount);
            Assert.Equal(new ushort[] { 2, 1 }, new[] { lineCountEach[0], lineCountEach[1] });
            // Shi's two strokes take four points each (indexes 0..7), so 8 is the first point
            // after them.
            Assert.Equal(new ushort[] { 0, 8 }, new[] { startPoints[0], startPoints[1] });
        }

        [Fact]
        public void EmptyEngineDataLeavesEngineUninitialised()
        {
            string dir = Path.Combine(Path.GetTempPath(), "IMEHandWritingEmpty");
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "Aiwrite.dat"), new byte[0]);
            engine.Initial(400, 200, dir);
            Assert.False(engine.HasInitial);
            // With the engine uninitialised, recognition yields an empty result rather than a
            // character.
            Assert.Empty(Recognize(Strokes(Shi), RecognizeHandlerType.RecognizeSingle));
        }
    }
}
