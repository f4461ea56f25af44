/*
 * Static helpers shared by gameplay and UI code: target and layer checks based on tags, layer
 * names and controller stats, creating and clearing child objects, reusable scratch buffers,
 * CanvasGroup fades through DOTween, weighted random picks and shuffles, free-space search with 2D
 * physics overlaps, one-shot sound prefabs loaded asynchronously, floor names and language choice,
 * and small string, version and email utilities. Most methods stand alone. The only shared state
 * is the two weakly held scratch buffers and the fixed direction table used by findSpaceAround.
 * Several methods read game-wide values from Universe, such as the stage size and the current
 * language.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Text; //StringBuilder

using DG.Tweening;


namespace SyvoNo.Triglav {

	//=============================
public class CommonHelper : UnityEngine.Object {
	//---
	private static System.WeakReference _stringBuilderTemp;
	/// <summary>
	/// Scratch buffers are held weakly so the garbage collector can reclaim them between uses;
	/// getStringBuilderTemp and getIntsTemp rebuild them when collected and otherwise give every
	/// caller the same instance.
	/// </summary>
	private static System.WeakReference _intsTemp;
	//---
	private static Vector2[] aroundDirs = new Vector2[8]{
		new Vector2(-1, +0.5f).normalized,
		new Vector2( 0, +0.5f).normalized,
		new Vector2(+1, +0.5f).normalized,

		new Vector2(+1,    0 ).normalized,
		new Vector2(+1, -0.5f).normalized,
		new Vector2( 0, -0.5f).normalized,
		new Vector2(-1, -0.5f).normalized,
		new Vector2(-1,    0 ).normalized
	};
	//---
	private const string AudioSEPrefabPath = "AudioSE";
	private const string AudioUIPrefabPath = "AudioUI";
	/// <summary>
	/// Defaults for clips played without their own AudioClipDataSet; min equals max, so volume is
	/// fixed at 0.8 and pitch at 1.0.
	/// </summary>
	private static MinMaxFloat defaultSERandomVolume = new MinMaxFloat(0.8f, 0.8f);
	private static MinMaxFloat defaultSERandomPitch  = new MinMaxFloat(1.0f, 1.0f);
	//----------------------------------------------------


	static public bool checkTargetLive(GameObject target)
	{
		bool ret = false;

		// A null or inactive object counts as not alive before any stats lookup; otherwise
		// CommonStats.checkLive decides, and it receives null when the object has neither
		// controller.
		if(checkActiveTarget(target) != false)
		{
			CommonStats cs = getCommonStats(target);
			ret = CommonStats.checkLive(cs);
		}

		return ret;
	}
	
	
	static public bool checkActiveTarget(GameObject target)
	{
		return target != null && target.activeInHierarchy;
	}
	

	static public bool checkTargetInCombat(EnemyController ec)
	{
		return ec.targetGameObject != null;
	}
	
	
	static public bool checkEnemy(GameObject target)
	{
		return target.tag == "Enemy";
	}
	
	
	static public bool checkNPC(GameObject target)
	{
		return target.tag == "NPC";
	}
	
//================================

	static public int getPlayerLayer()
	{
		return LayerMask.NameToLayer("Player");
	}




	static public int getPlayerLayerMask(int mask = 0)
	{
		// OR-ing into the passed mask lets calls chain, e.g.
		// getWallLayerMask(getPlayerLayerMask()) gives one mask covering Player, Wall and
		// DynamicWall.
		mask |= (1 << getPlayerLayer());
		return mask;	
	}




	static public int getCharacterLayer()
	{
		return LayerMask.NameToLayer("Character");
	}




	static public int getCharacterLayerMask(int mask = 0)
	{
		mask |= (1 << getCharacterLayer());
		return mask;
	}



	static public int getTreasuryBoxLayerMask(int mask)
	{
		mask |= (1 << LayerMask.NameToLayer("TreasuryBox"));
		return mask;

	}




	static public int getUILayerMask(int mask)
	{
		mask |= (1 << LayerMask.NameToLayer("UI"));
		return mask;
	}
	
	
	
	
	static public int getWallLayerMask(int mask = 0)
	{
		mask |= (1 << LayerMask.NameToLayer("Wall"));
		mask |= (1 << LayerMask.NameToLayer("DynamicWall"));
		return mask;
	}


	
	static public void set25D(Transform transform)
	{
		// Keeps x and y and derives z from y divided by the stage height, so depth grows with
		// height on screen; with stageSize.y 10, y 4 gives z 0.4.
		transform.position 		= new Vector3(
			transform.position.x,
			transform.position.y,
			transform.position.y / Universe.instance.stageSize.y
		)			;				
	}
	

	//to check PlayerLayer
	static public bool checkTargetLayer(int layer, int mask)
	{
		// Shift binds tighter than &, so this tests bit number layer of mask: layer 8 against mask
		// 0x100 gives 256 > 0, true.
		return (1 << layer & mask) > 0;
	}


	static public bool checkTargetLayer(int layer, LayerMask targetLayers)
	{
		// LayerMask converts implicitly to its int value, so this behaves exactly like the int
		// overload.
		return (1 << layer & targetLayers) > 0;
	}


		static public CommonStats getCommonStats(GameObject target)
		{
			CommonStats ret = null;

			//---check enemy
			EnemyController ec = target.GetComponent<EnemyController>();
			// An EnemyController takes precedence over a PlayerController on the same object; with
			// neither, the result stays null.
			if(ec != null)
				ret = ec.stats;
			else{
				//---check player
				PlayerController pc = target.GetComponent<PlayerController>();
				if(pc != null)
					ret = pc.stats;
			}

			return ret;
		}

		
	static public GameObject AddChildObject(Transform parent, string name){
		GameObject go = new GameObject(name);
		// Assigning parent keeps the world pose, so the local values are reset afterwards to put
		// the child on the parent's origin with unit scale.
		go.transform.parent 		= parent;
		go.transform.localPosition 	= Vector3.zero;
		go.transform.localRotation	= Quaternion.identity;
		go.transform.localScale		= Vector3.one;
		
		return go;
	}


	
	static public Component AddChildObjectWithComponent(Transform parent, string name, System.Type compo){
		GameObject go = AddChildObject(parent, name);
		return go.AddComponent(compo);
	}
		
		
	static public T AddChildObjectWithComponent<T>(Transform parent, string name){
		// Passing typeof(T) to the constructor adds the component at creation; the same local
		// reset as AddChildObject follows.
		GameObject go = new GameObject(name, typeof(T));
		go.transform.parent 		= parent;
		go.transform.localPosition 	= Vector3.zero;
		go.transform.localRotation	= Quaternion.identity;
		go.transform.localScale		= Vector3.one;
		
		return go.GetComponent<T>();
	}
		
		
	static public void AllDestroyChilds(Transform target)
	{
		// Destroy is deferred to the end of the frame, so enumerating children while destroying
		// them works, and the children still exist until then.
		foreach(Transform child in target)
			Object.Destroy(child.gameObject);
	}
	
	
	static public void AllDestroyChilds(Transform target, Transform ignore)
	{
		foreach(Transform child in target)
		{
			if(child != ignore)
				Object.Destroy(child.gameObject);
		}
	}
	
	
	static public StringBuilder getStringBuilderTemp(){
		StringBuilder ret;
		// The first call creates the builder; later calls reuse it while the weak target survives
		// and empty it, so a caller must finish with the result before the next call.
		if(_stringBuilderTemp == null){
			ret = new StringBuilder(250);	//文字足りないときは自男で伸ばす言われてるのでほどほどにでかく。
			_stringBuilderTemp = new System.WeakReference(ret);
		}else{
			// The old builder was collected, so a new one is made and the existing weak reference
			// is pointed at it.
			if((ret = _stringBuilderTemp.Target as StringBuilder) == null){
				ret = new StringBuilder(250);
				_stringBuilderTemp.Target = ret;
			}else{
				if(ret.Length > 0)
					ret.Length = 0;
			}
		}
		return ret;
	}
	
	

	//*UI.InputField("").textで取れる "と"を除外
	static public string trimStartEndDoublequote(string s){
		// Strips one pair of surrounding quotes only when both ends have one: "abc" in quotes
		// becomes abc, while a lone quote character stays unchanged because of the length check.
		if(s.Length >= 2 && stringStartsWith(s, "\"") && stringEndsWith(s, "\"")){
			s = s.Substring(1, s.Length - 2);
		}
		return s;
	}
	
	

	static public List<int> getIntsTemp(){
		List<int> ret;
		// Same weak reuse scheme as getStringBuilderTemp, with Clear in place of resetting Length.
		if(_intsTemp == null){
			ret = new List<int>();
			_intsTemp = new System.WeakReference(ret);
		}else{
			if((ret = _intsTemp.Target as List<int>) == null){
				ret = new List<int>();
				_intsTemp.Target = ret;
			}else{
				if(ret.Count > 0)
					ret.Clear();
			}
		}
		return ret;
	}


	/// <summary>
	/// targetItemTypeを指定したitemTypeでマスキングする
	/// </summary>
	static public ItemType itemTypeMask(ItemType itemType, ItemType mask)
	{
		// Clears every bit of mask from itemType, e.g. 0b0111 with mask 0b0010 gives 0b0101;
		// ToEnum throws ArgumentException if the result is not a declared ItemType member.
		return EnumConverter.ToEnum<ItemType>(
			(ItemType)((int)itemType & ~(int)mask)    //マスキングして
		);
	}



	/// <summary>
	/// 来たての武器をちゃんとブロックに並べるかチェック 店とインベントリ描画で同じメソッド使ってる
	/// </summary>
	static public bool checkItemType(ItemType targetItemType, ItemType checkType)
	{
		// True when the two types share at least one bit, so a combined checkType matches any of
		// its parts.
		return ((int)targetItemType & (int)checkType) > 0;
	}	



	static public Tweener canvasGroupFader(CanvasGroup target, bool isIn, float time, Ease ease)	
	{
		// One flag drives raycast blocking, interactability and fade direction together.
		return canvasGroupFader(target, isIn, isIn, isIn, time, ease);	
	}
		
	
		static public Tweener canvasGroupFader(CanvasGroup target, bool blocksRaycasts, bool interactable, bool isIn, float time, Ease ease)
		{
			// The input flags change at once, before the tween runs, so a group fading out stops
			// taking clicks immediately; the returned tweener lets callers chain or kill the fade.
			target.blocksRaycasts 	= blocksRaycasts;
			target.interactable 	= interactable;

			return target.DOFade((isIn? 1: 0), time).SetEase(ease);

		}
				
		static public void setEnableCanvasGroup(CanvasGroup canvasGroup, bool isEnable)
		{
			const float quiteContraryAlpha = 0;
			// A hard switch with no tween: alpha becomes 1 or 0, and both input flags follow the
			// same value.
			canvasGroup.alpha = isEnable? 1: quiteContraryAlpha;
			setEnableInteractableCanvasGroup(canvasGroup, isEnable);
		}
		
		static public void setEnableInteractableCanvasGroup(CanvasGroup canvasGroup, bool isEnable)
		{
			canvasGroup.interactable = isEnable;
			canvasGroup.blocksRaycasts = isEnable;
		}
	
	
	static public bool stringStartsWith(string a, string b){
		int aLen = a.Length;
		int bLen = b.Length;
		int ap = 0; int bp = 0;
		
		while (ap < aLen && bp < bLen && a[ap] == b[bp]) {
			ap++; bp++;
		}
		
		// Counts matching leading characters; the result is true when either string is a prefix of
		// the other, so ("ab", "abc") is true as well as ("abc", "ab").
		return (bp == bLen && aLen >= bLen) || (ap == aLen && bLen >= aLen);	//hint
	}
	

	static public bool stringEndsWith(string a, string b){
		int ap = a.Length - 1;
		int bp = b.Length - 1;		
		
		while (ap >= 0 && bp >= 0 && a[ap] == b[bp]) {
			ap--; bp--;
		}
		
		// Works the same way from the end: ("bc", "abc") and ("abc", "bc") are both true.
		return (bp < 0 && a.Length >= b.Length) || (ap < 0 && b.Length >= a.Length);	//hint
	}
	

	static public string listConvertToJson(string[] list){
		string ret;
		if(list != null){
			StringBuilder sb = new StringBuilder();
			sb.Append('[');
			for(int i = 0; i < list.Length; i++){
				// Null and empty entries are skipped; only backslash and double quote are escaped,
				// each with a backslash.
				if(string.IsNullOrEmpty(list[i])){continue;}
				sb.Append('\"');
				sb.Append(list[i].Replace("\\", "\\\\").Replace("\"", "\\\""));
				sb.Append('\"');
				sb.Append(',');
			}
			// Drops the trailing comma; the length check keeps the opening bracket when nothing
			// was appended, so an all-empty array gives [].
			if(sb.Length > 1){sb.Length--;}
			sb.Append(']');
			ret = sb.ToString();
		}else{
			ret = "[]";
		}
		return ret;
	}



	static public GameObject detectTarget(Vector2 position, float radius, int targetLayerMask)
	{
		GameObject ret = null;
		// The overlap already filters by the mask and the layer test repeats that filter; the
		// first collider found wins, or null when there is none.
		Collider2D[] detects = Physics2D.OverlapCircleAll(position, radius, targetLayerMask);
		for(int i = 0; i < detects.Length; i++){
			if(CommonHelper.checkTargetLayer(detects[i].gameObject.layer, targetLayerMask)){
				ret = detects[i].gameObject;
				break;
			}
		}
		
		return ret;
	}
	
	
	
	static public int GetRandomIndex(WithWeightBase[] weightTable)
	{
		// Picks an index with probability weight/sum. Weights [3,1,2] give sum 6 and randomPoint
		// 1..6, since integer Range excludes the max; a point of 4 fails against 3, drops to 1 and
		// matches index 1.
		int weightSum = weightTable.Sum(wt => wt.weight);
		int randomPoint = UnityEngine.Random.Range(1, weightSum + 1);
		int selectedIndex = -1;

		for(int i = 0; i < weightTable.Length; i++)
		{
			if(weightTable[i].weight >= randomPoint)
			{
				selectedIndex = i;
				break;
			}
			randomPoint -= weightTable[i].weight;
		}
		
		// Stays -1 when nothing matches, for example with an empty table.
		return selectedIndex;
	}

	static public void Shuffle(GameObject[] deck)
	{
		// Fisher–Yates: each slot swaps with a random slot at or after it (integer Range excludes
		// deck.Length), so every order is equally likely.
		for (int i = 0; i < deck.Length; i++) {
			GameObject temp = deck[i];
			int r = Random.Range(i, deck.Length);
			deck[i] = deck[r];
			deck[r] = temp;
		}
	}
	
	
	static public void Shuffle(Transform[] deck)
	{
		for (int i = 0; i < deck.Length; i++) {
			Transform temp = deck[i];
			int r = Random.Range(i, deck.Length);
			deck[i] = deck[r];
			deck[r] = temp;
		}
	}


	
	static public Vector2 findSpaceAround(Vector2 position, float aroundRadius, float spaceRadius, int targetLayerMask)
	{
		// Tries the eight directions in a fresh random order on each call; the table's vectors
		// were built with y at 0.5 before normalizing, so all have unit length and the diagonals
		// lean toward horizontal.
		Vector2[] randomized = aroundDirs.OrderBy(i => Random.value).ToArray();
		
		for(int i = 0; i < randomized.Length; i++)
		{
			Vector2 pos = position + (randomized[i] * aroundRadius);
			
			Collider2D[] detects = Physics2D.OverlapCircleAll(pos, spaceRadius, targetLayerMask);
			if(detects.Length == 0)
			{
				// The first candidate whose circle of spaceRadius overlaps nothing on the mask is
				// used; if all eight are blocked, the original position is returned.
				return pos;
			}
		}
		
		return position;
	}

	
	static public IEnumerator audioSEPlayOneShot(AudioClip clip, 
										Transform owner)
	{
		yield return audioPlayOneShot(clip, defaultSERandomVolume, defaultSERandomPitch, owner, AudioSEPrefabPath);
	}
	

	static public IEnumerator audioSEPlayOneShot(AudioClipDataSet clipData, 
										Transform owner)
	{
		yield return audioPlayOneShot(clipData.clip, clipData.randomVolume, clipData.randomPitch, owner, AudioSEPrefabPath);
	}


	
	static public IEnumerator audioUIPlayOneShot(AudioClip clip, 
										Transform owner)
	{
		yield return audioPlayOneShot(clip, defaultSERandomVolume, defaultSERandomPitch, owner, AudioUIPrefabPath);
	}
	


		static public IEnumerator audioPlayOneShot(AudioClip clip,
										MinMaxFloat randomVolume, MinMaxFloat randomPitch,
										Transform owner,
										string prefabPath
										)
		{
			// Without a clip or an owner, nothing is loaded or spawned.
			if(clip != null && owner != null)
			{
				//---
				ResourceRequest hLoad = Resources.LoadAsync<GameObject>(prefabPath);
				// The prefab is loaded asynchronously on every call, waiting one frame per check
				// until done.
				while(hLoad.isDone == false)
				{
					yield return null;
				}
				
				//コルーチンの最中にオーナーが不在になる可能性
				if(owner != null)
				{
					// Instantiating under the owner with worldPositionStays false puts the sound
					// at the owner's origin; SetParent then moves it to the owner's parent while
					// keeping that world position, so it no longer follows the owner.
					GameObject se = hLoad.asset as GameObject;
					se = Object.Instantiate(se, owner, false);
					se.transform.SetParent(owner.parent);
					
					AudioSource SE = se.GetComponent<AudioSource>();
					// Float Random.Range includes both ends, so min equal to max gives exactly
					// that value.
					SE.volume = Random.Range(randomVolume.min, randomVolume.max);
					SE.pitch  = Random.Range(randomPitch.min, randomPitch.max);
					SE.PlayOneShot(clip);
				}
			}
		}
	
	
	
	
	
		static public void updateHoldPointer(UnityEngine.UI.Image holdPointer, 
			bool visible, 
			Vector2 position, 
			float progress
		)
		{
			// Hidden by zero fill instead of disabling the image; the position only updates while
			// visible.
			if(visible){
				holdPointer.fillAmount = progress;
				RectTransform trs = holdPointer.transform as RectTransform;
				trs.position = position;
			}else{
				holdPointer.fillAmount = 0;
			}
			
		}
				
				
				
				
				static public void updateHoldPointer(UnityEngine.UI.Image holdPointer, 
					RectTransform rectTransform,
					Vector2 pos, 
					bool visible, 
					float progress
				)
				{
					Vector3 wordPos;
					// A null camera treats pos as a point on a screen-space overlay; the resulting
					// world point on the rect's plane goes to the other overload.
					RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, pos, null, out wordPos);
					
					updateHoldPointer(holdPointer, visible, wordPos, progress);
				}
				
	
	
	/// <summary>
	/// TIPSページで仮表示してるパーティークラス用のキャラクターを設定
	/// </summary>
	static public GameObject setCharacterPrefab(
		Universe.PlayerClass playerClass, 
		Transform parent,
		bool isRIP,
		GameObject swordCharacterPrefabs, 
		GameObject axeCharacterPrefabs, 
		GameObject daggerCharacterPrefabs, 
		GameObject RIPPrefab
	)
	{
		GameObject ret = null;
		// isRIP takes precedence over the class; a class outside the three cases returns null.
		if(isRIP){
			ret = Object.Instantiate(RIPPrefab, parent);
			ret.name = "RIPPreview";
		}else{
			switch(playerClass){
				case Universe.PlayerClass.Sword:
					ret = Object.Instantiate(swordCharacterPrefabs, parent);
					ret.name = "SwordMasterPreview";
					break;
				case Universe.PlayerClass.Axe:
					ret = Object.Instantiate(axeCharacterPrefabs, parent);
					ret.name = "AxeMasterPreview";
					break;
				case Universe.PlayerClass.Dagger:
					ret = Object.Instantiate(daggerCharacterPrefabs, parent);
					ret.name = "DaggerMasterPreview";
					break;
			}
		}
		
		return ret;
	}
	
	
	
	static public string makeFloorName(string id)
	{
		string ret = string.Empty;
		
		// An unknown id returns an empty string.
		if(FloorNameDefine.names.ContainsKey(id))
		{
			// A two-digit number plus a suffix: 3 gives "03F". Number 1 gets F only for "floor01",
			// so other ids numbered 1 show "01". Negative numbers get a B prefix, and zero drops
			// the number part before the name is appended.
			ret = FloorNameDefine.names[id].number.ToString("00");
			if(FloorNameDefine.names[id].number > 0){
				if(FloorNameDefine.names[id].number != 1 || id == "floor01"){
					ret += "F";
				}
			}else if(FloorNameDefine.names[id].number < 0){
				ret = "B" + ret;
			}else{
				ret = string.Empty;
			}
			
			ret = ret + " " + getFloorName(id);
		}
		
		return ret;
	}



	static public string getFloorName(string id)
	{
		string ret = string.Empty;

		// Only English and Japanese have texts; every other language falls back to English.
		switch(Universe.Language){

			case SystemLanguage.English:
				ret = FloorNameDefine.names[id].en;
				break;
	
			case SystemLanguage.Japanese:
				ret = FloorNameDefine.names[id].jp;
				break;

			default:
				ret = FloorNameDefine.names[id].en;		//全体に英語ください
				break;
		}

		return ret;
	}

	

	static public SystemLanguage autoLanguageSelect(){
		SystemLanguage hr = SystemLanguage.English;
		// Maps the device language onto the two supported ones: Japanese stays Japanese and
		// everything else becomes English.
		switch(Application.systemLanguage){
			case SystemLanguage.Japanese:
			hr = SystemLanguage.Japanese;
			break;
			default:
			hr = SystemLanguage.English;
			break;
		}
		return hr;
	}
	
	
	//---
	static public void setRectTransformRect(RectTransform trs, float left, float top, float right, float bottom){
		// offsetMax is negated so all four values are inward insets: left 10 and right 20 give
		// offsetMin.x 10 and offsetMax.x -20; getRectTransformRect reverses this.
		trs.offsetMin = new Vector2(left, bottom);
		trs.offsetMax = new Vector2(-right, -top);
	}
	
	static public void getRectTransformRect(RectTransform trs, out float left, out float top, out float right, out float bottom){
		left = trs.offsetMin.x; bottom = trs.offsetMin.y;
		right = -trs.offsetMax.x; top = -trs.offsetMax.y;
	}


	//=============================
	//common道具
	static public int compareVersionNumber(string versionA, string versionB){
		// Null or empty on either side compares as equal (0).
		if(string.IsNullOrEmpty(versionA) == false && string.IsNullOrEmpty(versionB) == false){
			string[] as_ = versionA.Split('.');
			string[] bs_ = versionB.Split('.');
			if(as_.Length > 0){
				// Compares numeric parts from left to right, and missing parts count as 0: "1.2"
				// vs "1.10" returns 2-10 = -8, and "1.2" vs "1.2.0" returns 0. A non-numeric part
				// makes int.Parse throw.
				for(int i = 0; i < Mathf.Max(as_.Length, bs_.Length); i++){
					int a = i < as_.Length ? int.Parse(as_[i]) : 0;
					int b = i < bs_.Length ? int.Parse(bs_[i]) : 0;
					if(a != b){
						return a - b;
					}
				}
			}
		}
		return 0;
	}
	
	static public bool isValidEmail(string email){
		bool ret = false;
		try 
        { 
            System.Net.Mail.MailAddress mail = new System.Net.Mail.MailAddress(email); 
            // MailAddress throws on malformed or null input, and the catch turns that into false;
            // requiring Address to equal the input also rejects forms such as a display name with
            // the address in angle brackets.
            ret = (mail.Address == email); 
        } 
        catch 
        { 
			ret = false; 
        } 
		return ret;
	}

}




}
