// Replaces the outside library Loyc.Geometry (Vector<T>, PointMath.AngleDeg), as ReferencePointService calls it.
namespace Loyc.Geometry;

public struct Vector<T>
{
    public T X;
    public T Y;

    public Vector(T x, T y)
    {
        X = x;
        Y = y;
    }
}

public static class PointMath
{
    /// <summary>Angle of the vector in degrees, from 0 up to 360.</summary>
    public static double AngleDeg(Vector<int> v)
    {
        var deg = Math.Atan2(v.Y, v.X) * 180 / Math.PI;
        return deg < 0 ? deg + 360 : deg;
    }
}
