/*
 * Serializable value holders: EncedFloat and EncedLong_myLong keep numbers in anti-cheat obscured
 * types, and FloatParameterSetOnChangeDataSet carries a FloatParameterSet with its new and old
 * values.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;	//スマホゲー対応：暗号化しつつ高速化

namespace SyvoNo.Triglav {
	[System.Serializable]
public class FloatParameterSetOnChangeDataSet
{
	public FloatParameterSet paramSet; //なくてもいいんだけど、万が一ほかでもFloatParameterSet使うかもしれないので参照もたせとく
	public float newParam;
	public float oldParam;

	public FloatParameterSetOnChangeDataSet(FloatParameterSet paramSet_, float newParam_, float oldParam_)
	{
		paramSet = paramSet_;
		newParam = newParam_;
		oldParam = oldParam_;
	}
}

	[System.Serializable]
public class EncedFloat {
	[HideInInspector] public bool initialized;
	protected internal ObscuredFloat param;
	
	public EncedFloat(){}
		
	public EncedFloat(float n_){
		// Re-keys before writing so the value is stored under a new random key; the parameterless
		// constructor skips this and leaves initialized false.
		regenerateSeed();
		
		write(n_);
		
		initialized = true;
	}
			
	public float read(){
		return param;
	}
	
	public float write(float n_){
		param = n_;
		return param;
	}
	
	internal void regenerateSeed()
	{
		ObscuredFloat.SetNewCryptoKey(Mathfx.Random(1, int.MaxValue));
		param.ApplyNewCryptoKey();
	}
			
}




	[System.Serializable]
public class EncedLong_myLong {
	
	public ObscuredLong param;
	
			
	public EncedLong_myLong(long n_){
		param = n_; 
	}
	
}

}
