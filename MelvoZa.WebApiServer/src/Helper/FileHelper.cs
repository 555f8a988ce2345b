/*
 * Saves base64-encoded uploads under a configurable root and returns either a relative path or
 * base64 image data, using ImgHelper to shrink pictures to a ZoomModel's bounds. The constructors
 * set the root directory, size limit, allowed-type list and random-folder switch. The
 * UpLoadImage/UpLoadFile overloads all reach one private routine that decodes, checks size, builds
 * a month folder, keeps the target path inside it with IsUnderDirectory, and writes. A separate
 * SVG route writes the raw bytes, rasterizes them through Aspose.Imaging after a one-time license
 * load, shrinks the result and deletes the written file. Failures come back as short code strings
 * through the ref error argument.
 */
using Aspose.Imaging;
using Aspose.Imaging.ImageOptions;
using MelvoZa.Package.Log;
using System;
using System.Collections;
using System.IO;

namespace MelvoZa.WebApiServer.Helper {
    /// <summary>
    /// 文件操作类
    /// </summary>
    public sealed class FileHelper {
        /// <summary>
        /// 上传图片文件保存路径
        /// </summary>
        private string _fileDirectory = $@"{Path.DirectorySeparatorChar}UploadFile{Path.DirectorySeparatorChar}";
        /// <summary>
        /// 上传图片文件限制大小
        /// </summary>
        private int _fileMaxSize = 5;
        /// <summary>
        /// 上传图片文件限制类型
        /// </summary>
        private string _fileType = ".jpg,.png,bmp,.jpeg,.svg";
        /// <summary>
        /// 图片文件返回地址
        /// </summary>
        private string _imagesURL = $@"Uploadfile{Path.DirectorySeparatorChar}userIcon{Path.DirectorySeparatorChar}";
        /// <summary>
        /// 是否开启随机文件夹保存
        /// </summary>
        private bool _randomFolder = true;

        /// <summary>
        /// 文件操作构造函数
        /// </summary>
        public FileHelper() {
            // With the defaults, Path.Combine appends the relative _imagesURL to the root, giving
            // /UploadFile/Uploadfile/userIcon/ (shown with / as separator); both pieces end in a
            // separator, so later code can append a folder name to FileDir directly.
            FileDir = Path.Combine(FileDir, _imagesURL);
        }

        /// <summary>
        /// 文件操作构造函数
        /// </summary>
        /// <param name="fileDirectory">文件根目录</param>
        /// <param name="fileMaxSize">可上传的文件大小M</param>
        /// <param name="fileType">上传文件的类型</param>
        public FileHelper(string fileDirectory, int fileMaxSize, string fileType = "") {
            // Null or empty arguments keep the field defaults, so passing "" here behaves like the
            // parameterless constructor for that setting.
            if (!string.IsNullOrEmpty(fileType)) {
                FileType = fileType;
            }

            // Zero or negative sizes are ignored, leaving the 5 MB default in place.
            if (fileMaxSize > 0) {
                FileMaxSize = fileMaxSize;
            }

            if (!string.IsNullOrEmpty(fileDirectory)) {
                FileDir = fileDirectory;
            }
            // The combine runs after any override, so a custom root still gets the
            // Uploadfile/userIcon/ subpath appended.
            FileDir = Path.Combine(FileDir, _imagesURL);
        }

        /// <summary>
        /// 文件操作构造函数
        /// </summary>
        /// <param name="fileDirectory">文件根目录</param>
        /// <param name="fileMaxSize">可上传的文件大小M</param>
        /// <param name="fileType">上传文件的类型</param>
        /// <param name="randomFolder">是否开启随机文件夹</param>
        public FileHelper(string fileDirectory, int fileMaxSize, string fileType, bool randomFolder) {
            if (!string.IsNullOrEmpty(fileType)) {
                FileType = fileType;
            }

            if (fileMaxSize > 0) {
                FileMaxSize = fileMaxSize;
            }

            if (!string.IsNullOrEmpty(fileDirectory)) {
                FileDir = fileDirectory;
            }

            // Besides the three-argument constructor's settings, this one also sets the
            // random-folder switch, which otherwise defaults to true.
            _randomFolder = randomFolder;
            FileDir = Path.Combine(FileDir, _imagesURL);
        }

