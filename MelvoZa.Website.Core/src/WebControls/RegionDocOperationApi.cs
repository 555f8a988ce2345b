using System.Collections.Generic;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Document operations that an engine asks of a region through the API: the file of an upload is checked and
    /// made, with the outcome written into the same dictionary.
    /// </summary>
    public class RegionDocOperationApi
    {
        public void CheckAndCreateDocInfo(Dictionary<string, object> dict)
        {
            throw new System.NotImplementedException();
        }
    }
}
