/*
 * Request payload pairing a user id string with an outgoing value and type.
 */
namespace MelvoZa.Website.Core.Model
{
    public class OutGoingDto
    {
        public string UserIds { get; set; }
        public int OutGoing { get; set; }
        public string Type { get; set; }
    }
}
