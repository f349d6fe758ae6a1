/*
 * Lists field names that several packet data classes declare as 64-bit integers.
 */
namespace NetworkCommon
{
	public static class CheckInt64String
	{
		public static string[] checks = { "nId", "uniqueID", "equipCharacter", "equipGauntletID", "deleteUniqueID", "overwriteUniqueID" };
	}
}
