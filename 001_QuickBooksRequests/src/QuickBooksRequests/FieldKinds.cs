/*
 * Seven static integer codes, 0 to 6, name field kinds; they are public and writable.
 */
namespace QuickBooksRequests
{
	internal class FieldKinds
	{
		public static int KindId = 0;

		public static int KindName = 1;

		public static int KindText = 2;

		public static int KindFlag = 3;

		public static int KindNumber = 4;

		public static int KindDate = 5;

		public static int KindAmount = 6;

		public FieldKinds()
		{
		}
	}
}
