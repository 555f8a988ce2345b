using System;
using MelvoZa.Document;

namespace MelvoZa.Conversion
{
    /// <summary>
    /// A conversion of a file version to queue or to store, with its time.
    /// </summary>
    public class EDoc2FileConversionInfo : IEDoc2FileConversion
    {
        public DateTime ConversionTime { get; set; }
    }
}
