/*
 * Keeps two 512-bit flag sets: flags for progress and flags_work for per-floor work state. Both
 * are read and written through FlagController_FlagDataSet patterns, each addressing one 16-bit
 * group. A call that changes a bit, any InvertFlags over a used bit, clearWorkFlags and
 * convertFromStr fire onChangeFlags through flagCheckerList. Progress bits are saved as eight
 * 16-digit hex strings. The class also offers tag checks, prefab and treasure box spawning, and
 * dispatch to IFlagAction components.
 */
namespace SyvoNo.Triglav
{
	[System.Serializable]
	public class FlagActionEvent : UnityEngine.Events.UnityEvent<FlagControllerActionType> { }

	// ゲーム進行フラグ( キャラクター毎に保存 )と、フロア毎の作業フラグ
	// FlagController_FlagDataSet は index 番目の16ビットを扱う( bit = index * 16 + n )
	public static class FlagController
	{
		public interface IFlagAction
		{
			void doAction( FlagControllerActionType actionsType );
		}

		private const int flagStrCount = 8;		// CharacterSaveData.flagData の数
		private const int flagStrBits = 64;		// 1文字列あたりのビット数( 16桁の16進数 )

		/// <summary>
		/// 8 × 64 = 512 bits; bit i is stored in string i / 64, at bit i % 64 of that string.
		/// </summary>
		public static System.Collections.BitArray flags = new System.Collections.BitArray( flagStrCount * flagStrBits );
		public static System.Collections.BitArray flags_work = new System.Collections.BitArray( flagStrCount * flagStrBits );

		// フラグが変化したら onChangeFlags を受け取る
		public static Dispatcher flagCheckerList = new Dispatcher( "onChangeFlags" );

		/// <summary>
		/// Registered triggers; addFlagTrigger keeps this list free of duplicates.
		/// </summary>
		private static System.Collections.Generic.List<FlagSetBase> flagTriggers = new System.Collections.Generic.List<FlagSetBase>();

		/////////////////////////////////////////
		private static int getUseBits( FlagController_FlagDataSet d )
		{
			// Packs the sixteen useBitN booleans into a mask with bit n for useBitN. For example,
			// only useBit0 and useBit3 set gives 0b1001 = 9.
			return ( d.useBit0 ? 1 << 0 : 0 ) | ( d.useBit1 ? 1 << 1 : 0 ) | ( d.useBit2 ? 1 << 2 : 0 ) | ( d.useBit3 ? 1 << 3 : 0 )
				| ( d.useBit4 ? 1 << 4 : 0 ) | ( d.useBit5 ? 1 << 5 : 0 ) | ( d.useBit6 ? 1 << 6 : 0 ) | ( d.useBit7 ? 1 << 7 : 0 )
				| ( d.useBit8 ? 1 << 8 : 0 ) | ( d.useBit9 ? 1 << 9 : 0 ) | ( d.useBit10 ? 1 << 10 : 0 ) | ( d.useBit11 ? 1 << 11 : 0 )
				| ( d.useBit12 ? 1 << 12 : 0 ) | ( d.useBit13 ? 1 << 13 : 0 ) | ( d.useBit14 ? 1 << 14 : 0 ) | ( d.useBit15 ? 1 << 15 : 0 );
		}

		private static int getFlagBits( FlagController_FlagDataSet d )
		{
			// Same packing for the wanted values flagN; only the bits set in the use mask matter.
			return ( d.flag0 ? 1 << 0 : 0 ) | ( d.flag1 ? 1 << 1 : 0 ) | ( d.flag2 ? 1 << 2 : 0 ) | ( d.flag3 ? 1 << 3 : 0 )
				| ( d.flag4 ? 1 << 4 : 0 ) | ( d.flag5 ? 1 << 5 : 0 ) | ( d.flag6 ? 1 << 6 : 0 ) | ( d.flag7 ? 1 << 7 : 0 )
				| ( d.flag8 ? 1 << 8 : 0 ) | ( d.flag9 ? 1 << 9 : 0 ) | ( d.flag10 ? 1 << 10 : 0 ) | ( d.flag11 ? 1 << 11 : 0 )
				| ( d.flag12 ? 1 << 12 : 0 ) | ( d.flag13 ? 1 << 13 : 0 ) | ( d.flag14 ? 1 << 14 : 0 ) | ( d.flag15 ? 1 << 15 : 0 );
		}

