namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// A step of a preview chain: it adds its part to the preview result, and may name a further step.
    /// </summary>
    public interface IPreviewLogicalor
    {
        PreviewHandle PreviewContext { get; set; }

        IPreviewLogicalor NextLogicalor { get; set; }

        PreviewResult PreviewLogical(PreviewResult previewResult);
    }
}
