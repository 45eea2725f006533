/*
 * Resource names passed to Utils.GetApiRequest to choose the server endpoint.
 */
namespace ForensicMobile
{
	public static class ApiBaseCall
	{	
		public const string DOCUMENTS = "docs";
		public const string CUSTOMER = "customer";
		public const string CONFIRM = "confirm";
		public const string NOTIFICATION = "notification";
	}
}
