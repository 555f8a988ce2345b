/*
 * Static System.DrawingCore routines that crop, shrink and re-encode pictures, mostly returning
 * JPEG bytes or null. The crop and resize entry points funnel into CutZoomImgs, which draws a
 * source rectangle of the input onto a new 24-bit canvas the size of a target rectangle.
 * File-based entry points first re-encode the file as JPEG in a MemoryStream. The ZoomAuto
 * overloads compute an aspect-preserving size with GetRectangleModel and return null when the
 * picture already fits, which FileHelper treats as keeping the original. Private helpers draw text
 * or a semi-transparent image watermark onto an existing picture.
 */
using MelvoZa.Package.Log;
using System;
using System.DrawingCore;
using System.DrawingCore.Drawing2D;
using System.DrawingCore.Imaging;
using System.IO;

namespace MelvoZa.WebApiServer.Helper
{
    /// <summary>
    /// Every member is static and the class holds no state.
    /// </summary>
    public class ImgHelper
    {
        //用到矩形参数：左上角的点的x,y坐标；右下角的点的x,y坐标组成的矩形

        /// <summary>
        /// 上传图片文件（将base64字符串保存为图片）
        /// </summary>
        /// <param name="pathAndName">文件保存路径含文件名</param>
        /// <param name="byteImg">字节流</param>
        /// <returns>保存结果</returns>
        public static bool SaveImage(string pathAndName, byte[] byteImg)
        {
            // A null array returns false without touching the file system; decoding or saving
            // failures are rethrown to the caller.
            if (byteImg == null)
            {
                return false;
            }
            try
            {
                // The bytes are decoded and saved again, so only data System.DrawingCore can read
                // reaches the file.
                Stream stream = new MemoryStream(byteImg);
                using Image image = Image.FromStream(stream);
                image.Save(pathAndName);
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static byte[] CropImage_TypeSvg(string originaImgPath, int width, int height, int x, int y)
        {
            // A pure crop: the width×height region at (x, y) is copied at 1:1 scale.
            return CutImg_TypeSvg(originaImgPath, width, height, x, y);
        }

        /// <summary>
        /// 切割缩略图
        /// <param name="imgPath">缩略图文件路径</param>
        /// <param name="width">缩略图宽度（此宽度为切割头像的默认宽度，作为：目标矩形宽，与图片宽结合：为切割的宽或者截取宽）</param>
        /// <param name="height">缩略图高度（同上）</param>
        /// <param name="x">切割宽难度（图片矩形左上角的x轴）</param>
        /// <param name="y">切割高度度（图片矩形左上角的y轴）</param>
        /// </summary>
        public static byte[] CutImg_TypeSvg(string imgPath, int width, int height, int x, int y)
        {
            // The target rectangle sits at the origin with the requested size and the source has
            // the same size at (x, y), so nothing is scaled; width 100, height 100, x 20, y 30
            // copies columns 20–119 and rows 30–129.
            var targerModel = new RectangleModel()
            {
                X = 0,
                Y = 0,
                Width = width,
                Height = height
            };
            var imgModel = new RectangleModel()
            {
                X = x,
                Y = y,
                Width = width,
                Height = height
            };
            return CutZoomImg_TypeSvg(imgPath, targerModel, imgModel);
        }

        public static byte[] CutZoomImg_TypeSvg(string imgPath, RectangleModel targerModel, RectangleModel imgModel)
        {
            // A missing file returns null instead of throwing.
            if (!File.Exists(imgPath))
            {
                return null;
            }
            // The file is read in full, decoded as a bitmap and re-encoded as JPEG before
            // cropping, so the crop works on the JPEG form.
            using var svgfile = new FileStream(imgPath, FileMode.Open);
            byte[] bytes = new byte[svgfile.Length];
            svgfile.Read(bytes, 0, bytes.Length);
            var base64 = Convert.ToBase64String(bytes);
            var svg = Convert.FromBase64String(base64);
            var stream = new MemoryStream(svg);
            using (var bitmap = new Bitmap(stream))
            {
                var ms = new MemoryStream();
                // Saving leaves the MemoryStream positioned at its end; CutZoomImgs resets it to 0
                // before decoding.
                bitmap.Save(ms, ImageFormat.Jpeg);
                bitmap.Dispose();
                return CutZoomImgs(ms, targerModel, imgModel);
            }
        }

        /// <summary>
        /// Same 1:1 crop as CropImage_TypeSvg, but the file is opened directly as a bitmap.
        /// </summary>
        public static byte[] CropImage(string originaImgPath, int width, int height, int x, int y)
        {
            return CutImg(originaImgPath, width, height, x, y);
        }

        /// <summary>
        /// 切割缩略图
        /// <param name="imgPath">缩略图文件路径</param>
        /// <param name="width">缩略图宽度（此宽度为切割头像的默认宽度，作为：目标矩形宽，与图片宽结合：为切割的宽或者截取宽）</param>
        /// <param name="height">缩略图高度（同上）</param>
        /// <param name="x">切割宽难度（图片矩形左上角的x轴）</param>
        /// <param name="y">切割高度度（图片矩形左上角的y轴）</param>
        /// </summary>
        public static byte[] CutImg(string imgPath, int width, int height, int x, int y)
        {
            var targerModel = new RectangleModel
            {
                X = 0,
                Y = 0,
                Width = width,
                Height = height
            };
            var imgModel = new RectangleModel
            {
                X = x,
                Y = y,
                Width = width,
                Height = height
            };
            return CutZoomImg(imgPath, targerModel, imgModel);
        }

        /// <summary>
        /// 切割缩略图
        /// <param name="imgPath">缩略图文件路径</param>
        /// <param name="width">缩略图宽度（此宽度为切割头像的默认宽度，作为：目标矩形宽，与图片宽结合：为切割的宽或者截取宽）</param>
        /// <param name="height">缩略图高度（同上）</param>
        /// <param name="x">切割宽难度（图片矩形左上角的x轴）</param>
        /// <param name="y">切割高度度（图片矩形左上角的y轴）</param>
        /// </summary>
        public static byte[] CutImgs(string stringFile, int width, int height, int x, int y)
        {
            // The input is base64 text; invalid text throws FormatException here, outside the try
            // in CutZoomImgs, so it reaches the caller.
            var byteFile = Convert.FromBase64String(stringFile);
            var ms = new MemoryStream(byteFile);

            var targerModel = new RectangleModel
            {
                X = 0,
                Y = 0,
                Width = width,
                Height = height
            };
            var imgModel = new RectangleModel
            {
                X = x,
                Y = y,
                Width = width,
                Height = height
            };
            return CutZoomImgs(ms, targerModel, imgModel);
        }

        /// <summary>
        /// 切割图片缩略
        /// <param name="imgPath">图片路径</param>
        /// <param name="targerModel">缩略图矩形</param>
        /// <param name="imgModel">原图矩形</param>
        /// <returns>缩略图字节数组</returns>
        /// </summary>
        public static byte[] CutZoomImg(string imgPath, RectangleModel targerModel, RectangleModel imgModel)
        {
            if (!File.Exists(imgPath))
            {
                return null;
            }
            // A missing file gives null; an existing file that is not an image throws from the
            // Bitmap constructor, and this method catches nothing.
            using (Bitmap bitmap = new Bitmap(imgPath))
            {
                MemoryStream ms = new MemoryStream();
                bitmap.Save(ms, ImageFormat.Jpeg);
                bitmap.Dispose();
                return CutZoomImgs(ms, targerModel, imgModel);
            }
        }

        /// <summary>
        /// 切割图片缩略
        /// <param name="fromFile">图片数据流</param>
        /// <param name="targerModel">缩略图矩形</param>
        /// <param name="imgModel">原图矩形</param>
        /// <returns>缩略图字节数组</returns>
        /// </summary>
        public static byte[] CutZoomImgs(Stream fromFile, RectangleModel targerModel, RectangleModel imgModel)
        {
            // Null input returns null; any failure inside the try is logged and also returns null,
            // so callers see only null.
            if (fromFile == null)
            {
                return null;
            }
            try
            {
                // Callers hand in streams they have just written or decoded, which leaves the
                // position past the data; rewinding lets the Bitmap read from the start.
                fromFile.Position = 0;
                using (Bitmap thumbnailBitmap = new Bitmap(fromFile))
                {
                    // The canvas has the target's size at 24 bits per pixel; the double sizes are
                    // truncated by the casts, so 312.5 becomes 312.
                    using (Bitmap bitmap = new Bitmap((int)targerModel.Width, (int)targerModel.Height, PixelFormat.Format24bppRgb))
                    {
                        // 72 dpi is stored as resolution metadata only; the pixel size is
                        // unchanged.
                        bitmap.SetResolution(72, 72);

                        using (Graphics graphics = Graphics.FromImage(bitmap))
                        {
                            graphics.DrawImageUnscaled(bitmap, 0, 0);
                            graphics.SmoothingMode = SmoothingMode.AntiAlias;
                            // Bicubic interpolation and high-quality pixel offset smooth the
                            // output when the source and target rectangles differ in size.
                            graphics.InterpolationMode
                                = InterpolationMode.HighQualityBicubic;
                            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                            graphics.Clear(Color.Transparent);
                            // The source rectangle is mapped onto the whole canvas: equal sizes
                            // give a crop, and a full-image source gives a resize, so a 1200×800
                            // source drawn into 300×200 is scaled by a quarter on both axes.
                            graphics.DrawImage(thumbnailBitmap,
                                   new Rectangle(0, 0,
                                   (int)targerModel.Width,
                                   (int)targerModel.Height),
                                   new Rectangle((int)imgModel.X, (int)imgModel.Y,
                                   (int)imgModel.Width, (int)imgModel.Height),
                                   GraphicsUnit.Pixel);

                            MemoryStream Stream = new MemoryStream();
                            // The output is JPEG whatever the input format was.
                            bitmap.Save(Stream, ImageFormat.Jpeg);
                            //释放资源
                            graphics.Dispose();
                            bitmap.Dispose();
                            thumbnailBitmap.Dispose();
                            return Stream.GetBuffer();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged at Info level instead of rethrown, and the method falls
                // through to null.
                LogManager.Info("CutZoomImgs 出错:", ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// 无比例改变大小，缩放图片
        /// </summary>
        /// <param name="fromFile">原图数据流</param>
        /// <param name="savePath">保存地址</param>
        /// <param name="maxWidth">目标图宽度</param>
        /// <param name="maxHeight">目标图高度</param>
        /// <returns>目标图</returns>
        public static byte[] ZoomAuto(Stream fromFile, string savePath, double maxWidth, double maxHeight)
        {
            //文件不存在时，创建该文件
            string dir = Path.GetDirectoryName(savePath);
            // GetDirectoryName returns null for a root path, which skips creation; otherwise
            // missing folders are created so the save below has a folder to write into.
            if (dir != null && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // The image is read from the stream's start; the library may leave the stream at any
            // position afterwards.
            fromFile.Position = 0;
            using Image oldImg = Image.FromStream(fromFile, true);
            int oldWidth = oldImg.Width;
            int oldHeight = oldImg.Height;
            // The comparison uses the double bounds before any truncation, so a 300-pixel width
            // fits a 300.5 bound. A picture within both bounds is saved unchanged in its original
            // format to savePath, and null tells the caller nothing was resized.
            if (oldWidth <= maxWidth && oldHeight <= maxHeight)
            {
                oldImg.Save(savePath, oldImg.RawFormat);
                return null;
            }
            // The bounds are truncated to int before scaling. GetRectangleModel never sets X or Y,
            // so the source rectangle below is the whole image at (0, 0) and the call is a pure
            // resize; 1200×800 within 300×300 gives 300×200.
            var newRect = GetRectangleModel(oldWidth, oldHeight, (int)maxWidth, (int)maxHeight);
            //无比例改变大小，缩放图片
            return CutZoomImgs(fromFile, new RectangleModel()
            {
                X = 0,
                Y = 0,
                Width = newRect.Width,
                Height = newRect.Height
            }, new RectangleModel()
            {
                X = newRect.X,
                Y = newRect.Y,
                Width = oldWidth,
                Height = oldHeight
            });
        }

        /// <summary>
        /// 无比例改变大小，缩放图片
        /// </summary>
        /// <param name="fromFile">原图数据流</param>
        /// <param name="maxWidth">目标图宽度</param>
        /// <param name="maxHeight">目标图高度</param>
        /// <returns>缩放比例后的图</returns>
        public static byte[] ZoomAuto(Stream fromFile, double maxWidth, double maxHeight)
        {
            // FileHelper passes streams that Image.FromStream has already read once, so the decode
            // here needs the position reset to the start.
            fromFile.Position = 0;
            using Image oldImg = Image.FromStream(fromFile, true);
            int oldWidth = oldImg.Width;
            int oldHeight = oldImg.Height;
            if (oldWidth <= maxWidth && oldHeight <= maxHeight)
            {
                // Unlike the savePath overload, a fitting picture is neither saved nor copied;
                // null alone tells the caller to keep the original.
                return null;
            }
            // Same aspect-preserving resize as the other ZoomAuto: 400×1000 within 200×200 has
            // ratios 2 and 5, so the height is bounded and the result is 80×200.
            var newRect = GetRectangleModel(oldWidth, oldHeight, (int)maxWidth, (int)maxHeight);
            //无比例改变大小，缩放图片
            return CutZoomImgs(fromFile, new RectangleModel()
            {
                X = 0,
                Y = 0,
                Width = newRect.Width,
                Height = newRect.Height
            }, new RectangleModel()
            {
                X = newRect.X,
                Y = newRect.Y,
                Width = oldWidth,
                Height = oldHeight
            });
        }

        /// <summary>
        /// 无比例改变大小，缩放图片
        /// </summary>
        /// <param name="fromFile">原图数据流</param>
        /// <param name="savePath">保存地址</param>
        /// <param name="maxWidth">目标图宽度</param>
        /// <param name="maxHeight">目标图高度</param>
        /// <returns>目标图</returns>
        public static byte[] ZoomAuto_TypeSvg(Stream fromFile, string savePath, double maxWidth, double maxHeight)
        {
            //文件不存在时，创建该文件
            string dir = Path.GetDirectoryName(savePath);
            if (dir != null && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // Matches the first ZoomAuto, except that the picture is decoded through the Bitmap
            // constructor.
            fromFile.Position = 0;
            using Bitmap oldImg = new Bitmap(fromFile);
            int oldWidth = oldImg.Width;
            int oldHeight = oldImg.Height;
            if (oldWidth <= maxWidth && oldHeight <= maxHeight)
            {
                // RawFormat keeps the decoded format, so a fitting picture is saved without
                // conversion.
                oldImg.Save(savePath, oldImg.RawFormat);
                return null;
            }
            var newRect = GetRectangleModel(oldWidth, oldHeight, (int)maxWidth, (int)maxHeight);
            //无比例改变大小，缩放图片
            return CutZoomImgs(fromFile, new RectangleModel()
            {
                X = 0,
                Y = 0,
                Width = newRect.Width,
                Height = newRect.Height
            }, new RectangleModel()
            {
                X = newRect.X,
                Y = newRect.Y,
                Width = oldWidth,
                Height = oldHeight
            });
        }

        /// <summary>
        /// 无比例，按设置的宽度和高度缩放图片
        /// </summary>
        /// <param name="imgPath">图片路径</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <returns>目标图数据流</returns>
        public static byte[] ZoomByWidthAndHeight(string imgPath, int width, int height)
        {
            // Resizes to exactly width×height without keeping the aspect ratio: a 400×300 picture
            // asked for 100×100 shrinks to a quarter across but a third down.
            if (!File.Exists(imgPath))
            {
                return null;
            }
            using (Bitmap bitmap = new Bitmap(imgPath))
            {
                MemoryStream ms = new MemoryStream();
                bitmap.Save(ms, ImageFormat.Jpeg);
                // The source rectangle is the whole picture, since X and Y default to 0.
                RectangleModel imgRectangle = new RectangleModel()
                {
                    Width = bitmap.Width,
                    Height = bitmap.Height
                };
                bitmap.Dispose();
                return ZoomByWidthAndHeight(ms, imgRectangle, width, height);
            }
        }

        /// <summary>
        /// 无比例，按设置的宽度和高度缩放图片
        /// </summary>
        /// <param name="fileStream">图片数据流</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <returns>目标图数据流</returns>
        public static byte[] GetZoomByWidthAndHeight(Stream fileStream, int width, int height)
        {
            // Same exact-size resize as the path overload, for an already open stream; the picture
            // is re-encoded as JPEG first.
            using (Bitmap bitmap = new Bitmap(fileStream))
            {
                MemoryStream ms = new MemoryStream();
                bitmap.Save(ms, ImageFormat.Jpeg);
                RectangleModel imgRectangle = new RectangleModel()
                {
                    Width = bitmap.Width,
                    Height = bitmap.Height
                };
                bitmap.Dispose();
                return ZoomByWidthAndHeight(ms, imgRectangle, width, height);
            }
        }

        /// <summary>
        /// 无比例，按设置的宽度和高度缩放图片
        /// </summary>
        /// <param name="fromFile">图片数据</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <returns>目标图数据流</returns>
        public static byte[] ZoomByWidthAndHeight(Stream fromFile, RectangleModel imgRectangle, int width, int height)
        {
            // X and Y stay 0, so the scaled source fills the whole canvas.
            RectangleModel tarRrctangle = new RectangleModel()
            {
                Width = width,
                Height = height
            };
            return CutZoomImgs(fromFile, tarRrctangle, imgRectangle);
        }

        /// <summary>
        /// 图片加文字水印
        /// </summary>
        /// <param name="watermarkText">文字内容</param>
        /// <param name="initImage">原图</param>
        private static void AddWatermarkText(string watermarkText, Image initImage)
        {
            // Null or empty text leaves the image untouched.
            if (string.IsNullOrEmpty(watermarkText))
            {
                return;
            }

            using (Graphics graphics = Graphics.FromImage(initImage))
            {
                // The text is drawn in white at 10 pt, 10 pixels in from the top-left corner, in
                // the named font family.
                System.String fontname = "黑体";
                System.Single fontsize = 10;
                Font font = new Font(fontname, fontsize);    //水印字体
                Brush brush = new SolidBrush(Color.White);
                graphics.DrawString(watermarkText, font, brush, 10, 10);
                graphics.Dispose();
            }
        }

        /// <summary>
        /// 图片加图片水印
        /// </summary>
        /// <param name="watermarkImage">水印图片</param>
        /// <param name="initImage">原图</param>
        private static void AddWatermarkImg(string watermarkImage, Image initImage)
        {
            // A missing watermark file is silently skipped.
            if (!File.Exists(watermarkImage))
            {
                return;
            }

            using (Image watermark = Image.FromFile(watermarkImage))
            {
                //判断水印图尺寸大小是否不大于原图尺寸
                if (initImage.Width >= watermark.Width && initImage.Height >= watermark.Height)
                {
                    // Reached only when the watermark fits within the picture in both dimensions;
                    // a larger watermark is not drawn at all.
                    Graphics graphics = Graphics.FromImage(initImage);
                    ImageAttributes imageAttributes = new ImageAttributes();
                    ColorMap colorMap = new ColorMap();
                    //ColorMatrix
                    //相关参数设置:记住RGB表示图片像素;A为alpha,图像的透明属性;记得2者区分;
                    //ColorMatrix为5乘5矩阵，对用于于RGBA分量，以及缩放和偏移向量;1代表完全变换，0代表正常
                    //如:
                    //    1.0f,  0.0f,  0.0f,  0.0f, 0.0f,
                    //    0.0f,  1.0f,  0.0f,  0.0f, 0.0f,
                    //    0.0f,  0.0f,  1.0f,  0.0f, 0.0f,
                    //    0.0f,  0.0f,  0.0f,  1.0f, 0.0f,
                    //    0.0f,  0.0f,  0.0f,  0.0f, 1.0f
                    //控制具体变换不同:第一行表示控制Red分量如何影响结果图像中红色分量,第二行表示控制Red分量如何影响结果图像中绿色分量, 第三行表示控制Red分量如何影响结果图像中蓝色分量, 第四行表示控制Red分量如何影响结果图像中alpha分量,第五行表示缩放或偏移
                    //ColorMap
                    //定义新旧颜色的映射。我们将使用ImageAttribute类的SetRemapTable方法，并传入旧颜色映射新颜色的表 
                    //映射3个属性:原图片色标;新图片色标;绘图区域坐标
                    colorMap.OldColor = Color.FromArgb(255, 0, 255, 0);
                    // With the old color set to pure green (ARGB 255, 0, 255, 0) and this new
                    // color fully transparent, green areas of the watermark become see-through.
                    colorMap.NewColor = Color.FromArgb(0, 0, 0, 0);
                    ColorMap[] remapTable = { colorMap };
                    imageAttributes.SetRemapTable(remapTable, ColorAdjustType.Bitmap);
                    // The 0.5 alpha factor halves each remaining pixel's opacity, so an opaque
                    // pixel with alpha 255 is drawn at about 128.
                    float[][] colorMatrixElements = {
                        new[] {1.0f,  0.0f,  0.0f,  0.0f, 0.0f},        // red scaling factor of 1
                        new[] {0.0f,  1.0f,  0.0f,  0.0f, 0.0f},        // green scaling factor of 1
                        new[] {0.0f,  0.0f,  1.0f,  0.0f, 0.0f},        // blue scaling factor of 1
                        new[] {0.0f,  0.0f,  0.0f,  0.5f, 0.0f},        // alpha scaling factor of 0.5
                        new[] {0.0f,  0.0f,  0.0f,  0.0f, 1.0f}         // three translations of 0.0f
                    };
                    //创建颜色矩阵
                    ColorMatrix cMatrix = new ColorMatrix(colorMatrixElements);
                    //原始图片传两次,第一次相当于对图片所有像素重绘一次,第二次加上透明处理(典制成一新纯色背景透明图片)
                    imageAttributes.SetColorMatrix(cMatrix, ColorMatrixFlag.Default,
                        ColorAdjustType.Bitmap);
                    // The watermark is drawn at its own size in the bottom-right corner: for an
                    // 800×600 picture and a 120×40 watermark the destination is (680, 560, 120,
                    // 40).
                    graphics.DrawImage(watermark,
                        new Rectangle(initImage.Width - watermark.Width,
                            initImage.Height - watermark.Height, watermark.Width,
                            watermark.Height),
                        0, 0, watermark.Width, watermark.Height, GraphicsUnit.Pixel,
                        imageAttributes);

                    graphics.Dispose();
                }
                watermark.Dispose();
            }
        }

        /// <summary>
        /// 验证上传的文件是否图片
        /// </summary>
        /// <param name="contentType">文件类型</param>
        /// <returns>是否符合条件</returns>
        public static bool IsWebImage(string contentType)
        {
            // Matching is exact and case-sensitive against five MIME types, so "image/PNG",
            // "image/svg+xml" or null all give false.
            if (contentType == "image/pjpeg" ||
                contentType == "image/jpeg" ||
                contentType == "image/gif" ||
                contentType == "image/bmp" ||
                contentType == "image/png")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获得无比例缩略图屏幕信息
        /// </summary>
        /// <param name="oldWidth">被处理图片的实际宽度</param>
        /// <param name="oldHeight">被处理图片的实际高度</param>
        /// <param name="maxWidth">目标图的宽度</param>
        /// <param name="maxHeight">目标图的高度</param>
        /// <returns>缩略图屏幕信息</returns>
        private static RectangleModel GetRectangleModel(double oldWidth, double oldHeight, double maxWidth, double maxHeight)
        {
            // Width and Height start as the original size and X and Y stay 0, so a picture within
            // both bounds comes back unchanged.
            RectangleModel rectangle = new RectangleModel()
            {
                Width = oldWidth,
                Height = oldHeight
            };

            if (oldWidth > maxWidth || oldHeight > maxHeight)
            {
                // The side that overshoots its bound the most is scaled to it, so a wide image that
                // is only too tall, for example 500×480 with a 600×300 bound, is scaled by height.
                if (oldWidth / maxWidth >= oldHeight / maxHeight)
                {
                    if (oldWidth > maxWidth)
                    {
                        // Equal ratios also land in this width branch. For 1200×800 within 300×300
                        // the ratios are 4 and 2.67, so the width becomes 300 and the height 800 ×
                        // 0.25 = 200.
                        rectangle.Width = maxWidth;
                        rectangle.Height = (oldHeight * (maxWidth / oldWidth));
                    }
                }
                else
                {
                    if (oldHeight > maxHeight)
                    {
                        rectangle.Height = maxHeight;
                        // The 500×480 example above ends here with height 300 and width 500 ×
                        // 300/480 = 312.5, which CutZoomImgs later truncates to 312.
                        rectangle.Width = (oldWidth * (maxHeight / oldHeight));
                    }
                }
            }
            return rectangle;
        }
    }
}
