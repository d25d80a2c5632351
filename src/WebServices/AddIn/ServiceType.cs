/*
 * Three service kinds: SOAP, REST and JSON, valued 0, 1 and 2.
 */
namespace WebServices.AddIn
{
    public enum ServiceType
    {
        SOAP,
        REST,
        JSON
    }
}
