/*
 * Grid view field model with an added flag that marks the field as required.
 */
namespace MelvoZa.WebApiServer.Models
{
    public class GridViewFieldCreateModel : GridViewFieldModel
    {
        public bool required { get; set; }
    }
}
