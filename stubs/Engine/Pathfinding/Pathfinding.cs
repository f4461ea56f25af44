// Stand-in for the A* Pathfinding Project (namespace Pathfinding): grid paths around walls, Seeker and AIPath. Written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	// The grid graph that a scene's AstarPath would scan, built anew for each path so that a door that opens or closes
	// counts at once: square cells of nodeSize centred on its multiples, out to extent from the origin. A cell is blocked
	// when a collider on the Wall or DynamicWall layer (CommonHelper's wall mask), taken as its box, overlaps the cell's
	// square, so a character as wide as a cell clears the walls. G scores are 1000 per world unit.
	internal sealed class Grid
	{
		internal static float nodeSize = 20f, extent = 1000f;

		readonly int n, w;
		readonly List<Vector2[]> walls = new List<Vector2[]>();
		readonly sbyte[] open;						// 0 not looked at yet, 1 open, -1 blocked
		internal readonly float[] G;
		internal readonly int[] parent;
		internal readonly int start;

		internal Grid(Vector3 from)
		{
			n = Mathf.RoundToInt(extent / nodeSize); w = 2 * n + 1;
			open = new sbyte[w * w]; G = new float[w * w]; parent = new int[w * w];
			for (int i = 0; i < G.Length; i++) G[i] = float.PositiveInfinity;
			int mask = (1 << LayerMask.NameToLayer("Wall")) | (1 << LayerMask.NameToLayer("DynamicWall"));
			foreach (var c in Physics2D.OverlapCircleAll(Vector2.zero, extent * 2f, mask))
			{
				Vector2 centre, half; bool circle;
				c.Shape(out centre, out half, out circle);
				walls.Add(new[] { centre, half });
			}
			start = Cell(from);
			open[start] = 1;						// where the seeker stands counts as open
		}

		internal int Cell(Vector2 p)
		{
			int x = Math.Clamp(Mathf.RoundToInt(p.x / nodeSize), -n, n), y = Math.Clamp(Mathf.RoundToInt(p.y / nodeSize), -n, n);
			return (y + n) * w + x + n;
		}

		internal Vector2 Centre(int c) { return new Vector2(c % w - n, c / w - n) * nodeSize; }

		bool Open(int x, int y)
		{
			if (x < 0 || y < 0 || x >= w || y >= w) return false;
			int c = y * w + x;
			if (open[c] == 0)
			{
				Vector2 p = Centre(c); float s = nodeSize * 0.5f;
				open[c] = 1;
				foreach (var b in walls)
					if (Mathf.Abs(p.x - b[0].x) < b[1].x + s && Mathf.Abs(p.y - b[0].y) < b[1].y + s) open[c] = -1;
			}
			return open[c] > 0;
		}

		// A* from the start's cell over open cells, eight ways without cutting corners; h is the heuristic (0 for a flood).
		// done is told of each cell as it is taken (G final) and ends the search when it answers true.
		internal void Search(Func<int, float> h, Func<int, bool> done)
		{
			var queue = new PriorityQueue<int, float>();
			var closed = new bool[G.Length];
			G[start] = 0f;
			queue.Enqueue(start, h(start));
			int c;
			while (queue.TryDequeue(out c, out _))
			{
				if (closed[c]) continue;
				closed[c] = true;
				if (done(c)) return;
				int x = c % w, y = c / w;
				for (int dx = -1; dx <= 1; dx++)
					for (int dy = -1; dy <= 1; dy++)
					{
						if ((dx == 0 && dy == 0) || !Open(x + dx, y + dy)) continue;
						bool diagonal = dx != 0 && dy != 0;
						if (diagonal && (!Open(x + dx, y) || !Open(x, y + dy))) continue;
						int next = (y + dy) * w + x + dx;
						float g = G[c] + (diagonal ? 1.4142136f : 1f) * nodeSize * 1000f;
						if (g < G[next]) { G[next] = g; parent[next] = c; queue.Enqueue(next, g + h(next)); }
					}
			}
		}
	}

	// A path from its start to its end around the walls; when the end cannot be reached, to the reachable cell nearest it.
	public class Path
	{
		public List<Vector3> vectorPath = new List<Vector3>();
		internal Vector3 startPoint, endPoint;

		internal Path(Vector3 start, Vector3 end) { startPoint = start; endPoint = end; }

		internal virtual void Calculate()
		{
			var grid = new Grid(startPoint);
			int goal = grid.Cell(endPoint), best = grid.start;
			Func<int, float> h = c => Vector2.Distance(grid.Centre(c), endPoint) * 1000f;
			grid.Search(h, c => { if (c == goal || h(c) < h(best)) best = c; return c == goal; });
			Finish(grid, best, best == goal);
		}

		// The exact start, the centres of the cells between the start's cell and the last, then the exact end or the last cell's centre.
		internal void Finish(Grid grid, int last, bool exact)
		{
			var path = new List<Vector3> { exact ? endPoint : (Vector3)grid.Centre(last) };
			for (int c = grid.parent[last]; last != grid.start && c != grid.start; c = grid.parent[c]) path.Add(grid.Centre(c));
			path.Add(startPoint);
			path.Reverse();
			vectorPath = path;
		}
	}

	// Ends on a reachable cell searchLength to searchLength + spread (G scores) from the start, picked at random; on the
	// farthest reachable cell if none is that far.
	public class RandomPath : Path
	{
		public int spread = 5000;
		internal int searchLength;

		RandomPath(Vector3 start, int length) : base(start, start) { searchLength = length; }

		public static RandomPath Construct(Vector3 start, int length) { return new RandomPath(start, length); }

		internal override void Calculate()
		{
			var grid = new Grid(startPoint);
			var band = new List<int>();
			int last = grid.start;
			grid.Search(c => 0f, c =>
			{
				if (grid.G[c] > searchLength + (float)spread) return true;
				last = c;
				if (grid.G[c] >= searchLength) band.Add(c);
				return false;
			});
			Finish(grid, band.Count > 0 ? band[UnityEngine.Random.Range(0, band.Count)] : last, false);
		}
	}

	// Post-processing settings of the path ends; paths here start at the exact point and end at it when its cell is reached.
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
