using System.Collections.Generic;
using MelvoZa.Api.Document.Annotations;

namespace MelvoZa.Services
{
    /// <summary>
    /// The annotations drawn on the pages of a file version.
    /// </summary>
    public interface IAnnotationManagement
    {
        object AddAnnotation(string token, string sectionJson);

        object EditAnnotationSizeAndLocation(string token, string sectionJson);

        object GetAnnotationJson(string token, string fileVerId, string pageIndex);

        object DeleteAnnotation(string token, string sectionId);

        int AddOrUpdateAnnotationExts(string token, AnnotationExts annotation);

        int GetAnnotations(string token, QueryRequest request, out List<AnnotationExts> data, out int count);

        int GetAnnotationsContainFileComment(string token, QueryRequest request, out List<AnnotationExts> data, out int count);

        AnnotationExts GetAnnotationExtsById(int annotationId);
    }
}
