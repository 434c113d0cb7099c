/*
 * Finds small, dark, nearly square marks in an encoded image and checks whether some of them sit
 * at configured angles around their shared centre. Find decodes the bytes as grayscale, blurs,
 * applies inverted adaptive thresholding and a morphological open, then filters outer contours by
 * area, aspect ratio, fill, brightness spread and mean brightness. It returns mark centres ordered
 * by score, best first. Validate takes the first 20 of those points and tries each combination
 * whose size equals the angle count, stopping at the first one that Evaluate accepts.
 */
using Microsoft.Extensions.Logging;
using OpenCvSharp;
using Recognition.Domain.Shared.Services;
using System.Drawing;
using Loyc.Geometry;
using Point = System.Drawing.Point;
using Size = OpenCvSharp.Size;

namespace Recognition.Domain.Services;

public class ReferencePointService : IReferencePointService
{
    private readonly ILogger<ReferencePointService> _logger;

    public ReferencePointService(ILogger<ReferencePointService> logger)
    {
        _logger = logger;
    }

    public List<Point> Find(byte[] image)
    {
        // decode
        using var mat = Cv2.ImDecode(image, ImreadModes.Grayscale); // gray

        // blur
        Cv2.GaussianBlur(mat, mat, new Size(5, 5), 0);

        // binarization
        using var binary = new Mat();
        Cv2.AdaptiveThreshold(
            mat,
            binary,
            255,
            AdaptiveThresholdTypes.GaussianC,
            ThresholdTypes.BinaryInv,
            31,
            5
        );

        // remove noise
        using var kernel = Cv2.GetStructuringElement(MorphShapes.Rect, new Size(3, 3));
        Cv2.MorphologyEx(binary, binary, MorphTypes.Open, kernel);

        // objects detect
        Cv2.FindContours(
            binary,
            out var contours,
            out _,
            RetrievalModes.External,
            ContourApproximationModes.ApproxSimple
        );

        var candidates = new List<Candidate>();

        foreach (var contour in contours)
        {
            var area = Cv2.ContourArea(contour);

            // Contour area is in pixels: a 20x20 blob (400) passes, while a 100x100 one (10000) is
            // dropped.
            if (area < 300 || area > 5000)
                continue;

            var rect = Cv2.BoundingRect(contour);

            // Integer division rounds the centre down, so X 10 with width 25 gives 22.
            var cx = rect.X + rect.Width / 2;
            var cy = rect.Y + rect.Height / 2;

            // form
            var ratio = (double)rect.Width / rect.Height;

            if (ratio < 0.7 || ratio > 1.25)
                continue;

            // size
            var circularity =
                area /
                (rect.Width * rect.Height);

            // This value is contour area over bounding-box area, so filled squares score near 1,
            // while an ideal disc fills about 0.785 of its box and is rejected here.
            if (circularity < 0.85)
                continue;

            // filling check
            using var roi = new Mat(mat, rect);

            using Mat mean = new Mat();
            using Mat stddev = new Mat();

            // Statistics come from the blurred grayscale image, not the binary one. A mark must
            // have a spread of at most 60 and a mean of at most 150 to stay.
            Cv2.MeanStdDev(
                roi,
                mean,
                stddev
            );

            var darkness =
                stddev.At<double>(0);

            var avgBrightness =
                Cv2.Mean(roi).Val0;

            if (darkness > 60)
                continue;

            if (avgBrightness > 150)
                continue;

            // score
            double score = 0;

            // corners
            score += 1 - Math.Abs(1 - ratio);

            score += circularity;

            // filling
            score += (60 - darkness) / 60;

            // strengthen
            score += (150 - avgBrightness) / 150;

            // width
            var expectedWidth = 60;

            // Each score term is near 1 for an ideal mark. A box 66 pixels wide adds 1 - 6/60 =
            // 0.9 here, and widths beyond 120 make this term negative.
            score += 1 - Math.Abs(rect.Width - expectedWidth) / (double)expectedWidth;

            candidates.Add(new Candidate
            {
                Point = new Point(cx, cy),
                Score = score
            });
        }

        var result = candidates
            .OrderByDescending(c => c.Score)
            .Select(c => c.Point)
            .ToList();

        _logger.LogDebug(
            $"Find reference points: {string.Join(';', result)}");

        return result;
    }

    public bool Validate(List<Point> candidates, List<int> configAngles)
    {
        int expectedCount = configAngles.Count;

        // Returns false before the search when there are too few points to cover every configured
        // angle.
        if (candidates.Count < expectedCount)
        {
            _logger.LogDebug($"Found {candidates.Count} reference points, expected - {expectedCount}.");
            return false;
        }

        // Find sorts by score, so this keeps the 20 best candidates. That caps the search at C(20,
        // k) subsets, which is 4845 for four angles.
        var points = candidates
            .Take(20)
            .ToList();

        var combinations = GetCombinations(points, expectedCount);

        var index = 0;

        foreach (var combination in combinations)
        {
            // Only the first combination logs its angles, so the log is not flooded.
            if (Evaluate(combination, configAngles, index == 0))
                return true;

            index++;
        }

        return false;
    }

    private bool Evaluate(List<Point> points, List<int> configAngles, bool logDetectedAngles = false)
    {
        // The centroid is truncated to integers before angles are measured from it.
        var cx = (int)points.Average(p => p.X);
        var cy = (int)points.Average(p => p.Y);

        var angles = points
            .Select(p => PointMath.AngleDeg(new Vector<int>(p.X - cx, p.Y - cy)))
            .ToList();

        if(logDetectedAngles)
        {
            _logger.LogDebug("Detected angles: " + string.Join(';', angles.Select(d => (int)d).OrderBy(d => d)));
        }
        
        var remainingConfigAngles = new List<int>(configAngles);

        // Matching is greedy: each detected angle takes the first unused configured angle within 5
        // degrees. Any unmatched angle rejects the whole combination.
        foreach (var detected in angles)
        {
            int matchIndex = -1;

            for (int i = 0; i < remainingConfigAngles.Count; i++)
            {
                double diff = Math.Abs(detected - remainingConfigAngles[i]);

                // circle
                diff = Math.Min(diff, 360 - diff);

                if (diff <= 5)
                {
                    matchIndex = i;
                    break;
                }
            }

            if (matchIndex >= 0)
            {
                remainingConfigAngles.RemoveAt(matchIndex);
            }
            else
            {
                return false;
            }
        }

        return remainingConfigAngles.Count == 0;
    }

    /// <summary>
    /// Yields index-ordered subsets that keep list order. For [a,b,c] with length 2 it gives [a,b],
    /// [a,c], [b,c]. Length 0 yields one empty list, and a length above the count yields nothing.
    /// </summary>
    private IEnumerable<List<T>> GetCombinations<T>(
        List<T> list,
        int length,
        int start = 0)
    {
        if (length == 0)
        {
            yield return new List<T>();
            yield break;
        }

        for (int i = start; i <= list.Count - length; i++)
        {
            foreach (var combo in GetCombinations(list, length - 1, i + 1))
            {
                var result = new List<T> { list[i] };
                result.AddRange(combo);

                yield return result;
            }
        }
    }

    class Candidate
    {
        public Point Point;
        public double Score;
    }

}
