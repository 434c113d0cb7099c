/*
 * Picks the quarter turn (0, 90, 180 or 270 degrees) that best maps a template's reference points
 * onto those found in an image. Both sets are centred on their own centroids, and the template set
 * is rotated by each candidate. Each rotation is scored by a greedy nearest-neighbour distance
 * sum, and the lowest score wins.
 */
using OpenCvSharp;

namespace RecognitionModule.Features.Alignment.Helpers
{
    internal class ImageOrientation
    {
        internal static int DetermineRotationAngle(List<Point2d> templatePoints, List<Point2d> imagePoints)
        {
            var templateCenter = GetCentroid(templatePoints);
            var imageCenter = GetCentroid(imagePoints);

            var templatePointsCentered = templatePoints.Select(p => new Point2d(p.X - templateCenter.X, p.Y - templateCenter.Y)).ToList();
            var imagePointsCentered = imagePoints.Select(p => new Point2d(p.X - imageCenter.X, p.Y - imageCenter.Y)).ToList();

            int[] angles = { 0, 90, 180, 270 };
            double minError = double.MaxValue;
            int bestAngle = 0;

            foreach (var angle in angles)
            {
                var rotatedTemplate = templatePointsCentered.Select(p => RotatePoint(p, angle)).ToList();
                var error = CalculateError(rotatedTemplate, imagePointsCentered);

                // Strict < keeps the first of equal scores, so with no image points every score is
                // 0 and 0 is returned.
                if (error < minError)
                {
                    minError = error;
                    bestAngle = angle;
                }
            }

            return bestAngle;
        }

        private static Point2d GetCentroid(List<Point2d> points)
        {
            double sumX = points.Sum(p => p.X);
            double sumY = points.Sum(p => p.Y);
            return new Point2d(sumX / points.Count, sumY / points.Count);
        }

        /// <summary>
        /// Rotates about the origin with the standard matrix. In image coordinates (y down)
        /// positive angles turn clockwise, so (1, 0) at 90 becomes about (0, 1).
        /// </summary>
        private static Point2d RotatePoint(Point2d p, int angle)
        {
            double radians = angle * Math.PI / 180.0;
            double cosTheta = Math.Cos(radians);
            double sinTheta = Math.Sin(radians);

            return new Point2d(
                p.X * cosTheta - p.Y * sinTheta,
                p.X * sinTheta + p.Y * cosTheta
            );
        }

        /// <summary>
        /// Matching is greedy in template order: each template point takes the nearest image point
        /// not yet used, so surplus points on either side are ignored and the sum depends on point
        /// order. Contains compares coordinates, so image points with equal coordinates are used up
        /// together.
        /// </summary>
        private static double CalculateError(List<Point2d> rotatedTemplate, List<Point2d> image)
        {
            double error = 0;
            var usedPoints = new List<Point2d>();

            foreach (var tPoint in rotatedTemplate)
            {
                double minDistance = double.MaxValue;
                Point2d? closestPoint = null;

                foreach (var iPoint in image)
                {
                    if (usedPoints.Contains(iPoint))
                        continue;

                    double distance = GetDistance(tPoint, iPoint);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        closestPoint = iPoint;
                    }
                }

                if (closestPoint.HasValue)
                {
                    error += minDistance;
                    usedPoints.Add(closestPoint.Value);
                }
            }

            return error;
        }

        private static double GetDistance(Point2d p1, Point2d p2)
        {
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
