/*
 * Request payload assigning one security level to a user id string.
 */
namespace MelvoZa.Website.Core.Model
{
    public class SecLevelDto
    {
        public string UserIds { get; set; }
        public int SecLevel { get; set; }
    }
}
