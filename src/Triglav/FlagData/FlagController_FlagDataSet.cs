/*
 * Serializable editor data for one 16-bit flag word, in which each bit has a flag value and a
 * separate use marker. Each group is shown as a single row of checkboxes in the Odin inspector,
 * with bit 15 on the left. The bits constructor decodes an int into the flag fields. In the
 * inspector, switching a flag on also switches on its use marker through the onFlagChange
 * callbacks.
 */
using UnityEngine;

using Sirenix.OdinInspector;

namespace SyvoNo.Triglav
{
	/////////////////////////////////////////
	[System.Serializable]
	public class FlagController_FlagDataSet
	{
		/// <summary>
		/// Copied as given by the bits constructor; nothing in this class reads it.
		/// </summary>
		public int index;

		/// <summary>
		/// Use markers are declared from bit 15 down to bit 0, so the horizontal group reads like a
		/// binary number. Only this first field carries the label and the rest hide theirs. The
		/// bits constructor never sets these markers, so they stay false until edited.
		/// </summary>
		[LabelText("Use")]
		[LabelWidth(32.0f)]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit15 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit14 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit13 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit12 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit11 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit10 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit9 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit8 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit7 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit6 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit5 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit4 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit3 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit2 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit1 = false;
		[HideLabel]
		[HorizontalGroup("Use", 0, LabelWidth = 0, PaddingLeft = 0)]
		public bool useBit0 = false;

		/// <summary>
		/// Flag values follow the same 15-to-0 order, and each field names its own callback, which
		/// Odin runs after the value changes in the inspector.
		/// </summary>
		[LabelText("Flags")]
		[LabelWidth(32.0f)]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange15", false)]
		public bool flag15 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange14", false)]
		public bool flag14 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange13", false)]
		public bool flag13 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange12", false)]
		public bool flag12 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange11", false)]
		public bool flag11 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange10", false)]
		public bool flag10 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange9", false)]
		public bool flag9 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange8", false)]
		public bool flag8 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange7", false)]
		public bool flag7 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange6", false)]
		public bool flag6 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange5", false)]
		public bool flag5 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange4", false)]
		public bool flag4 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange3", false)]
		public bool flag3 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange2", false)]
		public bool flag2 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange1", false)]
		public bool flag1 = false;
		[HideLabel]
		[HorizontalGroup("flags", 0, LabelWidth = 0, PaddingLeft = 0)]
		[OnValueChanged("onFlagChange0", false)]
		public bool flag0 = false;

		/////////////////////////////////////////////
		public FlagController_FlagDataSet() {}

		/// <summary>
		/// Decodes the low 16 bits of bits into flag0 to flag15 and ignores any higher bits; for
		/// example, bits = 5 (binary 101) sets flag0 and flag2 true and every other flag false.
		/// </summary>
		public FlagController_FlagDataSet( int index, int bits )
		{
			this.index = index;
			// Each mask has a single bit set at a position from 0 to 15, so the AND gives either 0
			// or a positive power of two and the > 0 test is a plain bit check.
			flag0 = ( bits & ( 0b1<<0 ) ) > 0;
			flag1 = ( bits & ( 0b1<<1 ) ) > 0;
			flag2 = ( bits & ( 0b1<<2 ) ) > 0;
			flag3 = ( bits & ( 0b1<<3 ) ) > 0;
			flag4 = ( bits & ( 0b1<<4 ) ) > 0;
			flag5 = ( bits & ( 0b1<<5 ) ) > 0;
			flag6 = ( bits & ( 0b1<<6 ) ) > 0;
			flag7 = ( bits & ( 0b1<<7 ) ) > 0;
			flag8 = ( bits & ( 0b1<<8 ) ) > 0;
			flag9 = ( bits & ( 0b1<<9 ) ) > 0;
			flag10 = ( bits & ( 0b1<<10 ) ) > 0;
			flag11 = ( bits & ( 0b1<<11 ) ) > 0;
			flag12 = ( bits & ( 0b1<<12 ) ) > 0;
			flag13 = ( bits & ( 0b1<<13 ) ) > 0;
			flag14 = ( bits & ( 0b1<<14 ) ) > 0;
			flag15 = ( bits & ( 0b1<<15 ) ) > 0;
		}

		/// <summary>
		/// Switching a flag on forces its use marker on, while switching it off leaves the marker
		/// as it was, so clearing a flag in the inspector does not drop it from use.
		/// </summary>
		private void onFlagChange0() { if( flag0 ) useBit0 = true; }
		private void onFlagChange1() { if( flag1 ) useBit1 = true; }
		private void onFlagChange2() { if( flag2 ) useBit2 = true; }
		private void onFlagChange3() { if( flag3 ) useBit3 = true; }
		private void onFlagChange4() { if( flag4 ) useBit4 = true; }
		private void onFlagChange5() { if( flag5 ) useBit5 = true; }
		private void onFlagChange6() { if( flag6 ) useBit6 = true; }
		private void onFlagChange7() { if( flag7 ) useBit7 = true; }
		private void onFlagChange8() { if( flag8 ) useBit8 = true; }
		private void onFlagChange9() { if( flag9 ) useBit9 = true; }
		private void onFlagChange10() { if( flag10 ) useBit10 = true; }
		private void onFlagChange11() { if( flag11 ) useBit11 = true; }
		private void onFlagChange12() { if( flag12 ) useBit12 = true; }
		private void onFlagChange13() { if( flag13 ) useBit13 = true; }
		private void onFlagChange14() { if( flag14 ) useBit14 = true; }
		private void onFlagChange15() { if( flag15 ) useBit15 = true; }
	}
}
