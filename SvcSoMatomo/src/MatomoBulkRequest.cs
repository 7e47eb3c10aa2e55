/*
 * Data contract whose single member carries a list of request strings for serialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SvcSoMatomo
{
    [DataContract]
    public class MatomoBulkRequest
    {
        [DataMember]
        public List<string> requests { get; set; }
    }
}
