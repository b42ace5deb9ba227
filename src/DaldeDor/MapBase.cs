/*
 * Provides grid geometry for maps. GridPos is a mutable cell with value equality, an ordering by x
 * then y, Chebyshev distance, a facing direction and stepping in one of four directions. Rect is
 * an axis-aligned block of cells whose corner has the lowest x and y. y grows downward: Up
 * subtracts from y and Down adds to it. Both types convert to and from JSON with x and y keys, and
 * Rect adds w and h.
 */
using System;
using LitJson;
using SLua;

namespace DaldeDor
{
    /// <summary>
    /// CalcFaceDir returns these same values as plain ints.
    /// </summary>
    public enum EDir
    {
        Up = 0,
        Right = 1,
        Down = 2,
        Left = 3,
    }

    [CustomLuaClass]
    public class GridPos
    {
        public GridPos(int xx, int yy)
        {
            this.x = xx;
            this.y = yy;
        }

        public GridPos()
        {
        }

        public void Copy(GridPos pos)
        {
            x = pos.x;
            y = pos.y;
        }

        public GridPos Clone()
        {
            return new GridPos(this.x, this.y);
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            if (obj.GetType() != typeof(GridPos))
            {
                return false;
            }

            GridPos c = (GridPos)obj;

            return this == c;
        }

        public override int GetHashCode()
        {
            // Hashes the "x,y" text, so positions that are equal under == share a hash.
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            return x.ToString() + "," + y.ToString();
        }

        public static bool operator ==(GridPos left, GridPos right)
        {
            // Casting to object makes these checks compare references and keeps them from calling
            // this operator again.
            if (left as object == null && right as object == null)
                return true;
            if (left as object == null && right as object != null)
                return false;
            if (right as object == null && left as object != null)
                return false;
            return left.x == right.x && left.y == right.y;
        }

        public static bool operator !=(GridPos left, GridPos right)
        {
            return !(left == right);
        }

        public static bool operator <(GridPos left, GridPos right)
        {
            // Orders by x, then by y; equal positions are not less than each other.
            if (left.x < right.x)
                return true;
            if (left.x > right.x)
                return false;

            if (left.y < right.y)
                return true;
            if (left.y > right.y)
                return false;

            return false;
        }

        public static bool operator >(GridPos left, GridPos right)
        {
            // Defined as neither equal nor less, so it is always the reverse of < for distinct
            // positions.
            if (left == right)
                return false;
            return !(left < right);
        }

        public static GridPos zero = new GridPos(0, 0);

        public static int Distance(GridPos p1, GridPos p2)
        {
            // Chebyshev distance, where a diagonal step counts as one: (0,0) to (3,1) gives 3.
            return Math.Max(Math.Abs(p1.x - p2.x), Math.Abs(p1.y - p2.y));
        }

        public int Distance(GridPos p2)
        {
            return GridPos.Distance(this, p2);
        }

        public int Distance(int xx, int yy)
        {
            return this.Distance(new GridPos(xx, yy));
        }

        public void FromJsonData(JsonData jData)
        {
            x = (int)jData["x"];
            y = (int)jData["y"];
        }

        public JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData["x"] = x;
            jData["y"] = y;
            return jData;
        }

        public int GetDirTo(GridPos to)
        {
            return CalcFaceDir(this, to);
        }

        /// <summary>
        /// 计算 from 面向 to时的三角洲朝向(本项目中，显示上下越走比重越大)
        /// </summary>
        public static int CalcFaceDir(GridPos from, GridPos to)
        {
            // Ties go to the vertical axis. Example: (0,0) to (1,3) gives 2 (Down), (0,0) to (3,1)
            // gives 1 (Right), and (0,0) to (2,-2) gives 0 (Up).
            if (Math.Abs(from.x - to.x) <= Math.Abs(from.y - to.y))
            {
                if (from.y < to.y)
                    return 2;
                if (from.y > to.y)
                    return 0;
            }
            else
            {
                if (from.x > to.x)
                    return 3;
                if (from.x < to.x)
                    return 1;
            }
            // Reached only when from and to are the same cell, which then faces down (2).
            return 2;
        }

        public GridPos GetPosAt(int dir, int distance)
        {
            return this.GetPosAt((EDir)dir, distance);
        }

        /// <summary>
        /// Returns a moved copy and leaves this position unchanged. A dir outside the four values
        /// gives an unmoved copy.
        /// </summary>
        public GridPos GetPosAt(EDir dir, int distance)
        {
            GridPos pos = this.Clone();
            switch (dir)
            {
                case EDir.Up:
                    pos.y -= distance;
                    break;
                case EDir.Right:
                    pos.x += distance;
                    break;
                case EDir.Down:
                    pos.y += distance;
                    break;
                case EDir.Left:
                    pos.x -= distance;
                    break;
            }
            return pos;
        }

        public int x;

        public int y;
    }

    public class Rect
    {
        public Rect()
        {
            this.grid = new GridPos();
        }

        /// <summary>
        /// The corner is cloned, so later changes to pos do not move the rectangle.
        /// </summary>
        public Rect(GridPos pos)
        {
            this.grid = pos.Clone();
        }

        public Rect(GridPos pos, int w, int h)
        {
            this.grid = pos.Clone();
            this.width = w;
            this.height = h;
        }

        public bool GridInRect(GridPos pt)
        {
            // Ranges are half-open. Example: a rect at (2,3) with width 2 and height 1 holds (2,3)
            // and (3,3) but not (4,3).
            return pt.x >= this.grid.x && pt.x < this.grid.x + this.width && pt.y >= this.grid.y && pt.y < this.grid.y + this.height;
        }

        public void FromJsonData(JsonData jData)
        {
            this.grid = new GridPos();
            this.grid.x = (int)jData["x"];
            this.grid.y = (int)jData["y"];
            this.width = (int)jData["w"];
            this.height = (int)jData["h"];
        }

        public JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData["x"] = this.grid.x;
            jData["y"] = this.grid.y;
            jData["w"] = this.width;
            jData["h"] = this.height;
            return jData;
        }

        public GridPos grid;

        public int width = 1;

        public int height = 1;
    }
}
