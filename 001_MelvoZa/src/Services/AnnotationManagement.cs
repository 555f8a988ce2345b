using System;

namespace MelvoZa.Services
{
    public class AnnotationManagement : EDoc2ServiceBase, IAnnotationManagement, IBaseManagement
    {
        public object AddAnnotation(string token, string sectionJson)
        {
            throw new NotImplementedException();
        }
    }
}
