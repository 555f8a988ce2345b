/*
 * Wraps a seekable source stream for archive preview and serves every read from local temp files,
 * not from the source directly. The constructor splits the source length into 5 MiB blocks and
 * creates a temp folder for this instance. Seek only moves Position. Read finds the blocks
 * covering Position to Position + count, copies that block span from the source into a new temp
 * file unless the last written span already matches, and then reads from that file. Once
 * _maxDownCount blocks have been copied, the next new span copies the whole source, and later
 * reads go through one file stream kept open on it.
 */
using System.IO;
using System.Linq;
using MelvoZa.FileAgent;
using HDF.Core.Utility;
namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// One block of the source. Index is its place in blockList, Start is its first byte offset,
    /// and End is the offset where the next block starts, or Length for the last block.
    /// </summary>
    class CompressedStreamExtList
    {
        public int Index { get; set; }
        public long Start { get; set; }
        public long End { get; set; }
        public bool IsDown { get; set; }
    }
    /// <summary>
    /// 压缩包预览的时候使用
    /// </summary>
    public class CompressedStream : EDoc2Stream
    {
        private Stream _stream;
        /// <summary>
        /// Number of blocks, fixed by the constructor; Read treats a span from block 0 to the last
        /// index as a copy of the whole file.
        /// </summary>
        private int needDownCount = 0;

        private int _fileId = 0;
        private int _fileVerId = 0;
        private int _maxDownCount;
        /// <summary>
        /// Blocks copied so far over all spans, counting a block again each time it is copied
        /// again; compared with _maxDownCount before each new span is written.
        /// </summary>
        private int _downCount = 0;
        private string _tempPath;
        /// <summary>
        /// Read-only stream on the whole-file temp file, opened once and kept open until Close or
        /// Dispose.
        /// </summary>
        private Stream _allFileStream;
        /// <summary>
        /// First and last block index, and the path, of the most recently written temp file; Read
        /// reuses that file when a request covers the same span.
        /// </summary>
        private int lastReadStartIndex = 0;
        private int lastReadEndIndex = 0;

        /// <summary>
        /// 默认大小为5M
        /// </summary>
        private long defaultLen = 1024 * 1024 * 5;
        private System.Collections.Generic.List<CompressedStreamExtList> blockList = new System.Collections.Generic.List<CompressedStreamExtList>();
        /// <summary>
        /// Temp files live under wwwroot/external/tempcompressed in the current working directory.
        /// </summary>
        private readonly string LocalBaseTmpPath = $"{Directory.GetCurrentDirectory()}{Path.DirectorySeparatorChar}wwwroot{Path.DirectorySeparatorChar}external{Path.DirectorySeparatorChar}tempcompressed{Path.DirectorySeparatorChar}";
        private string lastWriteFilePath = "";
        public CompressedStream(Stream stream, int fileId, int fileVerId, int maxDownCount)
        {
            _stream = stream;
            _fileId = fileId;
            _fileVerId = fileVerId;
            _maxDownCount = maxDownCount;
            // Example: a 12 MiB source gives ceil(12 / 5) = 3 blocks, covering 0–5 MiB, 5–10 MiB
            // and 10–12 MiB, and an empty source gives none. Length is taken from the source here,
            // so it must be available at construction.
            needDownCount = System.Convert.ToInt32(System.Math.Ceiling(Length * 1.0 / defaultLen));
            for (int i = 0; i < needDownCount; i++)
            {
                long readStartIndex = i * defaultLen;
                long readEndIndex = (i + 1) * defaultLen;
                // The last block ends at Length, so it may be shorter than 5 MiB.
                if (i == needDownCount - 1)
                {
                    readEndIndex = Length;
                }
                blockList.Add(new CompressedStreamExtList { Index = i, Start = readStartIndex, End = readEndIndex });
            }
            // A new GUID for each instance keeps the temp folders of the same file version apart.
            _tempPath = Path.Combine(LocalBaseTmpPath, $"{fileId}_{fileVerId}_{System.Guid.NewGuid().ToString("N")}");
            if (!Directory.Exists(_tempPath))
            {
                Directory.CreateDirectory(_tempPath);
            }
        }

        public override bool CanRead => _stream.CanRead;

        public override bool CanSeek => _stream.CanSeek;

        public override bool CanTimeout => _stream.CanTimeout;

        public override bool CanWrite => _stream.CanWrite;

        public override long Length => _stream.Length;

        /// <summary>
        /// Position is held here and not on the source; Seek and Read move it, and the source is
        /// only positioned while blocks are copied.
        /// </summary>
        public override long Position { get; set; }

        public long ReadCount { get; set; }

        /// <summary>
        /// The source is closed first; errors while cleaning up temp files are written to the
        /// console and not rethrown.
        /// </summary>
        public override void Close()
        {
            _stream.Close();
            try
            {
                _allFileStream?.Close();
                if (Directory.Exists(_tempPath))
                {
                    Directory.Delete(_tempPath,true);
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine($"压缩包临时文件清理异常：{_tempPath},ex={ex}");
            }
        }
        /// <summary>
        /// Releases both streams but leaves the temp folder in place, since only Close deletes it.
        /// </summary>
        public void Dispose()
        {
            _stream.Dispose();
            _allFileStream?.Dispose();
        }
        protected override void Dispose(bool disposing)
        {
            Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Writes are not taken: CallWrite and SetLength do nothing, and Write and Flush throw
        /// NotSupportedException.
        /// </summary>
        public override void CallWrite(byte[] buffer, int offset, int count,bool merge = false)
        {
        }

        public override void Flush()
        {
            throw new System.NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            long totalLength = Length;
            if (Position >= totalLength)
            {
                return 0;
            }
            ReadCount++;
            // End offset of the request; when it lies past the last block it matches no block, and
            // the last block is used instead.
            long readPosition = Position + count;
            //计算当前要从哪一段区间内获取值
            CompressedStreamExtList readStartObj = blockList.Find(delegate (CompressedStreamExtList a) {
                // A boundary offset lies in two blocks and Find returns the first match, so an
                // offset of exactly 5 MiB belongs to block 0.
                return Position >= a.Start && Position <= a.End;
            });
            CompressedStreamExtList readEndObj = blockList.Find(delegate (CompressedStreamExtList a) {
                return readPosition >= a.Start && readPosition <= a.End;
            });
            //因为zip压缩包要读取文件头和文件尾，所以中间为需要读全部数据
            if (readEndObj == null)
            {
                readEndObj = blockList.Last();
            }
            //调到末尾的时候只读一块读取的时候，第一块读出来的，已经是所有数据了
            if (lastReadStartIndex==0&&lastReadEndIndex==(needDownCount - 1)&& System.IO.File.Exists(lastWriteFilePath))
            {
                // Opened once and reused for all later reads of the whole-file copy.
                if (_allFileStream==null)
                {
                    _allFileStream = System.IO.File.OpenRead(lastWriteFilePath);
                }
                // The whole-file temp file starts at source offset 0, so Position is also its
                // offset in the file.
                _allFileStream.Seek(Position, SeekOrigin.Begin);
                Position = readPosition;
                return _allFileStream.Read(buffer,offset,count);
            }
            // Same block span as the last temp file. Its offset is Position minus the first
            // block's Start: Position 7 MiB in a span starting at 5 MiB reads from file offset 2
            // MiB.
            if (readStartObj.Index == lastReadStartIndex && readEndObj.Index == lastReadEndIndex && System.IO.File.Exists(lastWriteFilePath))
            {
                long currentWriteFileReadLen = Position - readStartObj.Start;
                using (var stream = System.IO.File.OpenRead(lastWriteFilePath))
                {
                    stream.Seek(currentWriteFileReadLen, SeekOrigin.Begin);
                    Position = readPosition;
                    return stream.Read(buffer, offset, count);
                }
            }
            else
            {
                //超出最大下载中之后从第一块开始取
                if (_downCount >= _maxDownCount)
                {
                    // Example with _maxDownCount 2 on a 12 MiB source: reading the header copies
                    // block 0 and reading the tail copies block 2. The next new span then copies
                    // blocks 0 to 2, after which the whole-file branch serves every read.
                    readStartObj = blockList.First();
                    readEndObj = blockList.Last();
                }
                lastReadStartIndex = readStartObj.Index;
                lastReadEndIndex = readEndObj.Index;
                // Ticks in the name give each written span its own file.
                lastWriteFilePath = Path.Combine(_tempPath, $"{_fileVerId}_{readStartObj.Index}-{readEndObj.Index}_{readStartObj.Start}-{readEndObj.End}_{System.DateTime.Now.Ticks}.tmp");
                using (var stream = System.IO.File.Open(lastWriteFilePath, FileMode.OpenOrCreate))
                {
                    for (int i = readStartObj.Index; i <= readEndObj.Index; i++)
                    {
                        //计算每次要读的字节数
                        long readLen = blockList[i].End - blockList[i].Start;
                        var buffer_ = new byte[readLen];
                        //因为是两次读完成，所以需要调整位移
                        _stream.Seek(blockList[i].Start, SeekOrigin.Begin);
                        int got = 0, n;
                        // A source read may return fewer bytes than asked for, so this loops until
                        // the block is full or the source returns 0.
                        while (got < readLen && (n = _stream.Read(buffer_, got, (int)readLen - got)) > 0)
                        {
                            got += n;
                        }
                        stream.Write(buffer_, 0, (int)readLen);
                        _downCount++;
                    }
                }
                // The new file also starts at readStartObj.Start, so the offset works out the same
                // way as for a reused span.
                long currentWriteFileReadLen = Position - readStartObj.Start;
                using (var stream = System.IO.File.OpenRead(lastWriteFilePath))
                {
                    stream.Seek(currentWriteFileReadLen, SeekOrigin.Begin);
                    Position = readPosition;
                    return stream.Read(buffer, offset, count);
                }
            }
        }

        /// <summary>
        /// Only moves Position; nothing is read from the source until Read. SeekOrigin.End adds
        /// offset to Length, so Seek(-100, End) on a 12 MiB source lands 100 bytes before the end.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin:
                    Position = offset;
                    break;
                case SeekOrigin.Current:
                    Position += offset;
                    break;
                case SeekOrigin.End:
                    Position = Length + offset;
                    break;
            }
            return Position;
        }

        public override void SetLength(long value)
        {
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException();
        }
    }
}
