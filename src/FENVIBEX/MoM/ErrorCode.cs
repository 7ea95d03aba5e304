/*
 * Error results, with NO_ERROR first so it is the default zero value.
 */
namespace FENVIBEX.MoM
{
	public enum ErrorCode
	{
		NO_ERROR,
		LOAD_ERROR,
		IAP_NOT_OWNED,
	}
}
