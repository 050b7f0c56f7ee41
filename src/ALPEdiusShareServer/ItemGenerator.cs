/*
 * Builds one result item from an id's string or from packed data.
 */
namespace ALPEdiusShareServer
{
    delegate object ItemGenerator(string strPackedData);
}
