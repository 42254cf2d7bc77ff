/*
 * Declares two property-only contracts with no behaviour. IService describes a service with string
 * fields and a structured ServiceVersion. IServiceFilter carries only strings, including Version
 * and separate product major and minor versions. Nothing here relates the two, so implementers
 * decide how a filter matches a service.
 */
namespace ServiceDefinitions
{
    public interface IService
    {
        string AppId { get; set; }

        string Description { get; set; }

        string EndPoint { get; set; }

        string EndPointName { get; set; }

        string Language { get; set; }

        string ProductsSupported { get; set; }

        string Region { get; set; }

        string ServiceKey { get; set; }

        string ServiceName { get; set; }

        ServiceVersion Version { get; set; }
    }

    public interface IServiceFilter
    {
        string KeyType { get; set; }

        string Environment { get; set; }

        string ServiceName { get; set; }

        string Region { get; set; }

        string Product { get; set; }

        string Version { get; set; }

        string ProductMajorVersion { get; set; }

        string ProductMinorVersion { get; set; }

        string Language { get; set; }
    }
}
