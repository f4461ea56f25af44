// Stand-in for the A* Pathfinding Project (namespace Pathfinding): straight-line paths, Seeker and AIPath. Written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	// A path is the straight line from its start to its end (no graph, no walls).
	public class Path
	{
		public List<Vector3> vectorPath = new List<Vector3>();
		internal Vector3 startPoint, endPoint;

		internal Path(Vector3 start, Vector3 end) { startPoint = start; endPoint = end; }

		internal virtual void Calculate() { vectorPath = new List<Vector3> { startPoint, endPoint }; }
	}

	// Ends at a random point searchLength (+ a random part of spread) away; lengths are G scores, 1000 per world unit.
	public class RandomPath : Path
	{
		public int spread = 5000;
		internal int searchLength;

		RandomPath(Vector3 start, int length) : base(start, start) { searchLength = length; }

		public static RandomPath Construct(Vector3 start, int length) { return new RandomPath(start, length); }

		internal override void Calculate()
		{
			float dist = (searchLength + Random.Range(0, spread + 1)) / 1000f, angle = Random.Range(0f, 2f * Mathf.PI);
			endPoint = startPoint + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * dist;
			base.Calculate();
		}
	}

	// Post-processing settings of the path ends; paths here always start and end at the exact points.
	[System.Serializable]
	public class StartEndModifier
	{
		public enum Exactness { Original }

		public bool addPoints;
		public Exactness exactStartPoint;
		public Exactness exactEndPoint;
		public bool useRaycasting;
		public bool useGraphRaycasting;
		public LayerMask mask = -1;
	}

	public class Seeker : MonoBehaviour
	{
		public StartEndModifier startEndModifier = new StartEndModifier();
		public OnPathDelegate pathCallback;				// told of every path this seeker completes

		// Computes the path at once, then calls callback (for this path only) and pathCallback.
		public Path StartPath(Path p, OnPathDelegate callback = null)
		{
			p.Calculate();
			if (callback != null) callback(p);
			if (pathCallback != null) pathCallback(p);
			return p;
		}
	}

	// Follows the Seeker's latest path at speed; while canSearch, asks for a new path to target every repathRate seconds.
	[RequireComponent(typeof(Seeker))]
	public class AIPath : MonoBehaviour
	{
		public Transform target;
		public bool canSearch = true;
		public bool canMove = true;
		public float speed = 3f;
		public float repathRate = 0.5f;
		public float endReachedDistance = 0.2f;

		private Seeker seeker;
		private Path path;
		private int waypoint;
		private float lastRepath = float.NegativeInfinity;

		private void OnEnable()
		{
			seeker = GetComponent<Seeker>();
			if (seeker != null) seeker.pathCallback += OnPathComplete;
		}

		private void OnDisable()
		{
			if (seeker != null) seeker.pathCallback -= OnPathComplete;
		}

		private void OnPathComplete(Path p)
		{
			path = p;
			waypoint = 1;
		}

		private void Update()
		{
			if (canSearch && target != null && seeker != null && Time.time - lastRepath >= repathRate) {
				lastRepath = Time.time;
				seeker.StartPath(new Path(transform.position, target.position));
			}
			if (!canMove || path == null || waypoint >= path.vectorPath.Count) return;
			Vector2 pos = transform.position;
			float step = speed * Time.deltaTime;
			while (waypoint < path.vectorPath.Count) {
				Vector2 to = path.vectorPath[waypoint];
				bool last = waypoint == path.vectorPath.Count - 1;
				float dist = (to - pos).magnitude;
				if (last && dist <= endReachedDistance) { waypoint++; break; }		// end of path reached
				if (dist > step) { pos += (to - pos) / dist * step; break; }
				pos = to;
				step -= dist;
				waypoint++;
			}
			transform.position = new Vector3(pos.x, pos.y, transform.position.z);
		}
	}
}
