/*
 * Plays every AudioSource on each listed target transform, optionally after a delay, with pitch
 * and volume drawn at random from per-entry ranges; the action type is ignored.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	public class FlagAction_PlayAudioSource : MonoBehaviour
	{
		[System.Serializable]
		public class DataSet
		{
			public Transform target;
			public float delay = 0.0f;
			[Range( 0.0f, 1.0f )]
			public float volumeScaleMin = 1.0f;
			[Range( 0.0f, 1.0f )]
			public float volumeScaleMax = 1.0f;
			[Range( -3.0f, 3.0f )]
			public float pitchMin = 1.0f;
			[Range( -3.0f, 3.0f )]
			public float pitchMax = 1.0f;

			public DataSet()
			{
				volumeScaleMin = 1.0f;
				volumeScaleMax = 1.0f;
				pitchMin = 1.0f;
				pitchMax = 1.0f;
			}
		}
		public DataSet[] target;

		protected void actionProc()
		{
			if( target != null && target.Length > 0 )
			{
				foreach( var val in target )
				{
					if( val.target != null )
					{
						var sourceArray = val.target.GetComponents<AudioSource>();
						if( sourceArray != null && sourceArray.Length > 0 )
						{
							foreach( var source in sourceArray )
							{
								// Defaults of 1 to 1 leave the source's own pitch and volume
								// untouched, while a range such as 0.9 to 1.1 draws a new value on
								// every play.
								if( val.pitchMin != 1.0f || val.pitchMax != 1.0f )
									source.pitch = Random.Range( val.pitchMin, val.pitchMax );
								if( val.volumeScaleMin != 1.0f || val.volumeScaleMax != 1.0f )
									source.volume = Random.Range( val.volumeScaleMin, val.volumeScaleMax );

								// Any delay above zero goes through PlayDelayed, measured in
								// seconds.
								if( val.delay > 0.0f )
									source.PlayDelayed( val.delay );
								else
									source.Play();
							}
						}
					}
				}
			}
		}

		public void doPlayAudioSourceAction( FlagControllerActionType actionsType ) { actionProc(); }
	}
}
