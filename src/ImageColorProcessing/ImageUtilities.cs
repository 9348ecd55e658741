/*
 * Image helpers built on System.Drawing: painting random solid dots onto a copy, three noise
 * filters that rewrite a locked bitmap's bytes in place and return that same bitmap, and read-only
 * predicates that walk pixels through the shared EveryPixel scan. YCbCrColor and HslColor convert
 * single colours to and from RGB. ColorRegion holds per-channel bounds that MatchesRegion tests a
 * rectangle against. Offset is the per-pixel angle and length that AddUnevenNoise builds as a map
 * and ContainsOffsets checks. Each random routine seeds a new Random from Environment.TickCount,
 * so two calls within the same tick on same-sized images repeat the same pattern.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ImageColorProcessing
{
    /// <summary>
    /// Its own members are static and keep no state between calls; the nested types carry the
    /// colour and region data.
    /// </summary>
    internal class ImageUtilities // ImageProcess
    {
        /// <summary>
        /// A copy of image with Width*Height*amount/255/(size*size) dots of color, each size x size
        /// (0 counts as 1), at random places.
        /// </summary>
        public static System.Drawing.Bitmap ProcessImage(System.Drawing.Image image, byte amount, byte size, System.Drawing.Color color)
        {
            // Drawing goes onto this copy, so the caller's image is left as it was and the caller
            // owns the returned bitmap.
            Bitmap result = new Bitmap(image);
            // A size of 0 is treated as 1 so the division below is never by zero.
            int side = Math.Max((int)size, 1);
            // The dot count aims at covering amount/255 of the area: 100x100 with amount 255 and
            // size 2 gives 10000*255/255/4 = 2500 dots. Integer division truncates, so small
            // images or amounts can give 0 dots.
            int dots = image.Width * image.Height * amount / 255 / (side * side);
            Random randObj = new Random(Environment.TickCount);
            using (Graphics graphics = Graphics.FromImage(result))
            using (SolidBrush brush = new SolidBrush(color))
            {
                for (int i = 0; i < dots; ++i)
                {
                    // Top-left corners are random within the image, so dots near the right or
                    // bottom edge are clipped, and dots can overlap, so the covered area is
                    // usually below the target.
                    graphics.FillRectangle(brush, randObj.Next(image.Width), randObj.Next(image.Height), side, side);
                }
            }
            return result;
        }

        /// <summary>
        /// Scans row by row and stops at the first pixel whose test returns false; tests that only
        /// accumulate return true to force a full scan. An empty bitmap yields true.
        /// </summary>
        private static bool EveryPixel(Bitmap image, Func<int, int, Color, bool> test)
        {
            for (int y = 0; y < image.Height; ++y)
            {
                for (int x = 0; x < image.Width; ++x)
                {
                    if (!test(x, y, image.GetPixel(x, y)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Unweighted mean of the three channels, from 0 to 255; alpha is ignored.
        /// </summary>
        private static double Brightness(Color color) => (color.R + color.G + color.B) / 3.0;

        /// <summary>
        /// Checks on a bitmap; none of them changes it. Maps are indexed [y, x] like the noise map.
        /// </summary>
        public class BitmapPredicates
        {
            /// <summary>
            /// Each map entry is an absolute coordinate that must lie inside the image, and the map
            /// must be Height by Width.
            /// </summary>
            public static bool CheckPointMap(Bitmap image, Point[,] points)
            {
                return MapInside(image, points, (x, y, point) => point);
            }


            /// <summary>
            /// Each entry is a displacement from its own pixel: at (3, 4) an entry of (-5, 0)
            /// targets (-2, 4), which is outside, so the result is false.
            /// </summary>
            public static bool VerifyPointMap(Bitmap image, Point[,] points)
            {
                return MapInside(image, points, (x, y, point) => new Point(x + point.X, y + point.Y));
            }


            /// <summary>
            /// Each offset is read as AddUnevenNoise reads it, from its own pixel.
            /// </summary>
            public static bool ContainsOffsets(Bitmap image, Offset[,] offsets)
            {
                // The target is the pixel moved by length along the angle in radians, each
                // coordinate cut toward zero by the int cast, so -0.7 becomes 0.
                return MapInside(image, offsets, (x, y, offset) => new Point(
                    (int)(x + Math.Cos(offset.Angle) * offset.Length),
                    (int)(y + Math.Sin(offset.Angle) * offset.Length)));
            }


            /// <summary>
            /// The mean brightness, (R+G+B)/3 over all pixels, is above level.
            /// </summary>
            public static bool IsAboveLevel(Bitmap image, short level)
            {
                double sum = 0;
                // The lambda always returns true so every pixel is summed.
                EveryPixel(image, (x, y, color) =>
                {
                    sum += Brightness(color);
                    return true;
                });
                // Brightness lies in 0..255, so a level of 255 or more never passes and a negative
                // level always passes for a non-empty image.
                return sum / (image.Width * image.Height) > level;
            }


            /// <summary>
            /// Width/Height is within 0.01 of ratio; with eitherOrientation, Height/Width may be
            /// instead.
            /// </summary>
            public static bool CheckRatio(Bitmap image, double ratio, bool eitherOrientation)
            {
                // A 1920x1080 image gives 1.7778, within 0.01 of 16/9; with eitherOrientation a
                // 1080x1920 image passes too through the inverted ratio.
                return Math.Abs((double)image.Width / image.Height - ratio) <= 0.01
                    || (eitherOrientation && Math.Abs((double)image.Height / image.Width - ratio) <= 0.01);
            }


            /// <summary>
            /// The image equals its mirror: left-right with leftRight, top-bottom without.
            /// </summary>
            public static bool IsFlipped(Bitmap image, bool leftRight)
            {
                // Each pixel is compared with its mirror, so every pair is checked twice and a
                // middle row or column is compared with itself.
                return EveryPixel(image, (x, y, color) => color == (leftRight
                    ? image.GetPixel(image.Width - 1 - x, y)
                    : image.GetPixel(x, image.Height - 1 - y)));
            }


            /// <summary>
            /// Every channel of every pixel is at most value with atMost, at least value without.
            /// </summary>
            public static bool IsInRange(Bitmap image, byte value, bool atMost)
            {
                // Alpha is not tested; atMost looks only at the largest channel, otherwise only at
                // the smallest.
                return EveryPixel(image, (x, y, color) => atMost
                    ? Math.Max(color.R, Math.Max(color.G, color.B)) <= value
                    : Math.Min(color.R, Math.Min(color.G, color.B)) >= value);
            }


            /// <summary>
            /// Compares horizontal and vertical DPI with scale, each within 0.5, so 96.3 passes for
            /// 96; pixel dimensions play no part.
            /// </summary>
            public static bool IsScaled(Bitmap image, double scale)
            {
                return Math.Abs(image.HorizontalResolution - scale) <= 0.5 && Math.Abs(image.VerticalResolution - scale) <= 0.5;
            }


            /// <summary>
            /// Every pixel within size of an edge has the top-left pixel's colour, which with white
            /// must be white itself.
            /// </summary>
            public static bool HasBorder(Bitmap image, short size, bool white)
            {
                // Read before FitsEdges runs, so the image must have at least one pixel.
                Color corner = image.GetPixel(0, 0);
                // White is checked through ToArgb because Color equality also compares names, and
                // a colour from a pixel read does not equal the named Color.White by ==. Pixels at
                // least size away from every edge pass automatically: size 2 on 10x10 exempts the
                // 36 pixels with x and y in 2..7 and tests the 64 border pixels.
                return FitsEdges(image, size)
                    && (!white || corner.ToArgb() == Color.White.ToArgb())
                    && EveryPixel(image, (x, y, color) => color == corner
                        || (x >= size && y >= size && x < image.Width - size && y < image.Height - size));
            }


            /// <summary>
            /// The strips size wide along the right and bottom edges (with rightAndBottom; left and
            /// top without) are darker on average than the rest.
            /// </summary>
            public static bool HasShadow(Bitmap image, short size, bool rightAndBottom)
            {
                // FitsEdges guarantees that both the strip and the rest hold pixels, so neither
                // average below divides by zero.
                if (!FitsEdges(image, size))
                {
                    return false;
                }
                double shadow = 0, rest = 0;
                int shadowCount = 0;
                EveryPixel(image, (x, y, color) =>
                {
                    // The strip is L-shaped; on 10x10 with size 2 it covers 100 - 8*8 = 36 pixels,
                    // leaving 64 for the rest.
                    bool inShadow = rightAndBottom ? x >= image.Width - size || y >= image.Height - size : x < size || y < size;
                    if (inShadow)
                    {
                        shadow += Brightness(color);
                        ++shadowCount;
                    }
                    else
                    {
                        rest += Brightness(color);
                    }
                    return true;
                });
                // A strict comparison of the two mean brightnesses, so equal means fail.
                return shadow / shadowCount < rest / (image.Width * image.Height - shadowCount);
            }

            private static bool FitsEdges(Bitmap image, short size)
            {
                // Requires a size of at least 1 and leaves at least one interior pixel: size 3
                // needs both sides to be 7 or more.
                return size >= 1 && 2 * size < image.Width && 2 * size < image.Height;
            }

            private static bool MapInside<T>(Bitmap image, T[,] map, Func<int, int, T, Point> target)
            {
                // Dimensions are checked first so that map[y, x] below never goes out of range;
                // the map's first index is the row.
                return map.GetLength(0) == image.Height && map.GetLength(1) == image.Width
                    && EveryPixel(image, (x, y, color) =>
                    {
                        // target turns the entry into the pixel it refers to, and any target
                        // outside the image stops the scan with false.
                        Point point = target(x, y, map[y, x]);
                        return point.X >= 0 && point.Y >= 0 && point.X < image.Width && point.Y < image.Height;
                    });
            }
        }


        /// <summary>
        /// Filters that change the given bitmap in place and return it, so a caller that needs the
        /// original must pass a copy.
        /// </summary>
        public class BitmapAdjuster // AddNoise
        {

            // 색상들에 점을 찍어
            // 노이즈를 만드는 함수이다.


            /// <summary>
            /// 이미지에 Monochromatic 노이즈를 추가한다.
            /// </summary>
            /// <param name="img">Processing 하고자 하는 이미지.</param>
            /// <param name="noiseRatio">노이즈 레벨(0~1)</param>
            /// <returns>노이즈가 추가된 이미지.</returns>
            public static System.Drawing.Bitmap AddMonochromaticNoise(Bitmap img, float noiseRatio)
            {
                Random randObj = new Random(Environment.TickCount);

                // Locking as 24bpp RGB fixes a 3-byte layout with blue first in memory, so rgb[0]
                // below is blue and rgb[2] red; ReadWrite lets the changed bytes reach the bitmap
                // at UnlockBits.
                BitmapData imgData = img.LockBits(
                    new Rectangle(0, 0, img.Width, img.Height),
                    ImageLockMode.ReadWrite,
                    PixelFormat.Format24bppRgb);

                int rgbSum;
                // 765 is 3*255, the noise budget across all channels at ratio 1. At ratio 0 the
                // budget and every draw are 0, and each pixel is left unchanged.
                int rgbSumMinusVal = (int)(noiseRatio * 765);
                int rgbNoise;
                int jump;
                int rgbAvg;
                byte[] rgb = new byte[3];
                int x, y;

                for (y = 0; y < img.Height; ++y)
                {
                    for (x = 0; x < img.Width; ++x)
                    {
                        Marshal.Copy(
                            new IntPtr(imgData.Scan0.ToInt64() + imgData.Stride * y + x * 3),
                            rgb,
                            0,
                            3);

                        /////////////////////////////////////////////////////////////
                        rgbSum = 0;
                        // Draws a value from 0 to the budget; the next line keeps only the
                        // remainder, which is just as evenly spread over that range.
                        rgbSum += rgbNoise = (randObj.Next() % (rgbSumMinusVal + 1));
                        rgbNoise = rgbSumMinusVal - rgbNoise; // rgbSumMinusVal - rgbNoise는 분배되고 남은 잉여치.
                        // jump records whether the brightening step ran, so a pixel is never both
                        // brightened and darkened.
                        jump = 0; // 잉여치를 어디로 이동시킬것인지 결정.

                        // If adding the remainder would push a channel past 255, that channel is
                        // set to 255. The other two are set to half of its headroom plus the
                        // remainder, at most 255. For example, with rgb[0]=240 and rgbNoise=30,
                        // 240>225, so the others become (15+30)/2=22.
                        if (rgbNoise > 0)
                        {
                            // Channels are tried in memory order, and only the first that would
                            // pass 255 is handled.
                            if (rgb[0] > (255 - rgbNoise))
                            {
                                jump = 1;

                                // The Math.Min matters when the remainder exceeds 255: at ratio 1
                                // with a remainder of 765 and a black channel, (255 - 0 + 765)/2 =
                                // 510 becomes 255.
                                rgbSum += rgbAvg = Math.Min((255 - rgb[0] + rgbNoise) / 2, 255);

                                rgb[0] = 255;
                                rgb[1] = (byte)rgbAvg;
                                rgb[2] = (byte)rgbAvg;
                            }
                            else if (rgb[1] > (255 - rgbNoise))
                            {
                                jump = 1;

                                rgbSum += rgbAvg = Math.Min((255 - rgb[1] + rgbNoise) / 2, 255);

                                rgb[0] = (byte)rgbAvg;
                                rgb[1] = 255;
                                rgb[2] = (byte)rgbAvg;
                            }
                            else if (rgb[2] > (255 - rgbNoise))
                            {
                                jump = 1;

                                rgbSum += rgbAvg = Math.Min((255 - rgb[2] + rgbNoise) / 2, 255);

                                rgb[0] = (byte)rgbAvg;
                                rgb[1] = (byte)rgbAvg;
                                rgb[2] = 255;
                            }
                        }

                        // Darkening runs only when nothing overflowed: the first channel below the
                        // remainder drops to 0 and the other two lose half the shortfall, floored
                        // at 0. With rgb[0]=10 and a remainder of 30, the others lose 10 each.
                        if (0 == jump)
                        {
                            if (rgb[0] < rgbNoise)
                            {
                                rgbSum -= (rgbAvg = (rgbNoise - rgb[0]) / 2);

                                rgb[0] = 0;
                                rgb[1] = (byte)(rgbAvg < rgb[1] ? rgb[1] - rgbAvg : 0);
                                rgb[2] = (byte)(rgbAvg < rgb[2] ? rgb[2] - rgbAvg : 0);
                            }
                            else if (rgb[1] < rgbNoise)
                            {
                                rgbSum -= (rgbAvg = (rgbNoise - rgb[1]) / 2);

                                rgb[0] = (byte)(rgbAvg < rgb[0] ? rgb[0] - rgbAvg : 0);
                                rgb[1] = 0;
                                rgb[2] = (byte)(rgbAvg < rgb[2] ? rgb[2] - rgbAvg : 0);
                            }
                            else if (rgb[2] < rgbNoise)
                            {
                                rgbSum -= (rgbAvg = (rgbNoise - rgb[2]) / 2);

                                rgb[0] = (byte)(rgbAvg < rgb[0] ? rgb[0] - rgbAvg : 0);
                                rgb[1] = (byte)(rgbAvg < rgb[1] ? rgb[1] - rgbAvg : 0);
                                rgb[2] = 0;
                            }
                        }

                        /////////////////////////////////////////////////////////////
                        Marshal.Copy(rgb, 0,
                            new IntPtr(imgData.Scan0.ToInt64() + imgData.Stride * y + x * 3), 3);
                    }
                }

                // Writes the changed bytes back and releases the lock; the same object that was
                // passed in is returned.
                img.UnlockBits(imgData);

                return img;
            }



            /// <summary>
            /// 이미지에 Polychromatic 노이즈를 추가한다.
            /// </summary>
            /// <param name="img">Processing 하고자 하는 이미지.</param>
            /// <param name="noiseRatio">노이즈 레벨(0~1).</param>
            /// <returns>노이즈가 추가된 이미지.</returns>
            public static Bitmap AddPolychromaticNoise(Bitmap img, float noiseRatio)
            {
                Random randObj = new Random(Environment.TickCount);

                // 32bpp ARGB gives a 4-byte blue, green, red, alpha layout per pixel, so clr[0] is
                // blue and clr[3] is alpha, which this method never changes.
                BitmapData imgData = img.LockBits(
                    new Rectangle(0, 0, img.Width, img.Height),
                    ImageLockMode.ReadWrite,
                    PixelFormat.Format32bppArgb);


                int rndR, rndG, rndB;
                byte[] clr = new byte[4];

                int lowBound = 0;
                // Random.Next(low, high) excludes high and throws when high is below low, so a
                // negative ratio throws; ratio 0.5 draws from 0 to 511.
                int highBound = (int)(noiseRatio * 1024);


                int x, y;

                for (y = 0; y < img.Height; ++y)
                {
                    for (x = 0; x < img.Width; ++x)
                    {
                        Marshal.Copy(
                            new IntPtr(imgData.Scan0.ToInt64() + imgData.Stride * y + x * 4),
                            clr,
                            0,
                            4);
                        rndR = randObj.Next(lowBound, highBound);
                        rndG = randObj.Next(lowBound, highBound);
                        rndB = randObj.Next(lowBound, highBound);

                        int tmp;

                        // Color Mixing
                        tmp = (rndG + rndB - clr[0]);
                        // Each channel becomes the other two channels' random draws minus its old
                        // value, clamped to 0..255: rndG 100, rndB 200 and blue 50 give 250. With
                        // ratio 0 every draw is 0, so every colour channel becomes 0.
                        clr[0] = (byte)(tmp > 255 ? 255 : tmp < 0 ? 0 : tmp);

                        tmp = (rndR + rndB - clr[1]);
                        clr[1] = (byte)(tmp > 255 ? 255 : tmp < 0 ? 0 : tmp);

                        tmp = (rndR + rndG - clr[2]);
                        clr[2] = (byte)(tmp > 255 ? 255 : tmp < 0 ? 0 : tmp);

                        Marshal.Copy(clr, 0,
                            new IntPtr(imgData.Scan0.ToInt64() + imgData.Stride * y + x * 4), 4);
                    }
                }

                img.UnlockBits(imgData);
                imgData = null;

                return img;
            }


            /// <summary>
            /// 고르지 못한 Monochromatic 노이즈를 추가한다.
            /// </summary>
            /// <param name="img">이미지.</param>
            /// <param name="noiseRatio">Noise레벨(0~1).</param>
            /// <returns>노이즈 만들어진 이미지.</returns>
            public static Bitmap AddUnevenNoise(Bitmap img, float noiseRatio)
            {
                Random randObj = new Random(Environment.TickCount);

                BitmapData imgData = img.LockBits(
                    new Rectangle(0, 0, img.Width, img.Height),
                    ImageLockMode.ReadWrite,
                    PixelFormat.Format32bppArgb);

                // One random offset per pixel, indexed [y, x]; because Offset is a struct, the
                // assignments below write straight into the array elements.
                Offset[,] dspPt = new Offset[img.Height, img.Width];
                int channel; // 특정 좌표의 화소 처리 여부 판단
                int x, y;

                for (y = 0; y < img.Height; ++y)
                {
                    for (x = 0; x < img.Width; ++x)
                    {
                        // Next() stays below int.MaxValue, so the angle runs in radians from 0 up
                        // to but not including 2π.
                        dspPt[y, x].Angle = (Math.PI * 2) * (randObj.Next()) / int.MaxValue; // 0 ~ 359
                        // The length is a fraction from 0 to 0.99999 of noiseRatio, so with
                        // noiseRatio at most 1 it stays below one pixel.
                        dspPt[y, x].Length = (((float)(randObj.Next() % 100000)) / 100000) * noiseRatio;
                    }
                }

                byte firstSample;
                byte secondSample;
                byte thirdSample;
                byte alpha;
                byte[] clr = new byte[4];

                double angRad;
                double angCos;
                double angSin;
                double dspLen;
                int dspX;
                int dspY;
                int dx;
                int dy;

                for (y = 0; y < img.Height; ++y)
                {
                    for (x = 0; x < img.Width; ++x)
                    {
                        // Picks one channel from the pixel's linear index, cycling 0, 1, 2 along
                        // the rows: in a 4-wide image pixel (0, 1) has index 4 and uses channel 1.
                        channel = (img.Width * y + x) % 3;
                        Marshal.Copy(
                            new IntPtr(imgData.Scan0.ToInt64() + imgData.Stride * y + x * 4),
                            clr,
                            0,
                            4);
                        // In this format clr[0] is the blue byte, clr[1] green and clr[2] red.
                        firstSample = channel == 0 ? clr[0] : channel == 1 ? clr[1] : clr[2];
                        alpha = clr[3];

                        angRad = dspPt[y, x].Angle;
                        angCos = Math.Cos(angRad);
                        angSin = Math.Sin(angRad);
                        dspLen = dspPt[y, x].Length;
                        // The first neighbour is one unit step along the angle, cut toward zero:
                        // at x 5, cos 0.7 gives 5 and cos -0.7 gives 4.
                        dspX = (int)(x + angCos);
                        dspY = (int)(y + angSin);
                        // The further step is the offset length along the same angle, also cut
                        // toward zero; lengths under 1 give dx and dy of 0, so the third sample
                        // then comes from the same pixel as the second.
                        dx = (int)(angCos * dspLen);
                        dy = (int)(angSin * dspLen);

                        // This read overwrites clr, so the current pixel's alpha was kept aside
                        // above and is written back with it.
                        Marshal.Copy(new IntPtr(imgData.Scan0.ToInt64() + imgData.Stride * dspY + dspX * 4), clr, 0, 4);
                        // The reads come from the buffer being written, so neighbours earlier in
                        // scan order contribute their already changed values.
                        secondSample = channel == 0 ? clr[0] : channel == 1 ? clr[1] : clr[2];

                        dspX = dspX + dx;
                        dspY = dspY + dy;

                        Marshal.Copy(new IntPtr(imgData.Scan0.ToInt64() + imgData.Stride * dspY + dspX * 4), clr, 0, 4);
                        thirdSample = channel == 0 ? clr[0] : channel == 1 ? clr[1] : clr[2];

                        // The three samples, all taken from one channel index, are spread over
                        // blue, green and red; for channel 2 the order is reversed, which puts the
                        // pixel's own sample in red.
                        if (channel == 0)
                        {
                            clr[0] = firstSample;
                            clr[1] = secondSample;
                            clr[2] = thirdSample;
                        }
                        else if (channel == 1)
                        {
                            clr[0] = firstSample;
                            clr[1] = secondSample;
                            clr[2] = thirdSample;
                        }
                        else
                        {
                            clr[0] = thirdSample;
                            clr[1] = secondSample;
                            clr[2] = firstSample;
                        }
                        clr[3] = alpha;

                        Marshal.Copy(clr, 0,
                            new IntPtr(imgData.Scan0.ToInt64() + imgData.Stride * y + x * 4), 4);
                    }
                }

                // Releases the lock so the bytes written above belong to the bitmap; the same
                // bitmap is returned.
                img.UnlockBits(imgData);

                return img;
            }
        }// AddNoise


        /// <summary>
        /// One colour as 8-bit luma and two chroma values, with integer fixed-point conversion to
        /// and from RGB.
        /// </summary>
        public class YCbCrColor // YUV
        {
            public byte Luma;
            public byte ChromaBlue;
            public byte ChromaRed;

            public YCbCrColor(byte Y, byte U, byte V)
            {
                Luma = Y;
                ChromaBlue = U;
                ChromaRed = V;
            }

            // rgb를 yuv로 변환.
            public static YCbCrColor /*YUV*/ FromColor(Color color)
            {
                // Fixed-point BT.601 with the weights scaled by 256 and +128 rounding before the
                // shift: white gives ((220*255+128)>>8)+16 = 235 and black 16, so Y spans 16..235.
                byte Y = (byte)((((66 * color.R + 129 * color.G + 25 * color.B + 128) >> 8) + 16));
                // Each chroma row's weights sum to 0, so every grey gives 128; pure blue gives
                // ((112*255+128)>>8)+128 = 240. Right shift on a negative int rounds down.
                byte U = (byte)(((-38 * color.R - 74 * color.G + 112 * color.B + 128) >> 8) + 128);
                byte V = (byte)(((112 * color.R - 94 * color.G - 18 * color.B + 128) >> 8) + 128);

                return new YCbCrColor(Y, U, V);
            }

            // 알파값은 자체미정의
            public Color /*YUV*/ GetRgb()
            {
                // Reverses FromColor; arbitrary luma and chroma can fall outside 0..255, hence
                // each clamp. Luma 235 with neutral chroma gives (298*219+128)>>8 = 255.
                int r = (298 * (Luma - 16) + 409 * (ChromaRed - 128) + 128) >> 8;
                if (r < 0) { r = 0; }
                else if (r > 255) { r = 255; }

                int g = (298 * (Luma - 16) - 208 * (ChromaRed - 128) - 100 * (ChromaBlue - 128) + 128) >> 8;
                if (g < 0) { g = 0; }
                else if (g > 255) { g = 255; }

                int b = (298 * (Luma - 16) + 516 * (ChromaBlue - 128) + 128) >> 8;
                if (b < 0) { b = 0; }
                else if (b > 255) { b = 255; }

                // FromArgb with three components gives alpha 255, and integer rounding means a
                // round trip through FromColor may not reproduce the original exactly.
                return Color.FromArgb(r, g, b);
            }
        }// YUV


        /// <summary>
        /// A rectangle as left, top, right and bottom, with right and bottom exclusive as
        /// MatchesRegion reads them, plus inclusive bounds for each channel.
        /// </summary>
        public class ColorRegion
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
            /// <summary>
            /// Half-width of the band that Update builds; it must be set before Update is called.
            /// </summary>
            public int Threshold;
            public int MinRed;
            public int MinGreen;
            public int MinBlue;
            public int MaxRed;
            public int MaxGreen;
            public int MaxBlue;

            /// <summary>
            /// Sets each channel's bounds to value - Threshold and value + Threshold, within 0..255.
            /// </summary>
            public void Update(int value)
            {
                // All three channels get the same band: Threshold 20 and value 10 give 0..30.
                MinRed = MinGreen = MinBlue = Math.Max(value - Threshold, 0);
                MaxRed = MaxGreen = MaxBlue = Math.Min(value + Threshold, 255);
            }
        }


        public class BitmapTransforms
        {
            /// <summary>
            /// Rejects null and zero-sized bitmaps.
            /// </summary>
            public static bool IsValid(Bitmap image)
            {
                return image != null && image.Width > 0 && image.Height > 0;
            }

            /// <summary>
            /// A width x height copy of the image, bicubic or else nearest neighbour; null when
            /// either side is below 1.
            /// </summary>
            public static Bitmap Transform(Bitmap image, int width, int height, bool bicubic)
            {
                // Zero or negative sizes return null instead of reaching the Bitmap constructor.
                if (width < 1 || height < 1)
                {
                    return null;
                }
                // The new bitmap has the default 32bpp ARGB format and is owned by the caller; the
                // source is only read.
                Bitmap result = new Bitmap(width, height);
                using (Graphics graphics = Graphics.FromImage(result))
                {
                    graphics.InterpolationMode = bicubic ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
                    // Half offset lines up pixel centres, so edge pixels are not shifted by half a
                    // pixel when scaling.
                    graphics.PixelOffsetMode = PixelOffsetMode.Half;
                    graphics.DrawImage(image, new Rectangle(0, 0, width, height));
                }
                return result;
            }

            public static bool IsGrayscale(Bitmap image)
            {
                // Alpha is ignored, and an empty bitmap counts as grey.
                return EveryPixel(image, (x, y, color) => color.R == color.G && color.G == color.B);
            }

            public static bool IsWithinLimit(Bitmap image, int limit)
            {
                // Both sides must be at most limit, inclusive.
                return image.Width <= limit && image.Height <= limit;
            }

            /// <summary>
            /// Adding value to every channel of every pixel stays within 0..255.
            /// </summary>
            public static bool CheckSignedValue(Bitmap image, sbyte value)
            {
                // Only the smallest and largest channel matter: a value of -10 fails for a pixel
                // whose smallest channel is 5.
                return EveryPixel(image, (x, y, color) =>
                    Math.Min(color.R, Math.Min(color.G, color.B)) + value >= 0
                    && Math.Max(color.R, Math.Max(color.G, color.B)) + value <= 255);
            }

            /// <summary>
            /// Every pixel's red, green and blue, out of 1, are at most maxRed, maxGreen and
            /// maxBlue.
            /// </summary>
            public static bool IsInColorRange(Bitmap image, double maxRed, double maxGreen, double maxBlue)
            {
                // Limits are fractions of 255, so 1.0 or more turns a channel's check off.
                return EveryPixel(image, (x, y, color) => color.R / 255.0 <= maxRed && color.G / 255.0 <= maxGreen && color.B / 255.0 <= maxBlue);
            }

            /// <summary>
            /// The square at (x, y) with the given side lies inside the image.
            /// </summary>
            public static bool ContainsRegion(Bitmap image, int x, int y, int side)
            {
                // The right and bottom ends are exclusive: x 90 with side 10 fits a width of 100.
                return side >= 1 && x >= 0 && y >= 0 && x + side <= image.Width && y + side <= image.Height;
            }

            /// <summary>
            /// Every pixel of the region, clipped to the image, is within the region's bounds;
            /// false when the region covers no pixel.
            /// </summary>
            public static bool MatchesRegion(Bitmap image, ColorRegion region)
            {
                // FromLTRB makes Right and Bottom exclusive; a region lying entirely off the image
                // intersects to an empty rectangle and returns false without a scan.
                Rectangle area = Rectangle.Intersect(new Rectangle(0, 0, image.Width, image.Height),
                    Rectangle.FromLTRB(region.Left, region.Top, region.Right, region.Bottom));
                // Pixels outside the area pass, so the scan constrains only the region's own
                // pixels.
                return area.Width > 0 && area.Height > 0 && EveryPixel(image, (x, y, color) => !area.Contains(x, y)
                    || (color.R >= region.MinRed && color.R <= region.MaxRed
                        && color.G >= region.MinGreen && color.G <= region.MaxGreen
                        && color.B >= region.MinBlue && color.B <= region.MaxBlue));
            }

            public static bool IsBelowLimit(Bitmap image, int limit)
            {
                // Compares the pixel count, strictly below limit.
                return image.Width * image.Height < limit;
            }

            public static bool IsAboveLimit(Bitmap image, int limit)
            {
                return image.Width * image.Height > limit;
            }

            /// <summary>
            /// value is a linear pixel index, Width*y + x, inside the image.
            /// </summary>
            public static bool IsInsideBounds(Bitmap image, int value)
            {
                // A 10x5 image accepts 0..49.
                return value >= 0 && value < image.Width * image.Height;
            }

            public static bool IsOutsideBounds(Bitmap image, int value)
            {
                return !IsInsideBounds(image, value);
            }

            public static bool HasAlpha(Bitmap image)
            {
                // Relies on System.Drawing's own test for pixel formats that carry alpha.
                return Image.IsAlphaPixelFormat(image.PixelFormat);
            }

            public static bool IsIndexed(Bitmap image)
            {
                // Indexed is a flag bit inside the PixelFormat value, set for palette formats.
                return (image.PixelFormat & PixelFormat.Indexed) != 0;
            }
        }


        /// <summary>
        /// An angle in radians and a length in pixels, used as a per-pixel displacement by
        /// AddUnevenNoise and ContainsOffsets.
        /// </summary>
        public struct Offset
        {
            public double Angle;
            public double Length;
        }


        /// <summary>
        /// Holds hue, saturation and luminance as given; the constructor and setters do no range
        /// checks.
        /// </summary>
        public class HslColor // HSL
        {
            private float hue;
            private float saturation;
            private float luminance;

            //Alpha not supported

            private HslColor()
            {
            }

            public HslColor(float hue, float saturation, float luminance)
            {
                this.hue = hue;
                this.saturation = saturation;
                this.luminance = luminance;
            }

            // Hue is 0.0 ~ 360.0
            // corresponds to Color.GetHue()
            public float GetHue()
            {
                return this.hue;
            }

            public void SetHue(float value)
            {
                this.hue = value;
            }

            // Saturation is 0.0 ~ 1.0
            // corresponds to Color.GetSaturation()
            public float GetSaturation()
            {
                return this.saturation;
            }

            public void SetSaturation(float value)
            {
                this.saturation = value;
            }

            // Luminance is 0.0 ~ 1.0
            // corresponds to Color.GetBrightness()
            public float GetLuminance()
            {
                return this.luminance;
            }

            public void SetLuminance(float value)
            {
                this.luminance = value;
            }

            private static byte ComputeChannel(float first, float second, float third)
            {
                return 0;
            }

            // rgbByte 2 hslFloat
            public static /*HSL*/ HslColor FromRgb(byte red, byte green, byte blue)
            {
                // Alpha is set to 255 and then dropped, since only the three HSL values are kept.
                return FromColor(Color.FromArgb(red, green, blue));
            }

            //rgbFloat 2 hslFloat
            public static /*HSL*/ HslColor FromColor(Color color)
            {
                // Color.GetBrightness is the HSL lightness, (max+min)/2 on a 0..1 scale, and
                // GetHue returns 0 for greys.
                return new HslColor(color.GetHue(), color.GetSaturation(), color.GetBrightness());
            }
        }// HSL
    }
}
