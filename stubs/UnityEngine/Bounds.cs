// Stand-in for UnityEngine.Bounds and Rect: axis-aligned boxes and rectangles, plain maths.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Bounds stores center and half-size, so size and min/max setters halve:
    /// SetMinMax((0,0,0),(4,2,2)) gives extents (2,1,1), center (2,1,1). Rect stores corner and
    /// size, and setting xMin keeps xMax fixed: Rect(0,0,10,10) with xMin = 4 becomes x 4, width 6.
    /// Bounds.Contains includes the max faces, while Rect.Contains excludes the max edges.
    /// </summary>
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        Vector3 center_, extents_;

        public Bounds(Vector3 center, Vector3 size) { center_ = center; extents_ = size * 0.5f; }

        public Vector3 center { get => center_; set => center_ = value; }
        public Vector3 extents { get => extents_; set => extents_ = value; }
        public Vector3 size { get => extents_ * 2f; set => extents_ = value * 0.5f; }
        public Vector3 min { get => center_ - extents_; set => SetMinMax(value, max); }
        public Vector3 max { get => center_ + extents_; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max) { extents_ = (max - min) * 0.5f; center_ = min + extents_; }
        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        public void Encapsulate(Bounds b) { Encapsulate(b.center - b.extents); Encapsulate(b.center + b.extents); }
        public void Expand(float amount) => extents_ += new Vector3(amount, amount, amount) * 0.5f;
        public void Expand(Vector3 amount) => extents_ += amount * 0.5f;
        public bool Contains(Vector3 p) => p.x >= min.x && p.y >= min.y && p.z >= min.z && p.x <= max.x && p.y <= max.y && p.z <= max.z;
        public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
        public float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;

        public static bool operator ==(Bounds a, Bounds b) => a.center == b.center && a.extents == b.extents;
        public static bool operator !=(Bounds a, Bounds b) => !(a == b);
        public bool Equals(Bounds o) => center_.Equals(o.center_) && extents_.Equals(o.extents_);
        public override bool Equals(object o) => o is Bounds b && Equals(b);
        public override int GetHashCode() => center_.GetHashCode() ^ (extents_.GetHashCode() << 2);
        public override string ToString() => $"Center: {center_}, Extents: {extents_}";
    }

    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public static Rect zero => new Rect(0, 0, 0, 0);
        public Vector2 position { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
        public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
        public Vector2 center { get => new Vector2(x + width / 2f, y + height / 2f); set { x = value.x - width / 2f; y = value.y - height / 2f; } }
        public Vector2 min => new Vector2(xMin, yMin);
        public Vector2 max => new Vector2(xMax, yMax);
        public float xMin { get => x; set { var r = xMax; x = value; width = r - x; } }
        public float yMin { get => y; set { var b = yMax; y = value; height = b - y; } }
        public float xMax { get => x + width; set => width = value - x; }
        public float yMax { get => y + height; set => height = value - y; }
        public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
        public bool Overlaps(Rect o) => o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax;

        public static bool operator ==(Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
        public static bool operator !=(Rect a, Rect b) => !(a == b);
        public bool Equals(Rect o) => this == o;
        public override bool Equals(object o) => o is Rect r && Equals(r);
        public override int GetHashCode() => x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
        public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
    }
}
