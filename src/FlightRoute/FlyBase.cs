/*
 * Reads aircraft formation positions from SVG, plain-text and OBJ-style files into Vector3 arrays,
 * then plans moves from a start formation to an end formation so that no two aircraft pass too
 * close. Risky pairs are first screened by the closest distance between their straight paths
 * (closestOfLine), then checked by stepping both aircraft forward at 300 units per second in time
 * frames (airImitation, onlyImitation). collisionLayer resolves risks by moving aircraft to other
 * heights. exeABypassB instead bends each risky path through a middle waypoint, plus front and
 * back waypoints when needed, which ABypassB pushes sideways until the simulation finds no risk.
 * Several methods write into the arrays passed to them, so callers see those changes.
 */
using System.Text.RegularExpressions;
using System.Text;
using System.IO;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlightRoute
{
    /// <summary>
    /// The class has no fields, so every method works only on its arguments; collisionLayer,
    /// airImitation and the bypass helpers write into the arrays they receive.
    /// </summary>
    public static class FlyBase
    {
        /// <summary>
        /// Returns the text as an array of records: the file's lines, or the pieces of a
        /// single-line file.
        /// </summary>
        private static String[] readFile(String path)
        {
            String line;
            ArrayList al = new ArrayList();
            using (StreamReader sr = new StreamReader(path, Encoding.Default))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    al.Add(line);
                }
            }
            // A single-line file, such as markup written without line breaks, is cut at each "/>"
            // so every element gets its own string; Regex.Split drops the "/>" itself. An empty
            // file gives zero lines and goes to the else branch, returning an empty array.
            if (al.Count == 1)
            {
                String line1 = (String)al[0];
                String[] list1 = Regex.Split(line1, "/>");
                return list1;
            }
            else
            {
                String[] list1 = new String[al.Count];
                int i = 0;
                foreach (var line1 in al)
                {
                    list1[i] = (String)line1;
                    i++;
                }
                return list1;
            }
        }
        /// <summary>
        /// Projects circle centres onto the ground plane: SVG x becomes x and SVG y becomes z, with
        /// y fixed at 0 and no scaling or centring.
        /// </summary>
        public static Vector3[] svgToPosForLight(String path)
        {
            String[] line = readFile(path);
            ArrayList lis = new ArrayList();
            String start_1 = "cx=\"(?<mark>\\-{0,1}\\d*\\.{0,1}\\d*)\"";
            String start_2 = "cy=\"(?<mark>\\-{0,1}\\d*\\.{0,1}\\d*)\"";
            String start_3 = "r=\"(?<mark>\\d*\\.{0,1}\\d*)\"";
            // Only records containing "<circle" are parsed; every other element is skipped.
            foreach (String str in line)
            {
                if (str.IndexOf("<circle") < 0) { continue; }
                Regex rex = new Regex(start_1);
                String x = rex.Match(str).Groups["mark"].ToString();
                rex = new Regex(start_2);
                String y = rex.Match(str).Groups["mark"].ToString();
                double xx = Convert.ToDouble(x);
                double yy = Convert.ToDouble(y);
                lis.Add(new Vector3(xx, 0, yy));
            }
            Vector3[] res = arrToVec(lis);
            return res;
        }
        /// <summary>
        /// Reads a schedule of formations. Each block is one name line followed by PlaneNum lines
        /// of "label x y z". The result holds one Vector3 array per block, and the names come out
        /// in the same order.
        /// </summary>
        public static List<Vector3[]> txtToPos(String path, out String[] flightPointNames)
        {
            String[] line = readFile(path);
            // A line counts as a name line when it has no space after its first character; a line
            // with only a leading space counts as a name too.
            int FlyingSchedule = 0;
            foreach(String str in line)
            {
                if (!(str.IndexOf(" ") > 0))
                {
                    FlyingSchedule += 1;
                }
            }
            // With 2 name lines and 3 planes each, the file has 8 lines, so PlaneNum = (8 - 2) / 2
            // = 3. A file with no name line makes this an integer division by zero, which throws.
            int PlaneNum = (line.Length - FlyingSchedule) / FlyingSchedule;
            flightPointNames = new String[FlyingSchedule];
            int flypointName_i = 0;
            int pos_i= 0;
            Vector3[] pos = new Vector3[PlaneNum];
            List<Vector3[]> listFlyingSchedule = new List<Vector3[]>();
            for(int i = 0;i< line.Length; i++)
            {
                // Name lines sit at indexes 0, PlaneNum + 1, 2 * (PlaneNum + 1) and so on; with
                // PlaneNum 3 these are 0 and 4.
                if(i % (PlaneNum + 1) == 0)
                {
                    flightPointNames[flypointName_i] = line[i];
                    flypointName_i += 1;
                }
                else
                {
                    String[] pos_line = line[i].Split(' ');
                    // Field 0 of each position line is ignored and fields 1 to 3 give x, y and z;
                    // a line with fewer than four space-separated fields throws
                    // IndexOutOfRangeException.
                    pos[pos_i % PlaneNum] = new Vector3(Convert.ToDouble(pos_line[1]), Convert.ToDouble(pos_line[2]), Convert.ToDouble(pos_line[3]));
                    if (pos_i % PlaneNum == PlaneNum - 1)
                    {
                        listFlyingSchedule.Add(pos);
                        pos = new Vector3[PlaneNum];
                    }
                    pos_i += 1;
                }
            }
            return listFlyingSchedule;
        }

        /// <summary>
        /// Unlike svgToPosForLight, this scales each circle by 100 / r, flips the y axis and then
        /// moves the whole set so its centroid becomes the origin.
        /// </summary>
        public static Vector3[] svgToPos(String path)
        {
            String[] line = readFile(path);
            ArrayList lis = new ArrayList();
            //<circle cx="4.156968" cy="5.13258" r="5.13258"/>
            String start_1 = "cx=\"(?<mark>\\-{0,1}\\d*\\.{0,1}\\d*)\"";
            String start_2 = "cy=\"(?<mark>\\-{0,1}\\d*\\.{0,1}\\d*)\"";
            String start_3 = "r=\"(?<mark>\\d*\\.{0,1}\\d*)\"";
            foreach (String str in line)
            {
                if (str.IndexOf("<circle") < 0) { continue; }
                Regex rex = new Regex(start_1);
                String x = rex.Match(str).Groups["mark"].ToString();
                rex = new Regex(start_2);
                String y = rex.Match(str).Groups["mark"].ToString();
                rex = new Regex(start_3);
                String r = rex.Match(str).Groups["mark"].ToString();
                // With cx=4, cy=5 and r=2, w = 50, so the point becomes (200, 0, -250) before
                // centring. An r of 0 makes w infinite, since this is double division.
                double w = 100 / Convert.ToDouble(r);
                double xx = w * Convert.ToDouble(x);
                double yy = w * Convert.ToDouble(y) * -1;
                lis.Add(new Vector3(xx, 0, yy));
            }
            Vector3[] res = arrToVec(lis);
            // The centroid is taken once over the scaled points, and every point is shifted by
            // that same centre with setZero.
            Vector3 posCenter = getPosCenter(res);
            int i = 0;
            foreach (Vector3 v in res)
            {
                v.setZero(posCenter);
                res[i] = v;
                i += 1;
            }
            return res;
        }

        /// <summary>
        /// Reads OBJ-style text in which a "# N vertices" comment follows its block of N "v x y z"
        /// lines. The N lines directly above that comment are taken as vertices.
        /// </summary>
        public static Vector3[] objToPos(String path)
        {
            String[] line = readFile(path);
            String start_1 = "#\\s+(?<mark>\\d*)\\s+vertices";
            // Each axis pattern allows an optional minus sign, digits and one dot; exponent forms
            // do not match.
            String start_2 = "v\\s+(?<markX>\\-{0,1}\\d*\\.{0,1}\\d*)\\s+(?<markY>\\-{0,1}\\d*\\.{0,1}\\d*)\\s+(?<markZ>\\-{0,1}\\d*\\.{0,1}\\d*)";
            int line_index = 0;
            String vertexLine;
            ArrayList lis = new ArrayList();
            foreach (String str in line)
            {
                Regex rex = new Regex(start_1);
                String vertexCount = rex.Match(str).Groups["mark"].ToString();
                // A line without the "# N vertices" form leaves the group empty and is skipped.
                if (vertexCount != "")
                {
                    for (int i = Convert.ToInt32(vertexCount); i > 0; i--)
                    {
                        vertexLine = line[line_index - i];
                        rex = new Regex(start_2);
                        String x = rex.Match(vertexLine).Groups["markX"].ToString();
                        String y = rex.Match(vertexLine).Groups["markY"].ToString();
                        String z = rex.Match(vertexLine).Groups["markZ"].ToString();
                        lis.Add(new Vector3(Convert.ToDouble(x), Convert.ToDouble(y), Convert.ToDouble(z)));
                    }
                }
                line_index += 1;
            }
            Vector3[] res = arrToVec(lis);
            return res;
        }

        /// <summary>
        /// Copies the boxed Vector3 items into a typed array in the same order; a non-Vector3 item
        /// throws InvalidCastException in the foreach.
        /// </summary>
        static Vector3[] arrToVec(ArrayList arr) //表数组转变成Vector3数组
        {
            int length = arr.Count;
            Vector3[] res = new Vector3[length];
            int i = 0;
            foreach (Vector3 v in arr)
            {
                res[i] = v;
                i += 1;
            }
            return res;
        }

        /// <summary>
        /// Callback for progress text; exeABypassB calls it once as each bypass stage starts.
        /// </summary>
        public delegate void SomeCalculateWay(String str);

        /// <summary>
        /// Sorts a copy in ascending order and takes the last or first element; an empty array
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        static double getMaxOrMin(double[] arr, bool isMax = true) //获取数组中最大值或者最小值
        {
            ArrayList arrayList = new ArrayList(arr);
            arrayList.Sort(); // 按升序排序
            if (isMax) return Convert.ToDouble(arrayList[arrayList.Count - 1]);

            return Convert.ToDouble(arrayList[0]);
        }

        /// <summary>
        /// Flattens id pairs into distinct ids in first-seen order: {0,2} and {2,5} give [0, 2, 5].
        /// IndexOf is a linear scan, so the cost grows with the square of the id count.
        /// </summary>
        static ArrayList twoArrToArr(ArrayList twoArr) //任意两点组合值变数组（去重）
        {
            ArrayList resArr = new ArrayList();
            foreach(int[] indent in twoArr)
            {
                int index;
                index = resArr.IndexOf(indent[0]);
                if(index < 0)
                    resArr.Add(indent[0]);
                index = resArr.IndexOf(indent[1]);
                if (index < 0)
                    resArr.Add(indent[1]);
            }
            return resArr;
        }
        /// <summary>
        /// Same flattening as the ArrayList overload, typed as List&lt;int&gt;.
        /// </summary>
        static List<int> twoArrToArr(List<int[]> twoArr) //任意两点组合值变数组（去重）
        {
            List<int> resArr = new List<int>();
            foreach (int[] indent in twoArr)
            {
                int index;
                index = resArr.IndexOf(indent[0]);
                if (index < 0)
                    resArr.Add(indent[0]);
                index = resArr.IndexOf(indent[1]);
                if (index < 0)
                    resArr.Add(indent[1]);
            }
            return resArr;
        }

        /// <summary>
        /// Euclidean distance; for (0,0,0) and (3,4,0) it returns 5.
        /// </summary>
        static double gageLength(Vector3 v1, Vector3 v2) //计算两个向量的间距
        {
            return Math.Sqrt(Math.Pow(v1.x - v2.x, 2) + Math.Pow(v1.y - v2.y, 2) + Math.Pow(v1.z - v2.z, 2));
        }

        static double dotPro(Vector3 v1, Vector3 v2) //点乘-向量
        {
            return v1.x * v2.x + v1.y * v2.y + v1.z * v2.z;
        }

        /// <summary>
        /// Right-handed cross product: (1,0,0) x (0,1,0) = (0,0,1). The result is perpendicular to
        /// both inputs and is zero when they are parallel.
        /// </summary>
        static Vector3 crossPro(Vector3 v1, Vector3 v2) //叉乘-向量
        {
            double x = v1.y * v2.z - v1.z * v2.y;
            double y = v1.z * v2.x - v1.x * v2.z;
            double z = v1.x * v2.y - v1.y * v2.x;
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Treats mat[0], mat[1] and mat[2] as matrix rows and returns vec.x * row0 + vec.y * row1
        /// + vec.z * row2, a row vector times a 3x3 matrix.
        /// </summary>
        static Vector3 matrixMul(Vector3 vec, Vector3[] mat) //矩阵纠偏
        {
            Vector3 res = new Vector3();
            res.x = vec.x * mat[0].x + vec.y * mat[1].x + vec.z * mat[2].x;
            res.y = vec.x * mat[0].y + vec.y * mat[1].y + vec.z * mat[2].y;
            res.z = vec.x * mat[0].z + vec.y * mat[1].z + vec.z * mat[2].z;
            return res;
        }

        /// <summary>
        /// Absolute tolerance of 1e-7, independent of the size of a and b.
        /// </summary>
        static Boolean IsEqual(double a, double b)//C#浮点数运算精度问题
        {
            if (Math.Abs(a - b) < 0.0000001)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Closest distance between two finite segments a1-a2 and b1-b2, not infinite lines.
        /// Returns {sc, tc, distance}, where sc and tc are the 0..1 fractions along each segment at
        /// the closest points. An endpoint equal to its partner is first shifted with += 1.
        /// </summary>
        static double[] closestOfLine(Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2) //两条任意直线的最近距离
        {
            // 计算两条线段最近距离

            if (a1 == a2)
                a2 += 1;
            if (b1 == b2)
                b2 += 1;

            // a is the direction of the first segment, b the direction of the second, and c runs
            // from b1 to a1.
            double ax = a2.x - a1.x;
            double ay = a2.y - a1.y;
            double az = a2.z - a1.z;

            double bx = b2.x - b1.x;
            double by = b2.y - b1.y;
            double bz = b2.z - b1.z;

            double cx = a1.x - b1.x;
            double cy = a1.y - b1.y;
            double cz = a1.z - b1.z;

            // f1 = a·a, f2 = a·b, f3 = b·b, f4 = a·c, f5 = b·c. Every later step is built from
            // these five dot products.
            double f1 = ax * ax + ay * ay + az * az;
            double f2 = ax * bx + ay * by + az * bz;
            double f3 = bx * bx + by * by + bz * bz;
            double f4 = ax * cx + ay * cy + az * cz;
            double f5 = bx * cx + by * cy + bz * cz;
            // leftD = f1*f3 - f2*f2 is zero for parallel segments. The fractions are kept as
            // numerator/denominator pairs: s over rightD and t over bottomD.
            double leftD = f1 * f3 - f2 * f2;
            double rightD = leftD;
            double bottomD = leftD;

            double s = 0;
            double t = 0;
            // For parallel segments any point on a works, so s is fixed at a1 and t is solved on b
            // alone (t = f5 / f3).
            if (IsEqual(leftD, 0))
            {
                s = 0;
                rightD = 1;
                t = f5;
                bottomD = f3;
            }
            else
            {
                // Unclamped solution for the infinite lines. Whenever s falls outside 0..rightD it
                // is clamped to an end of a, and t is recomputed for that end.
                s = f2 * f5 - f3 * f4;
                t = f1 * f5 - f2 * f4;
                if (s < 0)
                {
                    s = 0;
                    t = f5;
                    bottomD = f3;
                }
                else if (s > rightD)
                {
                    s = rightD;
                    t = f5 + f2;
                    bottomD = f3;
                }
            }
            // If t falls outside 0..bottomD it is clamped to an end of b, and s is solved again
            // for that end and clamped to 0..1 over denominator f1.
            if (t < 0)
            {
                t = 0;
                if (-f4 < 0)
                    s = 0;
                else if (-f4 > f1)
                    s = rightD;
                else
                {
                    s = -f4;
                    rightD = f1;
                }
            }
            else if (t > bottomD)
            {
                t = bottomD;
                if ((-f4 + f2) < 0)
                    s = 0;
                else if ((-f4 + f2) > f1)
                    s = rightD;
                else
                {
                    s = -f4 + f2;
                    rightD = f1;
                }
            }

            // The IsEqual checks leave a zero numerator as 0 without dividing.
            double sc = 0;
            double tc = 0;
            if (IsEqual(s, 0))
                sc = 0;
            else
                sc = s / rightD;

            if (IsEqual(t, 0))
                tc = 0;
            else
                tc = t / bottomD;

            // Vector from the closest point on b to the closest point on a. For a =
            // (0,0,0)-(10,0,0) and b = (5,-5,3)-(5,5,3): f1 = 100, f2 = 0, f3 = 100, f4 = -50, f5
            // = 50, so s = t = 5000 over 10000. That gives sc = tc = 0.5 and the vector (0,0,-3),
            // a distance of 3.
            double xx = cx + sc * ax - tc * bx;
            double yy = cy + sc * ay - tc * by;
            double zz = cz + sc * az - tc * bz;

            double[] res = new double[3];
            res[0] = sc;
            res[1] = tc;
            res[2] = Math.Sqrt(xx * xx + yy * yy + zz * zz);
            return res;
        }

        /// <summary>
        /// For (0,0,0), (2,0,0) and (10,0,0), the centroid x is 4 and the bounding-box centre x is
        /// 5. An empty array gives NaN on the centroid path and throws on the box path.
        /// </summary>
        static Vector3 getPosCenter(Vector3[] pos, bool isCentroid = true) //求多个点的中心
        {
            int length = pos.Length;
            if (isCentroid)  //true：几何形心 ，false：外接矩形中心
            {
                double x = 0.0d;
                double y = 0.0d;
                double z = 0.0d;
                foreach (Vector3 v in pos)
                {
                    x += v.x;
                    y += v.y;
                    z += v.z;
                }
                x = x / length;
                y = y / length;
                z = z / length;
                return new Vector3(x, y, z);
            }
            // The box centre is the midpoint of the smallest and largest value on each axis, found
            // separately.
            double[] arrX = new double[length];
            double[] arrY = new double[length];
            double[] arrZ = new double[length];
            int i = 0;
            foreach (Vector3 v in pos)
            {
                arrX[i] = v.x;
                arrY[i] = v.y;
                arrZ[i] = v.z;
                i++;
            }
            double xc = (getMaxOrMin(arrX) + getMaxOrMin(arrX, false)) * 0.5;
            double yc = (getMaxOrMin(arrY) + getMaxOrMin(arrY, false)) * 0.5;
            double zc = (getMaxOrMin(arrZ) + getMaxOrMin(arrZ, false)) * 0.5;
            return new Vector3(xc, yc, zc);
        }
        /// <summary>
        /// Returns the pairs {a, b} that come within the allowed gap while flying straight from
        /// startPos to endPos at the same moment. endPos[k] is the end of startPos[k]; both arrays
        /// must have the same length.
        /// </summary>
        public static List<int[]> airImitation(Vector3[] startPos, Vector3[] endPos,
            double lineDistance = 180, double spaceBetween = 900, int checkFps = 10)
        {
            int planeNum = startPos.Length;
            double[] length = new double[planeNum];
            double[] seconds = new double[planeNum];
            for (int i = 0; i < planeNum; i++)
            {
                length[i] = gageLength(startPos[i], endPos[i]);//每个飞机的标量距离
                // The move takes distance / 300 seconds at 300 units per second. A 1500-unit move
                // takes 5 seconds.
                seconds[i] = length[i] / 300;//飞机的飞行时间
            }
            // twoPlaneList and closestList are parallel: entry q of each describes the same pair.
            List<int[]> twoPlaneList = new List<int[]>();//可能相撞的飞机的编号
            List<double> closestList = new List<double>();//可能相撞的飞机在运动中的最近距离
            // The inner index i + 1 + j walks over every k > i, so each unordered pair is checked
            // once.
            for (int i = 0; i < planeNum; i++)
            {
                for (int j = 0; j < planeNum; j++)
                {
                    if (i + 1 + j < planeNum)
                    {
                        double closest = closestOfLine(startPos[i], endPos[i], startPos[i + 1 + j], endPos[i + 1 + j])[2];//求两直线的最近距离
                        // Only pairs whose straight paths come closer than lineDistance go on to
                        // the timed simulation.
                        if (closest < lineDistance)
                        {
                            int[] planeId = { i, i + 1 + j };
                            twoPlaneList.Add(planeId);
                            closestList.Add(closest);
                        }

                    }
                    else break;
                }
            }
            List<int[]> res = new List<int[]>();
            // Each candidate pair is simulated until the slower plane has arrived, plus one extra
            // second.
            for (int q = 0; q < twoPlaneList.Count; q++)
            {
                int a = twoPlaneList[q][0];
                int b = twoPlaneList[q][1];
                Vector3 endA = endPos[a];
                Vector3 endB = endPos[b];

                double loop;
                if (seconds[a] >= seconds[b])
                {
                    loop = seconds[a] + 1;
                }
                else
                {
                    loop = seconds[b] + 1;
                }
                int loopp = Convert.ToInt32(loop);//仿真动飞机轨迹直到其中一个点到达终点

                // Frame i puts each plane 300 / checkFps * i units along its path, using integer
                // division: with checkFps 10 that is 30 units per frame. A plane past its length
                // is held at its end point.
                for (int i = 0; i < loop*checkFps; i++)
                {
                    // endPos[a] and endPos[b] serve as scratch positions inside this loop. They
                    // must be put back from endA and endB on every exit path, or the caller's end
                    // formation is corrupted.
                    endPos[a].setZero(startPos[a]);
                    endPos[a].normalize(300/checkFps * i);//假定时间单位1秒，走完300个单位距离
                    if (endPos[a].getMag() >= length[a])
                        endPos[a] = endA;
                    else
                        endPos[a].setFormerly(startPos[a]);

                    endPos[b].setZero(startPos[b]);
                    endPos[b].normalize(300/checkFps * i);
                    if (endPos[b].getMag() >= length[b])
                        endPos[b] = endB;
                    else
                        endPos[b].setFormerly(startPos[b]);
                    // The allowed gap grows with how close the two paths come. With closest 90,
                    // lineDistance 180 and spaceBetween 900, the limit is 900 + 300 * 0.5 = 1050.
                    if (gageLength(endPos[a], endPos[b]) < spaceBetween + 300 * (closestList[q] / lineDistance))//检测在运动中的最近距离，是否小于设置的安全距离
                    {
                        // A pair is recorded once, at the first frame where the gap is too small.
                        endPos[a] = endA;
                        endPos[b] = endB;
                        int[] setRisk = { a, b };
                        res.Add(setRisk);
                        break;
                    }
                    endPos[a] = endA;
                    endPos[b] = endB;
                }
            }
            return res;
        }

        /// <summary>
        /// Same test as airImitation, but for one plane against all others, and it stops with true
        /// at the first risky frame. startPos and endPos can be any two waypoint arrays; the bypass
        /// code passes middle points as either.
        /// </summary>
        public static Boolean onlyImitation(int onlyPlaneId, Vector3[] startPos, Vector3[] endPos,
        double lineDistance = 180, double spaceBetween = 1200, int checkFps = 10)
        {
            Vector3 planeStart = startPos[onlyPlaneId];//给定飞机id，求其与其他飞机是否可能碰撞
            Vector3 planeEnd = endPos[onlyPlaneId];
            // Flight time at 300 units per second: a 1500-unit path takes 5 seconds.
            double planeSeconds = gageLength(planeStart, planeEnd) / 300;
            for(int i = 0; i < startPos.Length; i++)
            {
                if (onlyPlaneId == i)
                {
                    continue;
                }
                Vector3 otherStart = startPos[i];
                Vector3 otherEnd = endPos[i];
                // Other planes whose straight paths never come within lineDistance are not
                // simulated.
                double closest = closestOfLine(planeStart, planeEnd, otherStart, otherEnd)[2];
                if (closest >= lineDistance)
                {
                    continue;
                }
                double otherSeconds = gageLength(otherEnd, otherStart) / 300;
                int seconds;
                // The whole part of the longer flight time plus one second is simulated: 5.0
                // seconds becomes 6, which is 60 frames at checkFps 10.
                if (planeSeconds >= otherSeconds)
                {
                    seconds = (int)planeSeconds + 1;
                }
                else
                {
                    seconds = (int)otherSeconds + 1;
                }
                // Both planes start from their own start points at frame 0, so the check assumes
                // they take off together.
                for (int j = 0; j < seconds*checkFps; j++)
                {
                    Vector3 planeNow = planeEnd.setZeroEd(planeStart);
                    planeNow.normalize(300 / checkFps * j);//假定时间单位1秒，走完300个单位距离
                    if (planeNow.getMag() >= gageLength(planeEnd, planeStart))
                        planeNow = planeEnd;
                    else
                        planeNow.setFormerly(planeStart);

                    Vector3 otherNow = otherEnd.setZeroEd(otherStart);
                    otherNow.normalize(300 / checkFps * j);
                    if (otherNow.getMag() >= gageLength(otherEnd, otherStart))
                        otherNow = otherEnd;
                    else
                        otherNow.setFormerly(otherStart);
                    double twoPlaneGageLength = gageLength(planeNow, otherNow);
                    // Allowed gap is spaceBetween plus up to 300 more as the paths get closer;
                    // with closest 90 the limit is 1200 + 150 = 1350.
                    if (twoPlaneGageLength < spaceBetween + 300 * (closest / lineDistance))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Puts each plane found at risk onto a height where onlyImitation reports no risk. Both
        /// arrays are changed in place and returned, as start then end, in an ArrayList.
        /// </summary>
        public static ArrayList collisionLayer(Vector3[] startPos, Vector3[] endPos, String axes = "y")//给可能碰撞的飞机分层
        {
            List<int> needSetPlane = new List<int>();
            int i = 0;
            foreach (Vector3 v in startPos)
            {
                // Default distances are used here, so this check uses the 1200 spaceBetween of
                // onlyImitation.
                if (onlyImitation(i, startPos, endPos))
                    needSetPlane.Add(i);//仿真得到需要进一步修改的相对应的飞机
                i += 1;
            }
            // Heights are measured from plane 0's start y, whether or not plane 0 itself is moved.
            double baseHeight = startPos[0].y;
            int rank = 0;
            foreach (int need in needSetPlane)//使需要修改的飞机抬高
            {
                // Every plane at risk is first lifted by 9400 plus 300 per rank: rank 0 gets
                // +9400, rank 1 gets +9700. Only start y changes here; end y is set in the next
                // loop.
                startPos[need].y += 9400 + rank * 300;
                rank += 1;
            }
            // Planes are placed one at a time, in id order, while the ones still waiting keep
            // their lifted start height.
            foreach (int need in needSetPlane)//找到原本平面内的空白区域
            {
                int k = 0;
                while (true)
                {
                    // Tries heights base, +350, -350, +700, -700 and so on: k = 1 gives (1+1)/2 *
                    // 350 = +350, and k = 2 gives (2/2) * -350 = -350.
                    if (k % 2 == 1)
                    {
                        startPos[need].y = baseHeight + (k + 1) / 2 * 350;
                        endPos[need].y = baseHeight + (k + 1) / 2 * 350;
                    }
                    else
                    {
                        startPos[need].y = baseHeight + (k / 2) * (-350);
                        endPos[need].y = baseHeight + (k / 2) * (-350);
                    }
                    // Stops at the first height where this plane has no risk against any other
                    // plane.
                    if (!onlyImitation(need, startPos, endPos))
                    {
                        break;
                    }
                    k += 1;
                }

            }
            ArrayList res = new ArrayList();
            res.Add(startPos);
            res.Add(endPos);
            return res;
        }

        /// <summary>
        /// Each result point lies at fraction middlePos along its start-to-end path: 0 gives the
        /// start and 1 gives the end. The set is then scaled by scale around its own centroid, and
        /// 0.1 is added.
        /// </summary>
        static Vector3[] setMiddleCurvedValue(Vector3[] startPos, Vector3[] endPos, double middlePos = 0.5, double scale = 1) //中点偏移
        {
            int length = startPos.Length;
            Vector3[] middlePosList = new Vector3[length];
            for (int i = 0; i < length; i++)
            {
                Vector3 start = startPos[i], end = endPos[i];
                // With start (0,0,0), end (100,0,0) and middlePos 0.5, the point is (50,0,0).
                middlePosList[i] = (end - start) * middlePos + start;
            }

            //缩放
            Vector3 posCenter = getPosCenter(middlePosList);//缩放基点
            for (int i = 0; i < length; i++)
            {
                // With scale 1 the points keep their places, apart from the added 0.1.
                middlePosList[i] = (middlePosList[i] - posCenter) * scale + posCenter + 0.1;
            }

            return middlePosList;
        }

        /// <summary>
        /// Single-plane form of setMiddleCurvedValue with no scaling; it also adds 0.1.
        /// </summary>
        static Vector3 setOddMiddleCurvedValue(Vector3 startPos, Vector3 endPos, double middlePos = 0.5) //中点偏移(单体)
        {
            Vector3 middlePosList = (endPos - startPos) * middlePos + startPos + 0.1;
            return middlePosList;
        }

        /// <summary>
        /// For each plane in check, searches for a middle point where both legs, start to middle
        /// and middle to end, are clear of the same legs of the other planes. It tries each
        /// fraction in mRate, and for each fraction up to loopIndex sideways shifts. middlePos is
        /// changed in place and returned.
        /// </summary>
        static Vector3[] ABypassB(Vector3[] startPos, Vector3[] middlePos, Vector3[] endPos, List<int> check, double[] mRate, int loopIndex = 800, double offsetDistance = 60)
        {
            Console.WriteLine("check:{0}", check.Count);
            // Planes are handled in list order, so a middle point found for an earlier plane is
            // already in the array when later planes are checked.
            foreach (int i in check)
            {
                Boolean isChangeMiddle = false;
                // The original point is kept so it can be restored if no fraction and shift gives
                // two clear legs.
                Vector3 recoveryPos = middlePos[i];
                for (int j = 0; j < mRate.Length; j++)
                {
                    // Each fraction starts again from the straight-line point, which drops the
                    // shifts made for the previous fraction.
                    middlePos[i] = setOddMiddleCurvedValue(startPos[i], endPos[i], mRate[j]);//中点偏移
                    for (int m = 0; m < loopIndex; m++)
                    {
                        // Attempt 0 tests the unshifted point; each later attempt moves it another
                        // offsetDistance along the normal of the plane through start, middle and
                        // end.
                        if (m != 0)//m==0 不进行外移，直接检测
                        {
                            Vector3 start = startPos[i];
                            Vector3 end = endPos[i];
                            Vector3 middle = middlePos[i];
                            Vector3 cp = crossPro(start - middle, end - middle); //求法向量
                            // Even-numbered fractions push to one side and odd-numbered ones to
                            // the other, so [0.5, 0.6, 0.4, ...] alternates sides.
                            if (j % 2 == 0)
                                cp.normalize(offsetDistance);//单位化
                            else
                                cp.normalize(offsetDistance * -1);//单位化
                            middlePos[i] = cp + middle;//外移
                        }
                        // Both legs are tested against all other planes on their same legs, using
                        // startPos to middlePos and then middlePos to endPos.
                        if (onlyImitation(i, startPos, middlePos))//检测从起点到中点是否会碰撞
                        {
                            continue;//如果碰撞，中点外移，重新检测
                        }
                        if (onlyImitation(i, middlePos, endPos))//检测从中点到终点是否会碰撞
                        {
                            continue;//如果碰撞，中点外移，重新检测
                        }
                        isChangeMiddle = true;//说明无碰撞，检测成功
                        break;
                    }
                    if (isChangeMiddle)
                    {
                        break;
                    }
                }
                // On failure the middle point goes back to what it was before this plane was
                // tried.
                if (!isChangeMiddle)
                    middlePos[i] = recoveryPos;
            }
            return middlePos;
        }

        /// <summary>
        /// Middle-point search like ABypassB with fixed 800 shifts of 60. When a leg is at risk, it
        /// also places a front point between start and middle, and a back point between middle and
        /// end, each with up to 45 shifts of 90. Returns {front, middle, back}.
        /// </summary>
        static List<Vector3[]> threeStageABypassB(Vector3[] startPos, Vector3[] fMiddlePos, Vector3[] middlePos, Vector3[] bMiddlePos, Vector3[] endPos, List<int> check, double[] mRate)
        {
            // Fraction 0 starts the front point at the start, and fraction 1 starts the back point
            // at the end.
            double[] a = { 0 };
            double[] b = { 1 };
            foreach (int i in check)
            {
                Boolean isChangeMiddle = false;
                Vector3 recoveryPos = middlePos[i];
                for (int j = 0; j < mRate.Length; j++)
                {
                    middlePos[i] = setOddMiddleCurvedValue(startPos[i], endPos[i], mRate[j]);//中点偏移
                    for (int m = 0; m < 800; m++)
                    {
                        Vector3[] f;
                        Vector3[] s;
                        List<int> needCheck;
                        if (m != 0)//m==0 不进行外移，直接检测
                        {
                            Vector3 start = startPos[i];
                            Vector3 end = endPos[i];
                            Vector3 middle = middlePos[i];
                            Vector3 cp = crossPro(start - middle, end - middle); //求法向量
                            cp.normalize(60);//单位化
                            middlePos[i] = cp + middle;//外移
                        }
                        needCheck = new List<int>();
                        needCheck.Add(i);
                        // When neither leg through the middle point is at risk, the plane succeeds
                        // without front or back points.
                        if (onlyImitation(i, startPos, middlePos) || onlyImitation(i, middlePos, endPos))//检测需要绕行区域
                        {
                            // ABypassB writes into fMiddlePos and returns it, so f holds the same
                            // array.
                            f = ABypassB(startPos, fMiddlePos, middlePos, needCheck, a, 45, 90);//局部绕行
                            if (onlyImitation(i, startPos, f))//检测从起点到中转点是否会碰撞
                            {
                                continue;//如果碰撞，终点外移，重新检测
                            }

                            if (onlyImitation(i, f, middlePos))//检测从中转点到中点是否会碰撞
                            {
                                continue;//如果碰撞，终点外移，重新检测
                            }
                            // The back point is searched only after both front legs are clear; any
                            // risky leg moves on to the next shift of the middle point.
                            s = ABypassB(middlePos, bMiddlePos, endPos, needCheck, b, 45, 90);//局部绕行
                            if (onlyImitation(i, middlePos, s))//检测从中点到后中转点是否会碰撞
                            {
                                continue;//如果碰撞，终点外移，重新检测
                            }
                            if (onlyImitation(i, s, endPos))//检测从后中转点到终点是否会碰撞
                            {
                                continue;//如果碰撞，终点外移，重新检测
                            }
                            // All four legs, start-front-middle-back-end, are clear at this point.
                            fMiddlePos = f;//更新绕行点
                            bMiddlePos = s;
                        }
                        isChangeMiddle = true;//说明无碰撞，检测成功
                        break;
                    }
                    if (isChangeMiddle)
                    {
                        break;
                    }

                }
                // Only the middle point is restored on failure; the front and back arrays keep
                // what ABypassB wrote.
                if (!isChangeMiddle)
                    middlePos[i] = recoveryPos;
            }
            // The result order is front, middle, back.
            List<Vector3[]> res = new List<Vector3[]>();
            res.Add(fMiddlePos);
            res.Add(middlePos);
            res.Add(bMiddlePos);
            return res;
        }

        /// <summary>
        /// Lists, in id order, every plane whose start-to-middle or middle-to-end leg is at risk
        /// against the same legs of the other planes.
        /// </summary>
        static List<int> ABNeedCheck(Vector3[] startPos, Vector3[] middlePos, Vector3[] endPos) //返回需要碰撞检测的飞机
        {
            List<int> needCheck = new List<int>();
            int i = 0;
            foreach (Vector3 v in startPos)
            {
                if (onlyImitation(i, startPos, middlePos) || onlyImitation(i, middlePos, endPos))
                    needCheck.Add(i);
                i += 1;
            }
            return needCheck;
        }

        /// <summary>
        /// Plans waypoints in up to three stages. If the middle points alone clear every leg, the
        /// result is [middle] with isSuccess true. Otherwise it holds the front points when the
        /// first leg needed work, then the middle points, then the back points when the last leg
        /// needed work. isSuccess is only written at those points, so it ends with the value set by
        /// the last stage that wrote it.
        /// </summary>
        public static List<Vector3[]> exeABypassB(Vector3[] startPos, Vector3[] endPos, out Boolean isSuccess,SomeCalculateWay strPrint)
        {
            isSuccess = false;
            List<Vector3[]> resPos = new List<Vector3[]>();
            List<int> needCheck = new List<int>();
            List<int> needCheckNew = new List<int>();

            // Fractions tried in order: the midpoint first, then alternating further out on each
            // side.
            double[] baseList = { 0.5,0.6,0.4,0.7,0.3 };
            Vector3[] middlePos = setMiddleCurvedValue(startPos, endPos); //初始化中间点
            Boolean isLoop = false;
            strPrint("中(二)段绕行开始");
            // Repeats bypass passes until no plane is at risk, or until two passes in a row end
            // with the same at-risk list.
            while (true)
            {
                needCheck = ABNeedCheck(startPos, middlePos, endPos);
                if (needCheck.Count != 0)
                {
                    middlePos = ABypassB(startPos, middlePos, endPos, needCheck, baseList);
                }

                //如果成功脱离范围，则直接返回
                needCheckNew = ABNeedCheck(startPos, middlePos, endPos);
                // The check is redone after the pass because ABypassB changes middlePos in place.
                if (needCheckNew.Count == 0)
                {
                    resPos.Add(middlePos);
                    isSuccess = true;
                    return resPos;
                }
                // The first unchanged list sets isLoop and the second in a row exits; any change
                // resets the count.
                if (needCheck.SequenceEqual(needCheckNew))
                {
                    if (isLoop)
                        break;
                    else isLoop = true;                        
                }
                else isLoop = false;


            }
            // Fraction 0 puts each front point at its start, plus the 0.1 that
            // setMiddleCurvedValue adds.
            Vector3[] fMiddlePos = FlyBase.setMiddleCurvedValue(startPos, middlePos, 0); //初始化中间点
            // Front fractions stay within the first fifth of the start-to-middle leg.
            double[] fBaseList = { 0, 0.05, 0.1, 0.15, 0.2 };
            isLoop = false;
            // The front stage runs only when some start-to-middle leg is at risk; with 1500 shifts
            // of 15, a point can move up to 22500 units from where it started.
            needCheck = FlyBase.ABNeedCheck(startPos, fMiddlePos, middlePos);
            if (needCheck.Count !=0)
            {
                strPrint("一段绕行开始");
                while (true)
                {
                    needCheck = FlyBase.ABNeedCheck(startPos, fMiddlePos, middlePos);//起点和第一选择点是否会有碰撞的可能
                    // ABypassB is given start, front and middle here, so it moves only the front
                    // points.
                    if (needCheck.Count != 0)
                        fMiddlePos = FlyBase.ABypassB(startPos, fMiddlePos, middlePos, needCheck, fBaseList, 1500, 15);
                    else
                    {
                        isSuccess = true;
                        resPos.Add(fMiddlePos);
                        break;
                    }
                    // The same two-passes-unchanged rule as the middle stage ends this loop, with
                    // isSuccess false and the partial front points still added.
                    needCheckNew = FlyBase.ABNeedCheck(startPos, fMiddlePos, middlePos);
                    if (needCheck.SequenceEqual(needCheckNew))
                    {
                        if (isLoop)
                        {
                            isSuccess = false;
                            resPos.Add(fMiddlePos);
                            break;
                        }
                        else isLoop = true;
                    }
                    else isLoop = false;
                }
            }

            // Middle points are always added, after any front points.
            resPos.Add(middlePos);

            // Fraction 1 puts each back point at its end.
            Vector3[] bMiddlePos = FlyBase.setMiddleCurvedValue(middlePos, endPos, 1);
            // Back fractions stay within the last fifth of the middle-to-end leg, starting at the
            // end.
            double[] bBaseList = { 1, 0.95, 0.9, 0.85, 0.80 };
            isLoop = false;
            needCheck = FlyBase.ABNeedCheck(middlePos, bMiddlePos, endPos);
            if (needCheck.Count != 0)
            {
                strPrint("三段绕行开始");
                // Mirror of the front loop for the middle-to-end leg; the back points are added
                // last in either outcome.
                while (true)
                {
                    needCheck = FlyBase.ABNeedCheck(middlePos, bMiddlePos, endPos);
                    if (needCheck.Count != 0)
                        bMiddlePos = FlyBase.ABypassB(middlePos, bMiddlePos, endPos, needCheck, bBaseList, 1500, 15);
                    else
                    {
                        isSuccess = true;
                        resPos.Add(bMiddlePos);
                        break;
                    }
                    needCheckNew = FlyBase.ABNeedCheck(middlePos, bMiddlePos, endPos);
                    // Two passes in a row with the same at-risk list end the back stage with
                    // isSuccess false.
                    if (needCheck.SequenceEqual(needCheckNew))
                    {
                        if (isLoop)
                        {
                            isSuccess = false;
                            resPos.Add(bMiddlePos);
                            break;
                        }
                        else isLoop = true;
                    }
                    else isLoop = false;
                }
            }

            // The list holds one to three arrays, so callers must use its count to tell which
            // stages are present.
            return resPos;
        }
    }
}
