using System.Data;

namespace MelvoZa.Data.DataProviders
{
    /// <summary>
    /// A row read from a data reader: SetPropertyValues fills the properties from the reader's current row.
    /// </summary>
    public abstract class Entity
    {
        public abstract void SetPropertyValues(IDataReader reader);
    }
}
