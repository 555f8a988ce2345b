using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    /// <summary>
    /// The settings of metadata attributes.
    /// </summary>
    public interface IEDoc2MetaAttrManagement
    {
        int GetEDoc2MetaAttrConfig(int attrId, out IEDoc2MetaAttrConfig attrConfig);
    }
}