        /// <summary>
        /// 文件操作构造函数
        /// </summary>
        /// <param name="fileDirectory">文件根目录</param>
        /// <param name="fileMaxSize">可上传的文件大小M</param>
        /// <param name="fileType">上传文件的类型</param>
        /// <param name="randomFolder">是否开启随机文件夹</param>
        /// <param name="imageUrl">返回随机的文件路径</param>
        public FileHelper(
            string fileDirectory,
            int fileMaxSize,
            string fileType,
            bool randomFolder,
            string imageUrl) {
            if (!string.IsNullOrEmpty(fileType)) {
                FileType = fileType;
            }

            if (fileMaxSize > 0) {
                FileMaxSize = fileMaxSize;
            }

            if (!string.IsNullOrEmpty(fileDirectory)) {
                FileDir = fileDirectory;
            }

            _randomFolder = randomFolder;

            // This constructor never combines FileDir with the image path: files are saved
            // directly under fileDirectory (plus any month folder), while imageUrl only becomes
            // the prefix of the returned relative path.
            if (!string.IsNullOrEmpty(imageUrl)) {
                _imagesURL = imageUrl;
            }
        }

        /// <summary>
        /// 上传文件类型，如：".jpg,.png,.html"
        /// </summary>
        public string FileType {
            get {
                return _fileType;
            }
            set {
                _fileType = value;
            }
        }

        /// <summary>
        /// 获取文件根目录
        /// </summary>
        public string FileDir {
            // Path.Combine with a single argument returns that argument, so the getter yields the
            // stored directory as it is.
            get { return Path.Combine(_fileDirectory); }
            set {
                _fileDirectory = value;
            }
        }

        /// <summary>
        /// 上传文件大小限制
        /// </summary>
        public int FileMaxSize {
            get {
                // Stored in megabytes, read back in bytes: the default 5 gives 5 × 1024 × 1024 =
                // 5242880. The product is int arithmetic, so only values up to 2047 give a
                // positive limit.
                return _fileMaxSize * 1024 * 1024; //换算成字节
            }
            set {
                _fileMaxSize = value;
            }
        }

        /// <summary>
        /// 是否开启随机文件夹
        /// </summary>
        public bool IsRandomFolder {
            get {
                return _randomFolder;
            }
            set {
                _randomFolder = value;
            }
        }

        /// <summary>
        /// 上传图片文件
        /// </summary>
        /// <param name="httpPostFile">从前台传过来的文件</param>
        /// <param name="error">返回错误信息</param>
        /// <param name="zoomModel">上传的头像图片</param>
        /// <returns>保存文件路径</returns>
        public string UpLoadImage(
           string httpPostFile,
           ref string error,
           ZoomModel zoomModel, string fileName) {
            // A caller-chosen fileName is used as the stored name; the private routine still
            // appends .jpg and refuses names that resolve outside the target folder.
            return UpLoadFile(httpPostFile, ref error, zoomModel, fileName);
        }

        /// <summary>
        /// 上传图片文件
        /// </summary>
        /// <param name="httpPostFile">从前台传过来的文件</param>
        /// <param name="error">返回错误信息</param>
        /// <param name="zoomModel">上传的头像图片</param>
        /// <returns>保存文件路径</returns>
        public string UpLoadImage(
            string httpPostFile,
            ref string error,
            ZoomModel zModel) {
            // An empty name makes the private routine generate a timestamp-based one.
            return UpLoadFile(httpPostFile, ref error, zModel, string.Empty);
        }

        /// <summary>
        /// 上传附件
        /// </summary>
        /// <param name="httpPostFile">从前台传过来的文件</param>
        /// <param name="error">返回错误信息</param>
        /// <returns>附件路径</returns>
        public string UpLoadFile(
           string httpPostFile,
           ref string error) {
            // A null ZoomModel skips resizing, so the decoded image is saved at full size.
            return UpLoadFile(httpPostFile, ref error, null, string.Empty);
        }

