/*
 * HTTP verbs for requests, numbered from 1, so 0 matches none.
 */
namespace SeeConnector
{
	public enum TypeHttpRequest
    {
		Get = 1,
		Put,
		Post,
		Patch
    }   


}
