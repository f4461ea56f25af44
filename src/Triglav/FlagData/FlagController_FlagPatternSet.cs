/*
 * Holds four arrays of flag data sets, split into OR and AND groups, each with a normal and a work
 * variant; the constructor starts every array empty rather than null, so callers can iterate them
 * directly.
 */
namespace SyvoNo.Triglav
{
	[System.Serializable]
	public class FlagController_FlagPatternSet
	{
		public FlagController_FlagDataSet[] OR_FlagsPattern;
		public FlagController_FlagDataSet[] OR_WorkFlagsPattern;

		public FlagController_FlagDataSet[] AND_FlagsPattern;
		public FlagController_FlagDataSet[] AND_WorkFlagsPattern;

		/////////////////////////////////////////
		public FlagController_FlagPatternSet()
		{
			OR_FlagsPattern = new FlagController_FlagDataSet[ 0 ];
			OR_WorkFlagsPattern = new FlagController_FlagDataSet[ 0 ];

			AND_FlagsPattern = new FlagController_FlagDataSet[ 0 ];
			AND_WorkFlagsPattern = new FlagController_FlagDataSet[ 0 ];
		}
	}
}