        /// <summary>
        /// 上传图片文件
        /// </summary>
        /// <param name="httpPostFile">从前台传过来的文件</param>
        /// <param name="error">返回错误信息</param>
        /// <param name="zoomModel">上传的头像图片</param>
        /// <returns>保存文件路径</returns>
        public string UpLoadImage_TypeSvg(
           string httpPostFile,
           ref string error,
           ZoomModel zoomModel, string fileName) {
            // Unlike the other upload entry points, this route returns base64 image data rather
            // than a saved path.
            return UpLoadFile_TypeSvg(httpPostFile, ref error, zoomModel, fileName);
        }

        /// <summary>
        /// The static flag makes the license load happen once per process; if SetLicense throws,
        /// the flag stays false and the next call tries again.
        /// </summary>
        public static void CheckSvgLic() {
            try {
                if (_isSvg) {
                    return;
                }
                global::Aspose.Svg.License licSvg = new global::Aspose.Svg.License();
                licSvg.SetLicense(licName);
                _isSvg = true;
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Same once-only pattern as CheckSvgLic for the imaging library; the two flags are
        /// independent, so loading one license does not mark the other as loaded.
        /// </summary>
        public static void CheckImgLic() {
            try {
                if (_isImg) {
                    return;
                }
                global::Aspose.Imaging.License licImaging = new global::Aspose.Imaging.License();
                licImaging.SetLicense(licName);
                _isImg = true;
            } catch (Exception ex) {
                throw ex;
            }
        }
        private static bool _isSvg = false;
        private static bool _isImg = false;
        /// <summary>
        /// Both license checks pass this one file name to SetLicense.
        /// </summary>
        private static string licName = "Aspose.Total.NET.lic";

        /// <summary>
        /// 判断路径是否位于指定目录之内
        /// </summary>
        /// <param name="directory">目录</param>
        /// <param name="path">文件路径</param>
        /// <returns>是否在目录内</returns>
        private static bool IsUnderDirectory(string directory, string path) {
            // GetFullPath resolves relative segments, so a name such as ../x.jpg under /data/icons
            // becomes /data/x.jpg and fails the prefix test below.
            string baseDir = Path.GetFullPath(directory);
            // Appending the separator stops a sibling folder such as /data/icons2 from matching
            // the base /data/icons by plain prefix.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                baseDir += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            // Ordinal comparison is case-sensitive, so the same folder spelled with different
            // letter case counts as outside.
            return fullPath.StartsWith(baseDir, StringComparison.Ordinal);
        }
        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="stringFile">从前台传过来的流</param>
        /// <param name="error">返回错误信息</param>
        /// <param name="zModel">上传的头像图片</param>
        /// <param name="fileName">文件名称，为空时随机生成</param>
        /// <returns>保存路径</returns>
        private string UpLoadFile_TypeSvg(string stringFile, ref string error, ZoomModel zModel, string fileName) {
            // Generated names are the 11 digits of day, hour, minute, second and millisecond
            // followed by a random 0–999 without padding, so they have 12 to 14 digits.
            if (string.IsNullOrEmpty(fileName)) {
                //生成图片名字
                string tmpFileName = DateTime.Now.ToString("ddHHmmssfff");
                var rnd = new Random().Next(1000);
                fileName = tmpFileName + rnd.ToString();
            }
            MemoryStream stream = null;

            try {
                // Invalid base64 throws FormatException, which the catch turns into error "3" and
                // an empty return.
                var byteFile = Convert.FromBase64String(stringFile);
                stream = new MemoryStream(byteFile);
                using System.DrawingCore.Image image = new System.DrawingCore.Bitmap(stream);
                //获取文件大小
                var length = stream.Length;
                //获取文件后缀
                string fileExt = Path.GetExtension(fileName);
                if (fileExt == null) {
                    return "0";
                }
                // The stored extension is fixed to .svg whatever the name ends with; fileName is
                // used as given, so "a.png" is stored as "a.png.svg".
                string ext = ".svg";

                //文件大小限制
                if (length > FileMaxSize) {
                    // Size is measured on the decoded bytes, not on the base64 text, which is
                    // about a third longer. The code is both written to error and returned.
                    error = "1";
                    return error;
                }

                string ymd = DateTime.Now.ToString("yyyy-MM");

                //获取保存路径
                string strFileDir = FileDir;
                //判断是否需要启用随机文件夹
                if (IsRandomFolder) {
                    // With the constructors that combine in _imagesURL, FileDir ends with a
                    // separator, so plain concatenation gives …/userIcon/yyyy-MM.
                    strFileDir += ymd;
                }

                //strFileDir不存在时创建该文件夹
                if (strFileDir != "") {
                    // CreateDirectory also builds any missing parent folders.
                    if (!Directory.Exists(strFileDir)) {
                        Directory.CreateDirectory(strFileDir);
                    }
                } else {
                    error = "2";
                    return error;
                }

                //构建保存路径
                string strImageName = fileName + ext;
                string strSavePath = Path.Combine(strFileDir, strImageName);
                // A fileName containing ../ segments or a rooted path would make Path.Combine
                // point outside strFileDir; this check returns "2" before anything is written.
                if (!IsUnderDirectory(strFileDir, strSavePath)) {
                    error = "2";
                    return error;
                }

                //判断该文件是否已经存在
                if (File.Exists(strSavePath)) {
                    // An existing file with the same name is removed first, so repeated uploads
                    // with one fileName replace each other.
                    DeleteFile(strSavePath);
                }

                // The raw upload bytes go to disk because the Aspose loader below reads from this
                // path.
                File.WriteAllBytes(strSavePath, byteFile);

                // The license has to be set before Aspose.Imaging loads the file.
                CheckImgLic();
                using (global::Aspose.Imaging.Image imageTemp = global::Aspose.Imaging.Image.Load(strSavePath)) {
                    using (MemoryStream stemp = new MemoryStream()) {
                        // The PNG export gets SvgRasterizationOptions so the vector content is
                        // rendered into pixels, and the result is kept in memory only.
                        imageTemp.Save(stemp, new global::Aspose.Imaging.ImageOptions.PngOptions() {
                            VectorRasterizationOptions = new SvgRasterizationOptions(),
                        });
                        // This ZoomAuto overload returns null when the PNG already fits within
                        // MaxWidth×MaxHeight. zModel must be non-null here; a null one throws and
                        // ends in error "3".
                        byte[] smallStream = ImgHelper.ZoomAuto(stemp, zModel.MaxWidth, zModel.MaxHeight);
                        // The .svg written above is a temporary copy and is deleted before either
                        // return below.
                        if (File.Exists(strSavePath)) {
                            DeleteFile(strSavePath);
                        }
                        if (smallStream == null) {
                            // A picture that needs no shrinking therefore yields the literal
                            // string "error", with the error argument left unchanged.
                            return "error";
                        }
                        return Convert.ToBase64String(smallStream);
                    }
                }
            } catch (Exception e) {
                LogManager.Error("上传头像出错:>>>>>>>>>>", e.ToString());
                // Any exception inside the try, whether from decoding, file IO or the imaging
                // library, ends here with code "3" and an empty result.
                error = "3";
                return string.Empty;
            } finally {
                // The finally closes the decoding stream on every path, including the early code
                // returns.
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="stringFile">从前台传过来的流</param>
        /// <param name="error">返回错误信息</param>
        /// <param name="zModel">上传的头像图片</param>
        /// <param name="fileName">文件名称，为空时随机生成</param>
        /// <returns>保存路径</returns>
        private string UpLoadFile(string stringFile, ref string error, ZoomModel zModel, string fileName) {
            if (string.IsNullOrEmpty(fileName)) {
                //生成图片名字
                string tmpFileName = DateTime.Now.ToString("ddHHmmssfff");
                var rnd = new Random().Next(1000);
                fileName = tmpFileName + rnd.ToString();
            }
            MemoryStream stream = null;
            try {

                var byteFile = Convert.FromBase64String(stringFile);
                stream = new MemoryStream(byteFile);
                // Decoding here rejects data System.DrawingCore cannot read, since it throws into
                // the catch. It also moves the stream position, which is why ZoomAuto rewinds the
                // stream before reading it again.
                using var image = System.DrawingCore.Image.FromStream(stream);
                //获取文件大小
                var length = stream.Length;
                //获取文件后缀
                string fileExt = Path.GetExtension(fileName);
                if (fileExt == null) {
                    return "0";
                }
                // The extension checked and stored is always .jpg, regardless of the supplied name
                // or the actual image format.
                string ext = ".jpg";
                //文件类型限制验证
                var arrFileType = new ArrayList();
                if (ext.Equals(".jpeg") || (ext.Equals(".png")) || ext.Equals("bmp")) {
                    ext = ".jpg";
                }
                // The allowed list is split on commas and lowercased but not trimmed, so ".png,
                // .jpg" yields " .jpg", which does not match. The default list contains .jpg and
                // passes; a custom FileType without .jpg rejects every upload with "0".
                foreach (string stext in FileType.Split(',')) {
                    arrFileType.Add(stext.ToLower());
                }
                if (!arrFileType.Contains(ext)) {
                    error = "0";
                    return error;
                }

                //文件大小限制
                if (length > FileMaxSize) {
                    error = "1";
                    return error;
                }

                string ymd = DateTime.Now.ToString("yyyy-MM");

                //获取保存路径
                string strFileDir = FileDir;
                //判断是否需要启用随机文件夹
                if (IsRandomFolder) {
                    // Path.Combine inserts a separator when needed, so this route works even if
                    // FileDir lacks a trailing one.
                    strFileDir = Path.Combine(strFileDir, ymd);
                }

                //strFileDir不存在时创建该文件夹
                if (strFileDir != "") {
                    if (!Directory.Exists(strFileDir)) {
                        Directory.CreateDirectory(strFileDir);
                    }
                } else {
                    error = "2";
                    return error;
                }

                //构建保存路径
                string strImageName = fileName + ext;
                string strSavePath = Path.Combine(strFileDir, strImageName);
                // Same check as the SVG route: a caller-supplied fileName with ../ segments or a
                // rooted path is refused with "2".
                if (!IsUnderDirectory(strFileDir, strSavePath)) {
                    error = "2";
                    return error;
                }

                //判断该文件是否已经存在
                if (File.Exists(strSavePath)) {
                    // Deleting first means a name clash replaces the earlier upload.
                    DeleteFile(strSavePath);
                }

                //对图片进行缩略
                if (zModel != null) {
                    //获取缩略图保存路径
                    zModel.SavePath = strSavePath;

                    //获取图片缩略流
                    byte[] smallStream = ImgHelper.ZoomAuto(stream, zModel.SavePath, zModel.MaxWidth, zModel.MaxHeight);

                    //保存图片
                    ImgHelper.SaveImage(strSavePath, smallStream);
                } else {
                    // Without a ZoomModel the decoded image is written at its original size. With
                    // one, ZoomAuto either saves the original itself when it fits (returning null,
                    // after which SaveImage writes nothing) or returns resized JPEG bytes that
                    // SaveImage decodes and writes to the same path.
                    image.Save(strSavePath);
                }

                //返回保存路径
                if (IsRandomFolder) {
                    // The returned path is relative and uses _imagesURL as its prefix, for example
                    // Uploadfile/userIcon/yyyy-MM/<name>.jpg; FileDir is not part of it.
                    return Path.Combine(_imagesURL, ymd, strImageName);
                } else {
                    return Path.Combine(_imagesURL, strImageName);
                }
            } catch (Exception e) {
                LogManager.Error("上传头像出错:>>>>>>>>>>", e.ToString());
                error = "3";
                return string.Empty;
            } finally {
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// 上传头像图片
        /// </summary>
        /// <param name="base64File">Base64流</param>
        /// <param name="error">错误码</param>
        /// <param name="zModel">图片缩放设置</param>
        /// <returns>返回base64流</returns>
        public string UpLoadHeadImg(string base64File, ref string error, ZoomModel zModel, string fileName) {
            // Nothing is written to disk here: the image is only decoded, checked against the size
            // limit and shrunk in memory.
            MemoryStream stream = null;
            try {
                var byteFile = Convert.FromBase64String(base64File);
                stream = new MemoryStream(byteFile);
                // Decoding serves as the image-format check; ZoomAuto rewinds the stream before
                // reading it again.
                using var image = System.DrawingCore.Image.FromStream(stream);

                //获取文件大小
                var length = stream.Length;

                //文件大小限制
                if (length > FileMaxSize) {
                    error = "1";
                    return error;
                }
                //对图片进行缩略
                byte[] smallStream = ImgHelper.ZoomAuto(stream, zModel.MaxWidth, zModel.MaxHeight);
                // A null from ZoomAuto means the picture already fits the bounds, so the caller's
                // base64 is returned unchanged; a null zModel throws earlier and ends in error
                // "3".
                if (smallStream == null) {
                    return base64File;
                }
                return Convert.ToBase64String(smallStream);
            } catch (Exception e) {
                LogManager.Error("上传头像出错:>>>>>>>>>>", e.ToString());
                error = "3";
                return string.Empty;
            } finally {
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>成功或失败</returns>
        public bool DeleteFile(string filePath) {
            // Returns false both when the file is missing and when deletion raises IOException;
            // other exceptions, such as access being denied, are not caught and reach the caller.
            if (File.Exists(filePath)) {
                var fileInfo = new FileInfo(filePath);
                // XOR toggles the read-only bit; the test guarantees the bit is set, so the toggle
                // clears it and leaves other attributes alone.
                if ((fileInfo.Attributes & FileAttributes.ReadOnly) > 0) {
                    fileInfo.Attributes = fileInfo.Attributes ^ FileAttributes.ReadOnly;
                }

                try {
                    File.Delete(filePath);
                } catch (IOException) {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 删除目录
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public void DeleteDirectory(string filePath) {
            // A missing directory is a silent no-op.
            if (Directory.Exists(filePath) == false) {
                return;
            }
            try {
                var directory = new DirectoryInfo(filePath);
                if ((directory.Attributes & FileAttributes.ReadOnly) > 0) {
                    directory.Attributes = directory.Attributes ^ FileAttributes.ReadOnly;
                }
                // DeleteDir empties the tree first because DirectoryInfo.Delete() without
                // arguments only removes an empty directory; if DeleteDir stopped partway, this
                // Delete raises IOException, which is swallowed.
                DeleteDir(filePath);
                directory.Delete();
            } catch (IOException) {
                return;
            }
        }

        /// <summary>
        ///  删除目录文件
        /// </summary>
        /// <param name="srcPath">针对目录</param>
        public static void DeleteDir(string srcPath) {
            try {
                // An empty srcPath throws on this index and a null one on Length; both land in the
                // catch-all and nothing is deleted.
                if (srcPath[srcPath.Length - 1] != Path.DirectorySeparatorChar)
                    srcPath += Path.DirectorySeparatorChar;
                // Files at this level are removed before recursing, and each subdirectory is
                // deleted only after its own recursive call has emptied it.
                string[] files = Directory.GetFiles(srcPath);
                foreach (string file in files) {
                    var fileInfo = new FileInfo(file);
                    if ((fileInfo.Attributes & FileAttributes.ReadOnly) > 0) {
                        fileInfo.Attributes = fileInfo.Attributes ^ FileAttributes.ReadOnly;
                    }

                    fileInfo.Delete();
                }

                string[] dirs = Directory.GetDirectories(srcPath);
                foreach (var directory in dirs) {
                    var directoryInfo = new DirectoryInfo(directory);
                    if ((directoryInfo.Attributes & FileAttributes.ReadOnly) > 0) {
                        directoryInfo.Attributes = directoryInfo.Attributes ^ FileAttributes.ReadOnly;
                    }

                    DeleteDir(directory);
                    directoryInfo.Delete();
                }
            } catch (Exception) {
                // ignored
            }
        }
    }
}
