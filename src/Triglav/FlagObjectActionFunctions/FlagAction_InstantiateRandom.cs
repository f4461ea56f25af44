/*
 * Fills shuffled position slots with prefab instances when its action fires. Each slot takes the
 * next prefabs entry, and once that list runs out, a weighted random pick from defaultPrefabs.
 * Spawned instances that contain this same component become counted children, which report back
 * through onCompleteInstantiateRandom. Once all of them have reported, or if there were none, the
 * onComplete actions run with the match type and the completion passes up to this object's own
 * parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Sirenix.OdinInspector;

namespace SyvoNo.Triglav
{
	public class FlagAction_InstantiateRandom : MonoBehaviour
	{
		/// <summary>
		/// Set by the parent's actionProc when this object is spawned inside one of that parent's
		/// instances.
		/// </summary>
		[HideInInspector]
		public FlagAction_InstantiateRandom parentInstantiateRandom;

		// 生成完了時アクション
		public Transform onCompleteActions;
		protected List<FlagController.IFlagAction> _onCompleteActions;

		public List<FlagController_InstantiationPositionSet> positions;
		public List<FlagController_ShufflePrefabSet> prefabs;	// このプレハブリストがポジションリストより枯渇したら終了
		public List<FlagController_RandomPrefabSet> defaultPrefabs;
		/// <summary>
		/// Sum of all defaultPrefabs weights, computed once in Awake and used as the range for the
		/// weighted pick.
		/// </summary>
		protected int defaultsFullWeight = 0;

		protected int childInstantiateRandomCount = 0;		// 生成している子アクターの数をカウント
		public bool isComplete = false;
		protected int onCompleteCallbackCount = 0;			// 生成完了判定に必要な数をカウント

		protected void Awake()
		{
			// 生成準備開始
			positionsShuffle( positions );
			// With no more prefabs than positions, every prefab is placed anyway in slots that are
			// already shuffled, so only a longer list needs shuffling.
			if( prefabs != null && prefabs.Count > positions.Count ) prefabsShuffle( prefabs );	// プレハブがポジション以上の数あるときのみシャッフル
			defaultsFullWeight = init_defaultRandomPrefabs( defaultPrefabs );
		}

		protected void Start()
		{
			_onCompleteActions = new List<FlagController.IFlagAction>();
			FlagController.getFlagActions( onCompleteActions, _onCompleteActions );
		}

		/// <summary>
		/// Giving each entry a random weight and then sorting ascending leaves the list in random
		/// order; prefabsShuffle works the same way.
		/// </summary>
		private static void positionsShuffle( List<FlagController_InstantiationPositionSet> positions )
		{
			if( positions != null && positions.Count > 0 )
			{
				foreach( var val in positions )
				{
					val.weight = Random.Range( 0, int.MaxValue );
				}
				positions.Sort( new FlagController_InstantiationPositionSet.Comparer() );
			}
		}
		private static void prefabsShuffle( List<FlagController_ShufflePrefabSet> prefabs )
		{
			if( prefabs != null && prefabs.Count > 0 )
			{
				foreach( var val in prefabs )
				{
					val.weight = Random.Range( 0, int.MaxValue );
				}
				prefabs.Sort( new FlagController_ShufflePrefabSet.Comparer() );
			}
		}
		/// <summary>
		/// Sorts the defaults by ascending weight and returns their weight total, or 0 for a null
		/// or empty list; weights 1 and 3 return 4.
		/// </summary>
		private static int init_defaultRandomPrefabs( List<FlagController_RandomPrefabSet> defaultPrefabs )
		{
			int defaultWeight = 0;
			if( defaultPrefabs != null && defaultPrefabs.Count > 0 )
			{
				defaultPrefabs.Sort( new FlagController_RandomPrefabSet.Comparer() );
                for( int i = 0; i < defaultPrefabs.Count; i++ )
				{
					defaultWeight += defaultPrefabs[ i ].weight;
				}
			}
			return defaultWeight;
		}
		/// <summary>
		/// Weighted pick that walks down from the heaviest entry. With weights 1 and 3, fullWeight
		/// 4 becomes 5 and targetWeight is 1 to 4. Index 1 leaves pickerTo at 2 and wins for
		/// targets 2 to 4, while target 1 reaches index 0 with pickerTo at 1, so the odds are 3 to
		/// 1. A single entry skips the roll, and an empty list gives null.
		/// </summary>
		private static FlagController_RandomPrefabSet randomPrefabSetSelect( List<FlagController_RandomPrefabSet> prefabs, int fullWeight )
		{
            int idx = prefabs.Count - 1;
            if( idx == 0 ) return	prefabs[ idx ];
			else if( idx > 0 )      
			{
				fullWeight ++;
				int pickerTo = fullWeight;
				int targetWeight = Random.Range( 1, fullWeight );

				for( int i = prefabs.Count - 1; i >= 0; i-- )
				{
					pickerTo -= prefabs[ i ].weight;
					if( pickerTo <= targetWeight )
					{
						idx = i;
						break;
					}
				}

				return	prefabs[ idx ];
			}
			else return null;
		}

		protected void actionProc()
		{
			// 子アクターの有無を検査
			isComplete = false;
			bool isChild = false;

            for ( int posIdx = 0; posIdx < positions.Count; posIdx++ )
            {
				GameObject ins = null;

				if( prefabs != null && prefabs.Count > posIdx )	// シャッフルプレハブがポジリストより枯渇したら終了
				{
					// シャッフルプレハブから生成
					ins = FlagController.InstantiationPrefab(
						prefabs[ posIdx ].prefab, positions[ posIdx ].instName,
						positions[ posIdx ].transform, null, this.transform, positions[ posIdx ].worldPositionStays 
					);
				}
				else if( defaultPrefabs == null || defaultPrefabs.Count == 0 ) break;	// デフォルトプレハブも無ければ終了
				else
				{
					// ウエイト付きランダムで生成
					ins = FlagController.InstantiationPrefab(
						randomPrefabSetSelect( defaultPrefabs, defaultsFullWeight ).prefab, positions[ posIdx ].instName,
						positions[ posIdx ].transform, null, this.transform, positions[ posIdx ].worldPositionStays
                    );
				}

				// Every FlagAction_InstantiateRandom in the new instance, including one on its
				// root, is tied to this spawner and counted, so this spawner completes only after
				// all of them report back.
				var childAction = ins.GetComponentsInChildren<FlagAction_InstantiateRandom>();
				foreach( var action in childAction )
				{
					if( action != null )
					{
						action.parentInstantiateRandom = this;
						isChild = true;
						childInstantiateRandomCount++;
					}
				}
			}

			// With no children, completion runs at once, since 0 <= 0 + 1. With three children,
			// the first two reports only raise onCompleteCallbackCount to 1 and 2, and the third
			// passes because 3 <= 2 + 1.
			if( !isChild ) onCompleteInstantiateRandom();
		}

		// 子アクションから呼ばれる
		public void onCompleteInstantiateRandom()
		{
			// 全子アクターから生成完了判定を受けたら
			if( childInstantiateRandomCount <= onCompleteCallbackCount + 1 )
			{
				// 生成完了アクションを実行
				FlagController.doFlagActionDispatch( _onCompleteActions, FlagControllerActionType.match );

				// 親がいる場合、完了コールバック
				if( parentInstantiateRandom ) parentInstantiateRandom.onCompleteInstantiateRandom();
				isComplete = true;

				// 状態リセット
				childInstantiateRandomCount = 0;
				// Both counters are zeroed so a later run counts its children afresh.
				onCompleteCallbackCount = 0;
			}
			else
				onCompleteCallbackCount++;
		}

		public void doInstantiateRandomAction( FlagControllerActionType actionsType ) { actionProc(); }
	}
}
