/*
 * Tests FlyBase with xUnit. The reader tests write a small file to a temporary path and compare
 * the positions read with expected x, y, z triples. The route tests build two-aircraft formations
 * on the x axis, where swapping the ends makes the aircraft meet head on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlightRoute;
using Xunit;

namespace FlightRoute.Tests
{
    public class FlyBaseTests
    {
        static String writeFile(String text)
        {
            String path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        static void assertPos(Vector3[] pos, params double[] xyz)
        {
            // xyz is a flat list of triples, and the count is checked first so the loop never
            // reads past the end of xyz.
            Assert.Equal(xyz.Length / 3, pos.Length);
            for (int i = 0; i < pos.Length; i++)
                Assert.Equal(new[] { xyz[i * 3], xyz[i * 3 + 1], xyz[i * 3 + 2] }, new[] { pos[i].x, pos[i].y, pos[i].z });
        }

        static Vector3[] line(double x1, double x2)
        {
            return new[] { new Vector3(x1, 0, 0), new Vector3(x2, 0, 0) };
        }

        [Fact]
        public void svgToPosScalesFlipsAndCentresCircles()
        {
            String path = writeFile("<svg><ellipse cx=\"9\" cy=\"9\" rx=\"1\" ry=\"1\"/><circle cx=\"1\" cy=\"2\" r=\"0.5\"/>"
                + "<circle cx=\"3\" cy=\"4\" r=\"0.5\"/><circle cx=\"4\" cy=\"0\" r=\"1\"/></svg>");
            // Four shapes give three positions, and in every expected triple y is 0 while the SVG
            // layout appears in x and z.
            assertPos(FlyBase.svgToPos(path), -200, 0, 0, 200, 0, -400, 0, 0, 400);
        }

        [Fact]
        public void svgToPosForLightReadsRawCircles()
        {
            String path = writeFile("<svg>\n<circle cx=\"1.5\" cy=\"-2\" r=\"3\"/>\n<line x1=\"0\" y1=\"0\" x2=\"1\" y2=\"1\"/>\n</svg>\n");
            // The circle at cx 1.5, cy -2 becomes (1.5, 0, -2), and the line element adds no
            // position.
            assertPos(FlyBase.svgToPosForLight(path), 1.5, 0, -2);
        }

        [Fact]
        public void txtToPosReadsEachNamedFormation()
        {
            // A single-word line starts a named formation, and in each following line the first
            // number is dropped while the other three become x, y, z.
            String path = writeFile("A\n1 0 0 0\n2 10 20 30\nB\n1 5 5 5\n2 6 7 8\n");
            String[] names;
            List<Vector3[]> res = FlyBase.txtToPos(path, out names);
            Assert.Equal(new[] { "A", "B" }, names);
            Assert.Equal(2, res.Count);
            assertPos(res[0], 0, 0, 0, 10, 20, 30);
            assertPos(res[1], 5, 5, 5, 6, 7, 8);
        }

        [Fact]
        public void objToPosReadsTheCountedVertices()
        {
            // Only the v lines give positions, and the count comment adds none.
            String path = writeFile("v 1 2 3\nv -4 5.5 6\nv 7 8 9\n# 3 vertices\n");
            assertPos(FlyBase.objToPos(path), 1, 2, 3, -4, 5.5, 6, 7, 8, 9);
        }

        [Fact]
        public void imitationFlagsOnlyMovesThatMeet()
        {
            Vector3[] end = line(3000, 0);
            List<int[]> risk = FlyBase.airImitation(line(0, 3000), end);
            // The swap gives exactly one risky pair, 0 with 1, and the check leaves the end array
            // unchanged.
            Assert.Equal(new[] { 0, 1 }, Assert.Single(risk));
            assertPos(end, 3000, 0, 0, 0, 0, 0);

            Vector3[] farStart = { new Vector3(0, 0, 0), new Vector3(0, 0, 5000) };
            Vector3[] farEnd = { new Vector3(3000, 0, 0), new Vector3(3000, 0, 5000) };
            // The same moves 5000 apart in z flag no pair.
            Assert.Empty(FlyBase.airImitation(farStart, farEnd));
            Assert.False(FlyBase.onlyImitation(0, farStart, farEnd));

            // Aircraft 0 stays at x = 1500 while aircraft 1 flies from 0 to 3000 through that
            // point, so aircraft 0 is flagged even though it does not move.
            Assert.True(FlyBase.onlyImitation(0, line(1500, 0), line(1500, 3000)));
        }

        [Fact]
        public void collisionLayerSeparatesAHeadOnSwap()
        {
            Vector3[] start = line(0, 3000), end = line(3000, 0);
            FlyBase.collisionLayer(start, end);
            // Layering raises aircraft 1's start to y = 350, and after that neither aircraft is
            // flagged.
            Assert.Equal(350, start[1].y);
            Assert.False(FlyBase.onlyImitation(0, start, end));
            Assert.False(FlyBase.onlyImitation(1, start, end));
        }

        [Fact]
        public void exeABypassBClearsAHeadOnSwap()
        {
            Vector3[] start = line(0, 3000), end = line(3000, 0);
            List<String> log = new List<String>();
            Boolean isSuccess;
            List<Vector3[]> res = FlyBase.exeABypassB(start, end, out isSuccess, log.Add);
            Assert.True(isSuccess);
            // Collecting the log lets the test see that the middle-stage bypass ran.
            Assert.Contains("中(二)段绕行开始", log);
            Vector3[] middle = Assert.Single(res);
            for (int i = 0; i < start.Length; i++)
            {
                // The single middle formation must clear both legs, start to middle and middle to
                // end, for every aircraft.
                Assert.False(FlyBase.onlyImitation(i, start, middle));
                Assert.False(FlyBase.onlyImitation(i, middle, end));
            }
        }
    }
}
