/*
 * Converts reference points to polar form around the centre of their bounding rectangle, so point
 * sets from different images can be ordered or compared by angle wherever they sit. CardToPolar
 * finds that centre and applies CalculatePolarCoordinates to each point; ComparePolar checks two
 * such lists angle by angle.
 */
using System;
using System.Collections.Generic;
using OpenCvSharp;

namespace RecognitionModule.Features.Alignment.Models;


internal class Polar
{
    internal class PolarCoordinates
    {
        internal static (double Radius, double Angle) CalculatePolarCoordinates(Point2d point, Point2d origin)
        {
            double dx = point.X - origin.X;
            double dy = point.Y - origin.Y;

            double radius = Math.Sqrt(dx * dx + dy * dy);
            // Atan2 returns radians in (-π, π]; with image Y pointing down, positive angles lie
            // below the origin.
            double angle = Math.Atan2(dy, dx);

            return (radius, angle);
        }


        internal static List<PolarCoordinate> CardToPolar(List<Point2d> repers)
        {
            List<PolarCoordinate> polarCoordinates = new();

            List<Point2f> points = new();

            foreach (var p in repers)
            {
                // Coordinates pass through the integer Point, so fractional parts are dropped
                // before the bounding rectangle is taken; the stored Origin keeps full precision.
                Point val = new((float)p.X, (float)p.Y);
                points.Add((Point2f)val);
            }

            Rect rect = Cv2.BoundingRect(points);
            // The moments of the rectangle's four corners, taken as a polygon, put M10/M00 and
            // M01/M00 at its centre; repers at the corners of a 100×50 region give an origin near
            // (50, 25).
            var m = Cv2.Moments(new Point[] { rect.TopLeft, new Point() { X = rect.Right, Y = rect.Top }, rect.BottomRight, new Point() { X = rect.Left, Y = rect.Bottom } }, true);

            var cX = (double)(m.M10 / m.M00);
            var cY = (double)(m.M01 / m.M00);
            Point2d origin = new() { X = cX, Y = cY };


            foreach (var repPoint in repers)
            {
                var (distance, angle) = CalculatePolarCoordinates(repPoint, origin);

                polarCoordinates.Add(new PolarCoordinate()
                {
                    Origin = repPoint,
                    Origin_f = new() { X = (float)repPoint.X, Y = (float)repPoint.Y },
                    RadialDistance = distance,
                    Angle = angle,
                });
            }
            return polarCoordinates;
        }

        internal static bool ComparePolar(List<PolarCoordinate> polars1, List<PolarCoordinate> polars2)
        {
            byte[] same = { };
            for (var i = 0; i < polars1.Count; i++)
            {
                // same grows by one element for each index whose angles differ by less than 0.05
                // rad, so its length counts the matches. polars2 must have at least as many
                // entries as polars1, in the same order.
                if (Math.Abs(polars1[i].Angle - polars2[i].Angle) < 0.05)
                {
                    same = new byte[same.Length + 1];
                }
            }
            // Returns true only when every pair matched; two empty lists also return true.
            return same.Length == polars1.Count;
        }

        /// <summary>
        /// Origin holds the reper itself, not the polar origin, and Origin_f holds the same point
        /// in floats.
        /// </summary>
        internal class PolarCoordinate
        {
            public Point2d Origin { get; set; }
            public Point2f Origin_f { get; set; }
            public double RadialDistance { get; set; }
            public double Angle { get; set; }
        }
    }
}
