/*
 * Holds a list of request strings under the serialized member name requests, for use with the
 * DataContract serializers.
 */
namespace QuabeTec
{
    using System.Collections.Generic;
    using System.IO.Compression;
    using System.Management;
    using System.Runtime.Serialization;
    using System.Security.Cryptography;
    using System.ServiceProcess;

    [DataContract]
    public class MatomoBulkRequest
    {
        [DataMember]
        public List<string> requests { get; set; }
    }
}
