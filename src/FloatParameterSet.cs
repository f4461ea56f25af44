/*
 * Keeps a numeric stat as a base value plus keyed modifier entries held in EncedFloat and
 * EncedLong wrappers, and derives its current total from them. The modifiers cover flat adds and
 * cuts before and after boosting, random adds and cuts, percentage boosts and reductions, and adds
 * that scale with experience or kill counters. Callers register a modifier through an add method,
 * keep the returned key, and later pass that key to the matching update or remove method.
 * mathTotal combines all the parts and caches the result once per frame. The charge is a fraction
 * of that total; the setCharge family writes it and dispatches the new and old charged amounts to
 * listeners.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SyvoNo.Triglav
{
	//暗号化（InScene再ロードでも、暗号を新規化する
	[System.Serializable]
	public class EncedLong{
		protected int ezseed;
		/// <summary>
		/// Held as an ObscuredLong under the key set in regenerateSeed; read converts it back to a
		/// plain long.
		/// </summary>
		protected internal CodeStage.AntiCheat.ObscuredTypes.ObscuredLong param;

		/// <summary>
		/// Created only on demand by getOnChangeDispatcher; until then changes notify nobody.
		/// </summary>
		protected Dispatcher chargeOnChangeDispatcher;

		/// <summary>
		/// A fresh crypto key is set before the initial value is stored, so the value is kept under
		/// the new key.
		/// </summary>
		public EncedLong (long n_){
			regenerateSeed();
			param = n_;
		}

		public long read(){
			return param;
		}
		/// <summary>
		/// Dispatches only when the value actually changes, so writing the same value is silent;
		/// the argument is returned either way.
		/// </summary>
		public long write(long n_){
			if (param != n_) {
				param = n_;
				onChange ();
			}
			return n_;
		}
		/// <summary>
		/// Unlike add and sub, this always dispatches.
		/// </summary>
		public void inc(){
			param++;
			onChange ();
		}
		/// <summary>
		/// A zero amount is skipped, so it fires no change event.
		/// </summary>
		public void add(long n_) {
			if (n_!=0L) {
				param += n_;
				onChange ();
			}
		}
		/// <summary>
		/// Same rule as add: a zero amount changes nothing and fires nothing.
		/// </summary>
		public void sub(long n_) {
			if (n_!=0L) {
				param -= n_;
				onChange ();
			}
		}


		protected void onChange(){
			if (chargeOnChangeDispatcher != null) {
				chargeOnChangeDispatcher.onDispatch ();
			}
		}

		/// <summary>
		/// Lazily creates the dispatcher so listeners can subscribe; onChange dispatches only after
		/// this has been called at least once.
		/// </summary>
		public Dispatcher getOnChangeDispatcher(){
			if (chargeOnChangeDispatcher == null) {
				chargeOnChangeDispatcher = new Dispatcher ("onChangeEncedLong");
			}
			return chargeOnChangeDispatcher;
		}

		/// <summary>
		/// Sets a new key on the ObscuredLong type from Mathfx.fullLongRandomSeed, then re-encrypts
		/// this instance's value under it; the long that read returns stays the same.
		/// </summary>
		internal void regenerateSeed(){
			CodeStage.AntiCheat.ObscuredTypes.ObscuredLong.SetNewCryptoKey (Mathfx.fullLongRandomSeed ());
			param.ApplyNewCryptoKey();
		}

	}

	/// <summary>
	/// Pairs a per-entry amount with a cap count for the experience and kill modifiers;
	/// mathBasedOnXXXTotal scales the amount by how far the counter has reached toward value times
	/// max.
	/// </summary>
	public class BasedOnFloatParamSet{
		public EncedFloat value;
		public EncedLong max;
		public BasedOnFloatParamSet()
		{
			value= new EncedFloat();
			max= new EncedLong(0);
		}
		public BasedOnFloatParamSet( float value, long max)
		{
			this.value = new EncedFloat(value);
			this.max = new EncedLong(max);
		}
	}
	[System.Serializable]
	public class FloatParameterSet{

		/// <summary>
		/// Zero, used as the floor for charges and as one end of the random ranges.
		/// </summary>
		protected static float zerof=0f;

		/// <summary>
		/// Set true by the float and copy constructors; the parameterless constructor leaves it
		/// false.
		/// </summary>
		[UnityEngine.HideInInspector]
		public bool initialized = false;

		/// <summary>
		/// Static, so every FloatParameterSet draws keys from one counter and a key is unique
		/// across all sets, not only within one.
		/// </summary>
		protected static int hashIndex;

		[Sirenix.OdinInspector.LabelWidthAttribute(100)]
		public EncedFloat charge = new EncedFloat (1f);
		[UnityEngine.HideInInspector]
		public int hLink = -1;
		[UnityEngine.HideInInspector]
		public EncedFloat paramBase;

		/// <summary>
		/// Counters read by the experience and kill modifiers; while one is null, its modifiers add
		/// nothing.
		/// </summary>
		public EncedLong expInst;
		public EncedLong killInst;

		/// <summary>
		/// Flat amounts summed into the base before the boost multiplier applies.
		/// </summary>
		public Dictionary<int,EncedFloat> addToBase = new Dictionary<int, EncedFloat> ();

		/// <summary>
		/// Subtracted from the base before boosting.
		/// </summary>
		public Dictionary<int,EncedFloat> reduceToBase = new Dictionary<int, EncedFloat> ();

		/// <summary>
		/// Each entry adds a fresh random amount between 0 and its value on every recomputation.
		/// </summary>
		public Dictionary<int,EncedFloat> addRandomToBase = new Dictionary<int, EncedFloat> ();

		/// <summary>
		/// Each entry subtracts a fresh random amount between 0 and its value on every
		/// recomputation.
		/// </summary>
		public Dictionary<int,EncedFloat> reduceRandomToBase = new Dictionary<int, EncedFloat> ();

		/// <summary>
		/// Added after the boost multiplier, so boosts do not scale them.
		/// </summary>
		public Dictionary<int,EncedFloat> addToTotal = new Dictionary<int, EncedFloat> ();

		public Dictionary<int,EncedFloat> reduceToTotal = new Dictionary<int, EncedFloat> ();

		/// <summary>
		/// Percentages multiplied together, e.g. 150 and 200 give 1.5 * 2 = 3; the totals floor
		/// this product at 1, so entries below 100 cannot lower a total.
		/// </summary>
		public Dictionary<int,EncedFloat> maxBoost = new Dictionary<int, EncedFloat> ();

		/// <summary>
		/// Percentages applied last, each as a factor clamped to 0..1: 80 keeps 80 percent, 120 has
		/// no effect, and a negative value zeroes the total.
		/// </summary>
		public Dictionary<int,EncedFloat> reduction = new Dictionary<int, EncedFloat> ();

		/// <summary>
		/// Amount and cap pairs scaled by expInst here and by killInst in the dictionary below.
		/// </summary>
		public Dictionary<int,BasedOnFloatParamSet> addToBasedOnExp = new Dictionary<int, BasedOnFloatParamSet> ();

		public Dictionary<int,BasedOnFloatParamSet> addToBasedOnKill = new Dictionary<int, BasedOnFloatParamSet> ();


		/// <summary>
		/// Result of the last full recomputation in mathTotal.
		/// </summary>
		protected float lastTotal;

		/// <summary>
		/// Lower clamp for getCharged; float.MinValue leaves only the float.MaxValue upper bound in
		/// effect until setChargedUnderLimit changes it.
		/// </summary>
		private float chargedUnderLimit=float.MinValue;
		/// <summary>
		/// Returned by getCharge in place of the stored charge while the total is not positive.
		/// </summary>
		private float chargedZeroCharge=zerof;

		[UnityEngine.HideInInspector]
		public EncedFloat totalLowerLimit = new EncedFloat (0);

		public Dispatcher chargeOnChangeDispatcher = new Dispatcher ("onChangeCharge");

		/// <summary>
		/// Frame of the last recomputation; -1 makes the first non-forced call compute.
		/// </summary>
		protected int mathTotalLastUpdate = -1;

		public FloatParameterSet(){
			paramBase = new EncedFloat (0.0f);
		}

		public FloatParameterSet(float n_){
			paramBase = new EncedFloat (n_);
			initialized= true;
		}

		/// <summary>
		/// Copies values, not entries: every modifier gets a new key from hashNext, so keys issued
		/// for the source do not address the copy. expInst and killInst are shared references
		/// rather than copies. The copy has its own new dispatcher, and chargedUnderLimit,
		/// chargedZeroCharge and hLink keep their defaults.
		/// </summary>
		public FloatParameterSet(FloatParameterSet source_){
			paramBase = new EncedFloat (source_.paramBase.read());
			charge.write (source_.charge.read ());

			duplicateDictionaryParams (source_.addToBase, addToBase);

			duplicateDictionaryParams (source_.reduceToBase, reduceToBase);

			duplicateDictionaryParams (source_.addRandomToBase, addRandomToBase);

			duplicateDictionaryParams (source_.reduceRandomToBase, reduceRandomToBase);

			duplicateDictionaryParams (source_.addToTotal, addToTotal);

			duplicateDictionaryParams (source_.reduceToTotal, reduceToTotal);

			duplicateDictionaryParams (source_.maxBoost, maxBoost);

			duplicateDictionaryParams (source_.reduction, reduction);

			duplicateDictionaryParams (source_.addToBasedOnExp, addToBasedOnExp);

			duplicateDictionaryParams (source_.addToBasedOnKill, addToBasedOnKill);

			expInst = source_.expInst;
			killInst = source_.killInst;
			totalLowerLimit.write (source_.totalLowerLimit.read ());

			initialized= true;
		}

		/// <summary>
		/// Keeps only the values; new keys are handed out in the source's enumeration order.
		/// </summary>
		protected void duplicateDictionaryParams(Dictionary<int,EncedFloat>source_,Dictionary<int,EncedFloat> destination_){
			foreach(EncedFloat param in source_.Values){
				destination_.Add(hashNext(),new EncedFloat(param.read()));
			}
		}
		protected void duplicateDictionaryParams(Dictionary<int,BasedOnFloatParamSet>source_,Dictionary<int,BasedOnFloatParamSet> destination_){
			foreach(BasedOnFloatParamSet param in source_.Values){
				destination_.Add(hashNext(),new BasedOnFloatParamSet(param.value.read(),param.max.read()));
			}
		}

		/// <summary>
		/// Increments before returning, so keys start at 1 and positive keys never clash with the
		/// negative keys that the update methods ignore.
		/// </summary>
		protected int hashNext(){
			hashIndex++;
			return hashIndex;
		}

		/// <summary>
		/// Returns hashIndex, which hashNext has just set to the new entry's key; the add methods
		/// below follow the same pattern.
		/// </summary>
		public int addBaseAdd(float n_){
			addToBase.Add (hashNext(), new EncedFloat (n_));
			return hashIndex;
		}
		public int addBaseReduce(float n_){
			reduceToBase.Add (hashNext(), new EncedFloat(n_));
			return hashIndex;
		}
		public int addBaseAddRandom(float n_){
			addRandomToBase.Add (hashNext(), new EncedFloat(n_));
			return hashIndex;
		}
		public int addBaseReduceRandom(float n_){
			reduceRandomToBase.Add (hashNext(), new EncedFloat(n_));
			return hashIndex;
		}
		public int addTotalAdd(float n_){
			addToTotal.Add (hashNext(), new EncedFloat (n_));
			return hashIndex;
		}
		public int addTotalReduce(float n_){
			reduceToTotal.Add (hashNext(), new EncedFloat (n_));
			return hashIndex;
		}
		public int addMaxBoost(float n_){
			return addMaxBoost( n_,hashNext());
		}
		/// <summary>
		/// Taking an explicit key lets updateBoost move an entry between maxBoost and reduction
		/// without changing its key.
		/// </summary>
		public int addMaxBoost(float n_,int hash_){
			maxBoost.Add (hash_, new EncedFloat(n_));
			return hash_;
		}
		public int addReduction(float n_){
			return addReduction (n_,hashNext());
		}
		public int addReduction(float n_,int hash_){
			reduction.Add (hash_, new EncedFloat(n_));
			return hash_;
		}
		/// <summary>
		/// Routes by value: 100 or more goes to maxBoost and anything lower to reduction, e.g. 150
		/// boosts by 1.5 while 70 cuts to 70 percent.
		/// </summary>
		public int addBoost(float n_){
			if (n_ >= 100f){
				return addMaxBoost(n_);
			}
			return addReduction(n_);
		}
		public int addBasedOnExpAdd(float n_,float max_){
			// The int cast truncates the cap toward zero, e.g. 9.9 becomes 9.
			return addBasedOnExpAdd(n_, (int)max_);
		}
		public int addBasedOnExpAdd(float n_,int max_){
			int result = hashNext();
			addToBasedOnExp.Add (result, new BasedOnFloatParamSet(n_, max_));
			return result;
		}
		public int addBasedOnKillAdd(float n_,float max_){
			return addBasedOnKillAdd(n_, (int)max_);
		}
		public int addBasedOnKillAdd(float n_,int max_){
			int result = hashNext();
			addToBasedOnKill.Add(result, new BasedOnFloatParamSet(n_, max_));
			return result;
		}

		/// <summary>
		/// Returns true only when the stored value differs. A negative key returns false without a
		/// lookup, while a non-negative key that is missing throws KeyNotFoundException. The other
		/// single-value update methods follow the same rule.
		/// </summary>
		public bool updateBaseAdd(int key_,float n_){
			bool result = false;
			if (key_ >= 0) {
				if (addToBase [key_].read () != n_) {
					addToBase [key_].write (n_);
					result = true;
				}
			}
			return result;
		}
		public bool updateBaseReduce(int key_,float n_){
			bool result = false;
			if (key_ >= 0) {
				if (reduceToBase [key_].read () != n_) {
					reduceToBase [key_].write (n_);
					result = true;
				}
			}
			return result;
		}
		public bool updateBaseAddRandom(int key_,float n_){
			bool result = false;
			if (key_ >= 0) {
				if (addRandomToBase [key_].read () != n_) {
					addRandomToBase [key_].write (n_);
					result = true;
				}
			}
			return result;
		}
		public bool updateBaseReduceRandom(int key_,float n_){
			bool result = false;
			if (key_ >= 0) {
				if (reduceRandomToBase [key_].read () != n_) {
					reduceRandomToBase [key_].write (n_);
					result = true;
				}
			}
			return result;
		}
		public bool updateTotalAdd(int key_,float n_){
			bool result = false;
			if (key_ >= 0) {
				if (addToTotal [key_].read () != n_) {
					addToTotal [key_].write (n_);
					result= true;
				}
			}
			return result;
		}
		public bool updateTotalReduce(int key_,float n_){
			bool result = false;
			if (key_ >= 0) {
				if (reduceToTotal [key_].read () != n_) {
					reduceToTotal [key_].write (n_);
					result = true;
				}
			}
			return result;
		}
		public bool updateMaxBoost(int key_,float n_){
			bool result = false;
			if (key_ >= 0) {
				if (maxBoost [key_].read () != n_) {
					maxBoost [key_].write (n_);
					result = true;
				}
			}
			return result;
		}
		public bool updateReduction(int key_,float n_){
			bool result = false;
			if (key_ >= 0) {
				if (reduction [key_].read () != n_) {
					reduction [key_].write (n_);
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// The key is kept but the entry moves when the new value crosses 100, e.g. a maxBoost
		/// entry updated to 80 becomes a reduction under the same key. Returns true after such a
		/// move, and also when the key is in neither dictionary, where nothing changes.
		/// </summary>
		public bool updateBoost(int key_,float n_){
			if (maxBoost.ContainsKey (key_)) {
				if (n_ >= 100f) {
					return updateMaxBoost (key_, n_);
				} else {
					removeMaxBoost (key_);
					addReduction (n_,key_);
				}
			} else if (reduction.ContainsKey (key_)) {
				if (n_< 100f) {
					return updateReduction (key_, n_);
				} else {
					removeReduction (key_);
					addMaxBoost (n_,key_);
				}
			}
			return true;
		}

		/// <summary>
		/// Reports true if either the amount or the cap changed.
		/// </summary>
		public bool updateBasedOnExpAdd(int key_,float n_,int max_){
			bool result = false;
			if (key_ >= 0) {
				BasedOnFloatParamSet changer= addToBasedOnExp[key_];
				if (changer.value.read () != n_) {
					changer.value.write (n_);
					result = true;
				}
				if (changer.max.read () != max_) {
					changer.max.write (max_);
					result = true;
				}
			}

			return result;
		}
		public bool updateBasedOnKillAdd(int key_,float n_,int max_){
			bool result = false;
			if (key_ >= 0) {
				BasedOnFloatParamSet changer= addToBasedOnKill[key_];
				if (changer.value.read () != n_) {
					changer.value.write (n_);
					result = true;
				}
				if (changer.max.read () != max_) {
					changer.max.write (max_);
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Removing an absent key does nothing; the same holds for the remove methods below.
		/// </summary>
		public void removeBaseAdd(int key_){
			addToBase.Remove(key_);
		}
		public void removeBaseReduce(int key_){
			reduceToBase.Remove(key_);
		}
		public void removeBaseAddRandom(int key_){
			addRandomToBase.Remove(key_);
		}
		public void removeBaseReduceRandom(int key_){
			reduceRandomToBase.Remove(key_);
		}
		public void removeTotalAdd(int key_){
			addToTotal.Remove (key_);
		}
		public void removeTotalReduce(int key_){
			reduceToTotal.Remove (key_);
		}
		public void removeMaxBoost(int key_){
			maxBoost.Remove (key_);
		}
		public void removeReduction(int key_){
			reduction.Remove (key_);
		}
		/// <summary>
		/// Removes the key from maxBoost if there, otherwise from reduction.
		/// </summary>
		public void removeBoost(int key_){
			if (maxBoost.ContainsKey (key_)) {
				removeMaxBoost (key_);
			} else if (reduction.ContainsKey (key_)) {
				removeReduction (key_);
			}
		}
		public void removeBasedOnExpAdd(int key_){
			addToBasedOnExp.Remove (key_);
		}
		public void removeBasedOnKillAdd(int key_){
			addToBasedOnKill.Remove (key_);
		}

		public void recreate(){
		}

		/// <summary>
		/// Sends this set with the new and old charged amounts to the dispatcher's listeners.
		/// </summary>
		protected void chargeOnChange(float new_,float old_){
			FloatParameterSetOnChangeDataSet d= new FloatParameterSetOnChangeDataSet(this,new_,old_);
			chargeOnChangeDispatcher.onDispatch (d);
		}

		/// <summary>
		/// The old charged amount is captured before the write so listeners get both values.
		/// Dispatches even when the charge is unchanged, and returns the argument rather than the
		/// stored charge.
		/// </summary>
		public float setCharge(float n_){
			float old= getCharged();
			charge.write(n_);
			chargeOnChange(getCharged(),old);
			return n_;
		}

		public void setChargedZeroCharge(float czc){
			chargedZeroCharge= czc;
		}

		/// <summary>
		/// Uses the frame-cached total, so a modifier change made earlier in the same frame is seen
		/// only if something has forced a recompute.
		/// </summary>
		public float getCharge(){
			if (mathTotal (false) > 0f) {
				return charge.read ();
			} else {
				return chargedZeroCharge;
			}
		}

		public void setChargedUnderLimit(float limit){
			chargedUnderLimit = limit;
		}
		
		public float getCharged(){
			return getCharged(false);
		}
		/// <summary>
		/// An infinite base short-circuits to infinity. Otherwise the result is total times charge,
		/// e.g. 200 * 0.25 = 50, clamped to chargedUnderLimit..float.MaxValue unless isNonClamp is
		/// set.
		/// </summary>
		public float getCharged(bool isNonClamp){
			if (paramBase.read () == float.PositiveInfinity) {
				return float.PositiveInfinity;
			} else {
				float result=mathTotal (false) * charge.read ();
				float ans;
				if (isNonClamp) {
					ans = result;
				} else {
						
					ans= Mathf.Clamp(result, chargedUnderLimit, float.MaxValue);
						
						
				}
				return ans;
			}
		}
		/// <summary>
		/// Converts an absolute amount to a charge fraction: with a total of 200, n_ 50 gives 0.25
		/// and 300 gives 1. An infinite base sets full charge, and a non-positive total sets 0.
		/// </summary>
		public void setCharged(float n_){
			if (paramBase.read () == float.PositiveInfinity) {
				setCharge (1f);
				return;
			}
			float total = mathTotal ();
			if (total <= 0f) {
				setCharge (zerof);
				return;
			}
			float result = n_ / (total-zerof);
			if (result < 0f) {
				result = zerof;
			} else if (result > 1f) {
				result = 1f;
			}
			setCharge (result);
		}
		/// <summary>
		/// Shifts the fraction itself, clamped to 0..1; while the total is not positive,
		/// getCharge's substitute value is the starting point.
		/// </summary>
		public float diffCharge(float n_){
			return setCharge (Mathf.Clamp01 (getCharge () + n_));
		}
		/// <summary>
		/// Shifts the absolute charged amount and returns the amount kept. With total 100 and
		/// charge 0.5, n_ 70 gives 120, which caps at 100, sets charge 1 and returns 100; a sum
		/// below 0 becomes 0.
		/// </summary>
		public float diffCharged(float n_){
			if (paramBase.read () == float.PositiveInfinity) {
				setCharge (1f);
				return 1f;
			}
			float total = mathTotal ();
			if (total <= 0f) {
				setCharge (zerof);
				return zerof;
			}
			// Starts from the unclamped value so chargedUnderLimit does not move the starting
			// point.
			float rChage = getCharged (true) + n_;
			if (rChage < 0f) {
				rChage = zerof;
			}
			float next = rChage / (total -zerof);
			if (next > 1f) {
				rChage = total;
				next = 1f;
			}
			setCharge (next);
			return rChage;
		}
		public float mathTotal(){
			return mathTotal (true);
		}
		/// <summary>
		/// Recomputes when forced or on the first call in a new frame, otherwise returns the cache,
		/// so the random terms stay fixed within a frame. Order: base terms, times the boost
		/// product (at least 1), plus total terms, then each reduction, then the lower limit.
		/// Example: base 100, addToBase 20, reduceToBase 10, maxBoost 150, addToTotal 5 and
		/// reduction 50 give (110 * 1.5 + 5) * 0.5 = 85. An infinite base yields infinity and
		/// leaves the frame stamp unchanged.
		/// </summary>
		public float mathTotal(bool forceUpdate_){
			if (paramBase.read () == float.PositiveInfinity) {
				lastTotal = float.PositiveInfinity;
			}else if( forceUpdate_ || Time.frameCount > mathTotalLastUpdate ){
				float addBase=mathAddsTotal(addToBase);
				float addTotal=mathAddsTotal(addToTotal);
				float reduceBase=mathReduceTotal(reduceToBase);
				float reduceTotal=mathReduceTotal(reduceToTotal);
				float addRandom=mathAddsRandomTotal(zerof,addRandomToBase);
				float reduceRandom=mathReduceRandomTotal(zerof,reduceRandomToBase);
				float maxBoostTotal=Mathf.Max(1f,mathBoostTotal(maxBoost));
				float basedOnExp=mathBasedOnXXXTotal(addToBasedOnExp,expInst);
				float basedOnKill=mathBasedOnXXXTotal(addToBasedOnKill,killInst);
				lastTotal = ((paramBase.read() + reduceBase + addBase+ addRandom + reduceRandom + basedOnExp + basedOnKill) * maxBoostTotal) + reduceTotal + addTotal;
				lastTotal = lowerCheck( mathReductions(lastTotal,reduction));
				mathTotalLastUpdate = Time.frameCount;
			}
			return lastTotal;
		}
		/// <summary>
		/// Ratio of the total to paramBase, e.g. 85 / 100 = 0.85.
		/// </summary>
		public float mathGain(bool forceUpdate_){
			
			return mathTotal(forceUpdate_) / paramBase.read();
			
		}
		/// <summary>
		/// Deterministic minimum: random adds are left out and random cuts count at their full
		/// values; the cache is not touched.
		/// </summary>
		public float mathTotalLow(){
			if (paramBase.read () == float.PositiveInfinity) {
				return float.PositiveInfinity;
			}
			float addBase=mathAddsTotal(addToBase);
			float addTotal=mathAddsTotal(addToTotal);
			float reduceBase=mathReduceTotal(reduceToBase);
			float reduceTotal=mathReduceTotal(reduceToTotal);
			float reduceRandom=mathReduceTotal(reduceRandomToBase);
			float maxBoostTotal=Mathf.Max(1f,mathBoostTotal(maxBoost));
			float basedOnExp=mathBasedOnXXXTotal(addToBasedOnExp,expInst);
			float basedOnKill=mathBasedOnXXXTotal(addToBasedOnKill,killInst);
			float total= ((paramBase.read() + reduceBase + addBase + reduceRandom + basedOnExp + basedOnKill) * maxBoostTotal ) + reduceTotal + addTotal;
			total = lowerCheck(mathReductions(total,reduction));
			return total;
		}
		/// <summary>
		/// Deterministic maximum: random adds count at their full values and random cuts are left
		/// out; the cache is not touched.
		/// </summary>
		public float mathTotalHigh(){
			if (paramBase.read () == float.PositiveInfinity) {
				return float.PositiveInfinity;
			}
			float addBase=mathAddsTotal(addToBase);
			float addTotal=mathAddsTotal(addToTotal);
			float reduceBase=mathReduceTotal(reduceToBase);
			float reduceTotal=mathReduceTotal(reduceToTotal);
			float addRandom=mathAddsTotal(addRandomToBase);
			float maxBoostTotal=Mathf.Max(1f,mathBoostTotal(maxBoost));
			float basedOnExp=mathBasedOnXXXTotal(addToBasedOnExp,expInst);
			float basedOnKill=mathBasedOnXXXTotal(addToBasedOnKill,killInst);
			float total= ((paramBase.read() + reduceBase + addBase+ addRandom + basedOnExp + basedOnKill) * maxBoostTotal) + reduceTotal + addTotal;
			total = lowerCheck(mathReductions(total,reduction));
			return total;

		}
		/// <summary>
		/// Raw boost product, floored only at 0 and not at 1, so a single 50 entry gives 0.5 here
		/// while the totals use 1.
		/// </summary>
		public float mathTotalMaxBoost(){
			return Mathf.Max (zerof, mathBoostTotal (maxBoost));
		}
		public void boostAllClear(){
			maxBoost.Clear ();
		}
		public void reductionAllClear(){
			reduction.Clear ();
		}
		public void boostAndReductionAllClear(){
			boostAllClear ();
			reductionAllClear ();
		}

		protected float mathReductions(float total_ , Dictionary<int,EncedFloat> reductions_){
			foreach(EncedFloat param in reductions_.Values){
				total_ *= Mathf.Clamp01 (param.read () / 100f);
			}
			return total_;
		}
		protected float mathAddsRandomTotal(float total_,Dictionary<int,EncedFloat> adds_){
			foreach (EncedFloat param in adds_.Values) {
				// UnityEngine.Random draws a new value for each entry on every call.
				total_ += UnityEngine.Random.Range (zerof, param.read ());
			}
			return total_;
		}
		protected float mathReduceRandomTotal(float total_,Dictionary<int,EncedFloat> adds_){
			foreach (EncedFloat param in adds_.Values) {
				// Draws from minus the value up to 0, so each entry subtracts up to its value.
				total_ += UnityEngine.Random.Range (-param.read (), zerof);
			}
			return total_;
		}
		protected float mathAddsTotal(Dictionary<int,EncedFloat> adds_){
			float result=0f;
			foreach (EncedFloat param in adds_.Values) {
				result += param.read ();
			}
			return result;
		}
		/// <summary>
		/// Starts at 1, so an empty dictionary gives a factor of 1.
		/// </summary>
		protected float mathBoostTotal(Dictionary<int,EncedFloat> adds_){
			float result=1f;
			foreach (EncedFloat param in adds_.Values) {
				result *= (param.read () / 100f);
			}
			return result;
		}
		/// <summary>
		/// Returns a negative sum so callers can add it directly.
		/// </summary>
		protected float mathReduceTotal(Dictionary<int,EncedFloat> reduce_){
			float result=0f;
			foreach (EncedFloat param in reduce_.Values) {
				result -= param.read ();
			}
			return result;
		}
		/// <summary>
		/// Each entry adds value times the counter's progress toward value * max, clamped to 0..1.
		/// With value 2, max 10 and counter 5, progress is 5 / 20 = 0.25 and the entry adds 0.5;
		/// the full 2 is reached at counter 20.
		/// </summary>
		protected float mathBasedOnXXXTotal(Dictionary<int,BasedOnFloatParamSet> basedOns,EncedLong xxxInst){
			float result=0f;
			if (xxxInst != null) {
				long ins = xxxInst.read ();
				foreach(BasedOnFloatParamSet param in basedOns.Values){
					float maxAmount = (float)param.max.read ();
					float addAmount= param.value.read ();
					maxAmount= addAmount * maxAmount;
					float val=ins / maxAmount;
					result += (addAmount) * Mathf.Clamp01( val );
				}
			}
			return result;
		}
		protected float lowerCheck(float total_){
			float check = totalLowerLimit.read();
			if (total_ < check) {
				total_ = check;
			}
			return total_;
		}

		/// <summary>
		/// Labels entries by enumeration position, not by key.
		/// </summary>
		protected static string dicToStr(Dictionary<int,EncedFloat> dic_){
			string result=null;
			if (dic_.Count > 0) {
				int index = 0;
				foreach (EncedFloat param in dic_.Values) {
					result += " " + index.ToString () + " : " + param.read () + "\n";
					index++;
				}
			} else {
				result=" empty\n";
			}
			return result;
		}

		/// <summary>
		/// Lists the base, the charge and eight modifier dictionaries; the experience and kill
		/// modifiers are not included.
		/// </summary>
		public string toDebugString(string paramName_){
			string dstr= "-------------------------------------------------\n";
			dstr += "Stats FloatParameterSet Debug output : " + paramName_ + "\n";
			dstr += "paramBase : " + paramBase.read () + "\n";
			dstr += "Charge : " + charge.read () + "\n";
			dstr += "\n";
			dstr += "addToBase\n";
			dstr += dicToStr (addToBase);
			dstr += "\n";

			dstr += "reduceToBase\n";
			dstr += dicToStr (reduceToBase);
			dstr += "\n";

			dstr += "addRandomToBase\n";
			dstr += dicToStr (addRandomToBase);
			dstr += "\n";

			dstr += "reduceRandomToBase\n";
			dstr += dicToStr (reduceRandomToBase);
			dstr += "\n";

			dstr += "addToTotal\n";
			dstr += dicToStr (addToTotal);
			dstr += "\n";

			dstr += "reduceToTotal\n";
			dstr += dicToStr (reduceToTotal);
			dstr += "\n";

			dstr += "maxBoost\n";
			dstr += dicToStr (maxBoost);
			dstr += "\n";

			dstr += "reduction\n";
			dstr += dicToStr (reduction);
			dstr += "\n";

			dstr += "-------------------------------------------------\n";
			return dstr;
		}

	}
}
