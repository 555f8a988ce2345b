using System.ComponentModel.DataAnnotations;
using MelvoZa.Document;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A language the installation offers.
    /// </summary>
    public class DmsLanguageDataEntity : ILanguageInfo
    {
        [Key]
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
