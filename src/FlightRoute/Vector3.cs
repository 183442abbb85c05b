using System;

namespace FlightRoute
{
    /// <summary>
    /// A point or move in space. It is a value type, so a copy such as endA = endPos[a] keeps its
    /// own values while endPos[a] is changed.
    /// </summary>
    public struct Vector3
    {
        public double x;
        public double y;
        public double z;

        public Vector3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double getMag() //向量长度
        {
            return Math.Sqrt(x * x + y * y + z * z);
        }

        /// <summary>
        /// Scales the vector to the given length. A zero vector stays zero.
        /// </summary>
        public void normalize(double length)
        {
            double mag = getMag();
            if (mag == 0)
                return;
            x = x / mag * length;
            y = y / mag * length;
            z = z / mag * length;
        }

        public void setZero(Vector3 origin) //以origin为原点
        {
            x -= origin.x;
            y -= origin.y;
            z -= origin.z;
        }

        public void setFormerly(Vector3 origin) //还原到原坐标
        {
            x += origin.x;
            y += origin.y;
            z += origin.z;
        }

        public Vector3 setZeroEd(Vector3 origin)
        {
            return this - origin;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, double d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator +(Vector3 a, double d)
        {
            return new Vector3(a.x + d, a.y + d, a.z + d);
        }

        public static Boolean operator ==(Vector3 a, Vector3 b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static Boolean operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }
    }
}
