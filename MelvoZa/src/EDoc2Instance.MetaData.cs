using MelvoZa.Services;

namespace MelvoZa
{
    /// <summary>
    /// The managements of metadata bindings and attribute settings, made on first use.
    /// </summary>
    public partial class EDoc2Instance
    {
        private IEDoc2MetaDataManagement eDoc2MetaDataManagement;
        private IEDoc2MetaAttrManagement eDoc2MetaAttrManagement;

        public IEDoc2MetaDataManagement EDoc2MetaDataManagement
        {
            get { return eDoc2MetaDataManagement ?? (eDoc2MetaDataManagement = Create<EDoc2MetaDataManagement>()); }
        }

        public IEDoc2MetaAttrManagement EDoc2MetaAttrManagement
        {
            get { return eDoc2MetaAttrManagement ?? (eDoc2MetaAttrManagement = Create<EDoc2MetaAttrManagement>()); }
        }
    }
}
