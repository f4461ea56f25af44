/*
 * Holds one public integer, resultCode, which starts at zero.
 */
namespace SyvoNo.Triglav
{
	public class BackupResultData
	{
		public int resultCode;

		public BackupResultData()
		{
		}
	} /* class */
} /* namespace */