		/////////////////////////////////////////
		// 使用ビットを flagN の値にする
		public static void SetFlags( System.Collections.BitArray target, FlagController_FlagDataSet[] pattern )
		{
			if( pattern == null ) return;

			bool isChanged = false;
			foreach( var val in pattern )
			{
				if( val == null ) continue;
				int use = getUseBits( val ), bits = getFlagBits( val );
				// For example, index 2 with useBit1 and flag1 set writes true to bit 2 × 16 + 1 =
				// 33.
				for( int n = 0; n < 16; n++ )
				{
					if( ( use & ( 1 << n ) ) == 0 ) continue;
					int idx = val.index * 16 + n;
					bool flag = ( bits & ( 1 << n ) ) != 0;
					// Counts a change only when the bit actually differs, so applying the same
					// pattern again fires no event.
					if( target[ idx ] != flag )
					{
						target[ idx ] = flag;
						isChanged = true;
					}
				}
			}

			// One dispatch for the whole call, not one per bit.
			if( isChanged ) flagCheckerList.onDispatch();
		}

		// 使用ビットを反転する
		public static void InvertFlags( System.Collections.BitArray target, FlagController_FlagDataSet[] pattern )
		{
			if( pattern == null ) return;

			bool isChanged = false;
			foreach( var val in pattern )
			{
				if( val == null ) continue;
				int use = getUseBits( val );
				for( int n = 0; n < 16; n++ )
				{
					if( ( use & ( 1 << n ) ) == 0 ) continue;
					int idx = val.index * 16 + n;
					target[ idx ] = !target[ idx ];
					// Flipping always alters the bit, so any used bit counts as a change.
					isChanged = true;
				}
			}

			if( isChanged ) flagCheckerList.onDispatch();
		}

		/// <summary>
		/// Reads the progress set only; an index outside 0 to 511 makes BitArray throw.
		/// </summary>
		public static bool CheckFlag( int index ) { return flags[ index ]; }

		public static void setByIndex( int index, bool value )
		{
			if( flags[ index ] != value )
			{
				flags[ index ] = value;
				flagCheckerList.onDispatch();
			}
		}

		// 使用ビットのうち flagN と一致した数を数える
		private static void countMatches( System.Collections.BitArray target, FlagController_FlagDataSet[] pattern, ref int used, ref int matched )
		{
			if( pattern == null ) return;

			foreach( var val in pattern )
			{
				if( val == null ) continue;
				int use = getUseBits( val ), bits = getFlagBits( val );
				for( int n = 0; n < 16; n++ )
				{
					if( ( use & ( 1 << n ) ) == 0 ) continue;
					// used counts every bit the patterns name, and matched counts those whose
					// current value equals flagN. Both totals add up across calls through the ref
					// parameters.
					used++;
					if( target[ val.index * 16 + n ] == ( ( bits & ( 1 << n ) ) != 0 ) ) matched++;
				}
			}
		}

		// OR : 使用ビットのどれかが一致 / AND : 使用ビットが全て一致
		// 指定のある側は全て満たすこと、指定が全く無い場合は不一致
		public static bool CheckFlags( System.Collections.BitArray flags, System.Collections.BitArray workFlags,
			FlagController_FlagDataSet[] OR_FlagsPattern, FlagController_FlagDataSet[] OR_WorkFlagsPattern,
			FlagController_FlagDataSet[] AND_FlagsPattern, FlagController_FlagDataSet[] AND_WorkFlagsPattern )
		{
			int orUsed = 0, orMatched = 0, andUsed = 0, andMatched = 0;
			countMatches( flags, OR_FlagsPattern, ref orUsed, ref orMatched );
			countMatches( workFlags, OR_WorkFlagsPattern, ref orUsed, ref orMatched );
			countMatches( flags, AND_FlagsPattern, ref andUsed, ref andMatched );
			countMatches( workFlags, AND_WorkFlagsPattern, ref andUsed, ref andMatched );

			// For example, OR naming 3 bits with 1 match and AND naming 2 bits with 2 matches
			// gives true, while AND with 1 of 2 matched gives false.
			if( orUsed == 0 && andUsed == 0 ) return false;
			return ( orUsed == 0 || orMatched > 0 ) && andMatched == andUsed;
		}

		// フロア読み込み毎にクリア
		public static void clearWorkFlags()
		{
			flags_work.SetAll( false );
			flagCheckerList.onDispatch();
		}

