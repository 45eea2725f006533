/*
 * HTTP verb strings passed to Utils.GetApiRequest alongside an ApiBaseCall name.
 */
namespace ForensicMobile
{
	public static class ApiMethod
	{
		public const string GET = "GET";
		public const string POST = "POST";
	}
}
