/*
 * Collects the game's shared static helpers: time and angle conversions, geometry and hit tests,
 * random points and angles, color and easing math, texture and font loading, text wrapping,
 * key-to-character mapping, encryption, GZip and a binary stream format. Many methods are pure
 * functions of their arguments. The shared state is the lazily created random source, two lazily
 * loaded fonts, the profiling stopwatch, debug monitor slots, cached hardware names, mouse
 * coordinates and a global GameTime that the time-offset helpers read. Content and pixel access
 * goes through GimbalGameManager's content manager and graphics device under the single lock
 * mLoadLock, and texture loads and pixel-based copies return null when the game runs headless. The
 * StreamWrite overloads and their StreamRead partners form a tagless format with length prefixes
 * only for arrays, lists and strings, so readers must call them in exactly the writers' order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Security.Cryptography;
using System.IO.Compression;


namespace Bririnia.Gimbal
{
    public static class Utility
    {
        /// <summary>
        /// Does nothing. Useful for breakpoint purposes.
        /// </summary>
        public static void NoOp()
        {
            // Prints a fixed marker line, so each call leaves a visible trace in the console
            // output as well as giving a breakpoint a statement to stop on.
            Console.WriteLine("No Op!");
        }

        #region Time Conversions

        /// <summary>
        /// One second is EXACTLY 10,000,000 ticks
        /// </summary>
        public const long TicksPerSecond = TimeSpan.TicksPerSecond;

        /// <summary>
        /// One second is EXACTLY 10,000,000 ticks
        /// </summary>
        public const float TicksPerSecondF = (float)TimeSpan.TicksPerSecond;

        /// <summary>
        /// Factor for converting milliseconds to ticks: multiply a millisecond count by it, e.g.
        /// 250 ms times 10,000 gives 2,500,000 ticks.
        /// </summary>
        public const long MillisecondsToTicks = TimeSpan.TicksPerMillisecond;

        /// <summary>
        /// Same value as TicksPerSecond under a conversion-style name; 3 seconds times it gives
        /// 30,000,000 ticks.
        /// </summary>
        public const long SecondsToTicks = TimeSpan.TicksPerSecond;

        #endregion

        #region Profiler

        /// <summary>
        /// Starts a microtiming timer
        /// </summary>
        public static void PSet()
        {
            // Start resumes rather than restarts, so a PSet without a matching PCheck lets the
            // next measurement add on top of the time already elapsed.
            mStopWatch.Start();
        }

        /// <summary>
        /// Elapse a microtiming timer, output slow results to console
        /// </summary>
        /// <param name="ms"></param>
        public static void PCheck(int ms)
        {
            // Stopping first freezes ElapsedMilliseconds, so the comparison and the printed figure
            // read the same value.
            mStopWatch.Stop();
            // The test is strictly greater and in whole milliseconds: with ms = 16, a 16 ms run
            // stays silent and a 17 ms run prints.
            if (mStopWatch.ElapsedMilliseconds > ms)
            {
                System.Console.WriteLine("Profiled code took >" + ms + " ms. (" + mStopWatch.ElapsedMilliseconds + " ms)");
            }
            // Reset zeroes the single shared stopwatch for the next PSet/PCheck pair; nested or
            // overlapping pairs therefore disturb each other's timings.
            mStopWatch.Reset();
        }

        #endregion

        #region Keyboard

        /// <summary>
        /// Joins the pressed keys, each followed by ';'. The keys come in the reverse of
        /// KeyboardState's order with Keys.None removed, and the result is an empty string when
        /// nothing is down.
        /// </summary>
        public static string PrintKeylist(KeyboardState ks)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Keys key in GetPressedKeys(ks))
            {
                sb.Append(key.ToString());
                sb.Append(";");
            }
            return sb.ToString();
        }

        #endregion

        #region Time

        /// <summary>
        /// Number of ticks that correspond to N seconds
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static long SecsToTicks(float seconds)
        {
            // The product is formed in single precision and then truncated toward zero. 1.5 s
            // gives exactly 15,000,000, but tick counts above 2^24 (about 16.7 million) are
            // rounded to the nearest representable float step first.
            return (long)(seconds * TicksPerSecondF);
        }

        /// <summary>
        /// Get a TimeSpan corresponding to N seconds
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static TimeSpan GetTimeSpanInSeconds(float seconds)
        {
            // Multiplies in double, unlike SecsToTicks, so the float input loses no further
            // precision. 2.5 s gives 25,000,000 ticks, and negative seconds give a negative
            // TimeSpan.
            return new TimeSpan((long)(seconds * (double)TimeSpan.TicksPerSecond));
        }

        /// <summary>
        /// Get a TimeSpan corresponding to N minutes
        /// </summary>
        /// <param name="minutes"></param>
        /// <returns></returns>
        public static TimeSpan GetTimeSpanInMinutes(float minutes)
        {
            // TicksPerMinute is 600,000,000, so 1.5 minutes gives 900,000,000 ticks, a 90-second
            // span.
            return new TimeSpan((long)(minutes * (double)TimeSpan.TicksPerMinute));
        }

        #endregion

        #region File I/O
        /// <summary>
        /// Any exception thrown by the existence check is reported as "does not exist" rather than
        /// passed to the caller.
        /// </summary>
        public static bool DirExists(string dirName)
        {
            try
            {
                return System.IO.Directory.Exists(dirName);
            }
            catch (Exception)
            {
                return false;
            }
        }
        public static void DirExistsElseCreate(string dirName)
        {
            // CreateDirectory also creates any missing parent directories, so a nested path such
            // as "a/b/c" can be made in one call.
            if (DirExists(dirName) == false)
            {
                System.IO.Directory.CreateDirectory(dirName);
            }
        }
        /// <summary>
        /// Like DirExists, this reports any failure of the check as false.
        /// </summary>
        public static bool FileExists(string sPathName)
        {

            try
            {
                return System.IO.File.Exists(sPathName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string SanitizeFilename(string inName)
        {
            // Builds the set of characters the platform forbids in file names. Regex.Escape keeps
            // metacharacters such as '\' or '*' literal once they sit inside the brackets.
            string badChars = System.Text.RegularExpressions.Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars()));
            // The trailing + makes a whole run of forbidden characters collapse into one
            // underscore, e.g. "a<>b" becomes "a_b".
            string regexString = String.Format(@"[{0}]+", badChars);
            return System.Text.RegularExpressions.Regex.Replace(inName, regexString, "_");
        }

        #endregion

        #region Reflection

        /// <summary>
        /// Scans only the assembly that contains this code, not the caller's. It returns every
        /// type, nested ones included, whose Namespace equals the argument exactly, so types in
        /// sub-namespaces are left out.
        /// </summary>
        public static List<Type> GetAllClasses(string nameSpace)
        {
            var asm = Assembly.GetExecutingAssembly();
            List<Type> levelTypes = new List<Type>();
            foreach (Type types in asm.GetTypes())
            {
                if (types.Namespace == nameSpace)
                {
                    levelTypes.Add(types);
                }
            }
            return levelTypes;
        }

        #endregion

        #region Angles and Trigonometry

        public const float PI = (float)Math.PI;
        /// <summary>
        /// Each rotation constant is 2π divided by N. The nested 1.0 / (1.0 / N) reduces back to N,
        /// so this one is 2π/128 ≈ 0.0491 rad and EighthRotation is π/4.
        /// </summary>
        public const float OneHundredTwentyEighthRotation = (float)(Math.PI * 2.0 / (1.0 / (1.0 / 128.0)));
        public const float FortiethRotation = (float)(Math.PI * 2.0 / (1.0 / (1.0 / 40.0)));
        public const float ThirtySecondRotation = (float)(Math.PI * 2.0 / (1.0 / (1.0 / 32.0)));
        public const float SixtyFourthRotation = (float)(Math.PI * 2.0 / (1.0 / (1.0 / 64.0)));
        public const float TwentyFourthRotation = (float)(Math.PI * 2.0 / (1.0 / (1.0 / 24.0)));
        public const float SixteenthRotation = (float)(Math.PI * 2.0 / (1.0 / (1.0 / 16.0)));
        public const float TwelvthRotation = (float)(Math.PI * 2.0 / (1.0 / (1.0 / 12.0)));
        public const float EighthRotation = (float)(Math.PI * 2.0 / (1.0 / (1.0 / 8.0)));
        public const float FifthRotation = (float)(Math.PI * 2.0 / 5.0);
        public const float SixthRotation = (float)(Math.PI * 2.0 / 6.0);
        public const float QuarterRotation = (float)(Math.PI * 2.0 / (1.0 / (1.0 / 4.0)));
        public const float ThirdRotation = (float)(Math.PI * 2.0 / (1.0 / (1.0 / 3.0)));
        public const float HalfRotation = (float)(Math.PI * 2.0 / (1 / (1.0 / 2.0)));
        /// <summary>
        /// Three quarters of a turn, 2π × 0.75 ≈ 4.712 rad.
        /// </summary>
        public const float ThreeQuartersRotation = (float)(Math.PI * 2.0 * (3.0 / 4.0));
        /// <summary>
        /// 2π ≈ 6.2832. The wrapping helpers below add or subtract this value to move an angle by
        /// whole turns without changing its direction.
        /// </summary>
        public const float FullRotation = (float)(Math.PI * 2.0 / (1 / (1.0 / 1.0)));

        /// <summary>
        /// Subtracts Angle B from Angle A, result is normalized between -PI and PI
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static float SubtractAnglesShortest(float a, float b)
        {
            // The raw difference can be any size; the loops shift it by whole turns into [-π, π].
            // E.g. a = 3.0 and b = -3.0 give 6.0, which becomes 6.0 − 2π ≈ -0.283, the short way
            // round.
            float c = a - b;
            while (c < -PI)
            {
                c += FullRotation;
            }
            while (c > PI)
            {
                c -= FullRotation;
            }
            return c;
        }

        /// <summary>
        /// Subtracts Angle B from Angle A, result is normalized between -PI and PI
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static float SubtractAnglesCentered(float a, float b)
        {
            // Only the inputs are wrapped, not their difference, so the result can range over
            // [-2π, 2π]. For example, a = 3.0 and b = -3.0 give 6.0 here, where
            // SubtractAnglesShortest gives ≈ -0.283.
            a = TrimAngle(a);
            b = TrimAngle(b);
            float c = a - b;
            return c;
        }

        #endregion

        #region Color

        /// <summary>
        /// Amount = 0.0f to 1.0f
        /// </summary>
        /// <param name="inColor"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public static Color MultiplyColorBrightness(Color inColor, float amount)
        {
            // Each "WhatsLeft" value is the channel's distance to full 255 as a fraction. Adding
            // amount times it moves the channel that far toward white, e.g. R = 55 with amount 0.5
            // gives 55/255 + 0.5 × 200/255, about 155.
            float colorRWhatsLeft = (255 - inColor.R) / 255.0f;
            float colorGWhatsLeft = (255 - inColor.G) / 255.0f;
            float colorBWhatsLeft = (255 - inColor.B) / 255.0f;
            // Alpha passes through unchanged. An amount of 0 reproduces the input color and 1
            // gives white in RGB.
            return new Color((inColor.R / 255.0f + colorRWhatsLeft * amount), inColor.G / 255.0f + colorGWhatsLeft * amount, inColor.B / 255.0f + colorBWhatsLeft * amount, inColor.A / 255.0f);
        }

        /// <summary>
        /// Amount = 0.0f to 1.0f
        /// </summary>
        /// <param name="inColor"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public static Color MultiplyAlpha(this Color inColor, float amount)
        {
            // Scales only alpha and keeps RGB, e.g. A = 200 with amount 0.5 gives 100. As an
            // extension method it can be written color.MultiplyAlpha(0.5f).
            return new Color(inColor, ((inColor.A / 255.0f) * amount));
        }

        #endregion

        #region Math

        public static Vector2 Reflect(Vector2 incidentVector, Vector2 normalVector)
        {
            // Normalizing the normal makes v − 2(n·v)n valid for a normal of any non-zero length.
            // A zero normal becomes (0, -1), which mirrors across the horizontal axis: (3, 4)
            // reflects to (3, -4).
            normalVector = Utility.SafeNormalize(normalVector);
            return incidentVector - 2f * normalVector * Vector2.Dot(normalVector, incidentVector);
        }

        /// <summary>
        /// Find Angle Between Two Vectors
        /// </summary>
        /// <param name="inv1"></param>
        /// <param name="inv2"></param>
        /// <returns></returns>
        public static float FindAngleBetweenTwoVectors(Vector2 inv1, Vector2 inv2)
        {
            Vector2 v1 = inv1;
            v1 = Utility.SafeNormalize(v1);
            Vector2 v2 = inv2;
            v2 = Utility.SafeNormalize(v2);

            // Atan2 of the 2D cross product over the dot product gives the signed angle from v1 to
            // v2 in (-π, π]. E.g. v1 = (1, 0) and v2 = (0, 1) give atan2(1, 0) = π/2, and swapping
            // them gives -π/2. A zero input is replaced by (0, -1).
            return (float)(Math.Atan2((v1.X * v2.Y - v1.Y * v2.X), (v1.X * v2.X + v1.Y * v2.Y)));
        }

        /// <summary>
        /// Find Angle Between Two Vectors and round down angle results if they are over 45 Degrees
        /// </summary>
        /// <param name="inv1"></param>
        /// <param name="inv2"></param>
        /// <returns></returns>
        public static float FindAngleBetweenTwoVectors_RoundDown(Vector2 inv1, Vector2 inv2)
        {
            Vector2 v1 = inv1;
            v1 = Utility.SafeNormalize(v1);
            Vector2 v2 = inv2;
            v2 = Utility.SafeNormalize(v2);

            float rad = (float)(Math.Atan2((v1.X * v2.Y - v1.Y * v2.X), (v1.X * v2.X + v1.Y * v2.Y)));

            // Angles of a quarter turn or more are mirrored to π − rad, measuring against the line
            // through v1 rather than its direction. E.g. 2.0 rad becomes ≈ 1.14, while exactly π/2
            // stays π/2.
            if (rad >= Utility.QuarterRotation)
            {
                rad = Utility.PI - rad;
            }
            // The negative side mirrors the same way: -2.0 becomes -π + 2.0 ≈ -1.14. The result
            // therefore lies in [-π/2, π/2].
            if (rad <= -Utility.QuarterRotation)
            {
                rad = -Utility.PI - rad;
            }

            return rad;
        }

        #endregion

        #region Physics

        /// <summary>
        /// How far are you from being clear to fire
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        internal static float SquareVector(Vector2 a, Vector2 b)
        {
            // Multiplies component by component, then takes the squared length. E.g. (2, 3) and
            // (4, 5) give (8, 15), and 64 + 225 = 289.
            return (a * b).LengthSquared();
        }

        /// <summary>
        /// Square a vector
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        internal static float SquareVector2(Vector2 a, Vector2 b)
        {
            // Both vectors are lifted to z = 0, so the cross product has only a Z component,
            // a.X·b.Y − a.Y·b.X. Dotting it with itself returns that value squared, e.g. (1, 0)
            // and (0, 2) give 2² = 4.
            Vector3 temp = new Vector3(a, 0f);
            Vector3 temp2 = new Vector3(b, 0f);
            Vector3 temp3 = Vector3.Cross(temp, temp2);
            return Vector3.Dot(temp3, temp3);
        }

        #endregion

        #region Hit Detection

        public static bool SegmentToCircleDetect(Vector2 a, Vector2 b, Vector2 circlePos, float circleRadius)
        {
            Vector2 AB = b - a;
            float length = AB.Length();

            Vector2 AC = circlePos - a;

            // Explanation : ( AB.AC / |AB| ) gives you the distance from A to D
            // With D the projection of C onto the Line AB
            float AD = Vector2.Dot(AC, AB / length);

            // D = A + AD * ( AB / |AB| )
            Vector2 D;
            // Test to see if D is on the Segment
            if (AD < (0.0f))
            {
                // When AD is negative, C projects before a, so the nearest segment point is a
                // itself; when AD exceeds the length, it is b. E.g. with a = (0,0), b = (10,0) and
                // the circle at (15,0), AD = 15 gives D = b and a distance of 5.
                D = a;
            }
            else if (AD > (length))
            {
                D = b;
            }
            else
            {
                D = a + AD * (AB / length);
            }

            // Compute |D - C| to see if we have an intersection
            float distance = (circlePos - D).Length();

            // The comparison is strict: a circle whose edge exactly touches the segment (distance
            // equal to the radius) is not a hit, unlike CircleTest's inclusive rim.
            if (distance < circleRadius)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Find intersect point between two segments
        /// </summary>
        /// <param name="segment1_a"></param>
        /// <param name="segment1_b"></param>
        /// <param name="segment2_a"></param>
        /// <param name="segment2_b"></param>
        /// <returns></returns>
        public static bool SegmentToSegmentIntersect(Vector2 segment1_a, Vector2 segment1_b, Vector2 segment2_a, Vector2 segment2_b)
        {
            // Delegates to the overload below and discards the intersection point it computes.
            Vector2 resultPoint;
            return SegmentToSegmentIntersect(segment1_a, segment1_b, segment2_a, segment2_b, out resultPoint);
        }
        /// <summary>
        /// Find intersect point between two segments
        /// </summary>
        /// <param name="segment1_a"></param>
        /// <param name="segment1_b"></param>
        /// <param name="segment2_a"></param>
        /// <param name="segment2_b"></param>
        /// <returns></returns>
        public static bool SegmentToSegmentIntersect(Vector2 segment1_a, Vector2 segment1_b, Vector2 segment2_a, Vector2 segment2_b, out Vector2 intersectionPoint)
        {
            // result stays false and the point stays Zero unless one of the branches below finds
            // an intersection.
            bool result = false;
            intersectionPoint = Vector2.Zero;

            // algorithm from here:
            // http://www.codeguru.com/cpp/cpp/algorithms/geometry/article.php/c8901/2D-Line-Intersection.htm
            float d = (segment2_b.X - segment2_a.X) * (segment1_a.Y - segment2_a.Y) - (segment2_b.Y - segment2_a.Y) * (segment1_a.X - segment2_a.X);
            // All three values are 2D cross products: r crosses segment1's direction with
            // segment2's, and d and n cross segment2's and segment1's directions with the offset
            // from segment2_a to segment1_a.
            float n = (segment1_b.X - segment1_a.X) * (segment1_a.Y - segment2_a.Y) - (segment1_b.Y - segment1_a.Y) * (segment1_a.X - segment2_a.X);
            float r = (segment2_b.Y - segment2_a.Y) * (segment1_b.X - segment1_a.X) - (segment2_b.X - segment2_a.X) * (segment1_b.Y - segment1_a.Y);

            // if r == 0 then the line is coincident
            // (for epsilon, we'll just use 0.00001f)
            if (Math.Abs(r) <= 0.00001f)
            {
                // coincident means that segment 1 could intersect with
                // segment 2, and since we're dealing with segments, we
                // can't can't tell if they actually intersect. we can
                // just guess and say the mid point of segment1 intersects
                // segment2.

                // if both d and n are zero, then they are coincident and
                // both points of s1 are on s2. if not, they are both
                // completely off.
                if ((Math.Abs(d) <= 0.00001f) && (Math.Abs(n) <= 0.00001f))
                {
                    result = true;

                    // just give the middle between seg1_a and seg1_b
                    intersectionPoint = (segment1_a + segment1_b) / 2f;
                }
            }
            else
            {
                // not coincident? we can legitimately find "r" then. "r" is
                // the intersection point along segment2, with 0 or 1 matching
                // segment2_a and segment2_b, respectively
                d /= r;
                // After dividing, d is the parameter along segment1 (it is used with segment1's
                // endpoints below) and n the parameter along segment2. E.g. segment1 (0,0)-(2,0)
                // and segment2 (1,-1)-(1,1) give r = 4, d = 2, n = 2; both become 0.5, so the
                // point is (1, 0).
                n /= r;

                // now "d" and "n" represent the closest intersection points
                // along their appropriate line, those above, both of those
                // are clamped between 0 and 1

                // if any of the numbers are out of range, they do not intersect
                if ((d >= 0f) && (d <= 1f) && (n >= 0f) && (n <= 1f))
                {
                    // The range checks include 0 and 1, so segments that meet exactly at an
                    // endpoint count as intersecting.
                    result = true;

                    // note that here, we're only checking the intersection between
                    // seg1_a and seg2_a, but that it the same as the intersection
                    // for seg1_b and seg2_b, so we can pick either here
                    intersectionPoint = new Vector2(segment1_a.X + d * (segment1_b.X - segment1_a.X), segment1_a.Y + d * (segment1_b.Y - segment1_a.Y));
                }
            }

            return result;
        }

        public static bool CircleTest(Vector2 circlePos, float circleRadius, Vector2 testPos)
        {
            // The test is inclusive, so a point exactly one radius from the center counts as
            // inside.
            if ((circlePos - testPos).Length() <= circleRadius)
            {
                return true;
            }
            return (false);
        }

        public static bool RectangleTest(Vector2 rectPos, Vector2 rectDims, Vector2 testPos)
        {
            // rectPos is the minimum corner and rectDims the extent, with all four edges
            // inclusive. A negative dimension leaves no point inside.
            if (
                testPos.X >= rectPos.X && testPos.X <= (rectPos.X + rectDims.X) &&
                testPos.Y >= rectPos.Y && testPos.Y <= (rectPos.Y + rectDims.Y)
                )
            {
                return true;
            }
            return (false);
        }

         public static bool RectangleTest(Vector2 rectPos, Vector2 rectDims, Vector2 testPos, float margin)
        {
            Vector2 m = new Vector2(margin, margin);
            // Grows the rectangle by margin on every side: the corner moves back by margin and
            // each dimension grows by twice margin. E.g. (0,0) with size (10,10) and margin 2
            // tests (-2,-2) to (12,12). A negative margin shrinks the rectangle instead.
            return (Utility.RectangleTest(rectPos - m, rectDims + m * 2, testPos));
        }

        #endregion

        #region Randomness

        /// <summary>
        /// The random source is created on first access and then reused for the rest of the
        /// process. The getter checks it, locks mLoadLock, then checks again, so concurrent first
        /// calls create one instance.
        /// </summary>
        private static IRandom mRandom;
        /// <summary>
        /// Do not use this object across threads
        /// </summary>
        public static IRandom Random
        {
            get
            {
                // Once the field is set, this outer check lets every later call skip the lock.
                if (mRandom == null)
                {
                    lock (mLoadLock)
                    {
                        if (mRandom == null)
                        {
                            System.Threading.Thread.MemoryBarrier();
                            mRandom = new SystemRandomSeparate();
                        }
                    }
                }
                return (mRandom);
            }
        }

        public static bool Chance(float amount)
        {
            // Compares one draw from the shared source with amount and returns true when the draw
            // is below it, so larger amounts make true more likely.
            return Random.Next_f() < amount;
        }
        #endregion

        #region Bririnia's Font
        /// <summary>
        /// The font is loaded under mLoadLock on first access. If LoadFont returns null (headless,
        /// or a failed load), the field stays null and the next access tries again.
        /// </summary>
        private static SpriteFont mColinsFont;
        public static SpriteFont ColinsFont
        {
            get
            {
                if (mColinsFont == null)
                {
                    lock (mLoadLock)
                    {
                        if (mColinsFont == null)
                        {
                            System.Threading.Thread.MemoryBarrier();
                            mColinsFont = Utility.LoadFont("colinsfont");
                        }
                    }
                }
                return mColinsFont;
            }
        }

        /// <summary>
        /// Same lazy load as the regular font, in its own field but under the same lock.
        /// </summary>
        private static SpriteFont mColinsFontBold;
        public static SpriteFont ColinsFontBold
        {
            get
            {
                if (mColinsFontBold == null)
                {
                    lock (mLoadLock )
                    {
                        if (mColinsFontBold == null)
                        {
                            System.Threading.Thread.MemoryBarrier();
                            mColinsFontBold = Utility.LoadFont("colinsfont_bold");
                        }
                    }
                }
                return mColinsFontBold;
            }
        }
        #endregion

        /// <summary>
        /// Draws an angle between 0 and FullRotation using the source's ranged float draw.
        /// </summary>
        public static float GetRandomAngle()
        {
            return Random.Next_f(0f, FullRotation);
        }

        /// <summary>
        /// At targetAngle, probability distribution is greatest. On both sides of targetAngle in a functional pattern, it is weaker and weaker. 
        /// </summary>
        /// <param name="targetAngle"></param>
        /// <returns></returns>
        public static float GetRandomAlignedAngle(float targetAngle)
        {
            // rand covers a full turn, so rand/2 runs from 0 to π and its cosine from 1 down to
            // -1.
            float rand = Utility.Random.Next_f(0f, Utility.FullRotation);
            // Half the time the base direction flips by π, so results cluster around both
            // targetAngle and the opposite direction.
            if(Utility.Chance(0.5f))
            {
                targetAngle += Utility.PI;
            }
            // Offset = 2π·(1 − (cos(rand/2)/2 + 0.5)) runs from 0 to 2π and changes slowest near
            // both ends, so draws pile up near the base angle. rand = 0 gives 0, rand = π gives π,
            // and rand = 2π gives 2π. The sum is not wrapped and lies in [targetAngle, targetAngle
            // + 3π].
            return targetAngle + Utility.FullRotation * (1 - ((float)( (Math.Cos(rand / 2 )) / 2) + 0.5f ));
        }

        /// <summary>
        /// Bad global time for quick peasant calculations.
        /// </summary>
        public static GameTime TempGameTime
        {
            // ConvertTimeToOffset and ConvertOffsetToTime measure against this object's
            // TotalGameTime, so their answers are only as current as the last assignment.
            get { return Utility.mTempGameTime; }
            set { Utility.mTempGameTime = value; }
        }
        /// <summary>
        /// Needs to be updated every frame in game state. Gets funny issues if not
        /// </summary>
        private static GameTime mTempGameTime = new GameTime();



        public static Vector2 ScreenCenter
        {
            get
            {
                // Integer division happens before the conversion to float, so a back buffer 1281
                // pixels wide gives a center X of 640, not 640.5.
                return new Vector2(ScreenW / 2, ScreenH / 2);
            }
        }

        public static int ScreenW
        {
            get
            {
                // Reads the preferred back buffer size, the size requested from the graphics
                // manager. GimbalGameManager.GraphicsManager must exist before any screen-size
                // helper is used.
                return GimbalGameManager.GraphicsManager.PreferredBackBufferWidth;
            }
        }

        public static int ScreenH
        {
            get
            {
                return GimbalGameManager.GraphicsManager.PreferredBackBufferHeight;
            }
        }

        public static int ScreenMin
        {
            get
            {
                // When the two sides are equal, the code falls through to ScreenH, which is the
                // same value.
                if (ScreenW < ScreenH)
                {
                    return ScreenW;
                }
                return ScreenH;
            }
        }

        public static int ScreenMax
        {
            get
            {
                if (ScreenW > ScreenH)
                {
                    return ScreenW;
                }
                return ScreenH;
            }
        }

        /// <summary>
        /// Inclusive min exclusive max
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static float GetRandomInterval(float min, float max)
        {
            // Scales one draw by the interval width and shifts it by min, e.g. min 2, max 5 and a
            // draw of 0.5 give 3.5.
            float n = Utility.Random.Next_f() * (max - min);
            return (n + min);
        }

        /// <summary>
        /// Inclusive min and inclusive max
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int GetRandomInterval(int min, int max)
        {
            // Taking the draw modulo the inclusive width maps it onto min..max, e.g. min 3, max 5
            // and a draw of 7 give 7 % 3 + 3 = 4.
            int n = Random.Next_i() % (max - min + 1) + min;
            return n;
        }

        /// <summary>
        /// Returns an angle between -PI and PI
        /// </summary>
        /// <param name="inAngle"></param>
        /// <returns></returns>
        public static float TrimAngle(float inAngle)
        {
            // Shifts by whole turns; inputs already in range come back unchanged. E.g. 7.0 becomes
            // 7.0 − 2π ≈ 0.717, and a larger input simply takes more loop passes.
            while (inAngle < -PI)
            {
                inAngle += FullRotation;
            }
            while (inAngle > PI)
            {
                inAngle -= FullRotation;
            }
            return inAngle;
        }

        /// <summary>
        /// Returns an angle between 0 and 2PI
        /// </summary>
        /// <param name="inAngle"></param>
        /// <returns></returns>
        public static float TrimAnglePositive(float inAngle)
        {
            // Uses the same stepping into [0, 2π]. The upper end is inclusive, so 2π itself is
            // returned as 2π rather than 0; -1.0 becomes ≈ 5.283.
            while (inAngle < 0)
            {
                inAngle += FullRotation;
            }
            while (inAngle > FullRotation)
            {
                inAngle -= FullRotation;
            }
            return inAngle;
        }

        /// <summary>
        /// Get the angle of a vector pointing using the y-axis as a reference forward. Clockwise Positive
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static float GetAngle(Vector2 v1)
        {
            // A zero vector has no direction, so it is reported as 0, the same angle as straight
            // up (0, -1).
            if (v1 == Vector2.Zero)
            {
                return 0f;
            }
            // A quarter-turn rotation maps the forward direction (0, -1) onto +X, so Atan2 then
            // measures from forward. (1, 0) becomes (0, 1) and yields π/2, (0, 1) yields π, and
            // (-1, 0) yields -π/2.
            Vector2 temp = Vector2.Transform(v1,Matrix.CreateRotationZ((float)(Math.PI / 2)));

            temp = Utility.SafeNormalize(temp);
            float rad = (float)(Math.Atan2(temp.Y,temp.X));
            return rad;
        }

        /// <summary>
        /// Calculate the Splash Damage caused by an explosion with given power at a certain radius.  Max Distance for Full Damage and Max Distance for any damage(not 0) need to be determined
        /// </summary>
        /// <param name="power"></param>
        /// <param name="radius"></param>
        /// <param name="maxDistForFullDamange"></param>
        /// <param name="maxDistForAnyDamage"></param>
        /// <returns></returns>
        public static float CalcSplashDamage( float radius,  float maxDistForFullDamange, float maxDistForAnyDamage, float fullDamage)
        {
            // Beyond maxDistForAnyDamage there is no damage; at exactly that distance the
            // interpolation below also reaches 0.
            if (radius > maxDistForAnyDamage)
            {
                return 0.0f;
            }

            // Inside the full-damage distance the whole damage applies; at exactly that distance
            // the interpolation gives the same value, so the curve is continuous.
            if (radius < maxDistForFullDamange)
            {
                return fullDamage;
            }

            // Falls off linearly between the two distances. E.g. with full damage 100 up to 10 and
            // none past 30, a radius of 20 gives interval 0.5 and 50 damage.
            float interval = (radius - maxDistForFullDamange) / (maxDistForAnyDamage - maxDistForFullDamange);
            return MathHelper.Lerp(fullDamage, 0.0f, interval);
        }

        #region Load Content

        /// <summary>
        /// Loads a single png texture, center transparent centered
        /// </summary>
        /// <param name="textureName"></param>
        /// <returns></returns>
        public static Texture2D LoadTexture(string textureName)
        {
            // A headless run has no graphics device, so every caller of this method has to accept
            // a null texture.
            if (GimbalGameManager.Headless)
            {
                return null;
            }
            if (!String.IsNullOrEmpty(textureName))
            {
                // Content manager access is serialized on mLoadLock, the same lock used by the
                // other load and pixel-data methods here.
                lock (mLoadLock)
                {
                    Texture2D t = GimbalGameManager.ContentManager.Load<Texture2D>(textureName);
                    // Stamps the asset name onto the returned texture. The content manager returns
                    // its cached instance for a repeated name, so the same object receives the
                    // same name again.
                    t.Name = textureName;
                    return t;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Shrinks a texture by an integer factor, sampling every Nth pixel
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="timesSmaller"></param>
        /// <returns></returns>
        public static Texture2D SmallenTexture(Texture2D texture, int timesSmaller)
        {
            if (GimbalGameManager.Headless)
            {
                return null;
            }
            int h = texture.Height;
            int w = texture.Width;
            // Clamping to at least 1 keeps small textures from collapsing to zero size, e.g. a
            // 3-pixel height shrunk by 4 stays 1 pixel tall.
            int newH = Clamp(h / timesSmaller,1,int.MaxValue);
            int newW = Clamp(w / timesSmaller,1,int.MaxValue);
            Color[] oldData = Utility.GetTextureData(texture);
            Color[] newData = new Color[newW * newH];
            for (int yNew = 0; yNew < newH; yNew++)
            {
                for (int xNew = 0; xNew < newW; xNew++)
                {
                    // Nearest-neighbour pick of the top-left pixel of each timesSmaller ×
                    // timesSmaller block. With factor 2, new pixel (1,1) reads old pixel (2,2) at
                    // index 2 + 2·w.
                    int oldI = xNew * timesSmaller + yNew * w * timesSmaller;
                    int newI = xNew + yNew * newW;
                    newData[newI] = oldData[oldI];
                }
            }
            // The sampled pixels go into a newly created texture, and the source texture is not
            // modified.
            return (LoadTexture(newData, newW, newH));
        }

        /// <summary>
        /// Resizes a texture by a scale factor using a render target
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        public static Texture2D ResizeTexture(Texture2D texture, float scale)
        {
            // The new size is truncated to whole pixels, e.g. 100×50 at scale 0.33 gives 33×16.
            int newH = (int)(texture.Height * scale);
            int newW = (int)(texture.Width * scale);

            GraphicsDevice graphicsDevice = GimbalGameManager.GraphicsDevice;
            SpriteBatch spriteBatch = new SpriteBatch(graphicsDevice);

            // A render target with one level in Color format, sized to the new dimensions.
            RenderTarget2D renderTarget = new RenderTarget2D(graphicsDevice,newW,newH,1,SurfaceFormat.Color);
            Rectangle rect = new Rectangle(0, 0, newW, newH);

            // Drawing into the target instead of the back buffer, stretched over the full target
            // rectangle, is what performs the scaling.
            graphicsDevice.SetRenderTarget(0, renderTarget);
            spriteBatch.Begin();
            spriteBatch.Draw(texture, rect, Color.White);
            spriteBatch.End();
            // Target 0 is restored to the back buffer before GetTexture reads the result, which
            // then holds the render target's contents.
            graphicsDevice.SetRenderTarget(0, null);
            
            return renderTarget.GetTexture();
        }


        /// <summary>
        /// Loads a single texture into memory from an existing texture.
        /// </summary>
        /// <param name="textureName"></param>
        /// <returns></returns>
        public static Texture2D CopyTexture(Texture2D texture)
        {
            // Copies by round-tripping through a Color array, so the result is a separate texture
            // with one level and no asset name. In headless mode the data is blank and LoadTexture
            // returns null.
            Color[] data = Utility.GetTextureData(texture);
            return LoadTexture(data, texture.Width, texture.Height);
        }

        /// <summary>
        /// Get Texture2D Color[] data from texture.
        /// </summary>
        /// <param name="texture"></param>
        /// <returns></returns>
        internal static Color[] GetTextureData(Texture2D texture)
        {
            // The array is allocated before the headless check, so headless callers get a
            // correctly sized array of default (transparent black) colors rather than null.
            Color[] textureData = new Color[texture.Width * texture.Height];
            if (GimbalGameManager.Headless)
            {
                return textureData;
            }

            lock (mLoadLock)
            {
                // GetData reads back from the graphics device, which is done under mLoadLock like
                // the other device accesses here.
                texture.GetData<Color>(textureData);
                return textureData;
            }
        }

        /// <summary>
        /// Create a texture directly
        /// </summary>
        /// <param name="textureData"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Texture2D LoadTexture(Color[] textureData, int width, int height)
        {
            if (GimbalGameManager.Headless)
            {
                return null;
            }
            GraphicsDevice g = GimbalGameManager.GraphicsDevice;
            // Null or empty data, or a device that does not exist yet, yields null instead of an
            // exception.
            if (textureData != null && textureData.Length > 0 && g != null)
            {
                lock (mLoadLock)
                {
                    // Creates one level in Color format. textureData is read row by row, width
                    // entries per row, so its length has to match width × height.
                    Texture2D texture = new Texture2D(g,width,height, 1, TextureUsage.None, SurfaceFormat.Color);
                    texture.SetData(textureData);
                    return texture;
                }
            }
            return null;
        }

        /// <summary>
        /// Loads a single spritefont, transparent centered
        /// </summary>
        /// <param name="fontName"></param>
        /// <returns></returns>
        public static SpriteFont LoadFont(string fontName)
        {
            if (GimbalGameManager.Headless)
            {
                return null;
            }
            lock (mLoadLock)
            {
                try
                {
                    // A failed load is logged and swallowed, so callers receive null instead of an
                    // exception and must handle it.
                    return GimbalGameManager.ContentManager.Load<SpriteFont>(fontName);
                }
                catch (Exception e)
                {
                    // The failure is pushed to the game console as three separate lines: the asset
                    // name, the full exception text, and a notice that execution continues.
                    GimbalGameManager.Console.Push("Failed Utility.LoadFont(\"" + fontName + "\")");
                    GimbalGameManager.Console.Push(e.ToString());
                    GimbalGameManager.Console.Push("Continuing with execution...");
                    return null;
                }
            }
        }

        #endregion

        #region Console Code Macro Monitoring Values

        /// <summary>
        /// Global scratch slots with plain get and set. No code in this class reads them, so they
        /// hold whatever value was last assigned.
        /// </summary>
        public static Vector2 VectorMonitor1 { get { return Utility.mVectorMonitor1; } set { Utility.mVectorMonitor1 = value; } }
        public static Vector2 VectorMonitor2 { get { return Utility.mVectorMonitor2; } set { Utility.mVectorMonitor2 = value; } }
        public static float FloatMonitor1 { get { return Utility.mFloatMonitor1; } set { Utility.mFloatMonitor1 = value; } }
        public static float FloatMonitor2 { get { return Utility.mFloatMonitor2; } set { Utility.mFloatMonitor2 = value; } }
        public static string StringMonitor1 { get { return Utility.mStringMonitor1; } set { Utility.mStringMonitor1 = value; } }
        public static string StringMonitor2 { get { return Utility.mStringMonitor2; } set { Utility.mStringMonitor2 = value; } }

        private static Vector2 mVectorMonitor1 = new Vector2();
        private static Vector2 mVectorMonitor2 = new Vector2();
        private static float mFloatMonitor1 = 0.0f;
        private static float mFloatMonitor2 = 0.0f;
        private static string mStringMonitor1 = null;
        private static string mStringMonitor2 = null;
        /// <summary>
        /// The single stopwatch shared by PSet and PCheck.
        /// </summary>
        private static Stopwatch mStopWatch = new Stopwatch();

        #endregion

        #region Health Color
        /// <summary>
        /// Greyscale Brightness from 0f to 1f
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public static Color GetHealthColorGreyscale(float pos)
        {
            Color colorFull = new Color(167, 255, 254, 160);
            Color colorHalf = new Color(255, 233, 111, 190);
            Color colorDepleted = new Color(255, 50, 00, 255);
            // Below one third the depleted color is returned as is. From one third to two thirds
            // it blends from depleted to half, and from two thirds up from half to full, each
            // segment stretched to 0..1 by the factor 3.
            if (pos < 1f / 3f)
            {
                return colorDepleted;
            }
            if (pos > 1f)
            {
                return colorFull;
            }
            Color answer;
            // E.g. pos 0.5 gives 3·(0.5 − 1/3) = 0.5, halfway from depleted to half, and pos 0.8
            // gives 3·(0.8 − 2/3) = 0.4 of the way toward full. Exactly 1 gives full.
            if (pos >= 2f / 3f)
            {
                answer = Utility.Lerp(colorHalf, colorFull, 3f * (pos - 2f / 3f));
            }
            else
            {
                answer = Utility.Lerp(colorDepleted, colorHalf, 3f * (pos - 1f / 3f));
            }
            return answer;
        }
        #endregion

        #region Interpolation

        public static Color Lerp(Color startColor, Color endColor, float amount)
        {
            // Interpolates each channel in float and truncates it to a byte, e.g. R from 255 to
            // 167 at 0.5 gives 211.
            return new Color((byte)MathHelper.Lerp(startColor.R, endColor.R, amount),
                                (byte)MathHelper.Lerp(startColor.G, endColor.G, amount),
                                (byte)MathHelper.Lerp(startColor.B, endColor.B, amount),
                                (byte)MathHelper.Lerp(startColor.A, endColor.A, amount));
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float progress)
        {
            // Interpolates component by component. progress is not clamped, so values outside 0..1
            // extrapolate past a or b.
            return new Vector2(MathHelper.Lerp(a.X, b.X, progress), MathHelper.Lerp(a.Y, b.Y, progress));
        }

        #endregion

        #region 3D to 2D Conversions

        /// <summary>
        /// Returns a transformation matrix to map between Z at 1px = 1m and Z at distance.
        /// </summary>
        /// <returns></returns>
        internal static Matrix GetDrawTransformFor3DThing(Vector2 position, float zDepth, Vector2 screenCenter)
        {
            // XNA multiplies row vectors on the left, so the factors apply left to right: move
            // position to the origin, scale by depth, then move to the screen center. A point at
            // position therefore lands exactly on screenCenter.
            float scale = Utility.GetScaleFor3DDepth(zDepth);
            Matrix translationMatrix = Matrix.CreateTranslation(-position.X, -position.Y, 0f);
            Matrix scaleMatrix = Matrix.CreateScale(scale, scale, 1.0f);
            Matrix screenMoveMatrix = Matrix.CreateTranslation(screenCenter.X, screenCenter.Y, 0f);
            return translationMatrix * scaleMatrix * screenMoveMatrix;
        }
        internal static float GetScaleFor3DDepth(float zDepth)
        {
            // The scale is 1/√z, so depth 1 keeps sizes, depth 4 halves them and depth 0.25
            // doubles them.
            return 1f / (float)Math.Sqrt(zDepth);
        }

        #endregion

        #region Mouse Functions

        /// <summary>
        /// Plain static storage: nothing in this class updates it, so it holds whatever the input
        /// code last assigned.
        /// </summary>
        public static int MouseX { get; set; }

        public static int MouseY { get; set; }

        #endregion

        #region Mouse/Screen Geometry
        internal static bool PointIsInRect(Vector2 mousePos, Vector2 rectUpperLeftCorner, Vector2 rectDimensions)
        {
            // All four edges are inclusive, the same test as RectangleTest.
            return (mousePos.X >= rectUpperLeftCorner.X &&
                (mousePos.Y >= rectUpperLeftCorner.Y &&
                mousePos.X <= rectUpperLeftCorner.X + rectDimensions.X &&
                mousePos.Y <= rectUpperLeftCorner.Y + rectDimensions.Y));
        }

        internal static bool PointIsInCircle(Vector2 mousePos, Vector2 circlePos, float circleRadius)
        {
            // The rim is inclusive, matching CircleTest.
            return ((mousePos - circlePos).Length() <= circleRadius);
        }

        #endregion

        #region Vector Generation

        internal static Vector2 CenterText(SpriteFont font, Vector2 centerPos, string text)
        {
            return CenterText(font, centerPos, text, 1f);
        }

        internal static Vector2 CenterText(SpriteFont font, Vector2 centerPos, string text, float size)
        {
            // Subtracts half the measured text size times size, then truncates each coordinate
            // toward zero. E.g. center (100, 50) with text measuring 31×12 at size 1 gives (84,
            // 44).
            return new Vector2((int)(centerPos.X - font.MeasureString(text).X / 2f * size), (int)(centerPos.Y - font.MeasureString(text).Y / 2f * size));
        }

        internal static Vector2 CenterTexture(Texture2D texture, Vector2 centerPos)
        {
            // Returns the top-left position that centers the texture on centerPos. The halves stay
            // fractional here, unlike TextureCenter's integer halves.
            return centerPos - new Vector2(texture.Width / 2f, texture.Height / 2f);
        }

        internal static Vector2 GetRadialVector(float radius, float angle)
        {
            // Starts from straight up, (0, -radius), and rotates by angle to match GetAngle's
            // zero, e.g. angle π/2 gives (radius, 0).
            return Vector2.Transform(-Vector2.UnitY * radius, Matrix.CreateRotationZ(angle));
        }

        internal static Vector2 GetRandomRadialVelocity(float maxVelocity)
        {
            // Speed and direction are drawn independently, so a uniform length puts more results
            // near the origin than an even spread over the disc would.
            return Vector2.Transform(-Vector2.UnitY * Random.Next_f(0, maxVelocity), Matrix.CreateRotationZ(GetRandomAngle()));
        }

        internal static Vector2 GetRandomRadialVelocityInArc(float maxVelocity, float arcCenter, float arc)
        {
            // The direction is spread over arc, centered on arcCenter, e.g. arc π/2 around 0 gives
            // directions from -π/4 to π/4 off straight up.
            return Vector2.Transform(-Vector2.UnitY * Random.Next_f(0, maxVelocity), Matrix.CreateRotationZ(Random.Next_f(-arc / 2f, arc / 2f) + arcCenter));
        }

        internal static Vector2 GetRandomRadialVector(float maxRadius)
        {
            // Starts along +X rather than up; since the rotation is random, the starting axis does
            // not change the distribution.
            return Vector2.Transform(Vector2.UnitX * Random.Next_f(0, maxRadius), Matrix.CreateRotationZ(GetRandomAngle()));
        }

        internal static Vector2 GetRandomRadialVector(float minRadius, float maxRadius)
        {
            // The length is drawn between minRadius and maxRadius, so results fall in a ring.
            return Vector2.Transform(Vector2.UnitX * Random.Next_f(minRadius, maxRadius), Matrix.CreateRotationZ(GetRandomAngle()));
        }

        internal static Vector2 GetRandomSquareVector(float radiusToSide)
        {
            // Each axis is independent in -radiusToSide..radiusToSide, a square of side
            // 2·radiusToSide centered on the origin.
            return new Vector2(Random.Next_f(-radiusToSide, radiusToSide), Random.Next_f(-radiusToSide, radiusToSide));
        }

        internal static Vector2 GetRandomRectangleVector(Vector2 rectPos, Vector2 rectDims)
        {
            // rectPos is the minimum corner, and each axis is drawn from its own span.
            return new Vector2(Random.Next_f(rectPos.X, rectPos.X+rectDims.X), Random.Next_f(rectPos.Y, rectPos.Y + rectDims.Y));
        }
        internal static Vector2 GetRandomSquareVectorPositive(float side)
        {
            return new Vector2(Random.Next_f(0f, side), Random.Next_f(0f, side));
        }

        internal static Vector2 GetRandomCircleVector(float radius)
        {
            Vector2 answer;
            // Rejection sampling: points are drawn from the enclosing square until one falls
            // strictly inside the circle, which gives an even spread over the disc. About π/4 ≈
            // 79% of draws are accepted, and radius must be positive for the loop to end.
            do
            {
                answer = GetRandomSquareVector(radius);
            } while (answer.Length() >= radius);
            return answer;
        }

        internal static Vector2 GetRandomVectorInACircle(float radius)
        {
            // The seed (radius, radius) has length radius·√2, which forces at least one draw, so
            // this matches GetRandomCircleVector.
            Vector2 answer = new Vector2(radius, radius);
            while (answer.Length() >= radius)
            {
                answer = GetRandomSquareVector(radius);
            }
            return answer;
        }

        #endregion

        #region General Math

        internal static Color AdjustColorBrightness(Color color, float multiplier)
        {
            // Scales RGB linearly and keeps alpha, truncating each channel, e.g. 200 × 0.5 gives
            // 100 and 101 × 0.5 gives 50.
            return new Color((byte)(color.R * multiplier), (byte)(color.G * multiplier), (byte)(color.B * multiplier), color.A);
        }

        internal static Color Brighten(this Color color, float amount)
        {
            float r = (float)color.R / 255f;
            float g = (float)color.G / 255f;
            float b = (float)color.B / 255f;
            float a = (float)color.A / 255f;
            // Moves each channel toward 1 by amount of its remaining distance, e.g. 0.2 with
            // amount 0.5 gives 0.6. This is the same math as MultiplyColorBrightness, written as
            // an extension method.
            return new Color(r + (1 - r) * amount, g + (1 - g) * amount, b + (1 - b) * amount, a);
        }

        internal static Color Darken(Color color, float amount)
        {
            float r = (float)color.R / 255f;
            float g = (float)color.G / 255f;
            float b = (float)color.B / 255f;
            float a = (float)color.A / 255f;
            // Moves each channel toward 0 by the fraction amount, e.g. 0.8 with amount 0.25 gives
            // 0.6; alpha is unchanged.
            return new Color(r * (1 - amount), g * (1 - amount), b * (1 - amount), a);
        }

        internal static float Wrap(float inputValue, float lowerBound, float upperBound)
        {
            // Adding a finite range to infinity never changes it, so infinite inputs are returned
            // as is instead of entering the loops.
            if (float.IsInfinity(inputValue))
            {
                return inputValue;
            }
            // range is upper − lower and both bounds are accepted unchanged. With bounds 0..10, 12
            // becomes 2, -3 becomes 7, and 10 stays 10.
            float range = upperBound - lowerBound;
            while (inputValue < lowerBound)
            {
                inputValue += (range);
            }
            while (inputValue > upperBound)
            {
                inputValue -= (range);
            }
            return inputValue;
        }

        internal static int Wrap(int inputValue, int lowerBound, int upperBound)
        {
            // The integer range is inclusive, so it counts both ends: bounds 0..9 give range 10,
            // 10 becomes 0 and -1 becomes 9.
            int range = upperBound - lowerBound + 1;
            while (inputValue < lowerBound)
            {
                inputValue += (range);
            }
            while (inputValue > upperBound)
            {
                inputValue -= (range);
            }
            return inputValue;
        }

        internal static Vector2 Snap(this Vector2 inPos)
        {
            // Math.Round rounds halves to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
            return new Vector2((float)Math.Round(inPos.X), (float)Math.Round(inPos.Y));
        }

        internal static Vector2 Snap(Vector2 inPos, float snapSize)
        {
            // Scales into grid units, rounds, then scales back, e.g. (7, 13) with size 5 becomes
            // (1.4, 2.6), then (1, 3), then (5, 15).
            inPos = Utility.Scale(inPos, Vector2.Zero, 1 / snapSize);
            Vector2 outPos = new Vector2((float)Math.Round(inPos.X), (float)Math.Round(inPos.Y));
            outPos = Utility.Scale(outPos, Vector2.Zero, snapSize);
            return outPos;
        }

        internal static Vector2 HalfSnap(Vector2 inPos)
        {
            // The int cast truncates toward zero before the half pixel is added. (3.7, 2.1)
            // becomes (3.5, 2.5), and (-0.4, 0) becomes (0.5, 0.5).
            return new Vector2((int)inPos.X, (int)inPos.Y) + new Vector2(.5f, .5f);
        }

        internal static Vector2 ForceLength(Vector2 vector, float length)
        {
            // A zero vector becomes (0, -1) through SafeNormalize, so the result still has the
            // requested length and points up.
            vector = SafeNormalize(vector);
            vector *= length;
            return vector;
        }

        internal static Vector2 ReignLength(Vector2 vector, float factor)
        {
            // Soft cap: the new length is factor·atan(len/factor), close to len for short vectors
            // and approaching factor·π/2 for long ones. With factor 10, length 10 becomes ≈ 7.85
            // and length 100 becomes ≈ 14.71.
            return ForceLength(vector, (float)(factor * Math.Atan((vector.Length() / factor))));
        }

        internal static Vector2 CapLength(Vector2 vector, float maxLength)
        {
            // Comparing squared lengths avoids a square root; vectors at or under the cap are
            // returned unchanged.
            if (vector.LengthSquared() > maxLength * maxLength)
            {
                vector = SafeNormalize(vector);
                vector *= maxLength;
            }
            return vector;
        }

        internal static Vector2 CapLength(Vector2 vector, float minLength, float maxLength)
        {
            // The maximum is applied first, then the minimum, so when minLength exceeds maxLength
            // the minimum wins. A zero vector below minLength comes out pointing up at minLength.
            if (vector.LengthSquared() > maxLength * maxLength)
            {
                vector = SafeNormalize(vector);
                vector *= maxLength;
            }
            if (vector.LengthSquared() < minLength * minLength)
            {
                vector = SafeNormalize(vector);
                vector *= minLength;
            }
            return vector;
        }

        public static int Clamp(int value, int min, int max)
        {
            // min is tested first, so when min exceeds max, values below min return min and every
            // other value returns max.
            if (value < min)
            {
                return min;
            }
            if (value > max)
            {
                return max;
            }
            return value;
        }

        internal static float AngleClamp(float value, float center, float min, float max)
        {
            // Works in a frame centered on center: value and both limits are shifted by -center,
            // wrapped into [-π, π], clamped, and shifted back. E.g. center 3.0 with limits 2.5 and
            // 3.5 sees value -3.0 as +0.283, which stays inside and returns as ≈ 3.283, the same
            // direction as -3.0. The result is not re-wrapped.
            center = TrimAngle(center);
            value = TrimAngle(value - center);
            min = TrimAngle(min - center);
            max = TrimAngle(max - center);
            return MathHelper.Clamp(value, min, max) + center;
        }

        internal static bool AngleIsWithinArc(float value, float arcCenter, float arcMin, float arcMax)
        {
            // Uses the same centered frame, but Abs forces arcMin onto the negative side and
            // arcMax onto the positive side. For example, center 0 with min 0.5 and max 1 is
            // tested as -0.5..1.
            arcCenter = TrimAngle(arcCenter);
            value = TrimAngle(value - arcCenter);
            arcMin = -Math.Abs(TrimAngle(arcMin - arcCenter));
            arcMax = Math.Abs(TrimAngle(arcMax - arcCenter));
            return (value >= arcMin && value <= arcMax);
        }

        #endregion

        #region Vector Math Safties

        public static Vector2 SafeNormalize(Vector2 value)
        {
            // Zero-length input returns (0, -1), straight up in GetAngle's convention, instead of
            // a NaN vector; a NaN input also fails this test and returns (0, -1).
            if (value.LengthSquared() > 0)
            {
                // value is a copy of the caller's struct, so Normalize changes only this local.
                value.Normalize();

                return value;
            }
            return -Vector2.UnitY;
        }

        public static Vector2 StrictNormalize(Vector2 value)
        {
            if (value.LengthSquared() > 0)
            {
                value.Normalize();

                return value;
            }
            // Unlike SafeNormalize, zero input throws instead of substituting a direction.
            throw new Exception("You have a bad normalization here");
        }

        #endregion

        #region Interface Math


        internal static bool IsVowel(char c)
        {
            // Counts the digits '8' and '0' as vowels along with a, e, i, o and u in both cases;
            // 'y' is not included.
            return (c == 'a' || c == 'A' || c == 'e' || c == 'E' || c == 'i' || c == 'I' || c == 'o' || c == 'O' || c == 'u' || c == 'U' || c == '8' || c == '0');
        }

        internal static bool IsOnScreen(Vector2 screenPos)
        {
            // All edges are inclusive, so a point at exactly (ScreenW, ScreenH), one past the last
            // pixel, counts as on screen.
            return (screenPos.X >= 0f && screenPos.Y >= 0f && screenPos.X <= Utility.ScreenW && screenPos.Y <= Utility.ScreenH);
        }
        internal static bool IsOnScreen(Vector2 screenPos, float margin)
        {
            // margin widens the accepted area on every side; a negative margin narrows it.
            return (screenPos.X >= -margin && screenPos.Y >= -margin && screenPos.X <= Utility.ScreenW + margin && screenPos.Y <= Utility.ScreenH + margin);
        }

        #endregion

        #region Safety
        internal static void Nan(float value)
        {
            // Throws a plain Exception, so catch blocks cannot tell this check apart from other
            // failures by exception type.
            if (float.IsNaN(value))
            {
                throw new Exception("Hey check this out. You got NAN!");
            }
        }
        internal static void Nan(Vector2 value)
        {
            // Each component is checked, and a NaN in either one throws.
            if (float.IsNaN(value.X) || float.IsNaN(value.Y))
            {
                throw new Exception("Hey check this out. You got NAN!");
            }
        }
        internal static void NanOrZero(float value)
        {
            if (float.IsNaN(value))
            {
                throw new Exception("Hey check this out. You got NAN!");
            }
            // The comparison with zero is exact, so a tiny non-zero value such as 1e-30 passes.
            if (value == 0)
            {
                throw new Exception("Hey check this out. You got ZERO!");
            }
        }

        internal static void NanOrInf(float value)
        {
            // NaN is tested first, so a NaN reports as NaN; after it, positive and negative
            // infinity throw.
            if (float.IsNaN(value))
            {
                throw new Exception("Hey check this out. You got NAN!");
            }
            if (float.IsPositiveInfinity(value) || float.IsNegativeInfinity(value))
            {
                throw new Exception("Hey check this out. You got INFINITY!");
            }
        }

        internal static void NearOrigin(Vector2 position, float radius)
        {
            // The comparison is strict, so a position exactly radius from the origin passes.
            if (position.Length() < radius)
            {
                throw new Exception("Something was really close to the origin.");
            }
        }

        internal static void LOL()
        {
            // Writes a fixed marker line to the console.
            System.Console.WriteLine("LOL");
        }

        #endregion

        #region Keystroke Functions

        internal static int PyramidCount(int rows)
        {
            // Triangular number: 4 rows give 4·5/2 = 10. The product is formed before halving, so
            // it exceeds int range from 46,341 rows on.
            return (rows * (rows + 1)) / 2;
        }

        internal static int PyramidMaxRows(int count)
        {
            // Inverse of PyramidCount, floored: the largest r with r(r+1)/2 ≤ count. E.g. count 10
            // gives 4, count 14 gives 4, and count 15 gives 5.
            return (int)(.5 * (Math.Sqrt(8.0 * count + 1) - 1));
        }

        internal static int PyramidMaxCols(int count)
        {
            // The same inverse rounded up: the fewest rows whose triangle holds count, e.g. count
            // 10 gives 4 and count 11 gives 5.
            return (int)(Math.Ceiling(.5 * (Math.Sqrt(8.0 * count + 1) - 1)));
        }

        internal static bool IsNoDownKeysAtAll(KeyboardState keyboardState, MouseState mouseState)
        {
            // True only when no keyboard key (Keys.None excluded) and no mouse button is down; the
            // gamepad is not consulted here.
            if (Utility.GetPressedKeys(keyboardState).Count == 0 && BririniaMouse.GetPressedMouseButtons(mouseState).Length == 0)
            {
                return true;
            }
            return false;
        }

        internal static bool IsNoInputsAtAll(KeyboardState keyboardState, MouseState mouseState, BririniaPadState bririniaPadState)
        {
            if (Utility.GetPressedKeys(keyboardState).Count == 0 && bririniaPadState.GetPressedButtons().Length == 0 && BririniaMouse.GetPressedMouseButtons(mouseState).Length == 0)
            {
                // Besides GetPressedButtons, every Buttons value is also probed with IsButtonDown,
                // so a button reported by either method counts as input.
                foreach (Buttons button in Enum.GetValues(typeof(Buttons)))
                {
                    if (bririniaPadState.IsButtonDown(button))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        internal static List<Keys> GetPressedKeys(KeyboardState keyboardState)
        {
            Keys[] keyArray = keyboardState.GetPressedKeys();
            List<Keys> pressedList = new List<Keys>();
            // Walks the array backwards, so the list is in the reverse of KeyboardState's order. A
            // new list is returned on each call.
            for (int i = keyArray.Length - 1; i >= 0; i--)
            {
                if (keyArray[i] != Keys.None)
                {
                    pressedList.Add(keyArray[i]);
                }
            }
            return pressedList;
        }

        internal static string ListPressed(KeyboardState keyboardState, MouseState mouseState, BririniaPadState bririniaPadState)
        {
            // Output order: keys, then pad buttons tagged "(gamepad)", then mouse buttons, then
            // pad buttons found by IsButtonDown. Each entry ends in "; ".
            StringBuilder sb = new StringBuilder();
            foreach (Keys key in GetPressedKeys(keyboardState))
            {
                sb.Append(key.ToString() + "(key); ");
            }
            foreach (Buttons gamepadButton in bririniaPadState.GetPressedButtons())
            {
                sb.Append(gamepadButton.ToString() + "(gamepad); ");
            }
            foreach (MouseButtons button in BririniaMouse.GetPressedMouseButtons(mouseState))
            {
                sb.Append(button.ToString() + "(mouse); ");
            }
            // This pass lists buttons found by IsButtonDown without a tag, in addition to the
            // tagged list above, so the same button can appear in both.
            foreach (Buttons button in Enum.GetValues(typeof(Buttons)))
            {
                if (bririniaPadState.IsButtonDown(button))
                {
                    sb.Append(button.ToString() + "; ");
                }
            }
            return sb.ToString();
        }

        internal static void KeyToChar(Keys key, bool shift, bool capslock, out bool isValidChar, out char outChar)
        {
            // shiftCaps is an exclusive or: Shift alone or Caps Lock alone gives capitals, and
            // both or neither give lower case. Caps Lock affects only letters; digits and
            // punctuation follow Shift alone.
            bool shiftCaps = (shift || capslock) && !(shift && capslock);
            switch (key)
            {
                // Each letter case sets the lower-case character and upper-cases it when shiftCaps
                // holds.
                case Keys.A:
                    outChar = 'a';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.B:
                    outChar = 'b';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.C:
                    outChar = 'c';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.D:
                    outChar = 'd';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.E:
                    outChar = 'e';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.F:
                    outChar = 'f';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.G:
                    outChar = 'g';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.H:
                    outChar = 'h';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.I:
                    outChar = 'i';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.J:
                    outChar = 'j';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.K:
                    outChar = 'k';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.L:
                    outChar = 'l';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.M:
                    outChar = 'm';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.N:
                    outChar = 'n';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.O:
                    outChar = 'o';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.P:
                    outChar = 'p';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.Q:
                    outChar = 'q';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.R:
                    outChar = 'r';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.S:
                    outChar = 's';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.T:
                    outChar = 't';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.U:
                    outChar = 'u';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.V:
                    outChar = 'v';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.W:
                    outChar = 'w';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.X:
                    outChar = 'x';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.Y:
                    outChar = 'y';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                case Keys.Z:
                    outChar = 'z';
                    isValidChar = true;
                    if (shiftCaps)
                    {
                        outChar = char.ToUpper(outChar);
                    }
                    return;
                // The digit row uses the US-layout shift map, e.g. Shift+2 gives '@' and Shift+6
                // gives '^'.
                case Keys.D0:
                    if (shift)
                    {
                        outChar = ')';
                    }
                    else
                    {
                        outChar = '0';
                    }
                    isValidChar = true;
                    return;
                case Keys.D1:
                    if (shift)
                    {
                        outChar = '!';
                    }
                    else
                    {
                        outChar = '1';
                    }
                    isValidChar = true;
                    return;
                case Keys.D2:
                    if (shift)
                    {
                        outChar = '@';
                    }
                    else
                    {
                        outChar = '2';
                    }
                    isValidChar = true;
                    return;
                case Keys.D3:
                    if (shift)
                    {
                        outChar = '#';
                    }
                    else
                    {
                        outChar = '3';
                    }
                    isValidChar = true;
                    return;
                case Keys.D4:
                    if (shift)
                    {
                        outChar = '$';
                    }
                    else
                    {
                        outChar = '4';
                    }
                    isValidChar = true;
                    return;
                case Keys.D5:
                    if (shift)
                    {
                        outChar = '%';
                    }
                    else
                    {
                        outChar = '5';
                    }
                    isValidChar = true;
                    return;
                case Keys.D6:
                    if (shift)
                    {
                        outChar = '^';
                    }
                    else
                    {
                        outChar = '6';
                    }
                    isValidChar = true;
                    return;
                case Keys.D7:
                    if (shift)
                    {
                        outChar = '&';
                    }
                    else
                    {
                        outChar = '7';
                    }
                    isValidChar = true;
                    return;
                case Keys.D8:
                    if (shift)
                    {
                        outChar = '*';
                    }
                    else
                    {
                        outChar = '8';
                    }
                    isValidChar = true;
                    return;
                case Keys.D9:
                    if (shift)
                    {
                        outChar = '(';
                    }
                    else
                    {
                        outChar = '9';
                    }
                    isValidChar = true;
                    return;
                case Keys.Space:
                    outChar = ' ';
                    isValidChar = true;
                    return;
                // Punctuation keys follow the same Shift-only rule, e.g. OemQuotes gives '\'' and,
                // with Shift, '"'.
                case Keys.OemTilde:
                    if (shift)
                    {
                        outChar = '~';
                    }
                    else
                    {
                        outChar = '`';
                    }
                    isValidChar = true;
                    return;
                case Keys.OemMinus:
                    if (shift)
                    {
                        outChar = '_';
                    }
                    else
                    {
                        outChar = '-';
                    }
                    isValidChar = true;
                    return;
                case Keys.OemPipe:
                    if (shift)
                    {
                        outChar = '|';
                    }
                    else
                    {
                        outChar = '\\';
                    }
                    isValidChar = true;
                    return;
                case Keys.OemPlus:
                    if (shift)
                    {
                        outChar = '+';
                    }
                    else
                    {
                        outChar = '=';
                    }
                    isValidChar = true;
                    return;
                case Keys.OemOpenBrackets:
                    if (shift)
                    {
                        outChar = '{';
                    }
                    else
                    {
                        outChar = '[';
                    }
                    isValidChar = true;
                    return;
                case Keys.OemCloseBrackets:
                    if (shift)
                    {
                        outChar = '}';
                    }
                    else
                    {
                        outChar = ']';
                    }
                    isValidChar = true;
                    return;
                case Keys.OemSemicolon:
                    if (shift)
                    {
                        outChar = ':';
                    }
                    else
                    {
                        outChar = ';';
                    }
                    isValidChar = true;
                    return;
                case Keys.OemQuotes:
                    if (shift)
                    {
                        outChar = '\"';
                    }
                    else
                    {
                        outChar = '\'';
                    }
                    isValidChar = true;
                    return;
                case Keys.OemComma:
                    if (shift)
                    {
                        outChar = '<';
                    }
                    else
                    {
                        outChar = ',';
                    }
                    isValidChar = true;
                    return;
                case Keys.OemPeriod:
                    if (shift)
                    {
                        outChar = '>';
                    }
                    else
                    {
                        outChar = '.';
                    }
                    isValidChar = true;
                    return;
                case Keys.OemQuestion:
                    if (shift)
                    {
                        outChar = '?';
                    }
                    else
                    {
                        outChar = '/';
                    }
                    isValidChar = true;
                    return;
                // Keypad operators and digits ignore both Shift and Caps Lock.
                case Keys.Divide:
                    outChar = '/';
                    isValidChar = true;
                    return;
                case Keys.Multiply:
                    outChar = '*';
                    isValidChar = true;
                    return;
                case Keys.Subtract:
                    outChar = '-';
                    isValidChar = true;
                    return;
                case Keys.Add:
                    outChar = '+';
                    isValidChar = true;
                    return;
                case Keys.Decimal:
                    outChar = '.';
                    isValidChar = true;
                    return;
                case Keys.NumPad1:
                    outChar = '1';
                    isValidChar = true;
                    return;
                case Keys.NumPad2:
                    outChar = '2';
                    isValidChar = true;
                    return;
                case Keys.NumPad3:
                    outChar = '3';
                    isValidChar = true;
                    return;
                case Keys.NumPad4:
                    outChar = '4';
                    isValidChar = true;
                    return;
                case Keys.NumPad5:
                    outChar = '5';
                    isValidChar = true;
                    return;
                case Keys.NumPad6:
                    outChar = '6';
                    isValidChar = true;
                    return;
                case Keys.NumPad7:
                    outChar = '7';
                    isValidChar = true;
                    return;
                case Keys.NumPad8:
                    outChar = '8';
                    isValidChar = true;
                    return;
                case Keys.NumPad9:
                    outChar = '9';
                    isValidChar = true;
                    return;
                case Keys.NumPad0:
                    outChar = '0';
                    isValidChar = true;
                    return;
                // Enter produces '\n' and counts as a valid character.
                case Keys.Enter:
                    outChar = '\n';
                    isValidChar = true;
                    return;
                // Any other key reports not valid. outChar is still assigned a space because C#
                // requires out parameters to be set on every path.
                default:
                    outChar = ' ';
                    isValidChar = false;
                    return;
            }
        }

        internal static string TrimToMaxLines(string text, int maxLines)
        {
            // Counts characters up to, but not including, the newline that would begin line
            // maxLines + 1. E.g. "a\nb\nc" with maxLines 2 returns "a\nb".
            int numChars = 0;
            int lines = 1;
            foreach (char c in text)
            {
                if (c == '\n')
                {
                    lines++;
                    if (lines > maxLines)
                    {
                        break;
                    }
                }
                numChars++;
            }
            return text.Substring(0, numChars);
        }

        internal static int CountLines(string text)
        {
            // Empty text counts as zero lines. Otherwise the count is newlines plus one, so "a\n"
            // counts 2.
            if (text == String.Empty)
            {
                return 0;
            }
            int numChars = 0;
            int lines = 1;
            foreach (char c in text)
            {
                if (c == '\n')
                {
                    lines++;
                }
                numChars++;
            }
            return lines;
        }

        internal static Vector2 GetCharacterPosition(SpriteFont font, string text, int characterPos, List<int> ignoreChars)
        {
            // Walks the text up to characterPos, advancing X by each character's measured width.
            // On '\n' it resets X and moves down one line step, the height of "H" less 9.
            Vector2 currentPos = Vector2.Zero;
            float quadSize = font.MeasureString("H").Y - 9;
            for (int x = 0; x < characterPos && x < text.Length; x++)
            {
                // An index listed in ignoreChars raises the limit by one, so that character still
                // advances the position but is not counted toward characterPos.
                if (ignoreChars.Contains(x))
                {
                    characterPos++;
                }
                if (text[x] == '\n')
                {
                    currentPos = new Vector2(0, currentPos.Y + quadSize);
                }
                else
                {
                    currentPos = new Vector2(currentPos.X + font.MeasureString(text[x].ToString()).X, currentPos.Y);
                }
            }
            return currentPos;
        }

        #endregion

        #region Image Handling

        internal static Color AverageColor(Texture2D texture)
        {
            // No pixels can be read when headless, so white is returned.
            if (GimbalGameManager.Headless)
            {
                return Color.White;
            }
            Color[] data = Utility.GetTextureData(texture);
            float red = 0f;
            float green = 0f;
            float blue = 0f;
            foreach (Color color in data)
            {
                red += (float)(color.R) / 255f;
                green += (float)(color.G) / 255f;
                blue += (float)(color.B) / 255f;
            }
            // Averages RGB in 0..1 floats and ignores alpha, so fully transparent pixels still
            // contribute their stored RGB. The returned color is opaque.
            red /= data.Length;
            green /= data.Length;
            blue /= data.Length;
            return new Color(red, green, blue);
        }

        internal static float GetBrightness(Color color)
        {
            // Unweighted mean of the three channels in 0..1, e.g. pure red gives 1/3.
            return ((float)color.R + (float)color.G + (float)color.B) / (255f * 3f);
        }

        internal static float Projection(Vector2 vectorA, Vector2 ontoVectorB)
        {
            // Scalar projection: the signed length of vectorA along B's direction, independent of
            // B's length. E.g. (3, 4) onto (10, 0) gives 3. A zero B projects onto (0, -1).
            Vector2 safeVectorB = Utility.SafeNormalize(ontoVectorB);
            return Vector2.Dot(vectorA, safeVectorB);
        }

        #endregion

        #region Internet I/O
        internal static string SanitizeIP(string ipText)
        {
            // Validates a dotted IPv4 string without changing it: there must be exactly four
            // parts, each parsing as an int from 0 to 255, and anything else throws
            // FormatException.
            List<string> split = new List<string>(ipText.Split('.'));

            if (split.Count != 4)
            {
                throw new FormatException();
            }
            int i;
            foreach (string str in split)
            {
                i = 0;
                try
                {
                    // int.Parse with default settings accepts surrounding whitespace and a leading
                    // sign, so parts like " 7" or "+7" pass; the original text is returned as
                    // typed.
                    i = int.Parse(str);
                }
                catch (Exception)
                {
                    throw new FormatException();
                }
                if (i < 0 || i > 255)
                {
                    throw new FormatException();
                }
            }
            return ipText;
        }

        public static byte[] HexToBytes(string hex)
        {
            int numChars = hex.Length;
            byte[] bytes = new byte[numChars / 2];
            // Two hex digits make one byte, e.g. "0AFF" gives {0x0A, 0xFF}, in either letter case.
            // An odd-length string throws when Substring reaches the lone final digit.
            for (int i = 0; i < numChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }

            return bytes;
        }

        public static string BytesToHex(byte[] bytes)
        {
            // BitConverter produces upper-case pairs separated by '-', such as "0A-FF"; removing
            // the dashes gives "0AFF", the form HexToBytes reads.
            return BitConverter.ToString(bytes).Replace("-", String.Empty);
        }

        #endregion

        #region Encrypt/Decrypt

        //Salt must be 8 or more bytes.
        private static byte[] CryptoSalt = Encoding.ASCII.GetBytes("SALT-PLACEHOLDER");

        public static byte[] EncryptRC2(byte[] data, string sharedSecret)
        {
            RC2CryptoServiceProvider rC2CSP = null;
            try
            {
                // The ASCII bytes of sharedSecret are used directly as the key, so its length must
                // be one RC2 accepts. ASCII encoding turns non-ASCII characters into '?'.
                byte[] keyBytes = Encoding.ASCII.GetBytes(sharedSecret);
                // Both RC2 methods take the IV from CryptoSalt, so the output carries no IV and
                // decryption depends on the same salt bytes.
                byte[] ivBytes = CryptoSalt;
                rC2CSP = new RC2CryptoServiceProvider();
                ICryptoTransform encryptor = rC2CSP.CreateEncryptor(keyBytes, ivBytes);
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    // Disposing the CryptoStream before ToArray flushes the final padded block
                    // into msEncrypt; reading the memory stream earlier would miss that block.
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(data, 0, data.Length);
                    }
                    return msEncrypt.ToArray();
                }
            }
            finally
            {
                if (rC2CSP != null)
                {
                    // Clear releases the provider whether encryption succeeded or threw.
                    rC2CSP.Clear();
                }
            }
        }

        public static byte[] DecryptRC2(byte[] cipherText, string sharedSecret)
        {
            RC2CryptoServiceProvider rC2CSP = null;
            byte[] data = null;
            try 
            {
                byte[] keyBytes = Encoding.ASCII.GetBytes(sharedSecret);
                byte[] ivBytes = CryptoSalt;
                rC2CSP = new RC2CryptoServiceProvider();
                ICryptoTransform decryptor = rC2CSP.CreateDecryptor(keyBytes, ivBytes);
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (MemoryStream msData = new MemoryStream())
                        {
                            // CopyTo drains the decrypting stream, which removes the padding once
                            // the end is reached.
                            csDecrypt.CopyTo(msData);
                            data = msData.ToArray();
                        }
                    }
                }
            }
            finally
            {
                if (rC2CSP != null)
                {
                    rC2CSP.Clear();
                }
            }
            return data;
        }

        public static byte[] EncryptAES(byte[] data, string sharedSecret)
        {
            RijndaelManaged rMCSP = null;
            try
            {
               // Rfc2898DeriveBytes stretches the secret with CryptoSalt. The first KeySize/8
               // bytes become the key and the next BlockSize/8 bytes the IV; with
               // RijndaelManaged's defaults that is 32 and 16 bytes.
               Rfc2898DeriveBytes rDB = new Rfc2898DeriveBytes(sharedSecret, CryptoSalt);
               rMCSP = new RijndaelManaged();
               // GetBytes continues one derived stream, so the key has to be taken before the IV
               // here and in every decryptor that must reproduce the pair.
               rMCSP.Key = rDB.GetBytes(rMCSP.KeySize / 8);
               rMCSP.IV = rDB.GetBytes(rMCSP.BlockSize / 8);
               ICryptoTransform encryptor = rMCSP.CreateEncryptor(rMCSP.Key, rMCSP.IV);
               using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(data, 0, data.Length);
                    }
                    return msEncrypt.ToArray();
                }
            }
            finally
            {
                if (rMCSP != null)
                {
                    rMCSP.Clear();
                }
            }
        }

        public static byte[] DecryptAES(byte[] cipherText, string sharedSecret)
        {
            RijndaelManaged rMCSP = null;
            byte[] data = null;
            try
            {
               // Derives the key and then the IV exactly as EncryptAES does, so a matching secret
               // reproduces both.
               Rfc2898DeriveBytes rDB = new Rfc2898DeriveBytes(sharedSecret, CryptoSalt);
               rMCSP = new RijndaelManaged();
               rMCSP.Key = rDB.GetBytes(rMCSP.KeySize / 8);
               rMCSP.IV = rDB.GetBytes(rMCSP.BlockSize / 8);
               ICryptoTransform decryptor = rMCSP.CreateDecryptor(rMCSP.Key, rMCSP.IV);
               using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (MemoryStream msData = new MemoryStream())
                            {
                                csDecrypt.CopyTo(msData);
                                data = msData.ToArray();
                            }
                        }
                    }
            }
            finally
            {
                if (rMCSP != null)
                {
                    rMCSP.Clear();
                }
            }
            return data;
        }

        public static string EncryptStringAES (string plainText, string sharedSecret){
            string outStr = null;                       // Encrypted string to return
            RijndaelManaged aesAlg = null;              // RijndaelManaged object used to encrypt the data.

            try
            {
                // generate the key from the shared secret and the salt
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, CryptoSalt);

                // Create a RijndaelManaged object
                aesAlg = new RijndaelManaged();
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // StreamWriter encodes UTF-8 by default. Disposing the writer and then the
                        // CryptoStream flushes the text and the final block before ToArray.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            // Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                    }
                    // The ciphertext is returned as upper-case hex through BytesToHex, which
                    // doubles its length, e.g. 16 bytes become 32 characters.
                    outStr = Utility.BytesToHex(msEncrypt.ToArray());
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                {
                    aesAlg.Clear();
                }
            }
            // Return the encrypted bytes from the memory stream.
            return outStr;
        }

        public static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            // Declare the RijndaelManaged object used to decrypt the data.
            RijndaelManaged aesAlg = null;

            // Declare the string used to hold the decrypted text.
            string plaintext = null;

            try
            {
                // Generate the key from the shared secret and the salt
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, CryptoSalt);

                // Create a RijndaelManaged object
                // with the specified key and IV. 
                aesAlg = new RijndaelManaged();
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);
                
    
                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                
                // Create the streams used for decryption.
                byte[] cipherBytes = Utility.HexToBytes(cipherText);
                // The hex text is turned back into bytes first, so the input must be the
                // even-length hex written by EncryptStringAES.
                using (MemoryStream msDecrypt = new MemoryStream(cipherBytes))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // StreamReader reads UTF-8 unless it finds a byte-order mark, matching the
                        // writer's default encoding.
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            finally
            {
                if (aesAlg != null)
                {
                    aesAlg.Clear();
                }
            }

            return plaintext;
        }

        #endregion

        #region Disk I/O

        internal static MemoryStream ReadEntireStreamIntoMemory(FileStream fileStream)
        {
            MemoryStream memoryStream = new MemoryStream();
            // SetLength sizes the internal buffer, so GetBuffer returns an array the file can be
            // read into directly. The memory stream's position stays at 0, ready for reading.
            memoryStream.SetLength(fileStream.Length);
            fileStream.Read(memoryStream.GetBuffer(), 0, (int)fileStream.Length);
            memoryStream.Flush();
            // The caller's FileStream is closed here, while the returned MemoryStream is left for
            // the caller to dispose.
            fileStream.Close();
            return memoryStream;
        }

        internal static byte[] ReadBytesFromFile(string filePath)
        {
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                int length = (int)fs.Length;
                byte[] data = new byte[length];
                int bytesReadThisTime;
                int totalBytesRead = 0;
                // Loops because Read may return fewer bytes than requested. It stops when Read
                // returns 0, at end of file or once no bytes remain to fill.
                while ((bytesReadThisTime = fs.Read(data, totalBytesRead, length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesReadThisTime;
                }
                return data;
            }
        }

        internal static void WriteBytesToFile(string filePath, byte[] data)
        {
            // FileMode.Create replaces an existing file, truncating it first.
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                fs.Write(data, 0, data.Length);
            }
        }

        #endregion

        #region GZip functions
        public static byte[] Compress(byte[] inBytes)
        {
            byte[] output;
            using (MemoryStream outData = new MemoryStream())
            {
                using (Stream zipStream = new GZipStream(outData, CompressionMode.Compress))
                {
                    // Closing the GZipStream writes the compressed trailer into outData.
                    // MemoryStream.ToArray still works after the GZipStream has closed outData.
                    zipStream.Write(inBytes, 0, inBytes.Length);
                    zipStream.Close();
                }
                output = outData.ToArray();
                outData.Close();
            }
            return output;
        }

        public static byte[] Decompress(byte[] inBytes)
        {
            byte[] output;
            using (MemoryStream outData = new MemoryStream())
            {
                using (Stream inFile = new MemoryStream(inBytes))
                {
                    using (Stream unzipStream = new GZipStream(inFile, CompressionMode.Decompress))
                    {
                        // Reads in 16-byte chunks until Read returns 0, which marks the end of the
                        // decompressed data.
                        byte[] buffer = new byte[16];
                        int len = unzipStream.Read(buffer, 0, buffer.Length);
                        while (len != 0)
                        {
                            outData.Write(buffer, 0, len);
                            len = unzipStream.Read(buffer, 0, buffer.Length);
                        }
                        output = outData.ToArray();
                        unzipStream.Close();
                    }
                    inFile.Close();
                }
                outData.Close();
            }
            return output;
        }

        #endregion

        #region Strings & Bytes

        public static string StringEncodeBytesHex(byte[] inBytes)
        {
            StringBuilder s = new StringBuilder();
            for (int i = 0; i < inBytes.Length; i++)
            {
                // Same upper-case, unseparated hex as BytesToHex, e.g. {10, 255} gives "0AFF".
                s.Append((inBytes[i].ToString("X2")));
            }
            return s.ToString();
        }

        public static byte[] StringDecodeBytesHex(string inString)
        {
            // Allocates Length/2 bytes, so a trailing odd digit is ignored rather than causing an
            // error, unlike HexToBytes.
            byte[] ba = new byte[inString.Length / 2];
            for (int i = 0; i < ba.Length; i++)
            {
                ba[i] = Convert.ToByte(inString.Substring(i * 2, 2), 16);
            }
            return ba;
        }


        public static string StringEncodeBytes64(byte[] inBytes)
        {
            // InsertLineBreaks wraps the output every 76 characters; FromBase64String ignores that
            // whitespace, so the pair round-trips.
            return Convert.ToBase64String(inBytes, Base64FormattingOptions.InsertLineBreaks);
        }

        public static byte[] StringDecodeBytes64(string inString)
        {
            return Convert.FromBase64String(inString);
        }

        #endregion

        #region Centering Textures

        public static Vector2 TextureCenter(Texture2D texture)
        {
            // Integer division happens first, so a texture 33 pixels wide gives X = 16.
            return new Vector2(texture.Width / 2, texture.Height / 2);
        }

        #endregion

        #region Fonts & String

        public static string TrimToWindow(SpriteFont font, string text, int width)
        {
            // Greedy word wrap on single spaces. Words are appended to line while line plus the
            // word fits; when not, line is moved into answer followed by '\n'. A word wider than
            // width on its own is cut into pieces by character widths.
            string line = string.Empty;
            string answer = string.Empty;
            char[] seperators = { ' ' };
            string[] split = text.Split(seperators);
            foreach (string s in split)
            {
                // Measures line + s, where line already ends in a space. The raw word is used here
                // even when it will be broken below.
                if (font.MeasureString(line + s).X > width)
                {
                    answer += line;
                    // No newline is added while answer is still empty, so a first word that
                    // overflows on its own produces no leading blank line.
                    if (!string.IsNullOrEmpty(answer))
                        answer += '\n';
                    line = string.Empty;
                }
                string word = string.Empty;
                if (font.MeasureString(s).X > width)
                {
                    StringBuilder newWord = new StringBuilder();
                    StringBuilder toModify = new StringBuilder(s);
                    // Each pass cuts off one width's worth of characters. j < 100 caps the number
                    // of passes, and whatever is left after the cap stays unbroken.
                    for (int j = 0; font.MeasureString(toModify.ToString()).X > width && j < 100; j++)
                    {
                        float x = 0;
                        while (toModify.Length > 0)
                        {
                            // Copies characters into newWord until their summed width passes
                            // width, then inserts a newline; the rest stay in toModify for the
                            // next pass.
                            float charSize = font.MeasureString("" + toModify[0]).X;
                            x += charSize;
                            if (x > width)
                            {
                                newWord.Append('\n');
                                break;
                            }
                            newWord.Append(toModify[0]);

                            toModify.Remove(0, 1);

                        }

                    }

                    // The final remainder, which fits, is appended after the loop.
                    newWord.Append(toModify);
                    word = newWord.ToString();
                }
                else
                {
                    word = s;
                }
                // Every word, the last included, is followed by a space, so the result ends in '
                // '.
                line += word + ' ';
            }
            answer += line;
            return answer;
        }

        public static List<string> SimpleChopToWindow(SpriteFont font, string text, int width)
        {
            List<string> answer = new List<string>();
            StringBuilder currentLine = new StringBuilder();
            int charWidths = 0;
            for(int i = 0; i < text.Length; i++)
            {
                // Sums per-character widths truncated to int. When the running sum passes width,
                // the current line is emitted and the overflowing character starts the next line.
                charWidths += (int)(font.MeasureString(text[i].ToString()).X);
                if (charWidths > width)
                {
                    answer.Add(currentLine.ToString());
                    currentLine.Remove(0, currentLine.Length);
                    charWidths = 0;
                }
                currentLine.Append(text[i]);
            }
            // A non-empty remainder becomes the last line; empty text gives an empty list.
            if (currentLine.Length > 0)
            {
                answer.Add(currentLine.ToString());
            }
            return answer;
        }

        #endregion

        #region Texture Functions

        internal static Texture2D GenerateWhiteImage(Texture2D texture2D)
        {
            if (GimbalGameManager.Headless)
            {
                return null;
            }
            int h = texture2D.Height;
            int w = texture2D.Width;
            Color[] data = GetTextureData(texture2D);
            Color[] answer = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int i = x + (y * w);

                    // Keeps only the shape: RGB becomes white and alpha becomes 255·√(a/255),
                    // which raises partial alpha. E.g. 64 becomes 127, while 0 and 255 stay the
                    // same.
                    float alphaFraction = (float)data[i].A / 255f;
                    float squareAlpha = (float)Math.Sqrt(alphaFraction);
                    byte newA = (byte)(squareAlpha * 255);
                    answer[i] = new Color(255, 255, 255, newA);
                }
            }
            return (LoadTexture(answer, w, h));
        }

        internal static Texture2D GenerateBWImage2(Texture2D texture2D)
        {
            int h = texture2D.Height;
            int w = texture2D.Width;
            Color[] data = GetTextureData(texture2D);
            Color[] answer = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int i = x + (y * w);

                    // Averages the channels, then applies Hermite(0, 0, 1, 0, t), the smoothstep
                    // 3t² − 2t³, which darkens darks and lightens lights. E.g. 0.25 becomes 0.156
                    // and 0.75 becomes 0.844; alpha is kept.
                    float brightFraction = (float)(data[i].R + data[i].G + data[i].B) / 3f / 255f;
                    float graph = (float)MathHelper.Hermite(0, 0, 1, 0, brightFraction);
                    byte newBright = (byte)(graph * 255);
                    answer[i] = new Color(newBright, newBright, newBright, data[i].A);
                }
            }
            return (LoadTexture(answer, w, h));
        }


        internal static Texture2D GenerateBWImage(Texture2D texture2D)
        {
            int h = texture2D.Height;
            int w = texture2D.Width;
            Color[] data = GetTextureData(texture2D);
            Color[] answer = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int i = x + (y * w);
                    // Same per-pixel math as GenerateBWImage2. In headless mode GetTextureData
                    // gives blank data and LoadTexture returns null.
                    Color old = data[i];
                    float brightFraction = (float)(old.R + old.G + old.B) / 3f / 255f;
                    float graph = (float)MathHelper.Hermite(0, 0, 1, 0, brightFraction);

                    byte newBright = (byte)(graph * 255);
                    Color newColor = new Color(newBright, newBright, newBright, old.A);
                    answer[i] = newColor;
                }
            }
            return (LoadTexture(answer, w, h));
        }
        #endregion Texture Functions

        #region Easing Code
        /// <summary>
        /// From 0 (returns 0) to 1 (returns 1)
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        internal static float FuncHermiteUp(float progress)
        {
            // Clamped smoothstep 3t² − 2t³: flat at both ends and 0.5 at t = 0.5.
            return (MathHelper.Hermite(0f, 0f, 1f, 0f, MathHelper.Clamp(progress, 0f, 1f)));
        }
        /// <summary>
        /// From 0 (returns 1) to 1 (returns 0)
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        internal static float FuncHermiteDown(float progress)
        {
            // Mirror of FuncHermiteUp, 1 − smoothstep, e.g. 0.25 gives 0.844.
            return (MathHelper.Hermite(1f, 0f, 0f, 0f, MathHelper.Clamp(progress, 0f, 1f)));
        }
        internal static float FuncHump(float progress)
        {
            // (1 − cos 2πt)/2: 0 at t = 0 and t = 1, a peak of 1 at 0.5, and 0.5 at 0.25. It is
            // not clamped, so the shape repeats every unit.
            return ((float)Math.Cos(progress * FullRotation) / (-2f) + 0.5f);
        }

        #endregion

        #region Transform Methods
        /// <summary>
        /// Rotates a vector by angle amt using positive collowckwise rotation
        /// </summary>
        /// <param name="vector"></param>
        /// <param name="amt"></param>
        /// <returns></returns>
        internal static Vector2 Rotate(this Vector2 vector, float amt)
        {
            // With screen Y pointing down, a positive amount turns clockwise on screen, e.g. (0,
            // -1) rotated by π/2 becomes (1, 0).
            return Vector2.Transform(vector, Matrix.CreateRotationZ(amt));
        }

        internal static Vector2 Rotate(Vector2 vector, Vector2 axis, float amt)
        {
            // Translates so that axis is the origin, rotates, then translates back.
            return Vector2.Transform(vector - axis, Matrix.CreateRotationZ(amt)) + axis;
        }

        internal static Vector2 Scale(Vector2 vector, Vector2 scaleOrigin, float amt)
        {
            // Moves vector toward or away from scaleOrigin by amt: 1 leaves it unchanged, 0
            // collapses it onto scaleOrigin, and 2 doubles its distance.
            return ((vector - scaleOrigin) * amt + scaleOrigin);
        }

        #endregion

        #region String Methods
        internal static string DodgeName(string starterName, List<string> avoidList)
        {
            bool changeMe = false;
            // The comparison ignores case; a name that matches nothing in avoidList is returned
            // unchanged.
            foreach (string name in avoidList)
            {
                if (string.Compare(starterName, name, true) == 0)
                {
                    changeMe = true;
                    break;
                }
            }
            if (!changeMe)
            {
                return starterName;
            }
            // A name without an existing " #n" suffix is numbered from 2.
            int num = 2;
            if (starterName.Contains("#"))
            {
                int digits = 0;
                int val = (num - 1);
                try
                {
                    // Tries to parse the last 1 to 4 characters as a number. A parse failure jumps
                    // to the catch, so digits counts the parses that succeeded and val keeps the
                    // last good number.
                    for (; digits < 4 && (digits < starterName.Length - 2); digits++)
                    {
                        val = int.Parse(starterName.Substring(starterName.Length - digits - 1));
                    }
                }
                catch (Exception)
                {
                }
                // Only " #" directly before those digits counts as an existing suffix. "Ship #3"
                // gives base "Ship" and next number 4, while "A#3" keeps its text and becomes "A#3
                // #2".
                if (string.Compare(starterName.Substring(starterName.Length - digits - 2, 2), " #") == 0)
                {
                    num = val + 1;
                    starterName = starterName.Remove(starterName.Length - digits - 2);
                }
            }
            string newName = starterName + " #" + num;
            // List.Contains compares case-sensitively. The number climbs until a name not in the
            // list is found.
            while (avoidList.Contains(newName))
            {
                num = num + 1;
                newName = starterName + " #" + num;
            }
            return newName;
        }

        internal static string FormatTimeForMinutes(TimeSpan t)
        {
            StringBuilder sb = new StringBuilder();

            // Shows hours:minutes once the span reaches an hour, otherwise minutes:seconds. E.g. 1
            // h 5 m gives "1:05" and 7 m 3 s gives "7:03". Only the Hours component is used, so
            // whole days are dropped.
            if (t.Hours > 0)
            {
                sb.Append(t.Hours.ToString());
                sb.Append(":");
                sb.Append(t.Minutes.ToString("00"));
            }
            else
            {
                sb.Append(t.Minutes.ToString());
                sb.Append(":");
                sb.Append(t.Seconds.ToString("00"));
            }
            return sb.ToString();
        }

        internal static string GetTimeStringForMinutes(float m)
        {
            // E.g. 2.5 minutes becomes a 150-second span, shown as "2:30".
            TimeSpan t = GetTimeSpanInMinutes(m);
            return FormatTimeForMinutes(t);
        }

        internal static string FormatTimeForSeconds(TimeSpan t)
        {
            StringBuilder sb = new StringBuilder();
            // Shows minutes:seconds from one minute up, otherwise seconds and hundredths separated
            // by a colon. E.g. 75 s gives "1:15" and a 4.25 s span gives "4:25"; hours are
            // dropped.
            if (t.Minutes > 0)
            {
                sb.Append(t.Minutes.ToString());
                sb.Append(":");
                sb.Append(t.Seconds.ToString("00"));
            }
            else
            {
                sb.Append(t.Seconds.ToString("0"));
                sb.Append(":");
                sb.Append((t.Milliseconds / 10).ToString("00"));
            }
            return sb.ToString();
        }

        internal static string GetTimeStringForSeconds(float s)
        {
            TimeSpan t = GetTimeSpanInSeconds(s);
            return FormatTimeForSeconds(t);
        }


        #endregion

        #region Call Stack

        internal static string GetStack()
        {
            StackTrace stackTrace = new StackTrace();
            StackFrame[] frames = stackTrace.GetFrames();
            StringBuilder sb = new StringBuilder();
            // Starts at frame 1 to leave GetStack itself out, then lists method names only,
            // innermost caller first.
            for (int i = 1; i < frames.Length; i++)
            {
                sb.AppendLine(frames[i].GetMethod().Name);
            }
            return sb.ToString();
        }

        #endregion

        #region Curves

        internal static float Curve_Parabola(float input)
        {
            return input * input;
        }

        internal static float Curve_Cube(float input)
        {
            return input * input * input;
        }

        internal static float Curve_BoostUp(this float input)
        {
            // Hermite(0, 1, 1, 0, t) equals −t³ + t² + t: it rises with slope 1 and levels off at
            // 1, so 0.5 gives 0.625, above the straight line.
            return MathHelper.Hermite(0f, 1f, 1f, 0f, input);
        }

        internal static float Curve_HermiteUp(float input)
        {
            // Unclamped form of FuncHermiteUp; inputs outside 0..1 follow the cubic.
            return MathHelper.Hermite(0f, 0f, 1f, 0f, input);
        }

        internal static float Curve_HermiteDown(float input)
        {
            // Unclamped form of FuncHermiteDown.
            return MathHelper.Hermite(1f, 0f, 0f, 0f, input);
        }

        internal static float Curve_RampUp(float input)
        {
            // Same curve as Curve_Parabola.
            return input * input;
        }

        internal static float Curve_RampDown(float input)
        {
            // 1 − t², e.g. 0.5 gives 0.75.
            return 1f - Curve_RampUp(input);
        }

        #endregion

        #region Parallax Tiling

        internal static void GetZone(float size, Vector2 centerInWorldCoords, float screenRadiusInWorldCoords, float layerZ, float camZ, out int colStart, out int colEnd, out int rowStart, out int rowEnd)
        {
            // Scales the screen radius by the layer's distance from the camera relative to z = 0:
            // radius·(layerZ − camZ)/(−camZ). With camZ = -10 and layerZ = 10, a radius of 100
            // becomes 200.
            float radius = screenRadiusInWorldCoords * (1f / -camZ) / (1f / (layerZ - camZ));
            Vector2 center = new Vector2(centerInWorldCoords.X / size, centerInWorldCoords.Y / size);
            radius /= size;
            // Converts to tile indices, truncating toward zero, and pads one tile on each side.
            // E.g. center 250 and radius 120 with size 100 give columns 0 to 4.
            colStart = (int)(center.X - radius) - 1;
            colEnd = (int)(center.X + radius) + 1;
            rowStart = (int)(center.Y - radius) - 1;
            rowEnd = (int)(center.Y + radius) + 1;
        }

        internal static List<Vector2> GetTilesForZone(int gridSize, Vector2 scrollOffset, Vector2 centerInWorldCoords, Vector2 screenCornerInWorldCoords, float layerZ, float camZ)
        {
            List<Vector2> tiles = new List<Vector2>();
            Vector2 center = centerInWorldCoords;
            // The radius is the distance from the view center to the screen corner, so the square
            // of tiles covers the whole screen at any aspect ratio.
            float radius = (centerInWorldCoords - screenCornerInWorldCoords).Length();
            radius *= 1f / -camZ / (1f / (layerZ - camZ));
            // scrollOffset is in tile units; it is removed here and added back per tile, so the
            // returned positions stay on the shifted grid.
            center = new Vector2(center.X / gridSize, center.Y / gridSize) - scrollOffset;
            radius /= gridSize;
            int colStart = (int)(center.X - radius) - 1;
            int colEnd = (int)(center.X + radius) + 1;
            int rowStart = (int)(center.Y - radius) - 1;
            int rowEnd = (int)(center.Y + radius) + 1;
            // The end bounds are exclusive, so columns colStart..colEnd − 1 and rows
            // rowStart..rowEnd − 1 are produced.
            for (int col = colStart; col < colEnd; col++)
            {
                for (int row = rowStart; row < rowEnd; row++)
                {
                    // Each entry is the world position of a tile's origin, one grid step apart.
                    tiles.Add(new Vector2((col + scrollOffset.X) * gridSize, (row + scrollOffset.Y) * gridSize));
                }
            }
            return tiles;
        }

        internal static List<Vector2> GetTilesForZone(Texture2D texture, float scale, Vector2 scrollOffset, Vector2 centerInWorldCoords, Vector2 screenCornerInWorldCoords, float layerZ, float camZ)
        {
            int size = 0;
            // The larger texture side, scaled and truncated, becomes the square tile size, e.g.
            // 256×128 at scale 1.5 gives 384.
            if (texture.Width >= texture.Height)
            {
                size = texture.Width;
            }
            else
            {
                size = texture.Height;
            }
            size = (int)(size * scale);
            return GetTilesForZone(size, scrollOffset, centerInWorldCoords, screenCornerInWorldCoords, layerZ, camZ);
        }

        #endregion

        #region Misc Values

        internal static string ToSimpleFraction(float value)
        {
            if (value < 1f)
            {
                return "1/" + (Math.Round(1f / value) + 1).ToString();
            }
            // Values of 1 or more round to a whole number with halves going to even, e.g. 2.5
            // gives "2".
            return Math.Round(value).ToString();
        }

        internal static float ReRange(float value, float rangeAStart, float rangeAEnd, float rangeBStart, float rangeBEnd)
        {
            float rangeA = rangeAEnd - rangeAStart;
            float rangeB = rangeBEnd - rangeBStart;
            // Maps value linearly from range A to range B and clamps to B. E.g. 5 in 0..10 mapped
            // to 100..200 gives 150, and 15 would give 250, clamped to 200.
            float progress = (value - rangeAStart) / rangeA;
            // A reversed B range clamps with its bounds swapped, so 3 mapped from 0..10 onto
            // 200..100 gives 170.
            if (rangeBStart < rangeBEnd)
            {
                return MathHelper.Clamp(progress * rangeB + rangeBStart, rangeBStart, rangeBEnd);
            }
            return MathHelper.Clamp(progress * rangeB + rangeBStart, rangeBEnd, rangeBStart);
        }

        internal static Color GetRainbowColor()
        {
            // Picks one of seven named colors by a random index; any other index falls back to
            // white.
            switch (Random.Next_i(0, 6))
            {
                case 0:
                    return Color.Red;
                case 1:
                    return Color.Orange;
                case 2:
                    return Color.Yellow;
                case 3:
                    return Color.Green;
                case 4:
                    return Color.Blue;
                case 5:
                    return Color.Indigo;
                case 6:
                    return Color.Violet;
                default:
                    return Color.White;
            }
        }

        internal static Vector2 GetRandomRay(float radius)
        {
            // Random length along +X, then a random rotation, the same construction as
            // GetRandomRadialVector.
            return Vector2.Transform(new Vector2(Random.Next_f(0f, radius), 0f), Matrix.CreateRotationZ(GetRandomAngle()));
        }

        #endregion

        #region Image Alteration

        internal static List<Vector2> GetBloomCluster(Vector2 inPos, ref int fuel, Vector2 momentum, float scale, float splitChance, int blooms)
        {
            List<Vector2> answer = new List<Vector2>();
            for (int i = 0; i < blooms; i++)
            {
                // Each branch gets an equal share of the current fuel in its own variable newFuel,
                // plus momentum turned by a random angle. The caller's fuel is not reduced here.
                int newFuel = fuel / blooms;
                answer.AddRange(GetPosCluster(inPos, ref newFuel, Utility.Rotate(momentum, GetRandomAngle()), scale, splitChance));
            }
            return answer;
        }

        internal static List<Vector2> GetPosCluster(Vector2 inPos, ref int fuel, Vector2 momentum, float scale, float splitChance)
        {
            List<Vector2> answer = new List<Vector2>();
            if (fuel > 0)
            {
                // Each step spends one fuel and adds one point, so a chain without splits yields
                // exactly fuel points. Recursion depth grows with fuel.
                fuel = fuel - 1;
                // Momentum gets a random nudge and a small turn of up to a tenth of a full turn in
                // one direction, then is capped at scale. The new point adds further jitter of up
                // to scale.
                momentum += GetRandomRadialVector(scale);
                momentum = Utility.Rotate(momentum, GetRandomAngle() / 10f);
                momentum = Utility.CapLength(momentum, scale);
                Vector2 z = inPos + momentum + GetRandomRadialVector(scale);
                answer.Add(z);
                // On a split, the remaining fuel is shared between two branches through
                // GetBloomCluster; otherwise the chain continues from z.
                if (Chance(splitChance))
                {
                    answer.AddRange(GetBloomCluster(z, ref fuel, momentum, scale, splitChance, 2));
                }
                else
                {
                    answer.AddRange(GetPosCluster(z, ref fuel, momentum, scale, splitChance));
                }
            }
            return answer;
        }

        internal static RectangleBounds GetBoundsFromTexture(Texture2D texture)
        {
            Color[] data = Utility.GetTextureData(texture);
            RectangleBounds boundingBox = new RectangleBounds();
            // Pixel coordinates are measured from the texture center, so the bounds are relative
            // to the sprite's middle.
            Vector2 center = new Vector2(texture.Width, texture.Height) / 2;
            for (int y = 0; y < texture.Height; y++)
            {
                for (int x = 0; x < texture.Width; x++)
                {
                    int i = x + (y * texture.Width);
                    Vector2 point = new Vector2(x, y) - center;
                    // Every pixel with non-zero alpha is passed to PushOut, starting from a
                    // default RectangleBounds.
                    if (data[i].A > 0)
                        boundingBox = boundingBox.PushOut(point);
                }
            }
            return boundingBox;
        }
        #endregion

        #region Normal Functions

        #region Angle -> Normal Conversions
        /// <summary>
        /// Top is 0, Bottom Right is Positive
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        internal static Vector2 AngleToNormalVector(float angle)
        {
            // Angle 0 gives (0, -1), straight up, and π/2 gives (1, 0), the inverse of GetAngle.
            return Utility.Rotate(new Vector2(0.0f, -1.0f), angle);
        }
        #endregion

        #region Physics
        /// <summary>
        /// A spinning object, and a location offset from the rotational axis, produces a velocity vector in the direction of rotation, with length = (angularVelocity * offset)
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="angularVelocity"></param>
        /// <returns></returns>
        internal static Vector2 GetSwingingVelocity(Vector2 offset, float angularVelocity)
        {
            // Crossing the offset (at z = 0) with (0, 0, -ω) gives ω·(-offset.Y, offset.X). E.g.
            // offset (0, -1) with ω = 2 gives (2, 0), clockwise on screen, with length ω·|offset|.
            Vector3 temp = new Vector3(offset, 0f);
            Vector3 temp2 = new Vector3(0f, 0f, -angularVelocity);
            Vector3 temp3 = Vector3.Cross(temp, temp2);
            return new Vector2(temp3.X, temp3.Y);
        }
        #endregion

        #region Mathematical Functions

        internal static bool ImageCheckForAlphaR1(Color[] inTextureData, int xA, int yA, int width, int height)
        {
            
            // Tests the four edge neighbours for A == 0. At the image border the clamped index
            // falls back on the pixel itself, so its own alpha is checked there instead.
            if (
                inTextureData[Utility.Clamp(xA + 1, 0, width - 1) + yA * width].A == 0 ||
                inTextureData[Utility.Clamp(xA - 1, 0, width - 1) + yA * width].A == 0 ||
                inTextureData[xA + Utility.Clamp(yA + 1, 0, height - 1) * width].A == 0 ||
                inTextureData[xA + Utility.Clamp(yA - 1, 0, height - 1) * width].A == 0
                )
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Byte Conversions and Normals
        /// <summary>
        /// Takes a float range from 0 to 1 and returns it as a byte
        /// </summary>
        /// <param name="amount"></param>
        /// <returns></returns>
        internal static byte RangeToByte(float amount)
        {
            // Clamps, then truncates, e.g. 0.5 gives 127 and 1.0 gives 255.
            return (byte)(MathHelper.Clamp(amount,0f,1f) * 255);
        }

        /// <summary>
        /// Returns a float 0-1 where 0 is 0 and 1f is 255
        /// </summary>
        /// <param name="amount"></param>
        /// <returns></returns>
        internal static float ByteToRange(byte rangeByte)
        {
            return ((float)rangeByte / 255f);
        }

        internal static byte AngleToByte(float angle)
        {
            // Quantizes a turn into 0..255 by truncation. ByteToAngle maps it back up to one step
            // (2π/255 ≈ 0.0246 rad) low, e.g. π becomes 127 and then ≈ 3.129.
            return RangeToByte(Utility.TrimAnglePositive(angle) / Utility.FullRotation);
        }

        internal static float ByteToAngle(byte angleByte)
        {
            return ByteToRange(angleByte) * Utility.FullRotation;
        }

        internal static byte NormalToByte(Vector2 normalVector)
        {
            // Composes GetAngle and AngleToByte; a zero vector encodes as 0, straight up.
            return AngleToByte(Utility.GetAngle(normalVector));
        }

        internal static Vector2 ByteToNormal(byte normalByte)
        {
            // Decodes to a unit vector using the same "up is 0" convention.
            return AngleToNormalVector(ByteToAngle(normalByte));
        }

        #endregion

        #region General Math

        internal static float Mod(float a, float b)
        {
            // C#'s % keeps the sign of the dividend, so negative results are shifted up by b, e.g.
            // Mod(-1, 4) = 3 and Mod(5, 4) = 1.
            float ret = a % b;
            if (ret < 0)
            {
                ret += b;
            }
            return ret;
        }

        internal static Vector2 VectorWrap(Vector2 a, float size)
        {
            // Wraps both components into 0..size with Mod.
            return new Vector2(Mod(a.X, size), Mod(a.Y, size));
        }

        internal static int Max(int a, int b)
        {
            if (a > b) return a;
            return b;
        }

        internal static float Max(float a, float b)
        {
            // A comparison with NaN is false, so NaN in either argument makes the result b.
            if (a > b) return a;
            return b;
        }

        internal static int Min(int a, int b)
        {
            if (a < b) return a;
            return b;
        }

        internal static float Min(float a, float b)
        {
            if (a < b) return a;
            return b;
        }

        internal static float Square(float a)
        {
            return a * a;
        }
        #endregion

        #region Time Span Methods

        internal static TimeSpan GetRandomTimeSpan(TimeSpan timeSpan)
        {
            // Uniform between zero and the given span, built through float seconds, so long spans
            // lose sub-second precision.
            return (GetTimeSpanInSeconds(Random.Next_f(0f, (float)timeSpan.TotalSeconds)));
        }

        #endregion

        #region Data Decomoposition

        internal static int IntParse(string s)
        {
            // Null or empty becomes 0. Other text goes to int.Parse, which follows the current
            // culture and throws on bad input.
            if (String.IsNullOrEmpty(s))
            {
                return 0;
            }
            else
            {
                return int.Parse(s);
            }
        }

        internal static float FloatParse(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return 0f;
            }
            else
            {
                // float.Parse follows the current culture, so a decimal separator such as '.' or
                // ',' is read according to the locale.
                return float.Parse(s);
            }
        }

        #endregion

        #region Debugging

        internal static void PrintVector(Vector2 vector)
        {
            // The "0" format rounds each component to a whole number.
            Console.WriteLine("( " + vector.X.ToString("0") + " , " + vector.Y.ToString("0") + " ,  )");
        }
        internal static void PrintVector(Vector3 vector)
        {
            Console.WriteLine("( " + vector.X.ToString("0") + " , " + vector.Y.ToString("0") + " , " + vector.Z.ToString("0") + " )");
        }
        internal static void SetTextureFiltering(SpriteBatch spriteBatch)
        {
        }

        #region System Specs
        private static string mCachedGPUName;
        private static string mCachedCPUName;
        internal static string GetGPUName()
        {
            // WMI is queried once and the first video controller's Description is cached. A
            // failure or an empty result caches "Unknown GPU", so the query is not repeated.
            if(mCachedGPUName == null)
            {
                try
                {
                    System.Management.ManagementObjectSearcher searcher =
                        new System.Management.ManagementObjectSearcher("root\\CIMV2",
                        "SELECT * FROM Win32_VideoController");

                    foreach (System.Management.ManagementObject queryObj in searcher.Get())
                    {
                        mCachedGPUName = queryObj["Description"].ToString();
                        // Only the first adapter in the results is used.
                        break;
                    }
                }
                catch (Exception)
                {
                    mCachedGPUName = "Unknown GPU";
                }
                if (mCachedGPUName == null)
                {
                    mCachedGPUName = "Unknown GPU";
                }
            }
            return mCachedGPUName;
        }

        internal static string GetCPUName()
        {
            // Same one-time WMI query and caching as GetGPUName, using the first processor's Name
            // and "Unknown CPU" as the fallback.
            if (mCachedCPUName == null)
            {
                try
                {
                    System.Management.ManagementObjectSearcher searcher =
                    new System.Management.ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_Processor");

                    foreach (System.Management.ManagementObject queryObj in searcher.Get())
                    {
                        mCachedCPUName = queryObj["Name"].ToString();
                        break;
                    }
                }
                catch (Exception)
                {
                    mCachedCPUName = "Unknown CPU";
                }
                if (mCachedCPUName == null)
                {
                    mCachedCPUName = "Unknown CPU";
                }
            }
            return mCachedCPUName;
        }
        #endregion

        internal static void PrintBiFieldArray(string arrayCodeName, Vector2[] field)
        {
            for (int i = 0; i < field.Length; i++)
            {
                // Emits one C# assignment per element. The "R" format with the invariant culture
                // prints floats that parse back to the same value, so the lines can be pasted as
                // source.
                Console.WriteLine(arrayCodeName + "[" + i + "] = new Vector2(" + field[i].X.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + "f, " + field[i].Y.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + "f);");
            }
        }
        #region Console UI Printfunctions

        internal static string PrintYesNo(bool value)
        {
            if (value)
            {
                return "Yes";
            }
            else
            {
                return "No";
            }
        }

        internal static string PrintPercent(float amount)
        {
            // Multiplies by 100 and rounds with the "0" format, e.g. 0.256 gives "26%".
            return ((amount) * 100).ToString("0") + "%";
        }

        internal static string PrintDate(DateTime dateTime)
        {
            // Dates more than 50 × 365 days in the past print as "Never", so DateTime.MinValue
            // shows that word; newer dates use the current culture's short date.
            if (dateTime.Add(new TimeSpan(50 * 365, 0, 0, 0)) < DateTime.Now)
            {
                return "Never";
            }
            else
            {
                return dateTime.ToShortDateString();
            }
        }

        internal static string PrintInputState(KeyboardState keyboardState, BririniaPadState bririniaPadState, Vector2 mouseWorldPosition, MouseState mouseState, TargetData targetData)
        {
            StringBuilder sb = new StringBuilder();
            List<Keys> keyList = Utility.GetPressedKeys(keyboardState);
            Buttons[] buttonList = bririniaPadState.GetPressedButtons();
            MouseButtons[] mouseList = BririniaMouse.GetPressedMouseButtons(mouseState);
            // Layout: "x=… y=… target[id or null] ", then mouse buttons, keys and pad buttons,
            // each followed by a space.
            sb.Append("x=");
            sb.Append(mouseWorldPosition.X.ToString("0"));
            sb.Append(" y=");
            sb.Append(mouseWorldPosition.Y.ToString("0"));
            sb.Append(" target[");
            // A missing target and one whose IsNull is set print the same "null".
            if (targetData == null || targetData.IsNull)
            {
                sb.Append("null");
            }
            else
            {
                sb.Append(targetData.VehicleID.ToString());
            }
            sb.Append("] ");
            foreach (MouseButtons button in mouseList)
            {
                sb.Append(button.ToString());
                sb.Append(" ");
            }
            foreach (Keys key in keyList)
            {
                sb.Append(key.ToString());
                sb.Append(" ");
            }
            foreach (Buttons button in buttonList)
            {
                sb.Append(button.ToString());
                sb.Append(" ");
            }
            return sb.ToString();
        }


        internal static string PrintDownButtons(KeyboardState keyboardState, MouseState mouseState, BririniaPadState bririniaPadState)
        {
            StringBuilder sb = new StringBuilder();
            List<Keys> keyList = Utility.GetPressedKeys(keyboardState);
            Buttons[] buttonList = bririniaPadState.GetPressedButtons();
            MouseButtons[] mouseList = BririniaMouse.GetPressedMouseButtons(mouseState);
            // Mouse buttons come first, then keys suffixed " Key", then pad buttons prefixed
            // "Gamepad ".
            foreach (MouseButtons button in mouseList)
            {
                sb.Append(button.ToString());
                sb.Append(" ");
            }
            foreach (Keys key in keyList)
            {
                sb.Append(key.ToString() + " Key");
                sb.Append(" ");
            }
            foreach (Buttons button in buttonList)
            {
                sb.Append("Gamepad " + button.ToString());
                sb.Append(" ");
            }
            return sb.ToString();
        }

        internal static float ConvertTimeToOffset(TimeSpan timeSpan)
        {
            // Seconds from the stored game time to timeSpan, negative when timeSpan has already
            // passed. E.g. 12 s against a TotalGameTime of 10 s gives 2.
            return (float)(timeSpan - Utility.TempGameTime.TotalGameTime).TotalSeconds;
        }

        internal static TimeSpan ConvertOffsetToTime(float offset)
        {
            // Inverse of ConvertTimeToOffset, apart from tick truncation in GetTimeSpanInSeconds.
            return (Utility.TempGameTime.TotalGameTime + GetTimeSpanInSeconds(offset));
        }

        internal static string PrintMapRotation(List<Maps> maplist)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < maplist.Count; i++)
            {
                sb.Append(maplist[i].ToString());
                // Joins the entries with '+' and no trailing separator, e.g. [A, B, C] gives
                // "A+B+C".
                if (i != maplist.Count - 1)
                {
                    sb.Append("+");
                }
            }
            return sb.ToString();
        }
        #endregion


        #region Data Serialization tools

        internal static void StreamWrite(byte b, Stream outStream)
        {
            byte[] byteBuffer = new byte[1];
            byteBuffer[0] = b;
            outStream.Write(byteBuffer, (int)0, (int)1);
        }

        internal static byte StreamReadByte(Stream inStream)
        {
            byte[] byteBuffer = new byte[1];
            // At end of stream Read returns 0, and the zero-initialized buffer then yields 0.
            int AmountRead = inStream.Read(byteBuffer, 0, 1);
            return byteBuffer[0];
        }

        internal static void StreamWrite(uint u, Stream outStream)
        {
            // BitConverter follows the machine's byte order. Fixed sizes in this format are 4
            // bytes for uint, int and float, 8 for long, 2 for char, 1 for bool and 16 for Guid.
            byte[] byteBuffer = BitConverter.GetBytes(u);
            outStream.Write(byteBuffer, 0, 4);
        }

        internal static uint StreamReadUInt(Stream inStream)
        {
            byte[] byteBuffer = new byte[4];
            int AmountRead = inStream.Read(byteBuffer, (int)0, (int)byteBuffer.Length);
            return BitConverter.ToUInt32(byteBuffer, 0);
        }

        internal static void StreamWrite(int i, Stream outStream)
        {
            byte[] byteBuffer = BitConverter.GetBytes(i);
            outStream.Write(byteBuffer, 0, 4);
        }

        internal static int StreamReadInt(Stream inStream)
        {
            byte[] byteBuffer = new byte[4];
            int AmountRead = inStream.Read(byteBuffer, (int)0, (int)byteBuffer.Length);
            return BitConverter.ToInt32(byteBuffer, 0);
        }

        internal static void StreamWrite(long i, Stream outStream)
        {
            byte[] byteBuffer = BitConverter.GetBytes(i);
            outStream.Write(byteBuffer, 0, 8);
        }
        internal static long StreamReadLong(Stream inStream)
        {
            byte[] byteBuffer = new byte[8];
            int AmountRead = inStream.Read(byteBuffer, (int)0, (int)byteBuffer.Length);
            return BitConverter.ToInt64(byteBuffer, 0);
        }

        internal static void StreamWrite(char c, Stream outStream)
        {
            byte[] byteBuffer = BitConverter.GetBytes(c);
            // A char is written as its 2-byte UTF-16 code unit, so strings cost 2 bytes per
            // character plus a 4-byte length.
            outStream.Write(byteBuffer, (int)0, (int)2);
        }

        internal static char StreamReadChar(Stream inStream)
        {
            byte[] byteBuffer = new byte[2];
            int AmountRead = inStream.Read(byteBuffer, (int)0, (int)byteBuffer.Length);
            return BitConverter.ToChar(byteBuffer, 0);
        }

        internal static void StreamWrite(float f, Stream outStream)
        {
            byte[] byteBuffer = BitConverter.GetBytes(f);
            outStream.Write(byteBuffer, 0, 4);
        }
        internal static float StreamReadFloat(Stream inStream)
        {
            byte[] byteBuffer = new byte[4];
            int AmountRead = inStream.Read(byteBuffer, (int)0, (int)byteBuffer.Length);
            return BitConverter.ToSingle(byteBuffer, 0);
        }

        internal static void StreamWrite(Vector2 v, Stream outStream)
        {
            // X is written before Y. StreamReadVector2 relies on C# evaluating constructor
            // arguments left to right to read them back in that order.
            StreamWrite(v.X, outStream);
            StreamWrite(v.Y, outStream);
        }
        internal static Vector2 StreamReadVector2(Stream inStream)
        {
            return new Vector2(StreamReadFloat(inStream), StreamReadFloat(inStream));
        }

        internal static void StreamWrite(DateTime d, Stream outStream)
        {
            // Only Ticks is stored, so DateTime.Kind is lost and reads back as Unspecified.
            StreamWrite(d.Ticks, outStream);
        }

        internal static DateTime StreamReadDateTime(Stream inStream)
        {
            return new DateTime(StreamReadLong(inStream));
        }

        internal static void StreamWrite(Color c, Stream outStream)
        {
            // Four single bytes in R, G, B, A order.
            outStream.WriteByte(c.R);
            outStream.WriteByte(c.G);
            outStream.WriteByte(c.B);
            outStream.WriteByte(c.A);
        }
        internal static Color StreamReadColor(Stream inStream)
        {
            // ReadByte returns -1 at end of stream, and the byte cast turns that into 255.
            byte R = (byte)inStream.ReadByte();
            byte G = (byte)inStream.ReadByte();
            byte B = (byte)inStream.ReadByte();
            byte A = (byte)inStream.ReadByte();
            return new Color(R, G, B, A);
        }

        internal static void StreamWrite(Color[] data, Stream outStream)
        {
            // A null array writes length 0 and reads back as an empty array, not null.
            if (data != null)
            {
                StreamWrite(data.Length, outStream);
                for (int i = 0; i < data.Length; i++)
                {
                    StreamWrite(data[i], outStream);
                }
            }
            else
            {
                StreamWrite(0, outStream);
            }
        }

        internal static Color[] StreamReadTextureData(Stream inStream)
        {
            int length = StreamReadInt(inStream);
            Color[] data = new Color[length];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = StreamReadColor(inStream);
            }
            return data;
        }

        internal static void StreamWrite(bool b, Stream outStream)
        {
            // BitConverter stores true as 1 and false as 0 in one byte; reading treats any
            // non-zero byte as true.
            byte[] byteBuffer = BitConverter.GetBytes(b);
            outStream.Write(byteBuffer, 0, 1);
        }
        internal static bool StreamReadBool(Stream inStream)
        {
            byte[] byteBuffer = new byte[1];
            int AmountRead = inStream.Read(byteBuffer, (int)0, (int)byteBuffer.Length);
            return BitConverter.ToBoolean(byteBuffer, 0);
        }

        internal static void StreamWrite(Guid g, Stream outStream)
        {
            // Writes the 16 bytes in Guid.ToByteArray order, which new Guid(byte[]) takes back
            // unchanged.
            byte[] byteBuffer = g.ToByteArray();
            outStream.Write(byteBuffer, 0, 16);
        }
        internal static Guid StreamReadGuid(Stream inStream)
        {
            byte[] byteBuffer = new byte[16];
            int AmountRead = inStream.Read(byteBuffer, (int)0, (int)byteBuffer.Length);
            return new Guid(byteBuffer);
        }

        internal static byte[] PackBits(bool[] allBits)
        {
            // Bit j of byte i holds allBits[i·8 + j], least significant first, and unused high
            // bits of the last byte stay 0. E.g. {true, false, true} gives one byte, 0b101 = 5.
            int[] powersOfTwo = new int[8] { 1, 2, 4, 8, 16, 32, 64, 128 };
            int size = allBits.Length;
            int numBytes = size / 8;
            int remainder = size % 8;
            // The byte count is rounded up, so 9 bits need 2 bytes.
            if (remainder != 0)
            {
                numBytes++;
            }
            byte[] answer = new byte[numBytes];


            for (int i = 0; i < numBytes; i++)
            {
                int answerBit = 0;
                int end = 7;

                // In the last partial byte only remainder bits are read, so the loop stays within
                // allBits.
                if (remainder != 0 && i == (numBytes - 1))
                {
                    end = remainder - 1;
                }
                for (int j = 0; j <= end; j++)
                {
                    int realIndex = (i * 8) + j;
                    if (allBits[realIndex])
                    {
                        answerBit |= powersOfTwo[j];
                    }
                }
                answer[i] = (byte)answerBit;
            }
            return answer;
        }

        internal static bool[] UnpackBits(byte[] data, int size)
        {
            int[] powersOfTwo = new int[8] { 1, 2, 4, 8, 16, 32, 64, 128 };

            // size is needed because the bytes do not record how many bits of the last byte are
            // real; data must hold at least ceil(size/8) bytes. E.g. {5} with size 3 gives {true,
            // false, true}.
            int numBytes = size / 8;
            int remainder = size % 8;
            if (remainder != 0)
            {
                numBytes++;
            }
            bool[] answer = new bool[size];

            for (int i = 0; i < numBytes; i++)
            {
                int thisByte = (int)data[i];
                int end = 7;

                if (remainder != 0 && i == (numBytes - 1))
                {
                    end = remainder - 1;
                }
                for (int j = 0; j <= end; j++)
                {
                    int realIndex = (i * 8) + j;
                    answer[realIndex] = (((thisByte & powersOfTwo[j])) != 0);
                }
            }
            return answer;
        }

        internal static bool Compare(byte[] a, byte[] b)
        {
            if (a == null && b == null)
            {
                return true;
            }
            // Exactly one null means unequal; past this check both arrays are non-null.
            if ((a == null) != (b == null))
            {
                return false;
            }
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        internal static bool Compare(bool[] a, bool[] b)
        {
            if (a == null && b == null)
            {
                return true;
            }
            if ((a == null) != (b == null))
            {
                return false;
            }
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }
        internal static bool Compare(Color[] a, Color[] b)
        {
            if (a == null && b == null)
            {
                return true;
            }
            if ((a == null) != (b == null))
            {
                return false;
            }
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                // Color equality compares all four channels.
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        internal static bool Compare(List<Coord> a, List<Coord> b)
        {
            if (a == null && b == null)
            {
                return true;
            }
            if ((a == null) != (b == null))
            {
                return false;
            }
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                // Element equality is whatever Coord.Equals defines.
                if (!a[i].Equals(b[i]))
                {
                    return false;
                }
            }
            return true;
        }

        internal static void StreamWrite(bool[] data, Stream outStream)
        {
            // Layout: bit count, then the packed bytes with their own length prefix. Null and
            // empty arrays both write a single 0 count, and StreamReadBoolArray returns null for
            // that count.
            if (data != null && data.Length != 0)
            {
                int length = data.Length;
                StreamWrite(length, outStream);
                StreamWrite(PackBits(data), outStream);
            }
            else
            {
                StreamWrite(0, outStream);
            }
        }

        internal static bool[] StreamReadBoolArray(Stream inStream)
        {
            int length = StreamReadInt(inStream);
            if (length != 0)
            {
                // The packed bytes are read with their own length prefix, then unpacked to exactly
                // length bools.
                byte[] data = StreamReadByteArray(inStream);
                return UnpackBits(data, length);
            }
            else
            {
                return null;
            }
        }

        internal static void StreamWrite(string data, Stream outStream)
        {
            if (data != null)
            {
                // Writes the length in UTF-16 units, then each char. A null string writes length 0
                // and reads back as an empty string.
                StreamWrite(data.Length, outStream);
                for (int i = 0; i < data.Length; i++)
                {
                    StreamWrite(data[i], outStream);
                }
            }
            else
            {
                StreamWrite(0, outStream);
            }
        }

        internal static string StreamReadString(Stream inStream)
        {
            int Length = StreamReadInt(inStream);
            StringBuilder s = new StringBuilder(Length);
            for (int i = 0; i < Length; i++)
            {
                s.Append(StreamReadChar(inStream));
            }
            return s.ToString();
        }

        internal static void StreamWrite(Coord c, Stream outStream)
        {
            // X then Y, 4 bytes each, which StreamReadCoord reads back as Int32 values.
            byte[] byteBuffer = BitConverter.GetBytes(c.X);
            outStream.Write(byteBuffer, 0, 4);
            byteBuffer = BitConverter.GetBytes(c.Y);
            outStream.Write(byteBuffer, 0, 4);
        }

        internal static Coord StreamReadCoord(Stream inStream)
        {
            // One buffer serves both reads; each Read overwrites it before conversion.
            byte[] byteBuffer = new byte[4];
            int AmountRead = inStream.Read(byteBuffer, (int)0, (int)byteBuffer.Length);
            int X = BitConverter.ToInt32(byteBuffer, 0);
            AmountRead = inStream.Read(byteBuffer, (int)0, (int)byteBuffer.Length);
            int Y = BitConverter.ToInt32(byteBuffer, 0);
            return new Coord(X, Y);
        }

        internal static void StreamWrite(List<Coord> data, Stream outStream)
        {
            // A null list writes count 0 and reads back as an empty list.
            if (data != null)
            {
                StreamWrite(data.Count, outStream);
                for (int i = 0; i < data.Count; i++)
                {
                    StreamWrite(data[i], outStream);
                }
            }
            else
            {
                StreamWrite(0, outStream);
            }
        }

        internal static List<Coord> StreamReadCoordList(Stream inStream)
        {
            int length = StreamReadInt(inStream);
            List<Coord> data = new List<Coord>(length);
            for (int i = 0; i < length; i++)
            {
                data.Add(StreamReadCoord(inStream));
            }
            return data;
        }

        internal static void StreamWrite(byte[] data, Stream outStream)
        {
            if (data != null)
            {
                // Length prefix, then the raw bytes; a null array reads back as an empty one.
                StreamWrite(data.Length, outStream);
                outStream.Write(data, 0, data.Length);
            }
            else
            {
                StreamWrite(0, outStream);
            }
        }

        internal static byte[] StreamReadByteArray(Stream inStream)
        {
            int Length = StreamReadInt(inStream);
            byte[] answer = new byte[Length];
            int AmountRead = inStream.Read(answer, (int)0, (int)answer.Length);
            return answer;
        }

        internal static void StreamWrite(RectangleBounds b, Stream outStream)
        {
            // Order is Left, Right, Top, Bottom; StreamReadRectangleBounds passes the four floats
            // to the constructor in that same read order.
            byte[] byteBuffer = BitConverter.GetBytes(b.Left);
            outStream.Write(byteBuffer, 0, 4);
            byteBuffer = BitConverter.GetBytes(b.Right);
            outStream.Write(byteBuffer, 0, 4);
            byteBuffer = BitConverter.GetBytes(b.Top);
            outStream.Write(byteBuffer, 0, 4);
            byteBuffer = BitConverter.GetBytes(b.Bottom);
            outStream.Write(byteBuffer, 0, 4);
        }

        internal static RectangleBounds StreamReadRectangleBounds(Stream inStream)
        {
            byte[] byteBuffer = new byte[4];
            int AmountRead = inStream.Read(byteBuffer, (int)0, (int)byteBuffer.Length);
            float b1 = BitConverter.ToSingle(byteBuffer, 0);
            AmountRead = inStream.Read(byteBuffer, (int)0, (int)byteBuffer.Length);
            float b2 = BitConverter.ToSingle(byteBuffer, 0);
            AmountRead = inStream.Read(byteBuffer, (int)0, (int)byteBuffer.Length);
            float b3 = BitConverter.ToSingle(byteBuffer, 0);
            AmountRead = inStream.Read(byteBuffer, (int)0, (int)byteBuffer.Length);
            float b4 = BitConverter.ToSingle(byteBuffer, 0);
            return new RectangleBounds(b1, b2, b3, b4);
        }
        #endregion
        #region Dynamic Texture Control

        internal static void DrawSizeLimited(SpriteBatch spriteBatch, Texture2D texture, RectangleBounds bounds, Vector2 position, float maxSize)
        {
            float scale = 1f;
            // The scale fits the bounds extent on the texture's larger side to maxSize: bounds
            // width when the texture is wider, otherwise bounds height. E.g. a bounds height of 64
            // with maxSize 32 gives 0.5.
            if (texture.Width > texture.Height)
            {
                scale = maxSize / bounds.Width;
            }
            else
            {
                scale = maxSize / bounds.Height;
            }
            // Drawn tinted black around the texture's middle, using integer halves as the origin.
            spriteBatch.Draw(texture, position, null, Color.Black, 0f, new Vector2(texture.Width / 2, texture.Height / 2), scale, SpriteEffects.None, 0f);
            spriteBatch.Draw(LoadTexture("white"), position, Color.White);
        }
        #endregion

        internal static void SaveScreenShot(GraphicsDevice device, string filePath)
        {
            // Copies the back buffer as it stands at the moment of the call into a texture of the
            // same size and saves it as a BMP; the using block disposes the copy.
            using (ResolveTexture2D screenshot = new ResolveTexture2D(device,
                device.PresentationParameters.BackBufferWidth,
                device.PresentationParameters.BackBufferHeight,
                0, SurfaceFormat.Color))
            {
                device.ResolveBackBuffer(screenshot);
                screenshot.Save(filePath, ImageFileFormat.Bmp);
            }
        }

        internal static void DrawStars(Vector2 pos, SpriteBatch spriteBatch, Texture2D starsBackingTexture, Texture2D starsTexture, PlayerRank rank)
        {
            // The source width is the texture width times (int)rank divided by 4, e.g. a 128-pixel
            // strip at rank value 3 shows the left 96 pixels.
            Rectangle starsSource = new Rectangle(0, 0, (starsTexture.Width * (int)rank) / 4, starsTexture.Height);
            if (starsBackingTexture != null)
            {
                // The optional backing is drawn first at the same 1-pixel offset, so the partial
                // strip overlays it.
                spriteBatch.Draw(starsBackingTexture, pos + new Vector2(1, 1), Color.White);
            }
            spriteBatch.Draw(starsTexture, pos + new Vector2(1, 1), starsSource, Color.White);
        }

        internal static string GetClipBoardText()
        {
            // Clipboard text passes through SanitizeCharacters, so characters the font cannot draw
            // arrive as '?'.
            return SanitizeCharacters(ClipboardHandler.GetText());
        }

        internal static string SanitizeCharacters(string inputString)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in inputString)
            {
                // Each character is checked against the regular font's character set, which is
                // fetched lazily here, so that font must load for this method to work.
                if (ColinsFont.Characters.Contains(c))
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append("?");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// One lock shared by the lazy fields and every content or pixel-data access above. As a
        /// static readonly field it is initialized with the type, before any static member here can
        /// use it.
        /// </summary>
        private static readonly object mLoadLock = new object();
        #endregion
        #endregion

        /// <summary>
        /// Sound cue names; ToString gives the name the sound bank plays.
        /// </summary>
        public enum GameSound
        {
            missile_drop,
            shell_hit,
        }
    }
}
