/*
 * Gives each command a fixed code from 0x85 to 0x8F, with separate On and Off codes for each
 * toggled setting.
 */
using System.ServiceProcess;
using System.Xml.Serialization;


namespace QuabeTec
{
    public enum CustomCommands
    {
        SendJSON = 0x85, DumpINI = 0x86, LoadINI = 0x87, SetIsZippedJSONOn = 0x88, SetIsZippedJSONOff = 0x89, SetIsEncryptedJSONOn = 0x8A, SetIsEncryptedJSONOff = 0x8B, SetIsTraceInfoOn = 0x8C, SetIsTraceInfoOff = 0x8D, SetIsTraceErrorOn = 0x8E, SetIsTraceErrorOff = 0x8F
    }
}
