/*
 * Static helpers for gameplay math and randomness. They map 2D vectors to four diagonal facing
 * directions and back, measure clockwise angles, rotate smoothly, pick random points on a circle,
 * and produce random longs, hex strings and SHA-1 hex digests. Random integers and bytes come from
 * one lazily created System.Random shared by every caller, including the key generation that
 * EncedLong uses.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

namespace SyvoNo.Triglav{
	public class Mathfx : MonoBehaviour {

	    /// <summary>
	    /// Set once getRandom has created _random; every later call reuses that instance.
	    /// </summary>
	    internal static bool isRandomCreated=false;
        internal static System.Random _random;

        /// <summary>
        /// Drops z and uses the 2D overload.
        /// </summary>
        public static int VectorToDir4(Vector3 dirV,int zeroDirResult=(int)CharacterAnimationController.DirectionState.Down)
		{
            return VectorToDir4(new Vector2(dirV.x,dirV.y),zeroDirResult);
		}
		/// <summary>
		/// Angles run clockwise from the left: up-left falls in 0..90 and maps to Up, up-right to
		/// Right, down-right to Down and down-left to Left, and a zero vector returns
		/// zeroDirResult. Example: (1,-1) is 135 degrees counterclockwise from the left, so
		/// SignedAngle gives 225, which is Down.
		/// </summary>
		public static int VectorToDir4(Vector2 dirV,int zeroDirResult=(int)CharacterAnimationController.DirectionState.Down)
		{
			int result=zeroDirResult;
			if (dirV.sqrMagnitude > 0f)
			{	
				float angle=Mathfx.SignedAngle(Vector2.left,dirV);
				if(angle >=0 && angle < 90){
					result=(int)CharacterAnimationController.DirectionState.Up;
				}else if(angle >=90 && angle < 180){
					result=(int)CharacterAnimationController.DirectionState.Right;
				}else if(angle >=180 && angle < 270){
					result=(int)CharacterAnimationController.DirectionState.Down;
				}else if(angle >=270 && angle < 360){
					result=(int)CharacterAnimationController.DirectionState.Left;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Inverse of VectorToDir4, returning unit vectors in a 2:1 diagonal ratio, e.g. Right is
		/// (0.5, 0.25) normalized; any value not listed falls to the Down vector.
		/// </summary>
		public static Vector2 characterDirection(CharacterAnimationController.DirectionState dir)
		{
			Vector2 result;
			switch(dir){
			case CharacterAnimationController.DirectionState.Up:
				result = new Vector2(-0.5f,0.25f);
				break;
			case CharacterAnimationController.DirectionState.Left:
				result = new Vector2(-0.5f,-0.25f);
				break;
			case CharacterAnimationController.DirectionState.Right:
				result = new Vector2(0.5f,0.25f);
				break;
			default:
				result = new Vector2(0.5f,-0.25f);
				break;
			}
			return result.normalized;
		}
		
		/// <summary>
		/// Returns the clockwise angle from from to to, in 0..360: Vector2.Angle gives 0..180, and
		/// a positive cross z, meaning to lies counterclockwise, turns that into 360 minus it.
		/// </summary>
		public static float SignedAngle(Vector2 from,Vector2 to){
			
			float angle = Vector2.Angle(from,to);
			if(Vector3.Cross(from,to).z > 0){
				angle = 360.0f - angle;
			}
			return angle;
		}
		/// <summary>
		/// Turns v one damped step toward to. SmoothDampAngle takes the negated clockwise angle the
		/// shorter way round, and rotVelocity carries the damping state between calls.
		/// </summary>
		public static Vector2 SmoothRotateTo(Vector2 v,Vector2 to, ref float rotVelocity, float smoothTime, float rotSpeedMax,float delta){
			float angle=-SignedAngle(v,to);
			float rotOut = angle!=0f?Mathf.SmoothDampAngle (0f, angle, ref rotVelocity, smoothTime, rotSpeedMax,delta):0f;
			return Rotate (v, rotOut);
		}
		/// <summary>
		/// Rotates counterclockwise by the given degrees with the standard 2D rotation matrix.
		/// </summary>
		public static Vector2 Rotate(Vector2 v, float degrees) {
            float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
            float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);
            
            float tx = v.x;
            float ty = v.y;
            v.x = (cos * tx) - (sin * ty);
            v.y = (sin * tx) + (cos * ty);
            return v;
        }

        /// <summary>
        /// Takes a point inside the unit circle and pushes it out to the edge; Unity's Normalize
        /// sets a vector too small to normalize to zero, which gives the origin.
        /// </summary>
        public static Vector2 RandomOnUnitCircle2D(float radius )
        {
            Vector2 vec= UnityEngine.Random.insideUnitCircle;
            vec.Normalize();
            vec *= radius;
            return vec;
        }

        /// <summary>
        /// Packs 8 random bytes big-endian with byte 0 on top, so all 64 bits vary and the result
        /// may be negative.
        /// </summary>
        public static long fullLongRandom()
	    {
            byte[] array = new byte[8];
            Random(array);
            long result=((long)array [0] << 56) | ((long)array [1] << 48) | ((long)array [2] << 40) | ((long)array [3] << 32)
                                    | ((long)array [4] << 24) | ((long)array [5] << 16) | ((long)array [6] << 8) | ((long)(array [7]));
            return result;
	    }
		/// <summary>
		/// Packs the low 16 bits of four draws into four 16-bit lanes; a lane can still be zero,
		/// e.g. from a draw of 65536.
		/// </summary>
		public static long fullLongRandomSeed(){
			long result = ((long)(Random(1,int.MaxValue) & 0xFFFF) << 48) | ((long)(Random(1,int.MaxValue) & 0xFFFF) << 32) | ((long)(Random(1,int.MaxValue) & 0xFFFF) << 16) | ((long)(Random(1,int.MaxValue) & 0xFFFF));
			return result;
		}

	    internal static System.Random getRandom(){
            if (!isRandomCreated) {
				_random= new System.Random();
                isRandomCreated=true;
                return _random;
            }else{
                return _random;
            }
        }

        /// <summary>
        /// max_ is exclusive, as in System.Random.Next.
        /// </summary>
        public static int Random(int min_, int max_)
        {
            return getRandom().Next(min_,max_);
        }
        public static void Random(byte[] buffer_)
        {
            getRandom().NextBytes(buffer_);
        }
        /// <summary>
        /// Writes two lowercase hex digits per byte, so 4 bytes give 8 characters and 0 bytes give
        /// an empty string.
        /// </summary>
        public static string makeRandomText(int byteCount_ )
        {
            byte[] buf = new byte[byteCount_];
            Random (buf);
            string text = string.Empty;
            foreach (byte b in buf) {
                text += string.Format ("{0,0:x2}",b);
            }
            return text;

        }
        /// <summary>
        /// Hashes the UTF-8 bytes of the text and returns the 20-byte digest as 40 lowercase hex
        /// characters.
        /// </summary>
        public static string SHA1Hash(string text_){
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider ();
            UTF8Encoding enc = new UTF8Encoding ();
            byte[] padd = sha1.ComputeHash (enc.GetBytes (text_));
            sha1.Dispose ();
            string res= string.Empty;
            foreach (byte b in padd)
            {
                res += string.Format ("{0,0:x2}", b);
            }
            return res;
        }

	}
}
