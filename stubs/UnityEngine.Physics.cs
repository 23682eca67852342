// Stand-in for Unity's physics (UnityEngine): rigidbodies, box colliders and their contact messages. There
// is no rigid-body simulation: box colliders that begin to overlap, one of them with a Rigidbody, send
// OnCollisionEnter to both, or OnTriggerEnter where one is a trigger, once when the overlap begins.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool isKinematic, useGravity;
		public Vector3 velocity, angularVelocity;
		public float sleepThreshold;
	}

	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	static class Physics
	{
		internal static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

		struct Box
		{
			public BoxCollider collider;
			public Vector3 centre, extents;
			public Vector3[] axes;
			public bool body;
		}

		internal static void Step()
		{
			Box[] boxes = Engine.Live().SelectMany(go => go.components.OfType<BoxCollider>()).Select(c => new Box
			{
				collider = c,
				centre = c.transform.TransformPoint(c.center),
				extents = Vector3.Scale(c.size, c.transform.lossyScale) / 2,
				axes = new[] { c.transform.rotation * Vector3.right, c.transform.rotation * Vector3.up, c.transform.rotation * Vector3.forward },
				body = c.GetComponent<Rigidbody>() != null,
			}).ToArray();
			var now = new HashSet<(BoxCollider, BoxCollider)>();
			var begun = new List<(Box, Box)>();
			// A pair counts when either collider has a Rigidbody, even a kinematic one, whereas
			// Unity sends OnCollisionEnter only where at least one body is non-kinematic.
			for (int i = 0; i < boxes.Length; i++)
				for (int j = i + 1; j < boxes.Length; j++)
					if ((boxes[i].body || boxes[j].body) && Overlap(boxes[i], boxes[j]))
					{
						now.Add((boxes[i].collider, boxes[j].collider));
						if (!touching.Contains((boxes[i].collider, boxes[j].collider)))
							begun.Add((boxes[i], boxes[j]));
					}
			touching = now;
			foreach ((Box a, Box b) in begun)
			{
				Enter(a, b);
				Enter(b, a);
			}
		}

		static void Enter(Box self, Box other)
		{
			// The one contact point is the midpoint of the two box centres, not a point on their
			// surfaces as Unity reports.
			if (self.collider.isTrigger || other.collider.isTrigger)
				self.collider.gameObject.Send("OnTriggerEnter", other.collider);
			else
				self.collider.gameObject.Send("OnCollisionEnter", new Collision
				{
					gameObject = other.collider.gameObject,
					contacts = new[] { new ContactPoint { point = (self.centre + other.centre) / 2 } },
				});
		}

		// Separating axis test of two oriented boxes.
		static bool Overlap(Box a, Box b)
		{
			Vector3 d = b.centre - a.centre;
			if (d.magnitude > a.extents.magnitude + b.extents.magnitude)
				return false;
			foreach (Vector3 n in a.axes.Concat(b.axes).Concat(a.axes.SelectMany(p => b.axes.Select(q => Vector3.Cross(p, q)))))
				if (n.sqrMagnitude > 1e-6f && Math.Abs(Vector3.Dot(d, n)) > Radius(a, n) + Radius(b, n))
					return false;
			return true;
		}

		static float Radius(Box box, Vector3 n) =>
			Math.Abs(box.extents.x * Vector3.Dot(box.axes[0], n)) + Math.Abs(box.extents.y * Vector3.Dot(box.axes[1], n)) + Math.Abs(box.extents.z * Vector3.Dot(box.axes[2], n));
	}
}
