using MelvoZa.Services;

namespace MelvoZa
{
    public partial interface IEDoc2Instance
    {
        IEDoc2MetaDataManagement EDoc2MetaDataManagement { get; }

        IEDoc2MetaAttrManagement EDoc2MetaAttrManagement { get; }
    }
}