		/////////////////////////////////////////
		// セーブデータ( 8個の16進文字列、空文字は全てオフ )との変換
		public static void convertStrToBitArray( string[] src, System.Collections.BitArray dst )
		{
			// Cleared first, so missing, null or empty strings leave their 64 bits off.
			dst.SetAll( false );
			if( src == null ) return;

			for( int i = 0; i < src.Length; i++ )
			{
				if( string.IsNullOrEmpty( src[ i ] ) ) continue;
				// String i fills bits i × 64 to i × 64 + 63, low bit first, and bits past
				// dst.Length are ignored. For example, "0000000000000005" sets bits 0 and 2 of its
				// block. A non-hex string makes ulong.Parse throw.
				ulong bits = ulong.Parse( src[ i ], System.Globalization.NumberStyles.HexNumber );
				for( int b = 0; b < flagStrBits && i * flagStrBits + b < dst.Length; b++ )
				{
					dst[ i * flagStrBits + b ] = ( bits & ( 1UL << b ) ) != 0;
				}
			}
		}

		public static void convertBitArrayToStr( System.Collections.BitArray src, ref string[] dst )
		{
			// A null array is replaced by eight new strings; an existing array keeps its own
			// length.
			if( dst == null ) dst = new string[ flagStrCount ];

			for( int i = 0; i < dst.Length; i++ )
			{
				ulong bits = 0;
				for( int b = 0; b < flagStrBits && i * flagStrBits + b < src.Length; b++ )
				{
					if( src[ i * flagStrBits + b ] ) bits |= 1UL << b;
				}
				// Lowercase and zero-padded to 16 digits, so an all-off block becomes sixteen
				// zeros rather than an empty string.
				dst[ i ] = bits.ToString( "x16" );
			}
		}

		public static void convertFromStr( string[] flagData )
		{
			convertStrToBitArray( flagData, flags );
			flagCheckerList.onDispatch();
		}

		public static void convertToStr( ref string[] flagData ) { convertBitArrayToStr( flags, ref flagData ); }

		/////////////////////////////////////////
		public static bool CompareTags( UnityEngine.Component col, params string[] tags )
		{
			return col != null && CompareTags( col.gameObject, tags );
		}

		public static bool CompareTags( UnityEngine.GameObject go, params string[] tags )
		{
			// True if the object has any one of the tags; a null object or a null tag list gives
			// false.
			if( go == null || tags == null ) return false;

			foreach( var tag in tags )
			{
				if( go.CompareTag( tag ) ) return true;
			}
			return false;
		}

		/////////////////////////////////////////
		public static UnityEngine.GameObject InstantiationPrefab( FlagController_InstantiationSet set, UnityEngine.Transform owner )
		{
			return InstantiationPrefab( set.prefab, set.instanceName, set.parent, set.position, owner, set.worldPositionStays );
		}

		// parent 未指定時は owner の下、position 指定時はその位置に置く
		public static UnityEngine.GameObject InstantiationPrefab( UnityEngine.GameObject prefab, string instanceName,
			UnityEngine.Transform parent, UnityEngine.Transform position, UnityEngine.Transform owner, bool worldPositionStays )
		{
			// Parented to parent, or to owner when parent is null. A given position Transform then
			// overrides the world position.
			var ins = UnityEngine.Object.Instantiate( prefab, parent != null ? parent : owner, worldPositionStays );
			if( position != null ) ins.transform.position = position.position;
			if( !string.IsNullOrEmpty( instanceName ) ) ins.name = instanceName;
			return ins;
		}

		// 宝箱からアイテム取得登録と生成
		public static void InstantiationTreasuryBox( FlagController_InstantiationTreasuryBoxSet set, UnityEngine.Transform owner )
		{
			// Spawns at set.position, or at owner when that is null, then reparents to set.parent
			// if given while keeping the world position.
			var box = TreasuryBoxController.doInstantiate( set.itemID, set.position != null ? set.position : owner );
			if( set.parent != null ) box.transform.SetParent( set.parent, true );
		}

		/////////////////////////////////////////
		public static void getFlagActions( UnityEngine.Transform root, System.Collections.Generic.List<IFlagAction> result )
		{
			// Appends to result without clearing it, adding the IFlagAction components found on
			// root and its active children.
			if( root != null ) result.AddRange( root.GetComponentsInChildren<IFlagAction>() );
		}

		public static void doFlagActionDispatch( System.Collections.Generic.List<IFlagAction> actions, FlagControllerActionType actionsType )
		{
			if( actions == null ) return;

			foreach( var action in actions ) action.doAction( actionsType );
		}

		/////////////////////////////////////////
		public static void addFlagTrigger( FlagSetBase trigger )
		{
			// A trigger already in the list is ignored.
			if( !flagTriggers.Contains( trigger ) ) flagTriggers.Add( trigger );
		}

		public static void removeFlagTrigger( FlagSetBase trigger ) { flagTriggers.Remove( trigger ); }
	}
}
