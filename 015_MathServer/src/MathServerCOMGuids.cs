/*
 * Holds the GUID strings referenced by COM attributes, one class id and one interface id each for
 * the server, the content event source and the content object.
 */
namespace MathServer
{
    // Guids for exposing COM interfaces for MathServerSlim.
    public static class MathServerCOMGuids
    {
        public const string MathServerCLSID = "D03F4FFE-0CC0-4591-A34E-2712B86609C3";
        public const string IMathServerGUID = "DEBFE514-EA9E-44FC-8CA6-455D3F3DA11F";

        public const string MathContentEventsCLSID = "EA8CD60D-7D80-4305-96B9-3AD62197196C";
        public const string IMathContentEventSinkGUID = "C29B14C0-7905-416C-9FA0-04164A68E1E1";

        public const string MathContentCLSID = "FB70A3BA-A542-41F2-9B82-C3B1F8F9045C";
        public const string IMathContentGUID = "87E29607-A3C5-41FC-A5A3-093EA4287220";
    }
}
