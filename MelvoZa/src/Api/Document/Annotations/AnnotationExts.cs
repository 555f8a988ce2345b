using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Api.Document.Annotations
{
    /// <summary>
    /// An annotation of a file version: its kind (Type), author, time and contents; with its comments when a list
    /// asks for them.
    /// </summary>
    public class AnnotationExts
    {
        public int Id { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public DateTime Creation { get; set; }

        public int UserId { get; set; }

        public int Type { get; set; }

        public AnnotationContentExts Contents { get; set; }

        public List<IEDoc2FileComment> Comments { get; set; }
    }

    /// <summary>
    /// What an annotation says: its description, the captures of the page it marks, who is to handle it and its
    /// metadata.
    /// </summary>
    public class AnnotationContentExts
    {
        public string AnnotationDesc { get; set; }

        public string Captures { get; set; }

        public List<Processor> Processors { get; set; }

        public string Metadatas { get; set; }
    }

    /// <summary>
    /// A user who is to handle an annotation.
    /// </summary>
    public class Processor
    {
        public int UserId { get; set; }

        public string UserName { get; set; }
    }

    /// <summary>
    /// Which annotations of a file version a list shows: of a Type, an author (CreatorId), with a text in their
    /// description, of the last days (-1 for any of these), sorted and paged (PageIndex from 1).
    /// </summary>
    public class QueryRequest
    {
        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public string AnnotationDesc { get; set; }

        public int AnnotationType { get; set; }

        public int CreatorId { get; set; }

        public bool Descending { get; set; }

        public int LastDays { get; set; }

        public string OrderBy { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }
    }
}
